/*
 * A serializable data holder with no logic that pairs a product and a material, each with an int
 * id, long detail id and decimal quantity, plus a BOM reference quantity.
 */
using System;
using System.Text.Json.Serialization;

namespace TelriDor.Web.Models.Bill
{
    [Serializable]
    public class FPMRControlEntity : IEntity, IModel
    {
        public int ProductPID { get; set; }

        public int MaterialPID { get; set; }

        public long ProductDetailID { get; set; }

        public long MaterialDetailID { get; set; }

        public decimal ProductQty { get; set; }

        public decimal MaterialQty { get; set; }

        public decimal BomRefQty { get; set; }
    }
}
