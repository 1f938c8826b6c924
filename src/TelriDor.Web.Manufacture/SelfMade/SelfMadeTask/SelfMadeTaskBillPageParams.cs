/*
 * Page parameters for the task bill page, adding nothing to BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTask
{
    public class SelfMadeTaskBillPageParams : BillPageBaseParams
    {
    }
}
