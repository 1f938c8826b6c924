/*
 * Holds the report's filter values, which the data provider copies one by one into stored
 * procedure parameters; the four text filters default to empty strings, while both dates default
 * to null.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Sale.NewArrivalSaleAnalysis
{
    [Serializable]
    public class NewArrivalSaleAnalysisPageParams : PageBaseParams
    {
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Pcid { get; set; } = "";

        public string Pid { get; set; } = "";
        
        public string Billtype { get; set; } = "";
        
        public string Brandid { get; set; } = "";
        
        public int IsShowStop { get; set; }
        
        public int CalculateExpense { get; set; }

    }
}
