/*
 * Checks a pay-add bill before it is saved by running header, detail and closing checks in
 * sequence, most of them handed to a CommonDomainValidator built on the same database context. The
 * bill entity and the context are fixed in the constructor and shared by every check, so one
 * instance validates one bill. ProcessValidation is the full pass. PassProcessValidation is a
 * separate, narrower pass that re-checks only the bill code under one setting.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Validation
{
    public class PayAddBillDomainValidator : IPayAddBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected PayAddBillEntity PayAddBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }
        public PayAddBillDomainValidator(IDbContext dbContext, PayAddBillEntity payAddBillEntity)
        {
            IDbContext = dbContext;
            PayAddBillEntity = payAddBillEntity;
            // The helper is given the same context passed in here, so its lookups use the same
            // database access as this validator.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        
        /// <summary>
        /// Header checks run first, then detail and closing checks, and the date and index check
        /// runs last.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);

            CheckBillDetails(IsCruxDataModify, false);

            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckPrice();
            CheckStockQty();
            CheckOrder();
        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Both preference amounts and the maker are handed to the shared check together.
            ValidatorUtil.CheckPreferenceMoney(PayAddBillEntity.PreferenceMoney, PayAddBillEntity.NPreferenceMoney, PayAddBillEntity.Maker);
            CheckOutOfPayMoney();
            CheckArLimit();
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {
            ValidatorUtil.CheckValidateAccount();

            // Duplicate bill-code checking is skipped altogether in two cases: when codes may
            // repeat, or when the bill is a draft and BillCodeCreateTime is "2".
            if (!UserConfigSetting.BillCodeAllowRepeat && !(PayAddBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // && binds tighter than ||, so this reads (AlertBillCodeRepeat && Draft) ||
                // !Draft. Every non-draft bill gets the strict or confirm check, and drafts get it
                // only when repeat alerts are on.
                if (UserConfigSetting.AlertBillCodeRepeat && PayAddBillEntity.Draft || !PayAddBillEntity.Draft)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(PayAddBillEntity.BillType, PayAddBillEntity.BillCode, PayAddBillEntity.BillNumberId);
                    }
                    else
                    {
                        // IfBillCode switches from the strict check to the variant that asks for
                        // confirmation.
                        ValidatorUtil.CheckBillCodeWithConfirm(PayAddBillEntity.BillType, PayAddBillEntity.BillCode, PayAddBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && PayAddBillEntity.Draft)//不强制验证，单据可能重复
                {
                    // Only drafts with repeat alerts off reach this branch, and they get the
                    // automatic variant.
                    ValidatorUtil.CheckBillCodeWithAuto(PayAddBillEntity.BillType, PayAddBillEntity.BillCode, PayAddBillEntity.BillNumberId);
                }
            }

            ValidatorUtil.CheckAcItems(PayAddBillEntity.ARAPACID, PayAddBillEntity.SID);
            ValidatorUtil.CheckCid(PayAddBillEntity.ARAPACID, PayAddBillEntity.SID, PayAddBillEntity.CID);

            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(PayAddBillEntity.SID, PayAddBillEntity.IsIni, PayAddBillEntity.BillDate, PayAddBillEntity.Draft, PayAddBillEntity.BillType, 0);

            // A bill whose ModifyAuditBill is 1 skips the opening-bill check.
            if (PayAddBillEntity.ModifyAuditBill != 1)
            {
                ValidatorUtil.CheckIsiniBill(PayAddBillEntity.IsIni, PayAddBillEntity.SID, PayAddBillEntity.BillNumberId, PayAddBillEntity.BillType);
            }            
        }

        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(PayAddBillEntity.BillDate, PayAddBillEntity.BillType, 
                PayAddBillEntity.SID, PayAddBillEntity.IsIni, -999);           
        }
        public void PassProcessValidation()
        {
            // Covers the case that CheckBillIndex skips. A draft saved while BillCodeCreateTime is
            // "2" gets no code check there, and its code is confirmed here when this pass runs,
            // provided repeats are not allowed.
            if(UserConfigSetting.BillCodeCreateTime=="2" && !UserConfigSetting.BillCodeAllowRepeat)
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
