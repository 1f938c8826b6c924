/*
 * Serializable settings for one approval step in an audit setup: its level, name, pass type and
 * delete flag. It also carries the lists of approvers and reason conditions attached to the step.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Models.Auditing
{
    /// <summary>
    /// 审批步骤设置主表
    /// </summary>
    [Serializable]
    public class AuditingStepEntity : IEntity
    {
        /// <summary>
        /// The step reason rows carry this same AuditingID and AuditingStepID pair, which is how
        /// they match their step.
        /// </summary>
        public int AuditingID { get; set; }

        public int AuditingStepID { get; set; }

        public int AuditingLevel { get; set; }

        public string AuditingStepName { get; set; }

        public int PassType { get; set; }
        public bool IsDel { get; set; }
        public List<AuditingPersonEntity> AuditingParson { get; set; }
        public List<AuditingStepReasonEntity> AuditingStepReason { get; set; }
    }
}
