using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// This holds stock for one warehouse, in the main unit (Mqty) and the pricing unit (qty), plus
    /// a unit cost price. The warehouse's id and name are CargoID and CargoFullName (CargoStockDto.cs).
    /// </summary>
    public partial class CargoStockDto
    {
        /// <summary>
        /// 数量（主计量）
        /// </summary>
        public decimal Mqty { get; set; }

        /// <summary>
        /// 数量（计价）
        /// </summary>
        public decimal qty { get; set; }


        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal Price { get; set; }

    }

    /// <summary>
    /// This extends the per-warehouse stock row with the item (PID, ItemId) and the bill type it is
    /// requested for.
    /// </summary>
    public class OutBatchGetGoodsOnlyCargoDto : CargoStockDto
    {
        /// <summary>
        /// 物料PID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 存货ITEMID
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// 类型（出库，其他出库...）
        /// </summary>
        public BillType BillType { get; set; }
    }
}
