/*
 * Serializable parameter bag for the detail report, shared by the page controller and its data
 * provider. The constructor stamps OperatorId with the session EID. FromPage defaults to "I",
 * which selects the standard detail procedure.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application;

namespace TelriDor.Web.ReportModules.Expense.Income.AllIncome
{
    [Serializable]
    public class QueryIncExpDetailBasePageParam : PageBaseParams
    {
        public QueryIncExpDetailBasePageParam()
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
      /// "income" selects the income variant and any other value is treated as expense. "pay" also
      /// remaps config id 401 to 403.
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
      public string sid
      {
          get;
          set;
      }
      /// <summary>
      /// Holds a SID when the page starts. The controller's Initialize replaces it with the
      /// matching bas_stype typeid before the query runs.
      /// </summary>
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
      /// <summary>
      /// Only the value "E" changes behaviour, by selecting the Etype detail procedure.
      /// </summary>
      public String FromPage { get; set; } = "I";
    }
}
