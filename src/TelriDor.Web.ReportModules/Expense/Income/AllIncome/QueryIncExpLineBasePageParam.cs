/*
 * Serializable parameter bag for the line report, shared by the page controller and
 * QueryIncExpLineBaseDataProvider. The constructor sets OperatorId from the session EID. The other
 * properties start null and are read as query filters, with usercode and fullname as the extra
 * code and name filters.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application;

namespace TelriDor.Web.ReportModules.Expense.Income.AllIncome
{
    [Serializable]
    public class QueryIncExpLineBasePageParam : PageBaseParams
    {        
          public QueryIncExpLineBasePageParam()
        {
            this.OperatorId = SessionManager.EID;
        }      
      public int OperatorId
      {
          get;
          set;
      }
      /// <summary>
      /// Passed to the stored procedure as text without changes; neither the page nor the provider
      /// parses it.
      /// </summary>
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
      /// Expected to hold a numeric SID, which the provider converts to a typeid at query time. A
      /// null value becomes SID 0.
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
      /// Sent to the stored procedure as the code filter.
      /// </summary>
      public string usercode
      {
          get;
          set;
      }
      public string fullname
      {
          get;
          set;
      }
    }
}
