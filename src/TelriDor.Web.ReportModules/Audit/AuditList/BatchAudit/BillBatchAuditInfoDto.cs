/*
 * Carries a batch-audit request. BillBatchAuditInfoDto wraps the list of BillBatchAuditInfoDetail
 * entries that the BatchAudit web methods loop over, one entry per bill. Both classes are
 * Serializable and derive from PageBaseParams, and the audit code casts each detail's int BillType
 * to the BillType enum.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.Audit.AuditList.BatchAudit
{
    [Serializable]    
    public class BillBatchAuditInfoDto : PageBaseParams
    {
        public List<BillBatchAuditInfoDetail> BillBatchAuditInfos { get; set; }
    }
    [Serializable]
    public class BillBatchAuditInfoDetail : PageBaseParams
    { 
        /// <summary>
        /// 审核记录ID
        /// </summary>
        public int BillAuditID { get; set; }
  
        /// <summary>
        /// 审批步骤
        /// </summary>
        public int AuditingStepID { get; set; }              
              
        /// <summary>
        /// 单据号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        public int AuditStatus { get; set; }

        /// <summary>
        /// Names the bill in log lines, in failure reasons and in the operation log entry.
        /// </summary>
        public string BillCode { get; set; }
        
        /// <summary>
        /// 审批原因
        /// </summary>
        public  string AuditReason { get; set; }

        public string AuditExplain { get; set; }
 
    }
}
