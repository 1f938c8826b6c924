/*
 * A page that requires login and whose Initialize only runs the base initialization, adding no
 * context values or ajax methods of its own.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.StockWarning;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;

using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning
{
    [NeedLogin]
    public class SotckAlarmSetByStockInput : Page
    {
        public override void Initialize()
        {
            base.Initialize();

        }
    }
}
