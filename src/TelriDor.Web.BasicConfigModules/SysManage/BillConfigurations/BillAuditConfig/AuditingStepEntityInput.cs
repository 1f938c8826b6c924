using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillAuditConfig
{
    /// <summary>
    /// 审核步骤表实体信息
    /// </summary>
    [Serializable]
    public class AuditingStepEntityInput : IEntity, IModel
    {
        /// <summary>
        /// AuditingStepID starts at -1, not 0, so a step built without an ID still has this value.
        /// The shown code does not say how -1 is handled.
        /// </summary>
        public AuditingStepEntityInput()
        {
            AuditingStepID = -1;
        }

        /// <summary>
        /// 审核表ID
        /// </summary>
        public int AuditingID { get; set; }

        /// <summary>
        /// 审核表级次
        /// </summary>
        public int AuditingLevel { get; set; }

        /// <summary>
        /// 方案步骤ID
        /// </summary>
        public int AuditingStepID { get; set; }

        /// <summary>
        /// 审核步骤名称
        /// </summary>
        public string AuditingStepName { get; set; }

        /// <summary>
        /// 通过方式1或者及联审核2
        /// </summary>
        public int PassType { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDel { get; set; }

        /// <summary>
        /// 操作员ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 审核备注
        /// </summary>
        public List<AuditingReasonPreData> ReasonData { get; set; }

        /// <summary>
        /// 是否采用出入库审核
        /// </summary>
        public bool InOrOut { get; set; }
    }
}
