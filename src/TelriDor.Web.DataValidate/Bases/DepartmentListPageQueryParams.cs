/*
 * The same five serializable list-query fields and types as the area list parameters, and unset
 * int fields stay zero.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.DataValidate.Bases
{
    [Serializable]
    public class DepartmentListPageQueryParams
    {
        /// <summary>
        /// 是否已删除
        /// </summary>
        public int ifDeleted { get; set; }

        public int chvOperatorID { get; set; }

        public string DbName { get; set; }

        public string ParID { get; set; }

        public int showStopped { get; set; }
    }
}
