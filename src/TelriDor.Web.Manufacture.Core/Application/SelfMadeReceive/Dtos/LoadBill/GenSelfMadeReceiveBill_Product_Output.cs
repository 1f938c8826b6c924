/*
 * Describes one product row for a self-made receive bill. It links the row to its task, plan,
 * dispatch, source, failed-source and sale-order bills, and carries warehouse, storeroom, cargo,
 * quantities, cost and serial data. All members are auto-properties, some with initial values, and
 * none computes or validates another. The class differs from the material row in several shared
 * field types, so code that maps between the two must convert those fields.
 */
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill
{
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Bill;

    /// <summary>
    /// Like the material row, this extends BillBase_DetailsModel. Here, though, TaskBillID is int
    /// instead of long, and TaskBillType is a plain int instead of the BillType enum.
    /// </summary>
    public class GenSelfMadeReceiveBill_Product_Output : BillBase_DetailsModel
    {
        public long TaskBillNumberID { get; set; }
        public int TaskBillID { get; set; }
        public int TaskBillType { get; set; }

        /// <summary>
        /// PlanBillCode, DispatchBillCode and FromBillCode start as empty strings, so a new
        /// instance reports "" for them instead of null. TaskBillCode and most other strings have
        /// no initializer and stay null until set.
        /// </summary>
        public string PlanBillCode { get; set; } = "";

        public string DispatchBillCode { get; set; } = "";

        public string FromBillCode { get; set; } = "";

        public int RelativeProductRowID { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }

        public int CargoId { get; set; }

        public string CargoFullName { get; set; }

        public int KID { get; set; }
        public string KFullName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }

        public string TaskBillCode { get; set; }

        /// <summary>
        /// The dispatch, source and failed-source references are independent fields. Nothing
        /// requires any of them to be nonzero, so a row with no link carries the long default of 0.
        /// </summary>
        public long DispatchBillID { get; set; }
        public int DispatchBillType { get; set; }

        public long DispatchBillNumberID { get; set; }

        public long FromBillID { get; set; }

        public int FromBillType { get; set; }

        public long FromBillNumberID { get; set; }

        public long FromFailBillID { get; set; }

        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }

        public int SelfMadeType { get; set; }
        public string ReceiveState { get; set; }

        /// <summary>
        /// 完工状态：标准件，自制成品
        /// </summary>
        public int FinishType { get; set; }

        public decimal FloatUnitRate { get; set; }
        public string FloatUnit { get; set; }
        public int FloatUid { get; set; }

        /// <summary>
        /// The alternate quantity is spelled floatqty here, while the material row and the save row
        /// use FloatQty. A case-sensitive name-based mapping would therefore not pair these fields.
        /// </summary>
        public decimal floatqty { get; set; }

        public string Remarks { get; set; }

        public int PID { get; set; }

        public string BfullName { get; set; } = "";
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int ItemTypeid { get; set; }
        public int Uid { get; set; }
        public string MunitCode { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Qty, TaskQty and ReachQty are stored side by side; the class neither compares nor
        /// derives them, so any bounds between them must be enforced by the producer.
        /// </summary>
        public decimal Qty { get; set; }

        public decimal TaskQty { get; set; }

        public decimal ReachQty { get; set; }

        public decimal ActualTime { get; set; }
        public decimal FixedCostPrice { get; set; }
        public decimal ProductTotal { get; set; }
        /// <summary>
        /// Price and Total are stored separately, and ProductTotal is separate as well. None of
        /// them is recomputed when Qty or another of them changes.
        /// </summary>
        public decimal Price { get; set; }
        public decimal Total { get; set; }

        public int CostingMethod { get; set; }
        public int IfSerial { get; set; }

        public int SerialCount { get; set; }
        public int Iscombinationproduct { get; set; }

        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }

        public decimal MaterialQty { get; set; }
        /// <summary>
        /// The sale-order link starts as 0, 0 and "", so a row with no sale order holds zeros and
        /// an empty code instead of nulls.
        /// </summary>
        public long SaleOrderBillnumberId { get; set; } = 0;
        public int SaleOrderBillType { get; set; } = 0;
        public string SaleOrderBillcode { get; set; } = "";

        public int PlanBillType { get; set; }
        public long PlanBillnumberId { get; set; }

        public int SerialLength { get; set; }
        public bool IsService { get; set; }

        /// <summary>
        /// IfUseGoodsNum is bool here, unlike the int on the material row. IsService is also bool,
        /// while IfSerial and the combination-product flag stay int.
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// OtherFee and ShareRate are plain decimals with no range check. The save-side product row
        /// passes ShareRate through ToPercentage on set, but this output stores whatever value is
        /// assigned.
        /// </summary>
        public decimal OtherFee { get; set; }
        /// <summary>
        /// 商品行成本分摊比例
        /// </summary>
        public decimal ShareRate { get; set; }

        /// <summary>
        /// 成品类型
        /// </summary>
        public int Producttype { get; set; }

        /// <summary>
        /// 主产品ID
        /// </summary>
        public int MainProductPID { get; set; }

        /// <summary>
        /// 主产品编号
        /// </summary>
        public string MainProductUsercode { get; set; }

        /// <summary>
        /// 主产品名称
        /// </summary>
        public string MainProductName { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 工序类型
        /// </summary>
        public int ProcedureType { get; set; }

        /// <summary>
        /// 查询时用到的dto.RowNum
        /// </summary>
        public long RowNum { get; set; }
    }
}
