/*
 * Checks a processing-fee reduction bill before it is saved by running header checks, detail
 * checks, end-of-bill checks and a final pre-save header check, in that order. Nearly all real
 * checking is handed to a CommonDomainValidator built over the caller's DbContext, with the bill
 * entity's fields passed in one by one. ProcessValidation drives the whole sequence.
 * PassProcessValidation is a separate entry point that only re-checks the bill code under one
 * configuration.
 */
using TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Validation {
    public class ProcessingFeeReduceBillDomainValidator : IProcessingFeeReduceBillDomainValidator, IDomainValidator {

        protected DbContext DbContext { get; set; }
        protected ProcessingFeeReduceBillEntity ProcessingFeeReduceBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// Keeps the context and the entity so every check reads the same bill, and builds the
        /// shared helper over that same context.
        /// </summary>
        public ProcessingFeeReduceBillDomainValidator(DbContext dbContext, ProcessingFeeReduceBillEntity processingFeeReduceBillEntity) {
            DbContext = dbContext;
            ProcessingFeeReduceBillEntity = processingFeeReduceBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        public void ProcessValidation() {
            this.CheckBillIndex();
            this.CheckBillDetails();
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
        }
        public void CheckBillDetails() {
            this.CheckBuyOrSaleMinDiscount();
            this.CheckCommonDetails();
            this.CheckPrice();
            this.CheckStockQty();
            this.CheckOrder();
        }
        public void CheckBillEnd() {
            
            // Both preference amounts go to the helper together with the maker, so any rule it
            // applies can depend on who created the bill.
            this.ValidatorUtil.CheckPreferenceMoney(ProcessingFeeReduceBillEntity.PreferenceMoney, ProcessingFeeReduceBillEntity.NPreferenceMoney, ProcessingFeeReduceBillEntity.Maker);
            this.CheckOutOfPayMoney();
            this.CheckArLimit();
            
        }
        public void CheckBillIndex() {
            ValidatorUtil.CheckValidateAccount();
            // When repeated bill codes are allowed, every bill code check in this method is
            // skipped.
            if (!UserConfigSetting.BillCodeAllowRepeat) {
                // This skips a draft only when codes are created at time setting "2". Example:
                // draft with "2" gets no code check here, which is the case PassProcessValidation
                // covers.
                if (!ProcessingFeeReduceBillEntity.Draft || !(UserConfigSetting.BillCodeCreateTime == "2")) {
                    // A non-draft is always checked here, and a draft only when repeat alerts are
                    // switched on.
                    if (UserConfigSetting.AlertBillCodeRepeat && ProcessingFeeReduceBillEntity.Draft || !ProcessingFeeReduceBillEntity.Draft) {
                        // IfBillCode selects the confirming variant instead of the plain
                        // duplicate-code check.
                        if (!UserConfigSetting.IfBillCode) {
                            ValidatorUtil.CheckBillCode(ProcessingFeeReduceBillEntity.BillType, ProcessingFeeReduceBillEntity.BillCode,
                                ProcessingFeeReduceBillEntity.BillNumberId);
                        } else {
                            ValidatorUtil.CheckBillCodeWithConfirm(ProcessingFeeReduceBillEntity.BillType, ProcessingFeeReduceBillEntity.BillCode,
                                ProcessingFeeReduceBillEntity.BillNumberId);
                        }
                    } else if (!UserConfigSetting.AlertBillCodeRepeat && ProcessingFeeReduceBillEntity.Draft) {
                        // A draft with repeat alerts off uses the automatic variant.
                        ValidatorUtil.CheckBillCodeWithAuto(ProcessingFeeReduceBillEntity.BillType, ProcessingFeeReduceBillEntity.BillCode,
                                ProcessingFeeReduceBillEntity.BillNumberId);
                    }
                }
            }
            // Account item and CID checks run whatever the bill code settings are.
            ValidatorUtil.CheckAcItems(ProcessingFeeReduceBillEntity.ARAPACID, ProcessingFeeReduceBillEntity.SID);
            ValidatorUtil.CheckCid(ProcessingFeeReduceBillEntity.ARAPACID, ProcessingFeeReduceBillEntity.SID, ProcessingFeeReduceBillEntity.CID);

            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(ProcessingFeeReduceBillEntity.SID, ProcessingFeeReduceBillEntity.IsIni,
               ProcessingFeeReduceBillEntity.BillDate, ProcessingFeeReduceBillEntity.Draft, ProcessingFeeReduceBillEntity.BillType);
            // The opening-bill check is skipped only when ModifyAuditBill is exactly 1.
            if (ProcessingFeeReduceBillEntity.ModifyAuditBill != 1) {
                ValidatorUtil.CheckIsiniBill(ProcessingFeeReduceBillEntity.IsIni, ProcessingFeeReduceBillEntity.SID,
                ProcessingFeeReduceBillEntity.BillNumberId, ProcessingFeeReduceBillEntity.BillType);
            }
            
        }

        public void BeforeSaveIndexValidate() {
            ValidatorUtil.BeforeSaveIndexValidate(ProcessingFeeReduceBillEntity.BillDate, ProcessingFeeReduceBillEntity.BillType, 
                ProcessingFeeReduceBillEntity.SID, ProcessingFeeReduceBillEntity.IsIni);
        }
        /// <summary>
        /// Checks the bill code only when codes are created at setting "2" and repeats are not
        /// allowed, whatever the draft state is.
        /// </summary>
        public void PassProcessValidation() {
            if (UserConfigSetting.BillCodeCreateTime == "2"  && !UserConfigSetting.BillCodeAllowRepeat) {
                ValidatorUtil.CheckBillCodeWithConfirm(ProcessingFeeReduceBillEntity.BillType, ProcessingFeeReduceBillEntity.BillCode,
                    ProcessingFeeReduceBillEntity.BillNumberId);
            }
        }
        private void CheckOutOfPayMoney() {
        }

        private void CheckBuyOrSaleMinDiscount() {
        }

        private void CheckCommonDetails() {
        }

        private void CheckPrice() {
        }

        private void CheckStockQty() {
        }

        private void CheckOrder() {
        }

        private void CheckArLimit() {
        }
    }
}
