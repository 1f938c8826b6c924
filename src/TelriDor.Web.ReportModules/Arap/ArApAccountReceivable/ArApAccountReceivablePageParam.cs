/*
 * Serializable filter object for the receivable report: ArApAccountReceivableDataProvider.Query
 * turns its fields into procedure parameters, and SetQueryParams copies them from a new instance.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable
{
    [Serializable]
    public class ArApAccountReceivablePageParam: PageBaseParams
    {
        public ArApAccountReceivablePageParam()
        {
            // Every new instance starts with the current session's EID as OperatorId, which a
            // later assignment can overwrite.
            this.OperatorId = SessionManager.EID; 
        }


        public int OperatorId { get; set; }

        public string BId { get; set; }

        public int? Option { get; set; }

        public string Eid { get; set; }

        public string Sid { get; set; }

        public string Did { get; set; }

        public string Cid { get; set; }

        public string ParID { get; set; }

        public int? Unit { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public bool Includepre { get; set; }
    }
}
