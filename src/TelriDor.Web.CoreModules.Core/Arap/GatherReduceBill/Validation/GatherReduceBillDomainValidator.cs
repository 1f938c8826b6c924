/*
 * Runs the pre-save checks for a gather-reduce bill held in the entity given to the constructor,
 * mostly by passing its fields to a CommonDomainValidator built on the same DbContext.
 * ProcessValidation is the main entry point. It calls the header, detail, end and pre-save index
 * groups in that fixed order, so an exception thrown in an earlier group stops the later ones from
 * running. PassProcessValidation is a separate entry point that repeats the bill-code check with
 * confirmation for the draft case the header step skips. Flags in UserConfigSetting decide which
 * bill-code check runs.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Validation
{
    public class GatherReduceBillDomainValidator : IGatherReduceBillDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected GatherReduceBillEntity GatherReduceBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public GatherReduceBillDomainValidator(DbContext dbContext, GatherReduceBillEntity gatherReduceBillEntity)
        {
            DbContext = dbContext;
            GatherReduceBillEntity = gatherReduceBillEntity;
            // The shared validator is built from the same DbContext this class holds, so all of
            // its lookups go through that context.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        public void ProcessValidation()
        {
            this.CheckBillIndex();

            this.CheckBillDetails();

            this.CheckBillEnd();

            this.BeforeSaveIndexValidate();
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
            ValidatorUtil.CheckPreferenceMoney(GatherReduceBillEntity.PreferenceMoney, GatherReduceBillEntity.NPreferenceMoney, GatherReduceBillEntity.Maker);
            this.CheckOutOfPayMoney();
            this.CheckArLimit();
        }

        public void CheckBillIndex()
        {
             ValidatorUtil.CheckValidateAccount();

             // The bill-code checks run only when repeated codes are not allowed; with
             // BillCodeAllowRepeat true, this whole block is skipped.
             if (!TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
             {
                 // A draft is exempt from these checks when BillCodeCreateTime is "2";
                 // PassProcessValidation checks that case later.
                 if (!(GatherReduceBillEntity.Draft && TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2"))
                 {
                     // Because && binds before ||, this reads (AlertBillCodeRepeat && Draft) ||
                     // !Draft: every non-draft enters, and a draft enters only when the alert is
                     // on. For example, with Draft false and any alert value, IfBillCode then
                     // chooses CheckBillCode when it is false or CheckBillCodeWithConfirm when it
                     // is true.
                     if (TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && GatherReduceBillEntity.Draft || !GatherReduceBillEntity.Draft)
                     {
                         if (!TelriDor.Web.Config.UserConfigSetting.IfBillCode)
                         {
                             ValidatorUtil.CheckBillCode(GatherReduceBillEntity.BillType, GatherReduceBillEntity.BillCode, GatherReduceBillEntity.BillNumberId);
                         }
                         else
                         {
                             ValidatorUtil.CheckBillCodeWithConfirm(GatherReduceBillEntity.BillType, GatherReduceBillEntity.BillCode, GatherReduceBillEntity.BillNumberId);
                         }
                     }
                     else if (!TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && GatherReduceBillEntity.Draft)
                     {
                         // This branch is reached only for a draft with AlertBillCodeRepeat off,
                         // the one combination the condition above leaves out.
                         ValidatorUtil.CheckBillCodeWithAuto(GatherReduceBillEntity.BillType, GatherReduceBillEntity.BillCode, GatherReduceBillEntity.BillNumberId);
                     }
                 }
             }

             ValidatorUtil.CheckAcItems(GatherReduceBillEntity.ARAPACID, GatherReduceBillEntity.SID);

             ValidatorUtil.CheckCid(GatherReduceBillEntity.ARAPACID, GatherReduceBillEntity.SID, GatherReduceBillEntity.CID);

             this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(GatherReduceBillEntity.SID, GatherReduceBillEntity.IsIni,
                GatherReduceBillEntity.BillDate, GatherReduceBillEntity.Draft, GatherReduceBillEntity.BillType, 0);

            // CheckIsiniBill is skipped only when ModifyAuditBill is exactly 1; any other value,
            // including 0, runs it.
            if (GatherReduceBillEntity.ModifyAuditBill != 1)
            {
                ValidatorUtil.CheckIsiniBill(GatherReduceBillEntity.IsIni, GatherReduceBillEntity.SID, GatherReduceBillEntity.BillNumberId, GatherReduceBillEntity.BillType);
            }
        }

        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(GatherReduceBillEntity.BillDate, GatherReduceBillEntity.BillType, GatherReduceBillEntity.SID, GatherReduceBillEntity.IsIni, -999);
        }

        public void PassProcessValidation()
        {
             // This check ignores Draft, so a draft that the header step skipped because
             // BillCodeCreateTime is "2" is still checked here when repeats are disallowed; any
             // other combination of settings does nothing.
             if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2" && !TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
             {
                  ValidatorUtil.CheckBillCodeWithConfirm(GatherReduceBillEntity.BillType, GatherReduceBillEntity.BillCode, GatherReduceBillEntity.BillNumberId);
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
