/*
 * Page with no behaviour of its own; Initialize only runs the base Page setup.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation.MRPConfig
{
    public class RoundUp : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
