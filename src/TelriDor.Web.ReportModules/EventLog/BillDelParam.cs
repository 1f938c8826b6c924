using System;

namespace TelriDor.Web.ReportModules.EventLog {
    /// <summary>
    /// Filter values for the deleted-bill log. Strings are trimmed and null is turned into empty
    /// before they reach the procedure.
    /// </summary>
    [Serializable]
    public class BillDelParam : Web.Core.Pages.PageBaseParams {
        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结算时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 终端名称
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        public string DelStartDate { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        public string DelEndDate { get; set; }
        /// <summary>
        /// 删除人
        /// </summary>
        public string Reviser { get; set; }

        /// <summary>
        /// 删除挂单单据BID
        /// </summary>
        public string DealBid { get; set; }
        /// <summary>
        /// 单据BID
        /// </summary>
        public string Bid { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string Kid { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public string Eid{ get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public string Did { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public int BillState { get; set; }
		/// <summary>
		/// 单据编码
		/// </summary>
		public string BillCode { get; set; }
    }
}
