/*
 * Mutable record of four auto-implemented properties with no logic. BillNumberId is a long, while
 * the other three are int, and all of them start at 0.
 */
using Galbenia;

namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    public class PromotionEntity
    {
        public long BillNumberId
        {
            get;
            set;
        }

        public int ID
        {
            get;
            set;
        }

        public int PromotionID
        {
            get;
            set;
        }

        public int ShowOrder
        {
            get;
            set;
        }
    }
}
