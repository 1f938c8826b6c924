/*
 * Validates a gather-add bill before it is saved or passed, delegating each check to a
 * CommonDomainValidator built over the same database context. ProcessValidation runs the stages in
 * a fixed order: header, details, footer, then a final header check before saving.
 * PassProcessValidation repeats only the bill-code duplicate check. The entity and context are
 * captured once in the constructor and read by every stage. Several detail and footer steps have
 * empty bodies, so the checks that do work are the header, preference-money and pre-save ones.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Config;
namespace TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Validation
{
    public class GatherAddBillDomainValidator : IGatherAddBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected GatherAddBillEntity GatherAddBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { set; get; }
        public GatherAddBillDomainValidator(IDbContext dbContext, GatherAddBillEntity gatherAddBillEntity
        )
        {
            IDbContext = dbContext;
            GatherAddBillEntity = gatherAddBillEntity;
            // The shared validator receives the same context as this class, so every delegated
            // check works against the one connection given to the constructor.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        #region ProcessValidation
        /// <summary>
        /// The order matters: header and detail checks run on the raw entity, and
        /// BeforeSaveIndexValidate comes last as the final structural check before storage.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }
        #endregion

        #region 【CheckBillIndex】 单据主表校验
        /// <summary>
        /// 主表详细校验
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // The account check runs before any bill-code logic, so it applies even when the
            // duplicate-code checks below are skipped.
            ValidatorUtil.CheckValidateAccount();
            //【1】启动单据时
            //判断是否存在相同的单据编号。如果不允许单据编号重复且当前单据编号不是草稿单，则创建草稿则不进入校验启动
            if (!UserConfigSetting.BillCodeAllowRepeat && !(GatherAddBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                //点击保存或过账按钮进行操作时的页面各种情况的提示按钮处理
                if ((UserConfigSetting.AlertBillCodeRepeat && GatherAddBillEntity.Draft) || !GatherAddBillEntity.Draft)
                {
                    // Reached for non-drafts, or for drafts when AlertBillCodeRepeat is on.
                    // IfBillCode selects the plain check or the confirm variant. For example, a
                    // non-draft with IfBillCode false goes to CheckBillCode whatever the alert
                    // setting is.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(GatherAddBillEntity.BillType, GatherAddBillEntity.BillCode, GatherAddBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(GatherAddBillEntity.BillType, GatherAddBillEntity.BillCode, GatherAddBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && GatherAddBillEntity.Draft)
                {
                    // Reached only for drafts when repeats are disallowed and AlertBillCodeRepeat
                    // is off, and the creation-time setting is not "2". In that case the auto
                    // variant runs instead of a prompt.
                    ValidatorUtil.CheckBillCodeWithAuto(GatherAddBillEntity.BillType, GatherAddBillEntity.BillCode, GatherAddBillEntity.BillNumberId);
                }
            }
            //验证会计科目是否可用
            ValidatorUtil.CheckAcItems(GatherAddBillEntity.ARAPACID, GatherAddBillEntity.SID);
            //判断往来单位是否被禁用
            ValidatorUtil.CheckCid(GatherAddBillEntity.ARAPACID, GatherAddBillEntity.SID, GatherAddBillEntity.CID);
            //判断单据日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(GatherAddBillEntity.SID, GatherAddBillEntity.IsIni, GatherAddBillEntity.BillDate, GatherAddBillEntity.Draft,
                                                                           GatherAddBillEntity.BillType, 0);
            // When ModifyAuditBill is 1, the check for use in other bills is skipped, while the
            // account, Cid and date checks above still run.
            if (GatherAddBillEntity.ModifyAuditBill != 1)
            {
                //判断单据是否已经使用在其他的单据
                ValidatorUtil.CheckIsiniBill(GatherAddBillEntity.IsIni, GatherAddBillEntity.SID, GatherAddBillEntity.BillNumberId, GatherAddBillEntity.BillType);
            }
        }
        #endregion

        #region 【CheckBillDetails】单据明细校验
        /// <summary>
        /// 单据明细的校验
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The five detail steps run in this order. Each has an empty body, so the stage has no
            // effect on the entity.
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckPrice();
            CheckStockQty();
            CheckOrder();
        }
        #endregion
               
        #region 【CheckBillEnd】单据结尾校验
        /// <summary>
        /// 表尾校验
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //优惠金额校验
            ValidatorUtil.CheckPreferenceMoney(GatherAddBillEntity.PreferenceMoney, GatherAddBillEntity.NPreferenceMoney, GatherAddBillEntity.Maker);
            //核销\转销时，需要做出纳户余额以及挂账卡判定
            CheckOutOfPayMoney();
            //判定是否超过应收/应付限额
            CheckArLimit();
        }
        #endregion

        #region CheckIndexBeforeSave 在数据经过业务逻辑处理后,数据入库前，再次对单据主体结构的完整性进行校验
        /// <summary>
        /// 在数据经过业务逻辑处理后,数据入库前，再次对单据主体结构的完整性进行校验
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(GatherAddBillEntity.BillDate, GatherAddBillEntity.BillType, GatherAddBillEntity.SID, GatherAddBillEntity.IsIni, -999);
        }
        #endregion

        #region PassProcessValidation
        /// <summary>
        /// Runs at the pass step, separate from ProcessValidation. It checks only when repeats are
        /// disallowed and BillCodeCreateTime is "2", the same case in which CheckBillIndex skips
        /// drafts. It always uses the confirm variant, whatever IfBillCode is.
        /// </summary>
        public void PassProcessValidation()
        {
            //不允许单据编号重复且在审核时生成编号时才进行处理
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(GatherAddBillEntity.BillType, GatherAddBillEntity.BillCode, GatherAddBillEntity.BillNumberId);
            }
        }
        #endregion

        private void CheckOutOfPayMoney()
        {
            //暂无,兼容方法
        }

        private void CheckBuyOrSaleMinDiscount()
        {
            //暂无,兼容方法
        }

        #region CheckCommonDetails      通用单据校验
        /// <summary>
        /// 通用单据校验
        /// </summary>
        private void CheckCommonDetails() 
        {
            //暂无,兼容方法

        }
        #endregion

        #region CheckPrice
        /// <summary>
        /// 商品销售价格校验,校验依据，商品最低限价
        /// </summary>
        private void CheckPrice() 
        {
            //暂无,兼容方法

        }
        #endregion

        #region CheckStockQty
        /// <summary>
        /// 库存数量检验
        /// </summary>
        private void CheckStockQty() 
        {
            //暂无,兼容方法

        }
        #endregion

        #region CheckOrder 预约单日退货校验

        /// <summary>
        /// 预约单日退货校验
        /// </summary>
        private void CheckOrder() 
        {
            //暂无,兼容方法

        }
        #endregion

        #region  判定是否超过应收/应付限额
        /// <summary>
        /// Called last in CheckBillEnd, after the preference-money check. Its empty body means that
        /// stage ends with that check.
        /// </summary>
        private void CheckArLimit()
        {
            //暂无,兼容方法

        }
        #endregion
    }
}
