/*
 * Builds the display data for the fixed-asset change result page. Initialize runs the base setup
 * first, then copies the page parameters into one HashObject and publishes it to the view as
 * Context["data"]. The two totals are turned into ready-made label strings with amounts rounded to
 * two decimal places.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.SysManage
{
    public class AssetsChangeResult : ParamsPagerController<AssetsChangeResultPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            var data = new HashObject();
            data["sfullname"] = pageParams.sfullname;
            data["itemtotal"] = "项目-固定资产合计=" + decimal.Round(pageParams.itemtotal, 2);
            // The difference is rounded from the unrounded amounts, so it can disagree with the
            // two parts shown. For example, 1.006 and 0.004 display as "1.01-0.00=1.00", because
            // 1.002 rounds to 1.00.
            data["atype"] = "固定资产总净值科目余额=" + decimal.Round(pageParams.atypetotal, 2) + "-" + decimal.Round(pageParams.depatypetotal, 2) + "=" + decimal.Round(pageParams.atypetotal - pageParams.depatypetotal, 2);
            data["table"] = pageParams.table;
            data["table1"] = pageParams.table1;
            Context["data"] = data;
        }
    }
    [Serializable]
    public class AssetsChangeResultPageParam : PageBaseParams
    {
        public string sfullname { get; set; }
        public decimal itemtotal { get; set; }
        public decimal atypetotal { get; set; }
        public decimal depatypetotal { get; set; }
        public object table { get; set; }
        public object table1 { get; set; }
    }
}
