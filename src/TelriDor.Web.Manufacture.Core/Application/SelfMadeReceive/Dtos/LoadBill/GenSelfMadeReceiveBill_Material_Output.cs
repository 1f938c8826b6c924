/*
 * Describes one material row with its links back to a source bill and a task, its quantities in
 * several units, its cost, and its batch, serial and procedure data. It extends the shared
 * detail-row model with plain auto-properties. No member computes or checks another, so whoever
 * fills an instance must keep the related values consistent.
 */
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill
{
    /// <summary>
    /// The fields are added on top of BillBase_DetailsModel. The product row type declares several
    /// fields with the same names but different types, so a change here does not carry over to it.
    /// </summary>
    public class GenSelfMadeReceiveBill_Material_Output : BillBase_DetailsModel
    {
        /// <summary>
        /// 来源单据BillNumberID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public long FromBillID { get; set; }

        /// <summary>
        /// 来源任务BillNumberID
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// Holds the same int row number as RelativeProductRowID on the product row, so a material
        /// row can be matched to its product row by equality.
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 来源任务单据BillType
        /// </summary>
        public BillType TaskBillType { get; set; }

        /// <summary>
        /// This field and TaskBillNumberID are long. TaskBillType above is the BillType enum, while
        /// the product row stores TaskBillType as a plain int, so copying between the two needs a
        /// cast.
        /// </summary>
        public long TaskProductDetailID { get; set; }

        /// <summary>
        /// 来源任务BillID
        /// </summary>
        public long TaskBillID { get; set; }

        /// <summary>
        /// Each numeric key below has a string beside it with a matching prefix. Nothing here keeps
        /// a pair in step, so a producer must set both.
        /// </summary>
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }

        public int ItemID { get; set; }
        /// <summary>
        /// Qty is stored as given, and MQty and FloatQty are stored the same way. Nothing here
        /// derives one quantity from another through MUnitRate or FloatUnitRate, so changing a rate
        /// leaves every quantity as it was.
        /// </summary>
        public decimal Qty { get; set; }
        public int MUID { get; set; }
        public string MunitCode { get; set; }
        public string MUnit { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        public string Remarks { get; set; }

        public int SelfMadeType { get; set; }

        public bool IsBaseUnitID { get; set; }
        public decimal MQty { get; set; }
        public decimal MUnitRate { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }


        public decimal FloatQty { get; set; }

        public decimal NouseQty { get; set; }

        public string FloatUnit { get; set; }

        public decimal MaterialQty { get; set; }

        public decimal UseQty { get; set; }

        public string TaskBillCode { get; set; }

        /// <summary>
        /// CostTotal is stored, not computed from Qty and CostPrice, so code that changes either
        /// one must also update it.
        /// </summary>
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public int ItemTypeid { get; set; }
        public string ItemName { get; set; }

        public string GoodsNumber { get; set; }
        /// <summary>
        /// The dates are plain strings with no parsing. Their format is whatever the producer
        /// writes, and a null or empty value passes through unchanged.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public int CostingMethod { get; set; }
        /// <summary>
        /// IfSerial, SerialCount, IfUseGoodsNum and Iscombinationproduct are ints, not bools. The
        /// product row declares IfUseGoodsNum as bool, so mapping one row type to the other needs a
        /// conversion.
        /// </summary>
        public int IfSerial { get; set; }
        public int SerialCount { get; set; }
        public int IfUseGoodsNum { get; set; }
        public int Iscombinationproduct { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }

        /// <summary>
        /// 配件全称- allmark
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 材料来源
        /// </summary>
        public string MaterialSource { get; set; }

        /// <summary>
        /// Because this is nullable, a missing value stays null and can be told apart from a
        /// quantity of zero.
        /// </summary>
        public decimal? WorkShopQty { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 工序编码
        /// </summary>
        public string ProcedureUsercode { get; set; }

        /// <summary>
        /// 工序名称
        /// </summary>
        public string ProcedureFullname { get; set; }


        /// <summary>
        /// 工序类型
        /// </summary>
        public int ProcedureType { get; set; }

        /// <summary>
        /// 关联成品工单的数量
        /// </summary>
        public decimal ProductQty { get; set; }


        /// <summary>
        /// 是否已拆分领料
        /// </summary>
        public int IsTaskReceive { get; set; } = 0;


        /// <summary>
        /// 是否已发料
        /// </summary>
        public int IsDispatchDone { get; set; } = 0;
    }
}
