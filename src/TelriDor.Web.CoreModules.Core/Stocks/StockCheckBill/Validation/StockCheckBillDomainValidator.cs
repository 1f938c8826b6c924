/*
 * Runs the stock-check bill's pre-save checks in a fixed order: account and bill-code checks, then
 * detail and end checks, then a shared pre-save index check. Each check goes through
 * CommonDomainValidator on the caller's context. Bill-code checks depend on user settings and on
 * whether the bill is a draft. PassProcessValidation holds a separate bill-code check for passing.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Validation
{
    public class StockCheckBillDomainValidator : IStockCheckBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected StockCheckBillEntity StockCheckBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// Bound to one context and one bill; SaveCore builds a new validator for each save.
        /// </summary>
        public StockCheckBillDomainValidator(DbContext dbContext, StockCheckBillEntity stockCheckBillEntity)
        {
            DbContext = dbContext;
            StockCheckBillEntity = stockCheckBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// With repeats disallowed, a draft under creation setting "2" is skipped. A non-draft, or
        /// a draft with repeat alerts on, gets the plain or the confirming check, depending on
        /// IfBillCode. A draft with alerts off gets the automatic check. Example: a draft with
        /// setting "1" and alerts off leads to CheckBillCodeWithAuto.
        /// </summary>
        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount();
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                if (!(StockCheckBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    if ((UserConfigSetting.AlertBillCodeRepeat && StockCheckBillEntity.Draft) || (!(StockCheckBillEntity.Draft)))
                    {
                        if (!(UserConfigSetting.IfBillCode))
                        {
                            ValidatorUtil.CheckBillCode(
                                StockCheckBillEntity.BillType,
                                StockCheckBillEntity.BillCode,
                                StockCheckBillEntity.BillNumberId
                            );
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(
                                StockCheckBillEntity.BillType,
                                StockCheckBillEntity.BillCode,
                                StockCheckBillEntity.BillNumberId
                            );
                        }
                    }
                    else if (!(UserConfigSetting.AlertBillCodeRepeat) && StockCheckBillEntity.Draft)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(
                            StockCheckBillEntity.BillType,
                            StockCheckBillEntity.BillCode,
                            StockCheckBillEntity.BillNumberId
                        );
                    }
                }

            }
        }
        
        public void CheckBillDetails()
        {
            CheckOrder();
        }

        public void CheckBillEnd()
        {
            CheckArLimit();
        }

        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(
                StockCheckBillEntity.BillDate,
                StockCheckBillEntity.BillType,
                StockCheckBillEntity.SID,
                false,
                -999
            );
        }

        public void PassProcessValidation()
        {
            // Here the code gets the confirming check that CheckBillIndex skips for drafts under
            // setting "2".
            if (UserConfigSetting.BillCodeCreateTime == "2" && !(UserConfigSetting.BillCodeAllowRepeat))
            {
                ValidatorUtil.
                    CheckBillCodeWithConfirm(
                        StockCheckBillEntity.BillType,
                        StockCheckBillEntity.BillCode,
                        StockCheckBillEntity.BillNumberId
                    );
            }
        }

        private void CheckOrder()
        {
        }

        private void CheckArLimit()
        {
        }
    }
}
