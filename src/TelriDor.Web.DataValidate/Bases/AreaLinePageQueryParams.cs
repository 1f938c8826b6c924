/*
 * Carries one page query's filters, its start and end dates kept as strings, its paging counters
 * and a ShowPath flag as plain settable properties. It is marked serializable and runs no logic.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.DataValidate.Bases
{
    [Serializable]
    public class AreaLinePageQueryParams
    {
        public int ARID { get; set; }

        public int Mode { get; set; }

        public string TypeId { get; set; }

        /// <summary>
        /// Starts at 1 rather than 0, so a request that never sets it keeps 1.
        /// </summary>
        public int IfDeleted { get; set; } =1;

        public string ParID { get; set; }

        public string FiltVal { get; set; }

        public string BarCode { get; set; }

        public string STypeID { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public int PageNo { get; set; }

        public int PageCount { get; set; }

        public int PageSize { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public bool ShowPath { get; set; }
    }
}
