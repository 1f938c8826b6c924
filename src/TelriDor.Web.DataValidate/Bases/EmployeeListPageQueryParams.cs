/*
 * Serializable holder for the deleted and stopped flags, the operator, the database name and ParID
 * list filters.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.DataValidate.Bases
{
    [Serializable]
    public class EmployeeListPageQueryParams
    {
        /// <summary>
        /// 是否已删除
        /// </summary>
        public int ifDeleted { get; set; }

        /// <summary>
        /// This is a string here, while the other list-query classes type it as int.
        /// </summary>
        public string chvOperatorID { get; set; }

        public string DbName { get; set; }

        public string ParID { get; set; }

        public int showStopped { get; set; }
    }
}
