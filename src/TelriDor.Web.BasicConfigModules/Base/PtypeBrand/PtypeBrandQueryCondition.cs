/*
 * Query-condition page that publishes DigitConfigSetting.GetRountDigit for DigitType.Discount as
 * Context["Ddiscount"].
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand
{
    public class PtypeBrandQueryCondition : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Ddiscount"] = DigitConfigSetting.GetRountDigit(DigitType.Discount);
        }
    }
}
