/*
 * A serializable bag of search filters and paging values with no logic. IDs, the barcode and both
 * dates are all held as strings, and the numeric fields default to 0 and false.
 */
using System;

namespace TelriDor.Web.DataValidate.Bases
{
    /// <summary>
    /// 职员档案线性表的查询条件(Web_SearchBase 的参数).
    /// </summary>
    [Serializable]
    public class EmployeeLinePageQueryParams
    {
        public int Mode { get; set; }

        public string ParID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string FiltVal { get; set; }

        public string BarCode { get; set; }

        public string KtypeID { get; set; }

        /// <summary>
        /// 管理的职员范围
        /// </summary>
        public string MagEType { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        /// <summary>
        /// PageNo and PageCount are plain ints with no range checks here.
        /// </summary>
        public int PageNo { get; set; }

        public int PageCount { get; set; }

        /// <summary>
        /// 是否已停用
        /// </summary>
        public int ifDelete { get; set; }

        public bool ShowPath { get; set; }
    }
}
