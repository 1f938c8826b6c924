/*
 * Holds query filters and column paging values for a report page. It uses the same defaults as
 * EmployeeIncExpLinePageParam: nPageCol 1, ColumnPageSize 5, and OperatorId taken from
 * SessionManager.EID at construction. Besides the shared fields it adds dids and eids, and it has
 * no stypeid, usercode or fullname.
 */
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.ReportModules.Expense.Income
{
    [Serializable]
    public class QueryPTypeSaleListPageParam : PageBaseParams
    {
        public int nPageCol { get; set; } = 1;
        public int ColumnPageSize { get; set; } = 5;
        public QueryPTypeSaleListPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }

        public string startdate { get; set; }

        public string enddate { get; set; }

        public string type { get; set; }

        public string dbname { get; set; }

        public string dtypeid { get; set; }

        public string dids { get; set; }

        public string etypeid { get; set; }

        public string eids { get; set; }

        public int sid { get; set; }

        public string atypeid { get; set; }
        public bool IsReporting { get; set; }

        public int ColumnPageIndex { get; set; }
    }
}
