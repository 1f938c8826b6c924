/*
 * Carries the detail report's filters as string properties that start as null: a start and end
 * date, the chv-prefixed filter values and parid.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.VIP.CentChange
{
    [Serializable]
    public class CentChangeDetailPageParam : PageBaseParams
    {
        public string startdate { get; set; }
        public string enddate { get; set; }
        public string chvDID { get; set; }
        public string chvEID { get; set; }
        public string chvBID { get; set; }
        public string chvKID { get; set; }
        public string chvPID { get; set; }
        public string chvPCID { get; set; }
        public string chvBrandID { get; set; }
        public string chvSID { get; set; }
        public string parid { get; set; }
    }
}
