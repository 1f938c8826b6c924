/*
 * Shows a zip pictures tip page, passing only the Name page parameter into Context.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.BasicConfigModules.Base.Picture
{
    public class ZipPicturesTip : ParamsPagerController<PictureManagementPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Name"] = pageParams.Name;
        }
    }
}
