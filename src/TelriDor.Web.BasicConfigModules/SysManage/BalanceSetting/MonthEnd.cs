/*
 * Backs the month-end closing page. Initialize loads into Context the dates of the latest closed
 * month, the open fiscal year and period, the month-process history and the permission and costing
 * flags that the page script reads. The client then calls web methods to close the open month
 * (DoMonthEnd to DoMonthProc to Gp_InsertMonthProc), to delete a closed month (DeleteMonthEnd to
 * DeleteMonth to GP_BathDelMonthEnd), to reread state, and to run a costing computation for the
 * open period. Each public method opens its own database context. The private close and delete
 * helpers wrap their stored procedure in a transaction on the context passed in, and the caller
 * keeps reading through that context after the helper has committed or rolled back. Exceptions are
 * logged and returned to the client as result -999 instead of propagating.
 */
using System;
using System.IO;
using System.Data;
using DbType = System.Data.DbType;
using System.Collections.Generic;
using TelriDor;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Versions;
using AutoMapper;
using JalviTec.ORM;
using AutoMapper.Configuration;
using TelriDor.Web.BasicConfigModules.SysManage;
using TelriDor.Web.DataValidate;
using TelriDor.Web.BillPublicService.Costing;
using TelriDor.PushMessageSDK;
using Galbenia.Web;

