/*
 * Holds the filters posted by the line report page: a date range, text and id filters as strings,
 * a draft flag sent as @isdraft, and UnitConvert, which starts as "3" unless set.
 */
using System;
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.ReportModules.Stocks.PackAndDismant.Line
{
     [Serializable]
    public class PackAndDismantLinePageParam:PageBaseParams
    {
       public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string PUserCode { get; set; }
        public string PFullName { get; set; }
        public string SID  { get; set; }
        public string PID  { get; set; }
        public string Parid { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string KInID { get; set; }
        public string KOutID { get; set; }
        public string Comment { get; set; }
        public int IncludeDraft { get; set; }
        public string UnitConvert { get; set; } = "3";
    }
}
