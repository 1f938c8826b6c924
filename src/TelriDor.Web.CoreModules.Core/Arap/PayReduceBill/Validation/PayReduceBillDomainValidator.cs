/*
 * Runs the save-time rule checks for a payable balance reduction bill against one entity and one
 * database context, both fixed at construction. ProcessValidation calls the header, detail, totals
 * and pre-save groups in that order. Each group hands fields of the entity to a
 * CommonDomainValidator built from the same context. Bill code duplication is checked in
 * CheckBillIndex, with the path chosen by user configuration. PassProcessValidation repeats a
 * confirm-style code check when BillCodeCreateTime is "2", which covers drafts that the header
 * step skipped.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Domain;
using TelriDor.Web.CoreModules.Core.Arap.ReceiveBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Validation;
using TelriDor.Web.Resources;

namespace TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Validation
{
/// <summary>
/// Each instance is tied to the entity passed to its constructor, so a separate validator is needed
/// for each bill being checked.
/// </summary>
public class PayReduceBillDomainValidator : IPayReduceBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// The entity is not checked for null here, so a null entity shows up as a
        /// NullReferenceException at the first check that reads one of its fields.
        /// </summary>
        public PayReduceBillDomainValidator(DbContext dbContext, PayReduceBillEntity payReduceBillEntity)
        {
            DbContext = dbContext;
            PayReduceBillEntity = payReduceBillEntity;
            // The helper shares the caller's context, so the shared checks read the same database
            // as this validator.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 应付余额核减单Entity
        /// </summary>
        protected PayReduceBillEntity PayReduceBillEntity { get; set; }

        //校验公用方法
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 单据校验执行该方法
        /// </summary>
        public void ProcessValidation()
        {
            //头表校验
            CheckBillIndex();
            //明细校验
            CheckBillDetails();
            //中表校验
            CheckBillEnd();
            //单据保存前针对不同单据需要做特殊的校验
            BeforeSaveIndexValidate();
        }
        /// <summary>
        /// 明细方法校验
        /// </summary>
        public void CheckBillDetails()
        {
            //检查进销项最低限价
            CheckBuyOrSaleMinDiscount();
            //校验仓库，数量不可为0,批次(看最低库存)
            CheckCommonDetails();
            //检查毛利率
            CheckPrice();
            //检查成本，库存数量
            CheckStockQty();
            //校验订单
            CheckOrder();
        } 
        /// <summary>
        /// 单据中表校验
        /// </summary>
        public void CheckBillEnd()
        {
            //检查优惠金额
            ValidatorUtil.CheckPreferenceMoney(
                PayReduceBillEntity.PreferenceMoney,
                PayReduceBillEntity.NPreferenceMoney,
                PayReduceBillEntity.Maker
                );
            //检查核销金额
            CheckOutOfPayMoney();
            //检查信用额度
            CheckArLimit();
        }
        /// <summary>
        /// 检查单据头部
        /// </summary>
        public void CheckBillIndex()
        {
            //检查公司模块是否启用
            ValidatorUtil.CheckValidateAccount();
            //检查单据编号规则及单据编号重复情况
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                //检查是否为草稿
                if (PayReduceBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2")
                {
                    //跳过重复性校验
                }
                else
                {
                    //打开【当保存为草稿单时，提醒我单据编号重复】
                    if (UserConfigSetting.AlertBillCodeRepeat && PayReduceBillEntity.Draft ||//草稿且弹出提醒
                        !PayReduceBillEntity.Draft)//审核时
                    {
                        // The test above parses as (AlertBillCodeRepeat && Draft) || !Draft,
                        // because && binds tighter than ||. Every non-draft bill reaches this
                        // point, and so does a draft when the alert is on. IfBillCode then picks
                        // between the plain check and the confirm variant.
                        if (!UserConfigSetting.IfBillCode)//不检查编码格式
                        {
                            ValidatorUtil.CheckBillCode(PayReduceBillEntity.BillType, PayReduceBillEntity.BillCode, PayReduceBillEntity.BillNumberId);
                        }
                        else//检查编码格式
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(PayReduceBillEntity.BillType, PayReduceBillEntity.BillCode, PayReduceBillEntity.BillNumberId);
                        }
                    }
                    //检查未打开【当保存为草稿单时，提醒我单据编号重复】
                    else if (!UserConfigSetting.AlertBillCodeRepeat && PayReduceBillEntity.Draft)
                    {
                        // Only drafts with the alert off get here, because the first branch takes
                        // all other cases. For example, Draft true with AlertBillCodeRepeat false
                        // lands here, and the else-if test is then always true.
                        ValidatorUtil.CheckBillCodeWithAuto(PayReduceBillEntity.BillType, PayReduceBillEntity.BillCode, PayReduceBillEntity.BillNumberId);
                    }
                }
            }
            //检一级项目属性限制,代垫单必须选择一级项目
            ValidatorUtil.CheckAcItems(PayReduceBillEntity.ARAPACID, PayReduceBillEntity.SID);
            //校验核算类别
            ValidatorUtil.CheckCid(PayReduceBillEntity.ARAPACID, PayReduceBillEntity.SID, PayReduceBillEntity.CID);
            //是否启用明细账独立开账，开账日期不可早于单据日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(PayReduceBillEntity.SID, PayReduceBillEntity.IsIni, PayReduceBillEntity.BillDate, PayReduceBillEntity.Draft, PayReduceBillEntity.BillType, 0);

            //校验修改期初数据是否合法
            if (PayReduceBillEntity.ModifyAuditBill != 1)
            {
                //校验修改期初数据是否合法
                ValidatorUtil.CheckIsiniBill(PayReduceBillEntity.IsIni, PayReduceBillEntity.SID, PayReduceBillEntity.BillNumberId, PayReduceBillEntity.BillType);
            }
        }

        /// <summary>
        /// 保存前校验，需要对特定单据进行校验的方法在此方法内进行添加
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            //校验期初标记 业务日期年份与账套年份 一致性
            ValidatorUtil.BeforeSaveIndexValidate(
                PayReduceBillEntity.BillDate,
                PayReduceBillEntity.BillType,
                PayReduceBillEntity.SID,
                PayReduceBillEntity.IsIni,
                -999);
        }
        

        /// <summary>
        /// 单据通过校验之后的额外校验方法，如果不符合条件返回的code字段是-2则按照提示确认继续执行校验方法，-1则直接系统抛异常
        /// </summary>
        public void PassProcessValidation()
        {
            //当创建单据实体的时候明确单据编码则判断编号是否重复后状态机会跳过单据编号生成，如有需要在实体的这个字段赋值
            //判断 单据编号设置 -- 参数中 单号保存时生成
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // A draft saved while BillCodeCreateTime is "2" skips the duplicate test in
                // CheckBillIndex, so this call is where its code gets checked. When
                // BillCodeAllowRepeat is on, neither place checks the code.
                ValidatorUtil.CheckBillCodeWithConfirm(PayReduceBillEntity.BillType, PayReduceBillEntity.BillCode, PayReduceBillEntity.BillNumberId);
            }
        }

        #region 校验方法具体实现

        /// <summary>
        /// 检查核销金额
        /// </summary>
        private void CheckOutOfPayMoney()
        {
        }

        /// <summary>
        /// 检查进销项最低限价
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
        }

        /// <summary>
        ///校验仓库，数量不可为0,批次(看最低库存)
        /// </summary>
        private void CheckCommonDetails()
        {
        }

        /// <summary>
        /// 检查毛利率
        /// </summary>
        private void CheckPrice()
        {
        }

        /// <summary>
        /// 检查成本，库存数量
        /// </summary>
        private void CheckStockQty()
        {
        }

        /// <summary>
        /// 校验订单
        /// </summary>
        private void CheckOrder()
        {
        }

        /// <summary>
        /// 检查信用额度
        /// </summary>
        private void CheckArLimit()
        {
        }
        #endregion
    }
}
