/*
 * Builds the page data for a percentage rule setting. A hash holding four flags, r1 to r4, of
 * which Model turns on at most one, plus Percents, goes into Context as pds. SaleFlag picks the
 * column label.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Sale.SaleCxZxCx
{
    public class SaleCxZxJsConfig : ParamsPagerController<SaleCxZxJsConfigPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject ph = new HashObject();
            ph["r1"] = false;
            ph["r2"] = false;
            ph["r3"] = false;
            ph["r4"] = false;
            // Model "1" to "4" sets the matching flag; any other value, including null, leaves all
            // four false.
            switch (this.pageParams.Model)
            {
                case "1":
                    ph["r1"] = true;
                    break;
                case "2":
                    ph["r2"] = true;
                    break;
                case "3":
                    ph["r3"] = true;
                    break;
                case "4":
                    ph["r4"] = true;
                    break;
            }

            ph["percents"] = this.pageParams.Percents;
            this.Context["pds"] = ph;
            // Only a SaleFlag of "1" selects the first label; any other value gets the second.
            this.Context["colname"] = this.pageParams.SaleFlag == "1" ? "畅销标准百分比>=" : "滞销标准百分比<";
        }
    }

    [Serializable]
    public class SaleCxZxJsConfigPageParams : PageBaseParams
    {
        public decimal Percents { get; set; }

        public string SaleFlag { get; set; }

        public string Model { get; set; }

    }
}
