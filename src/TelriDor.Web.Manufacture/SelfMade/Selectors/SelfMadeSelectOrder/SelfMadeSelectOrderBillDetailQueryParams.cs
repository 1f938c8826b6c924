/*
 * Holds the parameters for the detail order query. ReachDate, KID and PID default to "", and
 * IfCompute defaults to "0", so these reach the procedure non-null unless a caller sets null.
 */
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelfMadeSelectOrder
{
    [System.Serializable]
    public class SelfMadeSelectOrderBillDetailQueryParams
    {
        /// <summary>
        /// 订单的billnumberid
        /// </summary>
        public string BillNumberId { get; set; }

        /// <summary>
        /// 是否包括已完成
        /// </summary>
        public bool IsIncludeCompleted { get; set; }
        public BillType OrderBillType { get; set; }

        public BillType BillType { get; set; }

        public string OrderState { get; set; }
        public string ReachDate { get; set; } = "";
        public string Remarks { get; set; }

        public string KID { get; set; } = "";
        public string PID { get; set; } = "";

        /// <summary>
        /// Read only when FromMRP is true; otherwise the provider sends "0,1" instead.
        /// </summary>
        public string IfCompute { get; set; } = "0";

        public bool FromMRP { get; set; }
    }
}
