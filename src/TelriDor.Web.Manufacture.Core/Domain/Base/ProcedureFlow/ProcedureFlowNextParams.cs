/*
 * Serializable set of filter fields for a procedure flow page, built on PageBaseParams; ifaudit
 * and proceduretype start at -1.
 */
using System;
 
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.Manufacture.Core.Domain.Base.ProcedureFlow
{
    [Serializable()]
    public class ProcedureFlowNextParams : PageBaseParams
    {
        /// <summary>
        /// Typed as string here, whereas ProcedureFlowParams uses int.
        /// </summary>
        public string Type { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public string ptypeids { get; set; }
        public string maker { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// Starts at -1, not 0, so a filter that was never set can be told apart from an explicit
        /// 0.
        /// </summary>
        public int ifaudit { get; set; } = -1;
        public int procedureflowid { get; set; }
        public int proceduretype { get; set; } = -1;
        public int Deleted { get; set; }
        /// <summary>
        /// Extra sort text that ProcedureFlowParams does not have.
        /// </summary>
        public string sortstr { get; set; }
    }
 }
