/*
 * One reason condition on an approval step. It is linked to the step by AuditingID plus
 * AuditingStepID and placed among the step's reasons by ShowOrder. It holds up to five raw
 * condition values and flattened copies of the reason definition and of the step's level, name and
 * pass type, so one row carries everything.
 */
using System;

namespace TelriDor.Web.Models.Auditing
{
    /// <summary>
    /// 审批步骤设置详表
    /// </summary>
    [Serializable]
    public class AuditingStepReasonEntity : IEntity
    {
        public int AuditingID { get; set; }

        public int AuditingStepID { get; set; }

        public int ReasonID { get; set; }

        /// <summary>
        /// The five ReasonValue slots are typed object, so each may hold a number, text or null,
        /// and readers must convert them.
        /// </summary>
        public object ReasonValue1 { get; set; }

        public object ReasonValue2 { get; set; }

        public object ReasonValue3 { get; set; }

        public object ReasonValue4 { get; set; }

        public object ReasonValue5 { get; set; }

        public int ShowOrder { get; set; }

        public string AuditContent { get; set; }
        public int MatchingType { get; set; }

        /// <summary>
        /// These mirror the fields of AuditingReasonPreData: key, title, type, value, min and max.
        /// </summary>
        public string ReasonKey { get; set; }
        public string ReasonTitle { get; set; }
        public string ReasonText { get; set; }
        public string ReasonType { get; set; }
        public string ReasonValue { get; set; }
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
        /// <summary>
        /// These repeat the owning step's fields, so a reason row can be read without loading its
        /// step.
        /// </summary>
        public int AuditingLevel { get; set; }
        public string AuditingStepName { get; set; }
        public int PassType { get; set; }
    }
}
