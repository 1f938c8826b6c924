/*
 * Declares three generation calls of the self-made task service, each taking its parameters and
 * returning a list of GenBillOutputPro; the material and material-back calls take the same
 * parameter type.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    public partial interface ISelfMadeTaskAppService
    {
        List<GenBillOutputPro> GenerateSelfMadePQSendBill(SelfMadeTaskToSelfMadePQSendParams buyOrderToBuyPQSendParams);
        List<GenBillOutputPro> GenerateSelfMadeMaterialBill(SelfMadeTaskToSelfMadeMaterialParams toBillParams);
        List<GenBillOutputPro> GenerateSelfMadeMaterialBackBill(SelfMadeTaskToSelfMadeMaterialParams toBillParams);
    }
}
