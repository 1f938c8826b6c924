/*
 * A bill's audit record. It ties one bill, by number id and type, to an audit setup and to the
 * step due next. It also holds the audit state as a plain int and the bill's per-step rows.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Models.Auditing
{
    /// <summary>
    /// 单据审核表
    /// </summary>
    public class BillAuditingEntity : IEntity
    {
        public int BillAuditID { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public int AuditingID { get; set; }
        public int NextBillAuditStepID { get; set; }
        public int IfAudit { get; set; }
        public DateTime CreateTime { get; set; }
        public int AuditingType { get; set; }
        /// <summary>
        /// Each step row repeats BillNumberID, BillType and this record's BillAuditID.
        /// </summary>
        public IList<Bill_AuditingStepEntity> StepEntity { get; set; }
        /// <summary>
        /// 是否库存的审核
        /// 进来是1
        /// 出去是2
        /// </summary>
        public int InOrOut { get; set; }
    }
}
