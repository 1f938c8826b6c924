/*
 * Prepares the stock alarm condition input page by reading ntype from the untyped page parameters
 * as text. From it, the code derives the upper, lower and virtual-stock visibility flags and
 * passes on the user's virtual-quantity SQL.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Versions;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning {
    [NeedLogin]
    public class StockAlermConditionInput : Page {
        public override void Initialize() {
            base.Initialize();
            Context["showsx"] = ((pageParams["ntype"].ToString() == "2"));
            Context["showxx"] = ((pageParams["ntype"].ToString() == "3"));
            // The comparisons are done on strings, so only the exact text "2" or "3" counts. The
            // virtual-stock flag also needs the user's isVirtualStock setting.
            Context["showaa"] = (((pageParams["ntype"].ToString() == "3") || (pageParams["ntype"].ToString() == "2")) && UserConfigSetting.isVirtualStock);
            Context["virtualqtysql"] = UserConfigSetting.VirtualQtySQL;
        }
    }
}
