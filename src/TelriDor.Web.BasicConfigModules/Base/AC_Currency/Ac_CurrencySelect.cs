/*
 * A page that requires login and does no setup beyond base initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base.AC_Currency
{
    /// <summary>
    /// 货币选择窗口
    /// </summary>
    [NeedLogin]
    public class Ac_CurrencySelect : Page
    {
        public override void Initialize()
        {
            base.Initialize();

        }
    }
}
