using System;

namespace Ac.Model.BaseInfo
{
    /// <summary>
    /// 基础资料--通用数据返回信息
    /// </summary>
    [Serializable]
    public class BasInfo
    {
        /// <summary>
        /// 数据库的ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 代码唯一
        /// </summary>
        public string UserCode { get; set; }
    }
}
