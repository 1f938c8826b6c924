using TelriDor.Web.CoreModules.Core.Buy;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Validation
{
    public partial class BuyOrderBillDomainValidator : IBuyOrderBillDomainValidator, IDomainValidator
    {

    }
}
