using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractPQSendBill.SearchSubcontractPQSendBill
{
    /// <summary>
    /// 委外送检单查询界面查询参数
    /// </summary>
    [Serializable]
    public class SubcontractPQSendListPageParam : PageBaseParams
    {
        /// <summary>
        /// Not passed to the query; the operator is taken from the session.
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// Start date text; it is reformatted to yyyy-MM-dd before the query runs.
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 部门编码 多个编码用 sid1,sid2 隔开
        /// </summary>
        public String SIDs { get; set; }

        public string EIDs { get; set; }

        public string DIDs { get; set; }

        public string DealBids { get; set; }

        /// <summary>
        /// Filters with multiple values are strings sent straight to the stored procedure; an empty
        /// string means the filter is not applied.
        /// </summary>
        public string StockTypeIds { get; set; }

        public string PTypeIDs { get; set; }
        public string PIDs { get; set; }
        public string BrandIDs { get; set; }

        public string Comment { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// 请购单单号
        /// </summary>
        public string OrderBillCode { get; set; }
        /// <summary>
        /// 送检单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 生产品检单单号
        /// </summary>
        public string QCBillCode { get; set; }
        ///<summary>
        ///通知书单号
        ///</summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 送检方式
        /// </summary>
        public int QCType { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public string AuditState { get; set; }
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
