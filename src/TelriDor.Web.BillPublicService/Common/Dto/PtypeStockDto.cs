/*
 * Carries one row of a stock query. It holds the fields that pick out the stock: product,
 * department, bill type, party, warehouse, item, batch number and dates, location and units. It
 * also holds the quantity and cost fields filled for that row. __rowIndex and keyID let a row be
 * matched back within a batch. Quantities and costs are decimal?, so null can mean not filled,
 * while the int keys default to 0.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class PtypeStockDto
    {
        /// <summary>
        /// 批量计算时的行序号
        /// </summary>
        public int __rowIndex { get; set; }
        public string keyID { get; set; }
        /// <summary>
        /// 商品
        /// </summary>
        public int PID { get; set; }
        public int WID { get; set; }
        public BillType BillType { get; set; }
        public int SID { get; set; }
        public int KID { get; set; }
        public int ItemID { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public int CargoID { get; set; }
        public string GoodsNumber { get; set; }
        public int BaseUnitID { get; set; }
        public int MUID { get; set; }
        /// <summary>
        /// 商品成本价（直接来源于商品表的GoodsCostPrice字段）
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }

        /// <summary>
        /// 库存
        /// </summary>
        public decimal? FactQTY { get; set; }
        public decimal? FloatStockQTY { get; set; }
        public decimal? AccountQTY { get; set; }
        public decimal? CostPrice { get; set; }
        public decimal? AccountFloatQTY { get; set; }
        /// <summary>
        /// These three unit quantities are strings, unlike the decimal quantities above, so they
        /// can carry text rather than a single number.
        /// </summary>
        public string SaleUnitQTY { get; set; }
        public string BuyUnitQTY { get; set; }
        public string StockUnitQTY { get; set; }
        public decimal? VirtualStockQTY { get; set; }
        public int IsQueryStockQtyEndDate { get; set; }
        /// <summary>
        /// This is non-nullable, so when it is unset it holds DateTime.MinValue.
        /// </summary>
        public DateTime StockQtyEndDate { get; set; }
        public decimal? WorkShopQty { get; set; }
        public int DealBID { get; set; }
        public decimal? SubcontractQty { get; set; }
        public bool IsProduct { get; set; }
        /// <summary>
        /// This starts at -1 rather than 0, so a row that never sets it can be told apart from an
        /// id of 0.
        /// </summary>
        public int OrderId { get; set; } = -1;
    }
}
