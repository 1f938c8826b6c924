/*
 * Carries the five list-query filters, typed as in the area and stock list classes, as
 * serializable properties with no behaviour.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.DataValidate.Bases
{
    [Serializable]
    public class StypeListPageQueryParams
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
