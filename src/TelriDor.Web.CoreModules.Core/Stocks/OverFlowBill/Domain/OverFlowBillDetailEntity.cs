namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain
{
    /// <summary>
    /// 盘盈单Detail Entity对象
    /// </summary>
    public class OverFlowBillDetailEntity
    {
        /// <summary>
        /// 行索引
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据流水号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// FullName
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// UserCode
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// CostingMethod
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// Remarks
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }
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
        /// IsBaseUnitID
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// UID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// MUID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// MUnitRate
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// MUnitMsg
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// MPrice
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// FloatUID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// FloatUnitRate
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// FloatUnitMsg
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// FloatUnit
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// FloatQty
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// CargoID
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// ItemID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// ShowOrder
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// Draft
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// IsIni
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// RedWord
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// KID
        /// </summary>
        public int KID { get; set; }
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
    }
}
