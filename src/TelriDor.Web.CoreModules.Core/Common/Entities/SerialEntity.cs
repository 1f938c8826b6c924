/*
 * Mutable data holder of auto-implemented properties with no checks. It pairs a long BillNumberId
 * and an int BillDetailID with a Serial string, two remark strings and an int ShowOrder.
 */
using Galbenia;

namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    public class SerialEntity
    {
        public long BillNumberId
        {
            get;
            set;
        }

        public int BillDetailID
        {
            get;
            set;
        }

        public string Serial
        {
            get;
            set;
        }

        public string Remarks1
        {
            get;
            set;
        }

        public string Remarks2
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