using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.SysManage.BalanceSetting
{
    /// <summary>
    /// Page whose [WebMethod] members are callable from the client script; Initialize fills the
    /// Context entries the page reads.
    /// </summary>
    public class MonthEnd : Galbenia.Web.Script.Page
    {
        /// <summary>
        /// Resolved from the IoC container when the page is constructed; the catch blocks of the
        /// close and delete paths write to it.
        /// </summary>
        public ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Resolve<ILogger>("");
        public string connectionString = ConnectionUtils.GetSessionConnectionString;
        public override void Initialize()
        {
            base.Initialize();
            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                //先取年份，期间值
                var pinfo = GetInfo(UserInfoSetting.SID);
                // The null branch covers the case where no closed month row is found, so the page
                // gets empty date strings.
                if (pinfo == null)
                {
                    Context["startDate"] = string.Empty;
                    Context["endDate"] = string.Empty;
                }
                else
                {
                    // A null column also becomes an empty string; otherwise the value is reparsed
                    // with Convert.ToDateTime and formatted as yyyy-MM-dd.
                    Context["startDate"] = pinfo["startdate"] == null ? string.Empty : Convert.ToDateTime(pinfo["startdate"]).ToString("yyyy-MM-dd");
                    Context["endDate"] = pinfo["enddate"] == null ? string.Empty : Convert.ToDateTime(pinfo["enddate"]).ToString("yyyy-MM-dd");
                }
            }

            Context["deleteMonth"] = LimitSetting.LIMIT_MONTH_END_DELETE;
            var independentset = UserConfigSetting.StypeIndependentOpen;
            var iftypeset = UserConfigSetting.IfSType;
            Context["ShowSType"] = false;

            // costingVisible is "0" only for Costing modes 1 and 4; costingshow below is true for
            // modes 0, 2 and 4, so mode 4 hides one element and shows the other.
            if (UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 4)
            {
                Context["costingVisible"] = "0";
            }
            else
            {
                Context["costingVisible"] = "1";
            }

            string FYear = GetFyear(UserInfoSetting.SID);
            string FPeriod = GetPeriod(UserInfoSetting.SID);
            // Year and period are joined without padding, so year Y and period 3 give Y年3月; a null
            // from either query concatenates as empty text.
            Context["StartPeriod"] = FYear + "年" + (FPeriod) + "月";
            Context["IscostingChecked"] = false;
            // The details list from the Web_GetMothProcInfos procedure feeds both the pager source
            // and the month dropdown built by GetMonthList.
            HashObjectList sourcelist = (HashObjectList)GetMonthProc(UserInfoSetting.SID).GetValue<HashObjectList>("details");
            Context["monthperiod"] = "";
            Context["MonthPagerSource"] = sourcelist;

            Context["isPrint"] = LimitSetting.LIMIT_MONTH_END_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_MONTH_END_EXPORT;
            // inicanmodify is false only when the setting is exactly "0"; any other value,
            // including empty, enables it.
            if (UserConfigSetting.IniCanModify == "0")
            {
                Context["inicanmodify"] = false;

            }
            else
            {
                Context["inicanmodify"] = true;
            }
            Context["costingshow"] = UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 4 || UserConfigSetting.Costing == 2 ? true : false;

            // GetMonthList also writes monthSelectIndex into Context as a side effect, so the
            // dropdown and its preselected value stay in step.
            Context["monthlist"] = GetMonthList(sourcelist);
        }

        /// <summary>
        /// Returns every month-process row for the current SID, newest first, tagging each as the
        /// open period or as closed. Period bounds come from Ac_Period through a LEFT JOIN, so a
        /// row without a matching period has null dates. TotalDays counts both ends: a period from
        /// the 1st to the 31st gives 30 + 1 = 31.
        /// </summary>
        [WebMethod]
        public List<MonthEndList> GetMonthEndList(string connectionstring)
        {
            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").CreateDbContext(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString))
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@intSID", UserInfoSetting.SID);
                var list = dbContext.Query<MonthEndList>(@"
                           SELECT CASE WHEN a.MonthNo='本期' THEN a.MonthNo ELSE '已月结' END IfMonthProc,
	                        a.FYear,a.FPeriod,b.FBegin,b.FEnd,DATEDIFF(DAY,FBegin,Fend)+1 AS TotalDays
	                        FROM Sys_MonthProc a
	                        LEFT JOIN Ac_Period b
	                        ON a.FYear=b.FYear
	                        AND a.FPeriod=b.FPeriod
	                        WHERE a.SID=@intSID
	                        ORDER BY a.FYear DESC,a.Period DESC
              
                                                ", parameters).ToList();
                return list;
            }
        }

        /// <summary>
        /// Reads the per-SID user config value whose config name is FYear. The WHERE filter on the
        /// joined table only keeps rows that have a matching user config.
        /// </summary>
        [WebMethod]
        public string GetFyear(int SID)
        {
            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();

                var strsql = @"SELECT Value
                    FROM Sys_SType_Config a
                    LEFT JOIN Sys_SType_UserConfig b
                    ON a.ConfigNo=b.ConfigNo
                    WHERE b.SID=@SID AND a.ConfigName='FYear'";

                parameters.Add("@SID", SID);
                string value = dbContext.ExecuteScalar<string>(strsql, parameters);

                return value;
            }
        }
        /// <summary>
        /// The Period config value holds an Ac_Period ID, and the join maps it to that period's
        /// FPeriod number; a null config value is treated as ID 0.
        /// </summary>
        [WebMethod]
        public string GetPeriod(int SID)
        {
            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();

                var strsql = @"SELECT c.FPeriod Value
                        FROM Sys_SType_Config a
                        LEFT JOIN Sys_SType_UserConfig b
                        ON a.ConfigNo=b.ConfigNo
                        INNER JOIN Ac_Period c
                        ON ISNULL(b.Value,0)=c.ID
                        WHERE b.SID=@SID AND a.ConfigName='Period' ";

                parameters.Add("@SID", SID);
                string value = dbContext.ExecuteScalar<string>(strsql, parameters);

                return value;
            }
        }


        /// <summary>
        /// Bundles three results for the client: details from Web_GetMothProcInfos, scoped to the
        /// SID and the session operator, endinfo with the latest Sys_MonthProc row, and info with
        /// the latest closed month's dates. As in the other methods, a sid of 0 is replaced with 2.
        /// </summary>
        [WebMethod]
        public IHashObject GetMonthProc(int sid)
        {
            HashObject obj = new HashObject();

            if (sid == 0)
            {
                sid = 2;
            }

            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@SID", sid);
                parameters.Add("@OperatorID", SessionManager.EID);

                IHashObjectList list = dbContext.Select("Web_GetMothProcInfos", parameters, null, null, System.Data.CommandType.StoredProcedure);
                obj["details"] = list;
                obj["endinfo"] = this.GetMonthEndInfo(sid, dbContext);
                obj["info"] = this.GetInfo(sid);
                return obj;
            }
        }

        /// <summary>
        /// period has the form year_period, as produced by GetMonthList. The response carries
        /// result (0, the procedure's code or -999), msg, lastend and thisstart from the latest
        /// remaining row, and startdate and enddate for the newest closed month.
        /// </summary>
        [WebMethod]
        public HashObject DeleteMonthEnd(int sid, string period)
        {
            if (sid == 0)
            {
                sid = 2;
            }
            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                HashObject obj = new HashObject();

                try
                {
                    // DeleteMonth has already committed or rolled back by the time it returns, so
                    // the reads below see the state after the delete through the same context.
                    HashObject deleteResult = this.DeleteMonth(sid, period, dbContext);
                    obj["result"] = deleteResult.GetValue<int>("value");
                    obj["msg"] = deleteResult.GetValue<string>("msg", "");
                    IHashObject monthEndInfo = this.GetMonthEndInfo(sid, dbContext);
                    obj["lastend"] = monthEndInfo == null ? string.Empty : (monthEndInfo["penddate"] == null ? string.Empty : Convert.ToDateTime(monthEndInfo["penddate"]).ToString("yyyy-MM-dd"));
                    //这里是当前月的开始日期
                    obj["thisstart"] = monthEndInfo == null ? string.Empty : (monthEndInfo["startdate"] == null ? string.Empty : Convert.ToDateTime(monthEndInfo["startdate"]).ToString("yyyy-MM-dd"));
                    var pinfo = this.GetInfo(sid);
                    // When no closed month remains, the dates fall back to the latest
                    // Sys_MonthProc row, whatever its status.
                    if (pinfo == null)
                    {
                        obj["startdate"] = monthEndInfo == null ? string.Empty : (monthEndInfo["startdate"] == null ? string.Empty : Convert.ToDateTime(monthEndInfo["startdate"]).ToString("yyyy-MM-dd"));
                        obj["enddate"] = monthEndInfo == null ? string.Empty : (monthEndInfo["penddate"] == null ? string.Empty : Convert.ToDateTime(monthEndInfo["penddate"]).ToString("yyyy-MM-dd"));
                    }
                    else
                    {
                        obj["startdate"] = pinfo["startdate"] == null ? string.Empty : Convert.ToDateTime(pinfo["startdate"]).ToString("yyyy-MM-dd");
                        obj["enddate"] = pinfo["enddate"] == null ? string.Empty : Convert.ToDateTime(pinfo["enddate"]).ToString("yyyy-MM-dd");
                    }

                    // Runs whenever DeleteMonth returns, including when the procedure reported a
                    // non-zero code. An exception skips it and lands in the catch.
                    StypeMonthProcSetting.InvalidateCache();
                    return obj;
                }
                catch (Exception ex)
                {
                    this.Logger.Error("删除月结存异常：" + ex);
                    // -999 marks an exception; no msg is set in this case, so the client gets only
                    // the code.
                    obj["result"] = -999;
                    return obj;
                }
            }
        }

        //月结存
        [WebMethod]
        public HashObject DoMonthEnd(int sid)
        {
            if (sid == 0)
            {
                sid = 2;
            }
            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                HashObject obj = new HashObject();

                var error = string.Empty;

                try
                {
                    // DoMonthProc returns value 0 with a completion message, or -2 with the
                    // procedure's own message.
                    var result = DoMonthProc(sid, dbContext);
                    obj["result"] = result.GetValue<int>("value");
                    obj["msg"] = result.GetValue<string>("msg", "");

                    // Cleared after both outcomes that return normally, so the next read of
                    // month-process settings reloads them.
                    StypeMonthProcSetting.InvalidateCache();
                    return obj;
                }
                catch (Exception ex)
                {
                    this.Logger.Error("月结存异常：" + ex);
                    obj["result"] = -999;
                    return obj;
                }
            }
        }

        /// <summary>
        /// 获取当前月的信息
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        private IHashObject GetMonthEndInfo(int sid, IDbContext dbContext)
        {
            // Picks the row holding the highest Period for the SID; TOP 1 keeps a single row even
            // if several share that value.
            if (sid == 0)
            {
                sid = 2;
            }

            var sqlparams = new SqlDbParameters();
            sqlparams.Add("@SID", sid);

            IHashObject info = dbContext.SelectFirstRow("SELECT top 1 StartDate,period as thisperiod, EndDate pEndDate FROM Sys_MonthProc WHERE Period = ( SELECT MAX(Period) FROM Sys_MonthProc WHERE SID=@SID) AND SID=@SID", sqlparams, null, null, System.Data.CommandType.Text, true);

            return info;
        }

        //月结存最近第一个月的期间信息
        [WebMethod]
        public IHashObject GetInfo(int sid, string period = "")
        {

            // period is optional; when given, the subquery is narrowed to that year and period
            // instead of the newest closed month.
            if (sid == 0)
            {
                sid = 2;
            }
            HashObject obj = new HashObject();

            string FYear = string.Empty;
            string FPeriod = string.Empty;

            var paramters = new SqlDbParameters();
            paramters.Add("@SID", sid);

            // The text before and after the first underscore becomes year and period; text with no
            // underscore makes index 1 throw.
            if (!string.IsNullOrWhiteSpace(period))
            {
                FYear = period.Split(new char[] { '_' })[0];
                FPeriod = period.Split(new char[] { '_' })[1];
                paramters.Add("@Fyear", FYear);
                paramters.Add("@Fperiod", FPeriod);
            }

            // The filters are spliced in only when a year or period was parsed, and the values
            // themselves stay parameters. The inner query skips the open-period marker and orders
            // by year then period descending, so it picks the newest closed month, or the
            // requested one. The outer query returns that row's dates formatted by
            // F_FormatDateForIniInput.
            string mysql = $@"
                    SELECT TOP 1 DBO.F_FormatDateForIniInput(a.startdate) startdate,DBO.F_FormatDateForIniInput(a.enddate) enddate 
                    FROM Sys_MonthProc a
                    INNER JOIN
                    (
                        SELECT TOP 1 FYear, FPeriod

                        FROM Sys_MonthProc

                        WHERE MonthNo <> '本期' AND SID = @SID{(FYear == string.Empty ? "" : " AND FYear=@FYear")}{(FPeriod == string.Empty ? "" : " AND Fperiod=@Fperiod")}
                        
                        ORDER BY FYear DESC, FPeriod DESC
                    ) b
                    ON a.FYear = b.FYear AND a.FPeriod = b.FPeriod
                     AND a.SID = @SID


            ";

            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {

                obj = (HashObject)dbContext.SelectFirstRow(mysql, paramters, null, null, System.Data.CommandType.Text, true);
            }
            return obj;
        }

        //获取当前SID下包含的所有subtype
        private IHashObjectList GetSTypeLine(int SID, IDbContext dbContext)
        {
            // Selects leaf subtypes (sonnum = 0) whose TypeId starts with the TypeId of the given
            // SID, or all subtypes when SID is 0. Only subtypes linked to the session operator in
            // Sys_SType_L are kept, ordered by SID, and the query runs inside the context's
            // current transaction.
            var parameters = new SqlDbParameters();
            parameters.Add("@SID", SID);
            parameters.Add("@OperatorID", SessionManager.EID);
            IHashObjectList lines = dbContext.Select(@"SELECT SID
                              FROM dbo.Bas_SType A
                              INNER JOIN (SELECT TypeId FROM BAS_STYPE WHERE SID=@SID OR @SID=0) B
                              ON (A.TypeId LIKE b.TypeId+'%')
                              INNER JOIN dbo.Sys_SType_L C ON A.TypeId=C.typeid AND EID=@OperatorID
                              WHERE sonnum=0 order by A.SID asc", parameters, dbContext.Transaction);

            return lines;
        }

        //删除某个月
        private HashObject DeleteMonth(int SID, string period, IDbContext dbContext)
        {
            // Runs GP_BathDelMonthEnd in a transaction and reads its output code and message. A
            // non-zero code rolls back and is returned as is; zero commits and returns 0 with a
            // success message. Any exception is rolled back, logged and rethrown to
            // DeleteMonthEnd, which logs it again.
            HashObject obj = new HashObject();

            int outvalue = 0;
            string outmessage = string.Empty;

            try
            {
                dbContext.BeginTransaction();

                // The split happens inside the try, so a malformed period is rolled back and
                // rethrown like any other failure.
                string FYear = period.Split(new char[] { '_' })[0];
                string FPeriod = period.Split(new char[] { '_' })[1];

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@SID", SID);
                parameters.Add("@Fyear", FYear);
                parameters.Add("@Fperiod", FPeriod);

                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                dbContext.Execute("GP_BathDelMonthEnd", parameters, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                outvalue = parameters.Get<int>("@intReturn");
                outmessage = parameters.Get<string>("@strMsg");

                if (outvalue != 0)
                {
                    dbContext.Rollback();
                    obj["value"] = outvalue;
                    obj["msg"] = outmessage;
                    return obj;
                }
                // The system data cache is cleared before the commit; a commit failure still
                // reaches the catch and rolls back.
                TelriDor.Web.Config.SysDataSetting.InvalidateCache();

                dbContext.Commit();
            }
            catch (Exception ex)
            {
                this.Logger.Error("删除月结存异常：" + ex);
                dbContext.Rollback();
                throw ex;
            }

            obj["value"] = 0;
            obj["msg"] = "已经成功删除月结记录！";
            return obj;
        }




        //校验能否月结存
        private string CheckNeedCostCompute(IHashObjectList stypeids, IDbContext dbContext)
        {
            return string.Empty;

        }

        /// <summary>
        /// 执行月结存
        /// </summary>
        /// <param name="SID"></param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        private IHashObject DoMonthProc(int SID, IDbContext dbContext)
        {
            // Runs Gp_InsertMonthProc in a transaction for the SID. Only a return code of -2 rolls
            // back and is reported with the procedure's message. Any other code commits and is
            // reported as 0 with the fixed completion message.
            HashObject obj = new HashObject();

            int outvalue = 0;
            string outmessage = string.Empty;

            try
            {
                dbContext.BeginTransaction();

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intSID", SID);
                // The fixed comment text is passed to the procedure with the new month-process
                // record.
                parameters.Add("@chvComment", "月结存");
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                dbContext.Execute("Gp_InsertMonthProc", parameters, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                outvalue = parameters.Get<int>("@intReturn");
                outmessage = parameters.Get<string>("@strMsg");

                if (outvalue == -2)
                {
                    dbContext.Rollback();
                    obj["value"] = outvalue;
                    obj["msg"] = outmessage;
                    return obj;
                }
                // Unlike DeleteMonth, the cache is cleared here after the commit succeeds.
                dbContext.Commit();
                TelriDor.Web.Config.SysDataSetting.InvalidateCache();

            }
            catch (Exception ex)
            {
                this.Logger.Error("月结存异常：" + ex);
                dbContext.Rollback();
                throw ex;
            }

            obj["value"] = 0;
            obj["msg"] = "月结存完成！";
            return obj;
        }

        private Galbenia.Web.Script.HashObjectList GetMonthList(IHashObjectList endinfo)
        {

            // Builds dropdown items only for closed months, skipping the open-period marker, and
            // keeps the order in which the procedure returned them.
            HashObjectList objlist = new HashObjectList();
            foreach (IHashObject hobject in endinfo)
            {
                HashObject obj = new HashObject();
                string IfMonthProc = hobject.GetValue<string>("ifmonthproc");
                int FYear = hobject.GetValue<int>("fyear");
                int FPeriod = hobject.GetValue<int>("fperiod");

                if (IfMonthProc != "本期")
                {
                    if (FPeriod < 10)
                    {
                        // FYear + "0" is string concatenation, so year Y and period 7 give the
                        // text Y07 and the value Y_7.
                        obj.Add("text", FYear + "0" + FPeriod);
                    }
                    else
                    {
                        // ToString makes the + a string concatenation; with two ints it would add
                        // year and period as numbers. Period 11 of year Y gives Y11.
                        obj.Add("text", FYear + FPeriod.ToString());
                    }
                    obj.Add("value", FYear + "_" + FPeriod);

                    objlist.Add(obj);
                }
            }


             // The first closed month in the list becomes the preselected value, or null when
             // there is none. This helper writes Context directly, so calling it anywhere changes
             // the page state.
             Context["monthSelectIndex"] = objlist.FirstOrDefault()?.GetValue<string>("value");


            return objlist;
        }

        [WebMethod]
        public ResultOutput CostingCompute()
        {
            // First finds the Ac_Period ID of the newest row marked as the open period, then hands
            // it to the costing service with IfMonthEnd 1 and ComputeMode 0.
            int workperiod = 0;
            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();

                parameters.Add("@SID", UserInfoSetting.SID);
                var current = dbContext.QueryFirstOrDefault(@"
                                SELECT TOP 1 DBO.F_FormatDateForIniInput(a.FBegin) startdate,DBO.F_FormatDateForIniInput(a.FEnd) enddate, a.ID
                                FROM Ac_Period a
                                INNER JOIN
                                (
                                    SELECT TOP 1 FYear, FPeriod

                                    FROM Sys_MonthProc

                                    WHERE MonthNo = '本期' AND SID = @SID

                                    ORDER BY FYear DESC, FPeriod DESC
                                ) b
                                ON a.FYear = b.FYear AND a.FPeriod = b.FPeriod
                                 

                         ", parameters);

                // current is dynamic, so ID is looked up at run time; if no open-period row
                // exists, current is null and this line throws.
                workperiod = (int)current.ID;
            }

            var connectionstring = TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString;

            ResultOutput result = new ResultOutput();


            TelriDor.Web.BillPublicService.Costing.CostingInput input = new BillPublicService.Costing.CostingInput()
            {
                SID =UserInfoSetting.SID,
                OperatorID =UserInfoSetting.UserTypeID,
                CalculateDate =DateTime.Now,
                IfMonthEnd=1,
                ComputeMode=0,
                WorkPeriod =workperiod,
                Costing = UserConfigSetting.Costing,
                 connectionString = connectionstring

            };
           

            // The costing service is resolved from the IoC container, and its ResultOutput is
            // passed to the client unchanged.
            ICostingCompute compute = TelriDor.Web.FrameWorks.IocInstance.Resolve<ICostingCompute>("");

            var re = compute.Compute(input);

            return re;

        }
    }





    /// <summary>
    /// Serializable row type for GetMonthEndList; Query&lt;MonthEndList&gt; fills its public fields
    /// from the result columns.
    /// </summary>
    [Serializable]
    public class MonthEndList : IObjectClone
    {
        public int ShowOrder;
        public string MonthEndFullName;
        public int FYear;
        public int FMonth;
    }
}
