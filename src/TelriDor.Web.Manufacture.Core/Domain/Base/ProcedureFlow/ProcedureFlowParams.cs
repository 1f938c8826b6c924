/*
 * Serializable filter fields for the procedure flow providers. The list provider sends most of
 * them to Web_QueryProcedureFlow, and the detail provider reads only procedureflowid.
 */
using System;
 
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.Manufacture.Core.Domain.Base.ProcedureFlow
{
    [Serializable()]
    public class ProcedureFlowParams : PageBaseParams
    {
        public int Type { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public string ptypeids { get; set; }
        public string maker { get; set; }
        public string comment { get; set; }
        public int ifaudit { get; set; } = -1;
        /// <summary>
        /// Used by ProcedureFlowDetailDataProvider to select the flow; ProcedureFlowDataProvider
        /// does not send it.
        /// </summary>
        public int procedureflowid { get; set; } 
        public int proceduretype { get; set; } = -1;
        public int Deleted { get; set; }
    }
 }
