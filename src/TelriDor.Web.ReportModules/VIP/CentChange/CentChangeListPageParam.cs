/*
 * Holds the query page's filters as strings: a date range, parid, chv-prefixed values, and PID,
 * PCID and BrandID. Only PID has a default, "1"; the others start as null.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.VIP.CentChange
{
    /// <summary>
    /// 积分兑换查询
    /// </summary>
    [Serializable]
    public class CentChangeListPageParam: PageBaseParams
    {
        public string startdate { get; set; }
        public string enddate { get; set; }
        public string parid { get; set; }


        public string chvDID { get; set; }
        public string chvEID { get; set; }
        public string chvBID { get; set; }
        public string chvKID { get; set; }
        public string chvPID { get; set; }
        public string PID { get; set; } = "1";
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string chvSID { get; set; }
    }
}
