/*
 * Holds the filter values for the procedure salary edit page, which the data provider passes as
 * stored procedure parameters.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Base.BOM
{
    [Serializable]
    public class BomProcedureSalaryEditParam : PageBaseParams
    {
        public string BomCode { get; set; }
        public string BomName { get; set; }
        public string ProcedureIds { get; set; }
        public string WorkGroupIds { get; set; }
        public string Pids { get; set; }
        public string Eids { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// Defaults to -1 when the page does not set it.
        /// </summary>
        public Int32 IfAudit { get; set; } = -1;
    }
}
