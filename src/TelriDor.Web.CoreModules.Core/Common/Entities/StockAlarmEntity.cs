/*
 * Mutable holder of identity and quantity values with no logic or checks. The quantities are
 * decimal, so a value such as 12.5 is kept without rounding, and every property starts at 0 or
 * null.
 */
using Galbenia;

namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    public class StockAlarmEntity
    {
        /// <summary>
        /// PID is a long while KID below is an int, unlike CostPriceEntity, where both are long.
        /// </summary>
        public long PID
        {
            get;
            set;
        }

        public int KID
        {
            get;
            set;
        }

        public decimal Qty
        {
            get;
            set;
        }

        public int RowIndex
        {
            get;
            set;
        }

        public string FullName
        {
            get;
            set;
        }

        public string UserCode
        {
            get;
            set;
        }

        public decimal LimitQty
        {
            get;
            set;
        }

        public decimal StockQty
        {
            get;
            set;
        }

        public decimal AddUpQty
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
