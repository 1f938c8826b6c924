/*
 * One row returned by ProcedureMaterialProvider.GetProcedureMaterial for a task line, linking it
 * to a procedure and its source flow row with task, get, back and computed quantities.
 * SetProcedureMaterial filters these rows and takes Qty from them.
 */
using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.BillPublicService.GetProcedureMaterial.Entity
{
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class ProcedureMaterialEntity
    {
        // Properties
        public long TaskBillNumberID { get; set; }

        public int TaskBillID { get; set; }

        public long FromBillNumberId { get; set; }

        public int FromBillID { get; set; }

        public int FromBillType { get; set; }

        public string ProcedureUsercode { get; set; }

        public string ProcedureFullname { get; set; }

        public int ProcedureID { get; set; }
        /// <summary>
        /// Defaults to -1, and SetProcedureMaterial treats -1 as "matches any detail ID". The 701
        /// query branch selects no BILLID column, so its rows keep -1 and attach to every detail of
        /// the same task line.
        /// </summary>
        public int BILLID { get; set; } = -1;
        public decimal TaskQty { get; set; }

        public decimal GetMaterialQty { get; set; }

        public decimal BackMaterialQty { get; set; }

        public decimal Qty { get; set; }
    }
}
