/*
 * Serializable parameter bag for the list report. The constructor sets OperatorId from the session
 * EID. The list controller overwrites startdate, enddate and stypeid with the current month and
 * the user's StypeID. It also turns null atypeid, btypeid and etypeid into empty strings before
 * building its provider.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application;

namespace TelriDor.Web.ReportModules.Expense.Income.AllIncome
{
    [Serializable]
    public class QueryIncExpListBasePageParam : PageBaseParams
    {
        public QueryIncExpListBasePageParam()
        {
            this.OperatorId = SessionManager.EID;
        }
        public int OperatorId
        {
            get;
            set;
        }
        public string startdate
        {
            get;
            set;
        }
        public string enddate
        {
            get;
            set;
        }
        /// <summary>
        /// "income" selects the income titles, page id and permission keys; any other value is
        /// treated as expense.
        /// </summary>
        public string type
        {
            get;
            set;
        }
        public string dbname
        {
            get;
            set;
        }
        public string did
        {
            get;
            set;
        }
        public string eid
        {
            get;
            set;
        }
        /// <summary>
        /// When set, the list page shows this raw value as the display name instead of the user's
        /// full name.
        /// </summary>
        public string sid
        {
            get;
            set;
        }
        public string stypeid
        {
            get;
            set;
        }

        public string etypeid
        {
            get;
            set;
        }
        public string btypeid
        {
            get;
            set;
        }
        public string atypeid
        {
            get;
            set;
        }
        public bool IsReporting
        {
            get;
            set;
        }
    }
}
