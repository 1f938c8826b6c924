/*
 * Runs only the base page initialization and puts nothing in the page context.
 */
using Galbenia.Web.Script;

namespace TelriDor.VelraLia.UIPage.PhotoMain
{
    /// <summary>
    /// 照片日报表页面控制器
    /// </summary>
    public class PhotoDayReport : Page
    {
        public override void Initialize()
        {
            base.Initialize();
           
        }
    }
}
