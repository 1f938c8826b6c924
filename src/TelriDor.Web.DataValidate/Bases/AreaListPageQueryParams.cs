/*
 * A serializable set of list-query inputs: deleted and stopped flags, an operator id, a database
 * name and ParID, with no logic.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.DataValidate.Bases
{
    [Serializable]
    public class AreaListPageQueryParams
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
