/*
 * Serializable filter object for the foreign currency detail page. It has the same filters as the
 * receivable parameters, minus ParID and plus List, UserCode and FullName, and its constructor
 * seeds OperatorId from the session.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable
{
    [Serializable]
    public class ForeignCurrencyDetailPageParam: PageBaseParams
    {
        public ForeignCurrencyDetailPageParam()
        {
            this.OperatorId = SessionManager.EID; 
        }


        public int OperatorId { get; set; }

        public string BId { get; set; }

        public int? Option { get; set; }

        public string Eid { get; set; }

        public string Sid { get; set; }

        public string Did { get; set; }

        public string Cid { get; set; }

        public int? Unit { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public bool Includepre { get; set; }

        public int? List { get; set; }

        /// <summary>
        /// UserCode and FullName only feed the page context in ForeignCurrencyDetail; the provider
        /// never sends them to the procedure.
        /// </summary>
        public string UserCode { get; set; }

        public string FullName { get; set; }
    }
}
