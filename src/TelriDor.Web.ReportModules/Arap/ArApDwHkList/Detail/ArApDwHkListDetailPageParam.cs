/*
 * Carries the filters that ArApDwHkListDetailDataProvider passes to Web_QueryMoneyBtypeDetail,
 * which sends null strings as empty strings.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Detail
{
    [Serializable]
    public class ArApDwHkListDetailPageParam : PageBaseParams
    {
        /// <summary>
        /// The operator is taken from the session when the object is created.
        /// </summary>
        public ArApDwHkListDetailPageParam()
        {
            this.OperatorID = TelriDor.Web.SessionManager.EID;
        }

        public int OperatorID { get; set; }

        public string BillTypes { get; set; }

        /// <summary>
        /// When foreign currency is on, a CID of 0 makes the detail provider leave out the
        /// nsum_total footer total.
        /// </summary>
        public int CID { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string EIDS { get; set; }

        public string SIDS { get; set; }

        public int BID { get; set; }

        public string CStartDate { get; set; }

        public string CEndDate { get; set; }
    }
}
