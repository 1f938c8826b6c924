/*
 * Page that adds nothing to the base Page: Initialize only runs the base setup, and no web methods
 * are defined.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.UIPage.Other;
using JalviTec.ORM;

namespace TelriDor.VelraLia.UIPage.PhotoMain
{
    public class EmployeePhotoReport :Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
