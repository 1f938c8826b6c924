/*
 * Carries the replenishment query filters, plus the changejhbhl, jhbhl and rank values that ask
 * the provider to edit one rank's jhbhl in its cached result; Kid and Pid default to empty strings
 * rather than null.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Buy.StockPtypeBuy
{
    [Serializable]
    public class StockPtypeBuyPagaParams : PageBaseParams
    {

        public string InputType { get; set; }
        
        public string Kid { get; set; } = "";
         
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public decimal Jhzq { get; set; }
        public decimal Xsts { get; set; }

        public string Pid { get; set; } = "";
        public string PCID { get; set; }
        public string BrandID { get; set; }

      
        public decimal Jhbhts { get; set; }

        public bool changejhbhl { get; set; }
        public decimal jhbhl { get; set; }
        public string rank { get; set; }
    }
}
