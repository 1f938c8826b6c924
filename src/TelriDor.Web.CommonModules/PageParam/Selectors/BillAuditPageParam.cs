using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// Parameters for auditing a single bill step. Property names follow the audit record fields.
    /// </summary>
    [Serializable]
    public class BillAuditPageParam : PageBaseParams
    {
        /// <summary>
        /// 单据审核ID
        /// </summary>
        public int BillAuditID { get; set; }

        /// <summary>
        /// 审核步骤id
        /// </summary>
        public int AuditingStepID { get; set; }

        /// <summary>
        /// 单据Id
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 业务类型标识
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 审核状态标识
        /// </summary>
        public int AuditStatus { get; set; }

        /// <summary>
        ///单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 审核理由
        /// </summary>
        public string AuditReason { get; set; }

        /// <summary>
        /// 审核说明
        /// </summary>
        public string AuditExplain { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }
    }
}
