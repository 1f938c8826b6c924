/*
 * Runs the base page initialization only. No data or web methods are added.
 */
using Galbenia.Web.Script;

namespace TelriDor.VelraLia.UIPage.PhotoMain
{
    /// <summary>
    /// 照片类型统计表页面控制器
    /// </summary>
    public class PhotoTypeReport : Page
    {
        public override void Initialize()
        {
            base.Initialize();
           
        }
    }
}
