/*
 * Shows a sales bill's profit summary. The controller copies the bill code, receivable total, cost
 * total and profit from the page parameters into the page context exactly as received, so nothing
 * is calculated or checked here.
 */
namespace TelriDor.Web.CommonModules.BillHelper
{
    using Galbenia;
    using Galbenia.Web.Script;
    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Models;
    using System;
    using System.Web;

    /// <summary>
    /// BillProfit 的摘要说明
    /// 销售单据利润
    /// </summary>
    public class BillProfit : ParamsPagerController<BillProfitParams>
    {

        public override void Initialize()
        {
            base.Initialize();

            base.Context["billcode"] = this.pageParams.billcode;

            base.Context["artotal"] = this.pageParams.artotal;

            base.Context["costTotal"] = this.pageParams.costTotal;

            base.Context["profit"] = this.pageParams.profit;
        }
    }

    [Serializable]
    public class BillProfitParams : PageBaseParams
    {
        /// <summary>
        /// All four values are strings, so any number formatting is whatever the caller supplied.
        /// </summary>
        public string billcode { get; set; }

        public string artotal { get; set; }

        public string costTotal { get; set; }

        public string profit { get; set; }

    }
}
