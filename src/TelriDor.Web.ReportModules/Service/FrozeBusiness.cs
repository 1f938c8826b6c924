/*
 * Server-side controller for freezing business data. Initialize loads the current freeze date and
 * a data provider into the page context. The web methods read that date, test it against the
 * month-process table, apply a freeze through a stored procedure, cancel selected freezes, or
 * clear every freeze row. Every method that changes freeze data calls
 * UserConfigSetting.InvalidateCache after its database work. Each method opens and disposes its
 * own connection, so no database state is shared between calls.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;        //依赖注入（生命周期管理）
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Service
{
    [NeedLogin]
    public class FrozeBusiness : ParamsPagerController<FrozeBusinessPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Initialize calls the web method directly. A null row, meaning no freeze row exists,
            // becomes an empty string, so the view always gets a string.
            IHashObject fds = GetFrozeDate();
            Context["curfrozedate"] = fds == null ? "" : fds["FrozenDate"].ToString();
            
            Context["datasource"] = new FrozeBusinessDataProvider(pageParams);
            
        }

        [WebMethod]
        public IHashObject GetFrozeDate()
        {
            using (var dbOpr = new DbHelper(ConnectionUtils.GetSessionConnectionString))
            {
                // Style 120 formats FrozenDate as 'yyyy-mm-dd hh:mi:ss' in 19 characters, and
                // SUBSTRING keeps the first 10, so only the 'yyyy-mm-dd' part comes back. Only the
                // first row is read, and the result is null when the table is empty.
                return dbOpr.SelectFirstRow("SELECT  SUBSTRING(CONVERT(CHAR(19), FrozenDate, 120), 1, 10) as FrozenDate FROM Sys_FrozenBusiness");
            }
        }

        [WebMethod]
        public bool GetMonthProcDate(string frozendate)
        {
            using (var dbOpr = new DbHelper(ConnectionUtils.GetSessionConnectionString))
            {
                dbOpr.AddParameter("@frozedate", frozendate);
                // Returns true only when some Sys_MonthProc row with MonthNo '本期' starts on or
                // before the given freeze date. The date is bound as a parameter, not concatenated
                // into the SQL.
                if (dbOpr.SelectFirstRow("SELECT 1 FROM Sys_MonthProc  WHERE MonthNo = '本期' and StartDate <= @frozedate") != null)
                {
                    return true;
                }
                else
                    return false;
            }
        }

        [WebMethod]
        public string SaveData(IHashObject data)
        {
            // ToString is called on the 'frozendate' entry, so that entry must be non-null before
            // any database work starts.
            string frozendate = data["frozendate"].ToString();

            using (var dbOpr = new DbHelper(ConnectionUtils.GetSessionConnectionString))
            {
                dbOpr.AddParameter("@sid", 2);
                dbOpr.AddParameter("@frozedate", frozendate);
                // The cache is invalidated whatever the procedure returned, but only if the call
                // did not throw. This method catches nothing, so exceptions reach the caller.
                int result = dbOpr.ExecuteNonQueryProcedure("Gp_FrozeBusiness");
                UserConfigSetting.InvalidateCache();
                // A nonzero return from the procedure call is reported as 'ok', and zero as
                // 'error'.
                if (result != 0)
                {
 
                    return "ok";
                }
                else
                {
                    return "error";
                }
            }
        }

        [WebMethod]
        public string CancelFroze(List<int> ids)
        {
            try
            {
                using (var dbOpr = new DbHelper(ConnectionUtils.GetSessionConnectionString))
                {
                    dbOpr.AddParameter("@sid", 2);
                    // The ids travel as one comma-joined string, so [3, 7, 9] becomes '3,7,9'. An
                    // empty list sends an empty string.
                    dbOpr.AddParameter("@ids", string.Join(",", ids));
                    int result = dbOpr.ExecuteNonQueryProcedure("Gp_CancelFrozeBusiness");
                    UserConfigSetting.InvalidateCache();
                    if (result != 0)
                    {
                        return "ok";
                    }
                    else
                    {
                        return "error";
                    }
                }
            }
            catch
            {
                // Any exception becomes 'error' instead of reaching the client, including the one
                // string.Join throws for a null ids list.
                return "error";
            }
        }

        [WebMethod]
        public string AllCancelFroze()
        {
           

            using (var dbOpr = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // Both deletes run in one transaction, so Sys_FrozenBusiness and
                    // Costing_FrozenDate are emptied together or not at all.
                    dbOpr.BeginTransaction();
                    dbOpr.Execute("delete from Sys_FrozenBusiness", null, dbOpr.Transaction,null ,CommandType.Text);
                    dbOpr.Execute("delete from Costing_FrozenDate", null, dbOpr.Transaction,null ,CommandType.Text);
                    dbOpr.Commit();
                    // The cache is invalidated only after the commit has succeeded.
                    UserConfigSetting.InvalidateCache();
                    return "ok";
                }
                catch
                {

                    // A failure in either delete undoes both deletes before 'error' is returned.
                    dbOpr.Rollback();
                    return "error";
                }

            }

        }
    }
}
