/*
 * Page parameters for the self-made loss bill, with nothing added to BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeLoss
{
    public class SelfMadeLossBillPageParams : BillPageBaseParams
    {

    }
}
