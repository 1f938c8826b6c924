/*
 * A page controller typed to SearchOrderBillPageParam whose Initialize only runs the base
 * initialization and adds nothing to the page context.
 */
using Galbenia.Common;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill
{
    public class EditComment : ParamsPagerController<SearchOrderBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            
        }
    }
}
