/*
 * Page subclass whose Initialize only runs the base initialization and adds no context values or
 * methods of its own.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor;


namespace TelriDor.Web.ReportModules.Arap.InVoiceKpTjQueryBase
{
    public class InVoiceKpTjQueryBase:Page
    {
        public override void Initialize()
        {
            base.Initialize();  
        }
    }
}
