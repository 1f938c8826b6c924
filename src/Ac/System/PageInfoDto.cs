using System.Collections.Generic;

namespace System
{
    /// <summary>
    /// 分页模型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PageInfoDto<T> where T : new()
    {
        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 每页记录数
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        ///总页数
        /// </summary>
        public int PageCount { get; set; }

        /// <summary>
        ///记录总数
        /// </summary>
        public int RowCount { get; set; }

        /// <summary>
        /// 数据集合
        /// </summary>
        public List<T> Data { get; set; }
    }
}
