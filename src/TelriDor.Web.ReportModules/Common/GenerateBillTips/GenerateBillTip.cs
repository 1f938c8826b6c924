/*
 * A page whose Initialize runs only the base Page initialization and adds no context values or
 * queries of its own.
 */
using TelriDor.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Common.GenerateBillTips
{
    public class GenerateBillTip:Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
