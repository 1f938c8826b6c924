/*
 * Holds one substitute line of a substitute-material record. When the domain service saves it, it
 * copies each field into a DataTable row, numbers the rows itself, and writes the parent's RefId
 * instead of this item's own Id and RefId.
 */
namespace TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials.Entity
{
   public class SubstituteMaterialsDetailEntity
    {
        public long RefId { get; set; }
        public int Id { get; set; }

        public int ItemId { get; set; }

        public int SubstitutePid { get; set; }

        public decimal SubstituteQty { get; set; }

        public decimal OriginalQty { get; set; }

        public decimal SubstituteProportion { get; set; }

        public int Priority { get; set; }

        public bool IsEnable { get; set; }

        public string Remarks { get; set; }
    }
}
