/*
 * Save-time row for the inspection-items grid. The inspector, department and handler each come as
 * an id, a code and a name. The inspected quantity and its qualified and failed counts appear in
 * both base and auxiliary units, with links to the source and task bills.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save
{
    public class SubcontractQCItemsInputBillDetail
    {
        public int __RowIndex { get; set; }
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }
        public int? ID { get; set; }
        public long BillID { get; set; }


        public int PQID { get; set; }
        public string PQUserCode { get; set; }
        public string PQFullName { get; set; }

        public int DID { get; set; }
        public string DUserCode { get; set; }
        public string DFullName { get; set; }

        public int EID { get; set; }
        public string EUserCode { get; set; }
        public string EFullName { get; set; }

        public decimal Qty { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal FloatQty { get; set; }

        public decimal QualifiedQty { get; set; }
        public decimal QualifiedFloatQty { get; set; }

        public decimal FailQty { get; set; }
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// FromBillNumberID is long while FromBillID and TaskBillID are int, matching the failure
        /// row. The main save detail row types FromBillID as long instead.
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 前端数据源的编码相当于供应商，有PID标识，预留为billid类型
        /// </summary>
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }

        public int TaskBillType { get; set; }
        public long TaskBillNumberID { get; set; }
        public int TaskBillID { get; set; }


        public int ShowOrder { get; set; }
        public string RelativeRowID { get; set; }

        /// <summary>
        /// FloatUnitMsg and Remarks default to empty strings, while FailResult and the code and
        /// name fields have no default and can be null.
        /// </summary>
        public string FloatUnitMsg { get; set; } = "";

        public string Remarks { get; set; } = "";

        public string FailResult { get; set; }
    }
}
