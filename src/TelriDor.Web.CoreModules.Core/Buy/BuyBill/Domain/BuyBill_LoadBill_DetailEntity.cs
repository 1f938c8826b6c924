using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models.Bill.BuyModules;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    /// <summary>
    /// 采购订单加载单据详情实体
    /// </summary>
    public class BuyBill_LoadBill_DetailEntity : BuyModules_DetailsBaseModel
    {
        /// <summary>
        /// Open quantity left on the line. It is filled for display and not recomputed from Qty and
        /// CompleteQTY here.
        /// </summary>
        public decimal NoCompleteQty { get; set; }
        public int TeamNo { get; set; }
        /// <summary>
        /// Unlike the save detail there are no -1 defaults here, so an unlinked order loads as 0
        /// unless the loader sets it.
        /// </summary>
        public int OrderBillNumberID { get; set; }
        public int OrderBillID { get; set; }
        public int OrderBillType { get; set; }
        public decimal InputCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public decimal BackQty { get; set; }
        public decimal BackFloatQty { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }

        /// <summary>
        /// 入库完成数量
        /// </summary>
        public decimal IniCompleteQTY { get; set; }
        /// <summary>
        /// 入库完成总额
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 外币入库完成总额
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }
        /// <summary>
        /// 执行数量
        /// </summary>
        public decimal CompleteQTY { get; set; }
        /// <summary>
        /// 执行金额
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 外币执行金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 入库成本单价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否手工录入入库成本单价
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 订单流水号
        /// </summary>
        public int FromBillNumberID { get; set; }
        /// <summary>
        /// 再订单详情对应ID
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 单据类别
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 代垫运费
        /// </summary>
        public decimal ShareFee { get; set; }  
        /// <summary>
        /// 开票数量
        /// </summary>
        public decimal InvoiceQty { get; set; }
        /// <summary>
        /// 开票本位币
        /// </summary>
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 开票外币
        /// </summary>
        public decimal NInvoiceMoney { get; set; }
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// Quantity already moved into stock through the flow; InFactQty below is the quantity
        /// actually received.
        /// </summary>
        public decimal InFlowQty { get; set; }
      
        /// <summary>
        /// Actual quantity received, which may differ from InFlowQty.
        /// </summary>
        public decimal InFactQty { get; set; }

        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红蓝单标识
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// Ask and Lend fields link the line to the enquiry and lend bills it came from; 0 means no
        /// link unless the loader sets otherwise.
        /// </summary>
        public int AskBillNumberID { get; set; }
        public int AskBillID { get; set; }
        public int LendBillNumberID { get; set; }
        /// <summary>
        /// 来源单据
        /// </summary>
        public int LendBillID { get; set; }

        /// <summary>
        /// Serial numbers are held as one string; HasSerial tells which direction of serials
        /// applies.
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 是否含有序列号  0:不含序列号 1：有入库序列号   2：有出库序列号
        /// </summary>
        public string HasSerial { get; set; }
        /// <summary>
        /// 单据商品是否已执行 是否下游是否冻结
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>       
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

    }
}
