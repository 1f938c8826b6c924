using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillAuditConfig
{
    /// <summary>
    /// 审核表实体信息
    /// </summary>
    [Serializable]
    public class AuditingEntityInput : IEntity, IModel
    {
        /// <summary>
        /// Accepter starts as an empty string rather than null, so a new instance carries a
        /// non-null value even when the client does not send one.
        /// </summary>
        public AuditingEntityInput()
        {
            Accepter = string.Empty;
        }
        /// <summary>
        /// 审核表ID(用于编辑审核表信息时使用)
        /// </summary>
        public int AuditingID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 单据名称
        /// </summary>
        public string BillName { get; set; }
        /// <summary>
        /// 审核类型
        /// </summary>
        public int AuditingType { get; set; }
        /// <summary>
        /// 是否冻结
        /// </summary>
        public int IsStop { get; set; }
        /// <summary>
        /// 审核级次
        /// </summary>
        public int AuditingLevel { get; set; }
        /// <summary>
        /// 是否申请部门提交
        /// </summary>
        public int IsApplyDepart { get; set; }
        /// <summary>
        /// 审核表名称
        /// </summary>
        public string AuditingName { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 接受者
        /// </summary>
        public string Accepter { get; set; }
        /// <summary>
        /// 审核详细
        /// </summary>
        public List<AuditingStepEntityInput> AuditingDetails { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public string DID { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 是否修改单据状态（跟随相应的步骤修改单据的状态）
        /// </summary>
        public bool NeedChangeBillStatus { get; set; }
        /// <summary>
        /// 是否采用出入库审核
        /// </summary>
        public bool InOrOut { get; set; }

        /// <summary>
        /// 出库审核
        /// </summary>
        public List<AuditingStepEntityInput> OutAuditingDetails { get; set; }
        /// <summary>
        /// 入库审核
        /// </summary>
        public List<AuditingStepEntityInput> InAuditingDetails { get; set; }
    }
}
