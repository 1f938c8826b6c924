/*
 * Holds the filter values for the finished-goods cost pages. Most filters come as an ID plus a
 * display name, and both default to an empty string. SelfMadeReceiveCostLineDataProvider.Query
 * sends only the ID side, the dates, Parid, IsDraft, Explain and Comment to the procedure.
 * StartDate, EndDate, Parid, PCFullName and BrandName default to null. A null or empty Parid makes
 * the data provider use its own fallback value.
 */
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeReceiveCost
{
    using TelriDor.Web.Core.Pages;
    using System;

    [Serializable]
    public class SelfMadeReceiveCostLinePageParams : PageBaseParams
    {

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Parid { get; set; }

        public int IsDraft { get; set; }


        public string PID { get; set; } = "";

        public string PFullName { get; set; } = "";

        public string Pcid { get; set; } = "";

        public string PCFullName { get; set; }

        public string BrandID { get; set; } = "";

        public string BrandName { get; set; }


        public string KID { get; set; } = "";
        public string KFullName { get; set; } = "";

        public string WID { get; set; } = "";
        public string WFullName { get; set; } = "";

        public string DID { get; set; } = "";
        public string DFullName { get; set; } = "";

        public string EID { get; set; } = "";
        public string EFullName { get; set; } = "";

        public string Explain { get; set; } = "";

        public string Comment { get; set; } = "";
    }
}
