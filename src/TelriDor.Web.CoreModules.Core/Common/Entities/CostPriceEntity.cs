/*
 * Mutable data holder made only of auto-implemented get/set properties, with no logic or checks;
 * numbers start at 0 and strings at null until a caller sets them.
 */
using Galbenia;

namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    public class CostPriceEntity
    {
        public long PID
        {
            get;
            set;
        }

        public long KID
        {
            get;
            set;
        }

        /// <summary>
        /// Both dates are held as strings, so their format is whatever the caller supplies, and
        /// nothing here parses or checks them.
        /// </summary>
        public string ProduceDate
        {
            get;
            set;
        }

        public string ValidDate
        {
            get;
            set;
        }

        public int ItemID
        {
            get;
            set;
        }

        public string GoodsNumber
        {
            get;
            set;
        }

        public int CargoID
        {
            get;
            set;
        }

        public int InOrOut
        {
            get;
            set;
        }
    }
}
