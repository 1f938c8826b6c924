/*
 * Carries the loss bill page's parameters, including the BillNumberId the validator reads.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Stocks.LoseBill
{
    public class LoseBillPageParams : BillPageBaseParams
    {
        public LoseBillPageParams()
        {
        }
    }
}
