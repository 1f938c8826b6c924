/*
 * Holds one link row between an auditing setup and a department: the row's own ID, the auditing
 * bill ID and the department ID, all int and 0 until set.
 */
using System;

namespace TelriDor.Web.Models.Auditing
{
    /// <summary>审核参与部门SM实体类
    /// 审核参与部门SM实体类</summary>
    [Serializable]
    public class AuditingDepartmentEntity : IEntity
    {
        public AuditingDepartmentEntity()
        {
            ;
        }
        #region 源数据对象属性
        /// <summary>审核参与部门ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>审核单ID
        /// </summary>
        public int AuditingID { get; set; }

        /// <summary>部门ID
        /// </summary>
        public int DID { get; set; }

        #endregion
    }
}
