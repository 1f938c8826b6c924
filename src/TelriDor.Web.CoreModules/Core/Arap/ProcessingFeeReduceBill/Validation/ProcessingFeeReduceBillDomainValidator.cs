/*
 * Runs save-time checks for one processing-fee reduce bill, passing almost every rule to a
 * CommonDomainValidator built from the same database context. ProcessValidation is the main entry.
 * It checks the header first (account, bill-code uniqueness, account items, CID, bill date and
 * initial-bill status), then the detail stage, then the end stage, and last
 * BeforeSaveIndexValidate. PassProcessValidation is a separate entry that only re-checks the bill
 * code, and only when the BillCodeCreateTime setting is "2". Every check reads the entity given to
 * the constructor, so that entity must be filled in before either entry is called.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Validation
{
    public class ProcessingFeeReduceBillDomainValidator : IProcessingFeeReduceBillDomainValidator
    {
        protected TelriDor.DbConnection.IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill under validation. It is set once in the constructor, and every check reads its
        /// fields.
        /// </summary>
        protected ProcessingFeeReduceBillEntity ProcessingFeeReduceBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public ProcessingFeeReduceBillDomainValidator(TelriDor.DbConnection.IDbContext dbContext, ProcessingFeeReduceBillEntity processingFeeReduceBillEntity)
        {
            this.IDbContext = dbContext;
            this.ProcessingFeeReduceBillEntity = processingFeeReduceBillEntity;
            // The shared helper is built from the same dbContext this validator receives.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Stages run in a fixed order: header, details, end, then the pre-save index check. The
        /// detail stage gets false as its second argument and the end stage gets true for both
        /// arguments, rather than the caller's IsPreSaveCheck.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //  检查单据头
            this.CheckBillIndex(IsCruxDataModify);
            //  检查明细
            this.CheckBillDetails(IsCruxDataModify, false);
            //  检查单据尾
            this.CheckBillEnd(true, true);

            this.BeforeSaveIndexValidate();
        }

        /// <summary>
        /// Runs the detail checks in this order: minimum discount, common details, price, stock
        /// quantity, then order. Neither flag is passed on to them.
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckBuyOrSaleMinDiscount();
            this.CheckCommonDetails();
            this.CheckPrice();
            this.CheckStockQty();
            this.CheckOrder();
        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The end stage gives the shared preference-money check both PreferenceMoney and
            // NPreferenceMoney together with Maker. The pay-money and AR-limit checks then follow.
            this.ValidatorUtil.CheckPreferenceMoney(this.ProcessingFeeReduceBillEntity.PreferenceMoney, this.ProcessingFeeReduceBillEntity.NPreferenceMoney, this.ProcessingFeeReduceBillEntity.Maker);
            this.CheckOutOfPayMoney();
            this.CheckArLimit();
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {
            this.ValidatorUtil.CheckValidateAccount();
            // Bill-code checks are skipped entirely when repeats are allowed, or when the bill is
            // a draft and BillCodeCreateTime is "2". Example: AllowRepeat false, Draft true and
            // CreateTime "1" enters the block, while the same bill with CreateTime "2" skips it.
            if (!UserConfigSetting.BillCodeAllowRepeat && !
                (this.ProcessingFeeReduceBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // A non-draft bill, or a draft with AlertBillCodeRepeat on, gets the plain or the
                // confirming check, chosen by IfBillCode. The else branch is reached only by
                // drafts with AlertBillCodeRepeat off, and these get the auto variant. Trace:
                // Draft false and IfBillCode true leads to CheckBillCodeWithConfirm.
                if ((UserConfigSetting.AlertBillCodeRepeat && this.ProcessingFeeReduceBillEntity.Draft) || (!this.ProcessingFeeReduceBillEntity.Draft))
                {
                    if (!UserConfigSetting.IfBillCode)
                        this.ValidatorUtil.CheckBillCode(this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.BillCode,
                            this.ProcessingFeeReduceBillEntity.BillNumberId);
                    else
                        this.ValidatorUtil.CheckBillCodeWithConfirm(this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.BillCode,
                            this.ProcessingFeeReduceBillEntity.BillNumberId);
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && this.ProcessingFeeReduceBillEntity.Draft)
                    this.ValidatorUtil.CheckBillCodeWithAuto(this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.BillCode,
                        this.ProcessingFeeReduceBillEntity.BillNumberId);
            }
            // These checks run whatever the bill-code settings are. CheckCid is given ARAPACID and
            // SID together with CID.
            this.ValidatorUtil.CheckAcItems(this.ProcessingFeeReduceBillEntity.ARAPACID, this.ProcessingFeeReduceBillEntity.SID);
            this.ValidatorUtil.CheckCid(this.ProcessingFeeReduceBillEntity.ARAPACID, this.ProcessingFeeReduceBillEntity.SID, this.ProcessingFeeReduceBillEntity.CID);
            this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.ProcessingFeeReduceBillEntity.SID, this.ProcessingFeeReduceBillEntity.IsIni, this.ProcessingFeeReduceBillEntity.BillDate,
                this.ProcessingFeeReduceBillEntity.Draft, this.ProcessingFeeReduceBillEntity.BillType, 0);
            // The initial-bill check is skipped only when ModifyAuditBill is exactly 1. Any other
            // value, including 0, runs it.
            if (this.ProcessingFeeReduceBillEntity.ModifyAuditBill != 1)
            {
                this.ValidatorUtil.CheckIsiniBill(this.ProcessingFeeReduceBillEntity.IsIni, this.ProcessingFeeReduceBillEntity.SID,
                    this.ProcessingFeeReduceBillEntity.BillNumberId, this.ProcessingFeeReduceBillEntity.BillType);
            }
        }

        public void BeforeSaveIndexValidate()
        {
            // Hands the header date, type, SID and IsIni to the shared pre-save check, with a
            // fixed last argument of -999.
            this.ValidatorUtil.BeforeSaveIndexValidate(this.ProcessingFeeReduceBillEntity.BillDate, this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.SID, this.ProcessingFeeReduceBillEntity.IsIni, -999);
        }

        public void PassProcessValidation()
        {
            // Acts only when BillCodeCreateTime is "2" and repeats are not allowed. For drafts,
            // CheckBillIndex skips the bill code in exactly this case, so here it is checked with
            // the confirming variant.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                if (!UserConfigSetting.BillCodeAllowRepeat)
                {
                    this.ValidatorUtil.CheckBillCodeWithConfirm(this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.BillCode,
                    this.ProcessingFeeReduceBillEntity.BillNumberId);
                }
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
