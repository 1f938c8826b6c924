/*
 * Holds one BOM link of a substitute-material record: the BomId and BomType that the parent RefId
 * applies to.
 */
namespace TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials.Entity
{
    public class SubstituteMaterialsBomEntity
    {
        public long Id { get; set; }

        public long RefId { get; set; }

        public int BomId { get; set; }

        public int BomType { get; set; }
    }
}
