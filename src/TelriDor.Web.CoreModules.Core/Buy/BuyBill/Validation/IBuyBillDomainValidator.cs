/*
 * Adds four audit checks to IDomainValidator. Three of them take a BuyBill_LoadBillEntity, which
 * is why the BuyBill domain namespace is imported, and the fourth takes no argument.
 */
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Validation
{
    public interface IBuyBillDomainValidator : IDomainValidator
    {
        void BeforeProcessAuditValidation();

        void ProcessAuditValidation(BuyBill_LoadBillEntity outDateBill);

        void ValidPassAuditBillIndex(BuyBill_LoadBillEntity outDateBill);

        void ValidPassAuditBillDetails(BuyBill_LoadBillEntity outDateBill);
  }
}
