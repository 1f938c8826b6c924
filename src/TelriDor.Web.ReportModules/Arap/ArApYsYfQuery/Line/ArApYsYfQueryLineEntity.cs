/*
 * Serializable parameter set for the line-form report, extending PageBaseParams with date strings,
 * filter identifiers, paging values and zero-display flags; ArApYsYfQueryLine reads the dates and
 * passes the whole object on.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery.Line
{
    [Serializable]
    public class ArApYsYfQueryLineEntity : PageBaseParams
    {
        /// <summary>
        /// Column paging defaults to page 0 with 5 columns per page.
        /// </summary>
        public int ColumnPageSize { get; set; } = 5;
        public string startdate { get; set; }
        public int ColumnPageIndex { get; set; } = 0;
        public string enddate { get; set; }
        public int sid { get; set; }
        public string bid { get; set; }
        public string did { get; set; }
        public string eid { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public int bcount { get; set; }
        public int bpageno { get; set; }
        public int issum { get; set; }
        public int showzero { get; set; }
        public int showbtypezero {get;set;}
    }
}
