/*
 * Opens a page for logged-in users with a default date range in "yyyy-MM-dd" form, from the first
 * day of the current month to today, both put into Context.
 */
using TelriDor.Versions;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using System;
using Galbenia.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning {
    [NeedLogin]
    public class StockPtypeAnsiInput: Page {
        public override void Initialize() {
            base.Initialize();
            DateTime now = DateTime.Now;
            // Uses year and month from the same now value, with day fixed at 1, so the start is
            // always the first of the current month.
            Context["startdate"] = new DateTime(now.Year, now.Month, 1).ToString("yyyy-MM-dd");
            Context["enddate"] = DateTime.Now.ToString("yyyy-MM-dd");
         
        }
    }
}
