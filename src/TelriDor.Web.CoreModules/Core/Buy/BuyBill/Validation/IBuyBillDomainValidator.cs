/*
 * Extends IDomainValidator for buy bills with audit checks that each take a BuyBill_LoadBillEntity
 * named outDateBill; ProcessAuditValidation also takes the IsCruxDataModify and IsPreSaveCheck
 * flags that the base ProcessValidation receives.
 */
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;


namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Validation
{
    public interface IBuyBillDomainValidator : IDomainValidator
    {
        void BeforeProcessAuditValidation();
        void ProcessAuditValidation(BuyBill_LoadBillEntity outDateBill, bool IsCruxDataModify, bool IsPreSaveCheck);

        void ValidPassAuditBillIndex(BuyBill_LoadBillEntity outDateBill);

        void ValidPassAuditBillDetails(BuyBill_LoadBillEntity outDateBill);
    }
}
