using SqlSugar;
using System;

namespace System
{
    /// <summary>
    /// 基础类-具有 long类型主键
    /// </summary>
    [Serializable]
    public class BaseDb
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public virtual long Id { get; set; }

    }
}
