/*
 * Plain data carrier whose members are all public get-and-set auto-properties, with no validation
 * or logic.
 */
namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    public class VirtualStockEntity
    {
        public long KID { get; set; }

        public long PID { get; set; }

        /// <summary>
        /// Kept as text, so no date format is checked here.
        /// </summary>
        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public int ItemID { get; set; }

        public string GoodsNumber { get; set; }

        public int CargoID { get; set; }

        public decimal Qty { get; set; }

        public int Unit { get; set; }

        public decimal CostPrice { get; set; }

        public int OrderId { get; set; }
    }
}
