using System;

namespace System
{
    /// <summary>
    /// Paging request. PageCount and RowCount are here so the same object can carry the totals
    /// back.
    /// </summary>
    [Serializable]
    public class PageParamsDto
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
        /// 用于判断是否开启分页
        /// </summary>
        public bool IsPaging
        {
            get
            {
                // Paging is on only for PageIndex 1 or above. A PageIndex of 0 or a negative value
                // returns every row.
                return PageIndex > 0;
            }
        }
    }
}
