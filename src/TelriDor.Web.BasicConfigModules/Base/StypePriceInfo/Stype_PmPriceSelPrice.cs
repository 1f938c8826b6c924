/*
 * Declares a login-required page controller that adds nothing to the base setup. Its context holds
 * only what PageController.Initialize puts there.
 */
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Application.Dto.StypePriceInfo;
using TelriDor.Web.BasicConfigModules.Application.Services.StypePriceInfo;
using TelriDor.Web.BasicConfigModules.Base.Stype.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Stype.Services;
using TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.PageRefrences;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base.StypePriceInfo
{
    [NeedLogin]
    public class Stype_PmPriceSelPrice : PageController
    {
        /// <summary>
        /// Overrides without extra work, so any page data must come from the base class or from
        /// later client calls.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

       
    }
}
