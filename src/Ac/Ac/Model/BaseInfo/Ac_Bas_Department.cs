using System;

namespace Ac.Model.BaseInfo
{
    /// <summary>
    /// 单位档案-返回数据
    /// </summary>
    [Serializable]
    public class Ac_Bas_Department
    {
        /// <summary>
        /// 数据库的ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 代码唯一
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string FullName { get; set; }
    }
}
