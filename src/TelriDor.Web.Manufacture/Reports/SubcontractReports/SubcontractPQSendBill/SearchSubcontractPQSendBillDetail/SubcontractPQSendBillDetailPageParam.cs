/*
 * Carries the filters for the send-bill detail report. Most filters are strings. AuditState is an
 * integer that defaults to -1, IsSkipFirstSearch defaults to true and DiyConditon defaults to "".
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractPQSendBill.SearchSubcontractPQSendBillDetail
{
    /// <summary>
    /// 委外送检明细表页面查询参数
    /// </summary>
    [Serializable]
    public class SubcontractPQSendBillDetailPageParam : PageBaseParams
    {
        public int OperatorID { get; set; }

        /// <summary>
        /// The controller's Initialize overwrites this with SUBCONTRACT_PQSENDBILL_VCHTYPE.
        /// </summary>
        public int BillType { get; set; }

        public Int64 BillNumberID { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        /// <summary>
        /// 部门编码 多个编码用 sid1,sid2 隔开
        /// </summary>
        public String SIDs { get; set; }

        /// <summary>
        /// This is a free-text filter, unlike the list-valued ID fields that follow.
        /// </summary>
        public string BillCode { get; set; }

        public string OrderBillCode { get; set; }

        public string TaskBillCode { get; set; }

        public string EIDs { get; set; }

        public string DIDs { get; set; }

        public string DealBids { get; set; }

        public string StockTypeIds { get; set; }

        public string PTypeIDs { get; set; }

        public string PIDs { get; set; }

        public string BrandIDs { get; set; }

        public string Comment { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 订单进度
        /// </summary>
        public string OrderState { get; set; }
        /// <summary>
        /// This is an integer with a default of -1, whereas the search page's parameter class holds
        /// AuditState as a string.
        /// </summary>
        public int AuditState { get; set; } = -1;
        /// <summary>
        /// 查询begin时不查询数据
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;
        /// <summary>
        /// 自定义条件查询
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }
}
