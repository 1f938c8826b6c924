/*
 * Holds one detail row of a save request as plain settable properties, with no logic of its own.
 * The row carries a quantity and its floating-unit counterpart (FloatUID, FloatUnitRate,
 * FloatQty), batch data and references to a source bill and a task bill. FloatUnitMsg and Remarks
 * start as empty strings, so a row built without them holds "" rather than null.
 */
using System;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos.Save
{
    public class SubcontractPQSendBillDetail_SaveDto
    {
        public int __RowIndex { get; set; }
        public Int64 BillNumberId { get; set; }
        public BillType BillType { get; set; }
        public Int64 ID { get; set; }
        public decimal Qty { get; set; }
        public int PID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int CostingMethod { get; set; }
        public int PQType { get; set; }
        public decimal PQRatio { get; set; }
        public int ItemID { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// ProduceDate and ValidDate are kept as text, and nothing here parses or checks their
        /// format.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal FloatQty { get; set; }
        public string FloatUnitMsg { get; set; } = "";
        
        public bool Draft { get; set; }

        /// <summary>
        /// The From fields and the Task fields each describe a separate referenced bill: a bill
        /// number id, a bill id, a bill type and a code.
        /// </summary>
        public Int64 FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        public string FromBillCode { get; set; }
        public Int64 TaskBillNumberID { get; set; }
        public string TaskBillCode { get; set; }
        public int TaskBillID { get; set; }
        public int TaskBillType { get; set; }
        public string Remarks { get; set; } = "";
        public int ShowOrder { get; set; }

    }
}
