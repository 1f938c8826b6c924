/*
 * Defines the visit report page, which adds nothing to the base Page and only runs its standard
 * initialization.
 */
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.VelraLia.UIPage.LegWorkMain
{
    /// <summary>
    /// 外勤巡店拜访报表.
    /// </summary>
    public class LegWorkVisitReport : Page
    {

        public override void Initialize()
        {
            base.Initialize();
        }

    
      
    }
}
