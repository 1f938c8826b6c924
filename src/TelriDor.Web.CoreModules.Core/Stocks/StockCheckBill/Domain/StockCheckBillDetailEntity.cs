using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain
{
    /// <summary>
    /// One row of a stock-count document. Several fields hold both a book (stock) quantity and a
    /// counted quantity, so the counted ones are Qty, MQty and FloatQty while the book ones carry
    /// the Stock prefix.
    /// </summary>
    public class StockCheckBillDetailEntity
    {
        /// <summary>
        /// 表体的行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 商品标识
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 账面数量
        /// </summary>
        public decimal Stockmqty { get; set; }

        /// <summary>
        /// 库存校正控制核算方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 盘点数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 盘点基本数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 盘点浮动数量
        /// </summary>
        public decimal FloatQty { get; set; }

        public int ID { get; set; }

        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// Cost price and cost order of the goods line; no rule on their range is enforced in this
        /// type.
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 账面数量
        /// </summary>
        public decimal StockQty { get; set; }

        /// <summary>
        /// 盘点红字数量
        /// </summary>
        public int RedWord { get; set; }

        public decimal StockFloatQty { get; set; }

        /// <summary>
        /// 盘点的仓位
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// ItemID, ShowOrder and SID are plain integer keys; this type places no constraint on
        /// their values.
        /// </summary>
        public int ItemID { get; set; }
        public int ShowOrder { get; set; }

        /// <summary>
        /// 功能类型值
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 单据序列号
        /// </summary>
        public string stockcheckserial { get; set; }
     
        /// <summary>
        /// 当前商品商品主表是否为序列号管理：0为否，1为管理
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// Paired with IfSerial and Serial; nothing here checks that Serial matches this length.
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        public int SID { get; set; }

    }
}
