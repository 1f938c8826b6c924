/*
 * Validates one gather-reduce bill before it is saved. It reads switches from UserConfigSetting
 * and hands most rules to a CommonDomainValidator built over the same database context.
 * ProcessValidation runs the checks in a fixed order: header, then rows, then totals, then the
 * date check in BeforeSaveIndexValidate. Every check reads the entity given to the constructor
 * rather than taking it as an argument. PassProcessValidation is a separate entry point that only
 * re-checks the bill code.
 */
using TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Validation
{
    /// <summary>
    /// One instance serves one bill, because the entity is fixed at construction and every check
    /// reads from it.
    /// </summary>
    public class GatherReduceBillDomainValidator : IGatherReduceBillDomainValidator, IDomainValidator
    {
        protected TelriDor.DbConnection.IDbContext IDbContext { get; set; }
        protected GatherReduceBillEntity GatherReduceBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// Both arguments are stored as given. The shared validator is created here, so its queries
        /// run against the same context as this class.
        /// </summary>
        public GatherReduceBillDomainValidator(TelriDor.DbConnection.IDbContext dbContext, GatherReduceBillEntity gatherReduceBillEntity)
        {
            IDbContext = dbContext;
            GatherReduceBillEntity = gatherReduceBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        #region 检查方法
        /// <summary>
        /// Callers that want the full pre-save check call only this method. The header checks run
        /// before the row and total checks.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 检查核心单据行属性
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //产品行级打折差率
            CheckBuyOrSaleMinDiscount();
            //公共行检查
            CheckCommonDetails();
            //检查行价重
            CheckPrice();
            //行库存
            CheckStockQty();
            //检查行排序
            CheckOrder();
        }

        /// <summary>
        /// 检查头
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //预收冻结校验
            ValidatorUtil.CheckPreferenceMoney(GatherReduceBillEntity.PreferenceMoney, GatherReduceBillEntity.NPreferenceMoney, GatherReduceBillEntity.Maker);

            //检查超出应收款额度比例
            CheckOutOfPayMoney();

            //检查超出客户信用额度
            CheckArLimit();
        }

        /// <summary>
        /// 检查核心单据头属性
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //检查账套有效性
            ValidatorUtil.CheckValidateAccount();


            //单据编号重复
            if (!TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat && !(GatherReduceBillEntity.Draft && TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // Because && binds tighter than ||, this reads as (AlertBillCodeRepeat && Draft)
                // || !Draft. A saved bill (Draft false) is always checked here. A draft is checked
                // here only when AlertBillCodeRepeat is on, and otherwise falls to the else-if
                // below.
                if (TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && GatherReduceBillEntity.Draft == true || GatherReduceBillEntity.Draft == false)
                {
                    // IfBillCode chooses between the plain duplicate check and the variant that
                    // asks for confirmation. Both receive the same type, code and id.
                    if (!TelriDor.Web.Config.UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(GatherReduceBillEntity.BillType, GatherReduceBillEntity.BillCode, GatherReduceBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(GatherReduceBillEntity.BillType, GatherReduceBillEntity.BillCode, GatherReduceBillEntity.BillNumberId);
                    }
                }
                else if (!TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && GatherReduceBillEntity.Draft == true)
                {
                    // Reached only for drafts while AlertBillCodeRepeat is off. This case uses the
                    // automatic variant of the code check.
                    ValidatorUtil.CheckBillCodeWithAuto(GatherReduceBillEntity.BillType, GatherReduceBillEntity.BillCode, GatherReduceBillEntity.BillNumberId);
                }
            }
            //往来科目【检查】
            ValidatorUtil.CheckAcItems(GatherReduceBillEntity.ARAPACID, GatherReduceBillEntity.SID);
            //应收往来科目货币【检查】
            ValidatorUtil.CheckCid(GatherReduceBillEntity.ARAPACID, GatherReduceBillEntity.SID, GatherReduceBillEntity.CID);

            //当账类为一次性独立账务启用期间的单据 单据日期应和启用时间一致
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(GatherReduceBillEntity.SID, GatherReduceBillEntity.IsIni, GatherReduceBillEntity.BillDate, GatherReduceBillEntity.Draft, GatherReduceBillEntity.BillType);

            //期初单据额外检查
            if (!(GatherReduceBillEntity.ModifyAuditBill == 1))
            {
                //检查期初单据前是否有非期初单据
                ValidatorUtil.CheckIsiniBill(GatherReduceBillEntity.IsIni, GatherReduceBillEntity.SID, GatherReduceBillEntity.BillNumberId, GatherReduceBillEntity.BillType);
            }
        }

        /// <summary>
        /// Sends the header's date, type, SID and IsIni to the shared pre-save check.
        /// ProcessValidation runs it last.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(GatherReduceBillEntity.BillDate, GatherReduceBillEntity.BillType, GatherReduceBillEntity.SID, GatherReduceBillEntity.IsIni, -999);
        }

        /// <summary>
        /// 结算相关检查
        /// </summary>
        public void PassProcessValidation()
        {
            // This covers the case CheckBillIndex skips. A draft with BillCodeCreateTime "2" gets
            // no code check there, so when repeats are disallowed its code is checked here with
            // confirmation. For example, a draft under setting "2" with repeats disallowed is
            // skipped in CheckBillIndex and checked here.
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2" && !TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(GatherReduceBillEntity.BillType, GatherReduceBillEntity.BillCode, GatherReduceBillEntity.BillNumberId);
            }
        }
        #endregion

        #region 方法

        private void CheckOutOfPayMoney()
        {
        }
        private void CheckBuyOrSaleMinDiscount()
        {
        }
        private void CheckCommonDetails()
        {
        }
        private void CheckPrice()
        {
        }
        private void CheckStockQty()
        {
        }
        private void CheckOrder()
        {
        }

        private void CheckArLimit()
        {
        }
        #endregion
    }
}
