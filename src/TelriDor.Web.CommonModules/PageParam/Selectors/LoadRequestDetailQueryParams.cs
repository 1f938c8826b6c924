/*
 * Query parameters for the detail lines of one bill chosen by BillNumberId, filtered by product,
 * plan and ask states, partner and remarks. The fields match BuyBillLoadRequestDetailQueryParams
 * plus AskState.
 */
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class LoadRequestDetailQueryParams
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillNumberId { get; set; }

        public bool IsIncludeCompleted { get; set; }

        /// <summary>
        /// 源业务类型
        /// </summary>
        public BillType OrderBillType { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }

        public string PlanState { get; set; }
        public string AskState { get; set; }
        public string DealBID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// The empty-string defaults keep both dates non-null when a caller never sets them.
        /// </summary>
        public string RequestDate { get; set; } = "";
        public string SuggestOrderDate { get; set; } = "";
    }
}
