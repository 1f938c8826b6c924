/*
 * Validates an overflow bill before saving it, handing each concrete check to a
 * CommonDomainValidator built on the same database context and reading its switches from
 * UserConfigSetting. ProcessValidation runs the header checks first, then the per-row checks, then
 * the bill-end checks, and last the shared pre-save index check. The bill entity is set once in
 * the constructor and every check reads it. PassProcessValidation is a separate entry point that
 * runs only the confirm-style bill-code check.
 */
using TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Validation
{
    public class OverFlowBillDomainValidator : IOverFlowBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected OverFlowBillEntity OverFlowBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// The shared helper is built from the same dbContext, so its lookups go through the same
        /// context as this validator.
        /// </summary>
        public OverFlowBillDomainValidator(IDbContext dbContext, OverFlowBillEntity overFlowBillEntity)
        {
            IDbContext = dbContext;
            OverFlowBillEntity = overFlowBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// The two flags are not passed on as given: the detail stage always gets false for its
        /// pre-save flag, and the bill-end stage gets true for both.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);

            CheckBillDetails(IsCruxDataModify, false);

            CheckBillEnd(true, true);

            #region 公共验证函数调用
            BeforeSaveIndexValidate();
            #endregion
        }

        #region 单据头验证
        /// <summary>
        /// 单据头验证
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            ValidatorUtil.CheckValidateAccount();
            //验证单据编号是否重复
            if (!UserConfigSetting.BillCodeAllowRepeat && !(OverFlowBillEntity.Draft == true && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                //单据编号是否允许重复
                if (UserConfigSetting.AlertBillCodeRepeat || !OverFlowBillEntity.Draft)
                {
                    if (!UserConfigSetting.IfBillCode)//不自动重新生成单据编号
                        ValidatorUtil.CheckBillCode(OverFlowBillEntity.BillType, OverFlowBillEntity.BillCode, OverFlowBillEntity.BillNumberId);
                    else
                        ValidatorUtil.CheckBillCodeWithConfirm(OverFlowBillEntity.BillType, OverFlowBillEntity.BillCode, OverFlowBillEntity.BillNumberId);
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && OverFlowBillEntity.Draft)
                    ValidatorUtil.CheckBillCodeWithAuto(OverFlowBillEntity.BillType, OverFlowBillEntity.BillCode, OverFlowBillEntity.BillNumberId);
            }

            // The account-item and bill-date checks run whatever the bill-code settings are. The
            // date check is given the draft flag and the bill type.
            ValidatorUtil.CheckAcItems(OverFlowBillEntity.ARAPACID, OverFlowBillEntity.SID);
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(OverFlowBillEntity.SID, false, OverFlowBillEntity.BillDate, OverFlowBillEntity.Draft, OverFlowBillEntity.BillType, 0);

        }
        #endregion

        #region 业务单据明细验证
        /// <summary>
        /// 其他出入库单明细验证
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckSeriaDetails();
            CheckPrice();
            CheckStockQty();
            CheckOrder();
        }

        #endregion

        #region 单据尾验证



        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckArLimit();
        }

        #endregion

        /// <summary>
        /// 基础信息后保存
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(OverFlowBillEntity.BillDate, OverFlowBillEntity.BillType, OverFlowBillEntity.SID, false, -999);
        }

        public void PassProcessValidation()
        {
            // This covers the case that CheckBillIndex skips for drafts. When BillCodeCreateTime
            // is "2" and repeats are disallowed, the confirm-style code check runs here whatever
            // the draft flag is.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(OverFlowBillEntity.BillType, OverFlowBillEntity.BillCode, OverFlowBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 超账验证
        /// </summary>
        private void CheckOutOfPayMoney() { }

        //产品最低限价验证
        private void CheckBuyOrSaleMinDiscount() { }


        //明细验证
        private void CheckCommonDetails() { }

        private void CheckPrice() { }


        private void CheckStockQty() { }

        /// <summary>
        /// 检查排序字段是否有重复
        /// </summary>
        private void CheckOrder() { }


        //序列号管理的商品，验证序列号
        private void CheckSeriaDetails()
        {
            bool IsIntUnit = false;
            // Each detail row is checked in list order. The row's product, name, serial text,
            // __RowIndex and quantity go to the shared serial check.
            foreach (OverFlowBillDetailEntity detail in OverFlowBillEntity.Details)
            {
                // IsIntUnit is true only when the row's MUID equals its UID. For example, MUID 3
                // and UID 3 give true, while MUID 3 and UID 5 give false.
                IsIntUnit = detail.MUID == detail.UID ? true : false;
                ValidatorUtil.CheckSeriaDetails(false, OverFlowBillEntity.Draft, OverFlowBillEntity.BillType, detail.PID, detail.FullName, detail.Serial, detail.__RowIndex, IsIntUnit, detail.Qty, false, false, false, false);
            }
        }

        //检查是否超账
        private void CheckArLimit() { }

    }
}
