/*
 * Page whose Initialize only runs the base initialization, so it adds no values to its context.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Models;


namespace TelriDor.Web.ReportModules.Order.SaleOrderToBuy
{
    public class SaleOrderToBuyGenerateBillTip : Galbenia.Web.Script.Page
    {

        public override void Initialize()
        {

            base.Initialize();

        }

    }
}
