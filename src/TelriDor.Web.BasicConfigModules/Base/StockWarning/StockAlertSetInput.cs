/*
 * Passes the whole page parameter set to the stock alert input view as a single hash object under
 * the key "obj", so the view reads every field itself.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Versions;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning {
    [NeedLogin]
    public class StockAlertSetInput : Page {
        public override void Initialize() {
            base.Initialize();
            // The cast assumes pageParams can be cast to IHashObject. Nothing is filtered or
            // renamed.
            Context["obj"] = (IHashObject)pageParams;
        }
        
    }
}
