using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain
{
    /// <summary>
    /// 盘盈单主键明细输出entity
    /// </summary>
    public class OverFlowBillDetailOutputEntity : StocksModules_DetailsBaseModel
    {
        /// <summary>
        /// InputCostPrice
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// GoodsCostOrder
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// GoodsNumber
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// ProduceDate
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// ValidDate
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// GoodsCostPrice
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// IsInputCostPrice
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// SID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// MPrice
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// Draft
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// RedWord
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// IfRepair
        /// </summary>
        public int IfRepair { get; set; }
        /// <summary>
        /// Serial
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// IfSerial
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// SerialLength
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// Remarks1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// Remarks2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// IfUseGoodsNum
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
    }
}
