/*
 * Serializable parameters shared by the reconciliation page and its data provider. NType "0" marks
 * the sales variant, and the string filters are passed to the stored procedure as given.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.BillDzQuery
{
    [Serializable]
    public class BillDzQueryPageParam : PageBaseParams
    {
        /// <summary>
        /// Each new instance takes the operator ID from the current session EID, so callers need
        /// not set it.
        /// </summary>
        public BillDzQueryPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public string NType { get; set; }

        /// <summary>
        /// 往来单位分类
        /// </summary>
        public string SID { get; set; }


        public int OperatorId { get; set; }



        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Bid { get; set; }

        public string Eid { get; set; }

        public string Did { get; set; }

        public int Cid { get; set; }

        public string Jsfs { get; set; }

        public string Jszt { get; set; }

        public int IncludeQc { get; set; }

        public bool IsSalePage { get; set; }

        public string BillType { get; set; }
    }

}
