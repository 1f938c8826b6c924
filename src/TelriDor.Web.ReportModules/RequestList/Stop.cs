/*
 * A page with no behaviour of its own: Initialize only calls the base Page setup and adds nothing
 * to Context, so the page has no data or web methods of its own.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.ReportModules.RequestComparePrice;
using TelriDor.Web.ReportModules.RequestList;
using System.Drawing.Imaging;
using System.Web;

namespace TelriDor.Web.ReportModules.RequestList
{
    public class Stop : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
