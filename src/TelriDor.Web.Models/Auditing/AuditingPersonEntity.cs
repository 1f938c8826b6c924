/*
 * Holds one participant in an auditing setup: the auditing bill and step the employee belongs to,
 * when the row was created, and the IsSupreme flag that separates superior reviewers from lower
 * ones.
 */
using System;

namespace TelriDor.Web.Models.Auditing
{
    /// <summary>审核参与人SM实体类
    /// 审核参与人SM实体类</summary>
    [Serializable]
    public class AuditingPersonEntity : IEntity
    {
        /// <summary>
        /// The constructor is empty, so CreateTime starts at DateTime.MinValue and every int starts
        /// at 0, which makes IsSupreme read as a lower reviewer until it is set.
        /// </summary>
        public AuditingPersonEntity()
        {
            ;
        }

        #region 源数据对象属性

        /// <summary>审核参与人ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>审核单ID
        /// </summary>
        public int AuditingID { get; set; }

        /// <summary>审核步骤ID
        /// </summary>
        public int AuditingStepID { get; set; }

        /// <summary>职员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>是否为上级审核人 -1=上级审核人，0=下级审核人
        /// </summary>
        public int IsSupreme { get; set; }
        #endregion
    }
}
