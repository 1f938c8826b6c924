/*
 * Validates a pay-add bill before it is saved. It works on one entity and one
 * CommonDomainValidator, both built from the same DbContext, so every check reads the entity given
 * to the constructor. ProcessValidation runs the header checks, then the detail group, then the
 * end-of-bill checks, and last the pre-save header check. If a helper throws, the later steps do
 * not run. PassProcessValidation is a separate entry point: it repeats only the confirm-style bill
 * code check, and only when BillCodeCreateTime is "2" and codes may not repeat.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Models.CommonModules;

namespace TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Validation
{
    public class PayAddBillDomainValidator : IPayAddBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }
        protected PayAddBillEntity PayAddBillEntity { get; set; }
        /// <summary>
        /// Created once in the constructor over the same DbContext, so every check in this class
        /// shares one helper instance.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        public PayAddBillDomainValidator(DbContext dbContext, PayAddBillEntity payAddBillEntity)
        {
            this.DbContext = dbContext;
            this.PayAddBillEntity = payAddBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        public void CheckBillDetails()
        {
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckPrice();
            CheckStockQty();
            CheckOrder();
        }

        public void CheckBillEnd()
        {
            // The helper receives the PreferenceMoney/NPreferenceMoney pair and Maker; none of the
            // entity's other totals are passed to it.
            ValidatorUtil.CheckPreferenceMoney(PayAddBillEntity.PreferenceMoney, this.PayAddBillEntity.NPreferenceMoney, this.PayAddBillEntity.Maker);
            CheckOutOfPayMoney();
            CheckArLimit();
        }

        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount();
            // Duplicate-code checks run only when codes may not repeat. Inside, one of three
            // checks runs, except for a draft with BillCodeCreateTime "2": then none runs here,
            // and PassProcessValidation does the confirm check instead.
            if (!TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                if (!PayAddBillEntity.Draft || Config.UserConfigSetting.BillCodeCreateTime != "2")
                {
                    // The else-if below is the exact complement of this test. A non-draft always
                    // reaches the plain or confirm check. A draft takes that same path when
                    // AlertBillCodeRepeat is true and the auto path when it is false. Example:
                    // Draft=true, AlertBillCodeRepeat=false and BillCodeCreateTime="1" lead to
                    // CheckBillCodeWithAuto.
                    if ((Config.UserConfigSetting.AlertBillCodeRepeat && PayAddBillEntity.Draft) || !PayAddBillEntity.Draft)
                    {
                        if (!Config.UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(PayAddBillEntity.BillType, PayAddBillEntity.BillCode, PayAddBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(PayAddBillEntity.BillType, PayAddBillEntity.BillCode, PayAddBillEntity.BillNumberId);
                        }
                    }
                    else if (!Config.UserConfigSetting.AlertBillCodeRepeat && PayAddBillEntity.Draft)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(PayAddBillEntity.BillType, PayAddBillEntity.BillCode, PayAddBillEntity.BillNumberId);
                    }
                }
            }
            ValidatorUtil.CheckAcItems(PayAddBillEntity.ARAPACID, PayAddBillEntity.SID);
            ValidatorUtil.CheckCid(PayAddBillEntity.ARAPACID, PayAddBillEntity.SID, PayAddBillEntity.CID);
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(PayAddBillEntity.SID, PayAddBillEntity.IsIni, PayAddBillEntity.BillDate, PayAddBillEntity.Draft, PayAddBillEntity.BillType, 0);
            // A ModifyAuditBill value of exactly 1 skips the opening-bill check; any other value,
            // including 0, runs it.
            if (PayAddBillEntity.ModifyAuditBill != 1)
            {
                ValidatorUtil.CheckIsiniBill(PayAddBillEntity.IsIni, PayAddBillEntity.SID, PayAddBillEntity.BillNumberId, PayAddBillEntity.BillType);
            }
        }

        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(this.PayAddBillEntity.BillDate, this.PayAddBillEntity.BillType, this.PayAddBillEntity.SID, this.PayAddBillEntity.IsIni, -999);
        }

        public void PassProcessValidation()
        {
            if (Config.UserConfigSetting.BillCodeCreateTime == "2" && !Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(PayAddBillEntity.BillType, PayAddBillEntity.BillCode, PayAddBillEntity.BillNumberId);
            }
        }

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
    }
}
