/*
 * Checks a gathering bill entity for saving by handing each rule to a CommonDomainValidator that
 * shares the caller's DbContext. ProcessValidation runs four stages in order: header, details,
 * totals and a final pre-save check. The header stage chooses how to check the bill code from
 * UserConfigSetting flags and the bill's Draft state. PassProcessValidation covers the bill-code
 * check that the header stage skips for drafts under one configuration.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation
{
    public partial class GatheringBillDomainValidator : IGatheringBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }
        protected GatheringBillEntity GatheringBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// The helper validator gets the same DbContext, so its lookups use the caller's
        /// connection.
        /// </summary>
        public GatheringBillDomainValidator(DbContext dbContext, GatheringBillEntity gatheringBillEntity)
        {
            this.DbContext = dbContext;
            this.GatheringBillEntity = gatheringBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        public void ProcessValidation()
        {
            this.CheckBillIndex();
            this.CheckBillDetails();
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
        }
        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount();
            // Bill codes are checked for uniqueness only when repeated codes are not allowed.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                if (GatheringBillEntity.Draft
                    && UserConfigSetting.BillCodeCreateTime == "2")
                {
                    //单据自动保存时不检查单据号
                }
                else
                {

                    // && binds tighter than ||. The test passes for every non-draft bill, and for
                    // drafts only when repeat alerts are on. For example, Draft true with
                    // AlertBillCodeRepeat false fails here and reaches the automatic check below.
                    if ((UserConfigSetting.AlertBillCodeRepeat) && GatheringBillEntity.Draft || !GatheringBillEntity.Draft)
                    {
                        // When IfBillCode is false, the plain code check runs. When it is true,
                        // the confirm variant runs instead.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            this.ValidatorUtil.CheckBillCode(this.GatheringBillEntity.BillType, this.GatheringBillEntity.BillCode, this.GatheringBillEntity.BillNumberId);
                        }
                        else
                        {
                            this.ValidatorUtil.CheckBillCodeWithConfirm(this.GatheringBillEntity.BillType, this.GatheringBillEntity.BillCode, this.GatheringBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && GatheringBillEntity.Draft)
                    {

                        this.ValidatorUtil.CheckBillCodeWithAuto(this.GatheringBillEntity.BillType, this.GatheringBillEntity.BillCode, this.GatheringBillEntity.BillNumberId);

                    }
                }

            }
            // These checks run for every bill, whatever the bill-code settings are.
            this.ValidatorUtil.CheckAcItems(this.GatheringBillEntity.ARAPACID, this.GatheringBillEntity.SID);
            this.ValidatorUtil.CheckCid(this.GatheringBillEntity.ARAPACID, this.GatheringBillEntity.SID, this.GatheringBillEntity.CID);
            // The bill's Draft flag is passed here, so draft and final saves can be told apart.
            this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.GatheringBillEntity.SID, this.GatheringBillEntity.IsIni, this.GatheringBillEntity.BillDate, this.GatheringBillEntity.Draft, this.GatheringBillEntity.BillType, 0);
            this.ValidatorUtil.CheckIsiniBill(this.GatheringBillEntity.IsIni, this.GatheringBillEntity.SID, this.GatheringBillEntity.BillNumberId, this.GatheringBillEntity.BillType);
        }

        #region 子

        public void CheckBillDetails()
        {
            this.CheckGatheringBillBalance();
            this.CheckRelevanceBill();
        }
        #endregion

        #region 收支合计

        public void CheckBillEnd()
        {
            this.ValidatorUtil.CheckPreferenceMoney(this.GatheringBillEntity.PreferenceMoney, this.GatheringBillEntity.NPreferenceMoney, this.GatheringBillEntity.Maker);
            this.ValidatorUtil.CheckRate(this.GatheringBillEntity.Rate, this.GatheringBillEntity.TotalMoney, this.GatheringBillEntity.NTotalMoney, this.GatheringBillEntity.TotalMoney, this.GatheringBillEntity.NTotalMoney);
        }
        #endregion

        public void BeforeSaveIndexValidate()
        {
            this.ValidatorUtil.BeforeSaveIndexValidate(this.GatheringBillEntity.BillDate, this.GatheringBillEntity.BillType, this.GatheringBillEntity.SID, this.GatheringBillEntity.IsIni, -999);
        }

        public void PassProcessValidation()
        {
            // This is the same configuration under which CheckBillIndex skips the code check for
            // drafts. It makes up for that skip by running the confirm check before the bill
            // passes.
            if (UserConfigSetting.BillCodeCreateTime == "2"
                && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(GatheringBillEntity.BillType, GatheringBillEntity.BillCode, GatheringBillEntity.BillNumberId);
            }
        }
    }
}
