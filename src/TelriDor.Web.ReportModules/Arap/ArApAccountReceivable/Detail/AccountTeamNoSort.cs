/*
 * Declares a page whose Initialize only runs the base Page initialization and puts no data of its
 * own into the context.
 */
using System.Web;


using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable.Detail
{
    public class AccountTeamNoSort : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
        
    }
}
