using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.FormReport.Helpers;
using TelriDor.Web.CommonModules.FormReport.WebUtilities;
using TelriDor.Web.CoreModules.Application.ViewModels;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.UIPage.Other;
using JalviTec.ORM;

namespace TelriDor.VelraLia.UIPage.PhotoMain
{
    /// <summary>
    /// Placeholder page with nothing beyond base initialization.
    /// </summary>
    public class EmployeePhotoReport :Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
