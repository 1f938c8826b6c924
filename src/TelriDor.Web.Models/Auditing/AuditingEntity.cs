using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Models.Auditing
{
    /// <summary>审核实体类
    /// 审核实体类</summary>
    [Serializable]
    public class AuditingEntity : IEntity
    {
        public AuditingEntity()
        {
            ;
        }
        #region 源数据对象属性

        /// <summary>审核单ID
        /// </summary>
        public int AuditingID { get; set; }
        /// <summary>业务类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>审核类型
        /// 0-商品审核
        /// </summary>
        public int AuditingType { get; set; }

        /// <summary>是否启用
        /// 0-不启用
        /// 1-启用
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>审核级别
        /// 0-表头
        /// 1-表头+明细
        /// 2-明细
        /// </summary>
        public int AuditingLevel { get; set; }

        /// <summary>是否本部门审核
        /// 0-否
        /// 1-是
        /// </summary>
        public int IsApplyDepart { get; set; }

        /// <summary>部门ID</summary>
        public int DID { get; set; }

        /// <summary>创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>制单人ID
        /// </summary>
        public int Maker { get; set; }

        /// <summary>修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>修改时间
        /// </summary>
        public DateTime? ModifyTime { get; set; }

        /// <summary>启用时间
        /// </summary>
        public DateTime? EnableTime { get; set; }

        /// <summary>启用人ID
        /// </summary>
        public int Enabler { get; set; }

        /// <summary>停用时间
        /// </summary>
        public DateTime? StopTime { get; set; }

        /// <summary>停用人员ID
        /// </summary>
        public int StopMan { get; set; }

        /// <summary>审核单名称
        /// </summary>
        public string AuditingName { get; set; }


        /// <summary>店铺ID</summary>
        public int SID { get; set; }
        #endregion

        #region 冗余数据对象属性

        /// <summary>
        /// 审核人详细信息
        /// </summary>
        public List<AuditingStepEntity> AuditingStep { get; set; }

        /// <summary>
        /// 审核状态描述详细信息
        /// </summary>
        public List<AuditingStepReasonEntity> AuditingStepAllReason { get; set; }


        /// <summary>
        /// 参与部门
        /// </summary>
        public AuditingDepartmentEntity AuditingDepartment { get; set; }

        /// <summary>
        /// 上级审核人
        /// </summary>
        public List<AuditingPersonEntity> AuditingSupremeParson { get; set; }

        /// <summary>
        /// Sort order among approval setups.
        /// </summary>
        public int ShowOrder { get; set; }

        #endregion
    }
}
