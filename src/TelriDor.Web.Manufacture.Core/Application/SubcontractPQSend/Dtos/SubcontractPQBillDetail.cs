/*
 * Describes one detail row as it is read back for display or further processing. It extends
 * BillBase_DetailsModel and implements IPtypeEntityAgreeOn_Int, and it is marked with EntityClass
 * with LowerCaseKey set to true. Beside the item, unit and batch data, it carries references to a
 * sale order, a task bill, a source bill and an inspection bill. It also holds several quantity
 * pairs in the base unit and the floating unit. Property names mix casings, for example qty and
 * FloatUID, and they stand as written because callers bind to these exact names.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractPQBillDetail: BillBase_DetailsModel,IPtypeEntityAgreeOn_Int
    {
        public string SaleOrderCode { get; set; }
        public int SaleOrderBillType { get; set; }
        /// <summary>
        /// Unlike TaskBillNumberID and FromBillNumberID, which are Int64, SaleOrderBillNumberid is
        /// held as a string.
        /// </summary>
        public string SaleOrderBillNumberid { get; set; }
        public Int64 TaskBillNumberID { get; set; }
        public int TaskBillID { get; set; }
        public int TaskBillType { get; set; }
        public string Taskbillcode { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public Int64 FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        public string FromBillCode { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int CostingMethod { get; set; }
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        public bool IsService { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public int ItemTypeID { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public string unit { get; set; }
        public decimal? selfmadeqty { get; set; }// 在制品数量
        public decimal? pqreachqty { get; set; }// 委外供货完成数量
        public decimal? QCPQReachQty { get; set; }// 质检可用数量
        public decimal? QCPQReachFloatQty { get; set; }// 质检可用辅数量

        public string floatunit { get; set; }
        public int FloatUID { get; set; }
        /// <summary>
        /// These floating-unit quantities are nullable like their base-unit partners above, so a
        /// missing value stays null instead of becoming zero.
        /// </summary>
        public decimal? selfmadefloatqty { get; set; }
        public decimal? pqreachfloatqty { get; set; }
        /// <summary>
        /// qty, floatqty and floatunitrate are non-nullable and read as 0 when no value is set.
        /// </summary>
        public decimal qty { get; set; }
        public decimal floatqty { get; set; }
        public decimal floatunitrate { get; set; }

        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// The qc and reject quantities are nullable while reachqty and reachfloatqty are not, so
        /// only the former can tell "no value" apart from zero.
        /// </summary>
        public decimal? qcqty { get; set; }
        public decimal reachqty { get; set; }
        public decimal? pqrejectqty { get; set; }
        public decimal? qcfloatqty { get; set; }
        public decimal reachfloatqty { get; set; }
        public decimal? pqrejectfloatqty { get; set; }

        public int PQType { get; set; }
        public decimal PQRatio { get; set; }
        public string QCBillCode { get; set; }
        public int QCBilltype { get; set; }
        /// <summary>
        /// QcBillNumberid is also a string, like SaleOrderBillNumberid.
        /// </summary>
        public string QcBillNumberid { get; set; }
        public string Remarks { get; set; }
        public bool IsBillRefer { get; set; }
        public int DealBid { get; set; }

        public string DealBName { get; set; }
    }
}
