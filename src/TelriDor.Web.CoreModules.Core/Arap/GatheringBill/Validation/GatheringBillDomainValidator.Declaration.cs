using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Bis.Arap.GatheringBill.Validation;
using TelriDor.Web.CoreModules.Bis.Arap.GatheringBill.Validation.DeservedPayment;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Logger;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation
{
    /// <summary>
    /// 应收
    /// </summary>
    public partial class GatheringBillDomainValidator : IGatheringBillDomainValidator
    {
    }
}
