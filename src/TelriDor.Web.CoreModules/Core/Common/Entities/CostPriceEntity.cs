/*
 * Plain data holder with PID, KID, ItemID, CargoID and GoodsNumber identifiers, produce and valid
 * dates kept as strings, and an integer InOrOut value.
 */
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    public class CostPriceEntity
    {
        public int PID { get; set; }

        public int KID { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public int ItemID { get; set; }

        public string GoodsNumber { get; set; }

        public int CargoID { get; set; }

        public int InOrOut { get; set; }
    }
}
