using SqlSugar;
using System;

namespace System
{
    /// <summary>
    /// 基础字段模型
    /// </summary>
    [Serializable]
    public class BasicsDb : BaseDb
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsOnlyIgnoreUpdate = true)]
        public virtual DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改日期
        /// </summary>
        [SugarColumn(IsOnlyIgnoreInsert = true)]
        public virtual DateTime? ModifyDate { get; set; }


    }
}
