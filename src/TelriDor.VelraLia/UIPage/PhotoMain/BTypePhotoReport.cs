/*
 * Report page whose Initialize only runs the base Page's setup, so it puts nothing into Context
 * and defines no web methods.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.UIPage.Other;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JalviTec.ORM;

namespace TelriDor.VelraLia.UIPage.PhotoMain
{
    public class BTypePhotoReport: Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
