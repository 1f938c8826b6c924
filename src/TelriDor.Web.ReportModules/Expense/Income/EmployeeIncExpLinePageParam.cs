/*
 * Carries the filters and paging state of the income/expense line report between the page and
 * EmployeeIncExpLineDataProvider, with OperatorId filled from SessionManager.EID whenever an
 * instance is created.
 */
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.ReportModules.Expense.Income
{
    [Serializable]
    public class EmployeeIncExpLinePageParam : PageBaseParams
    {
        /// <summary>
        /// nPageCol starts at 1 and ColumnPageSize at 5; the provider adopts a ColumnPageSize only
        /// when it is above zero.
        /// </summary>
        public int nPageCol { get; set; } = 1;
        public int ColumnPageSize { get; set; } = 5;

        public EmployeeIncExpLinePageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }

        public string startdate { get; set; }

        public string enddate { get; set; }

        public string type { get; set; }

        public string dbname { get; set; }

        public string dtypeid { get; set; }

        public string etypeid { get; set; }

        /// <summary>
        /// sid is the key Initialize uses to look up stypeid in bas_stype, and stypeid itself is
        /// filled there rather than by the caller.
        /// </summary>
        public int sid { get; set; }

        public string stypeid { get; set; }
      
        public string atypeid { get; set; }
        public bool IsReporting { get; set; }

        public string usercode { get; set; }
        public string fullname { get; set; }
        public int ColumnPageIndex { get; set; }
    }
}
