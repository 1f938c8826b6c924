/*
 * Plain data holder pairing a long BillNumberId with an ID, PromotionID and ShowOrder.
 */
namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    public class PromotionEntity
    {
        public long BillNumberId { get; set; }

        public int ID { get; set; }

        public int PromotionID { get; set; }

        public int ShowOrder { get; set; }
    }
}
