/*
 * Holds the filters for the employee sales review query, and the data provider sends each property
 * as one SQL parameter.
 */
using System;
using Galbenia.Web.Script;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.EtypeSaleReview
{
    [Serializable]
    public class EtypeSaleReviewPagaParam : PageBaseParams
    {
        public EtypeSaleReviewPagaParam()
            :base()
        {
            // This is read from the session when the object is created, so each instance carries
            // the operator that was current at construction.
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Bid { get; set; }

        public string Eid { get; set; }

        public string Did { get; set; }

        public int IsAllot { get; set; }

        public string BillType { get; set; }
    }
}
