/*
 * Holds the same properties as SerialEntity plus an int InOrOut. All of them are auto-implemented
 * get/set members with no logic.
 */
using Galbenia;

namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    public class SerialInOutEntity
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

        /// <summary>
        /// InOrOut is a plain int and nothing here limits its values, so any int a caller sets is
        /// kept as is.
        /// </summary>
        public int InOrOut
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
