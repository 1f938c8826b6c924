/*
 * Blank page for editing a points rule; it only runs the base page initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.VipModules.UI.VipCardPointSetting
{
    public class VipCardPointRuleEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
