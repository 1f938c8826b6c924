/*
 * Serves the accounting period setup page, which works either on the session database or, when the
 * page's Type is 1, on a named file database. Initialize reads whether initialisation is done and
 * passes type, database name and company id to the client. BindInitialData then builds the year
 * list and period grid, either from existing Ac_Period rows or from twelve generated
 * calendar-month periods of the current year. SaveAcPeriodNew validates the submitted periods
 * through CreateTabel, sends them as a table parameter to GP_SaveAcPeriodInitail and clears the
 * cached month settings. CheckDelYear asks a stored procedure whether a year may be deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;

namespace TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations
{
    /// <summary>
    /// 会计期间设置
    /// </summary>
    [IsLogin(WebSysType.Both)]
    public class SetAcPeriod : ParamsPagerController<AcPeriodParams>
    {
        /// <summary>
        /// 页面初始化方法
        /// </summary>
        public override void Initialize()
        {
            //history账套不需要登录
            this.Configuration.IsNeedLogin = false;
            //先调用父类的方法
            base.Initialize();
            //设置初始化状态
            bool isinit = IsInitialled();
            // InitialEnabled is the inverse of the initialised flag, so the setup form is editable
            // only before initialisation.
            base.AddClientContext("isinitial", isinit);
            base.Context["InitialEnabled"] = !isinit;//初始化状态
            base.AddClientContext("type", SourceType);//类型
            base.AddClientContext("dbname", dbName());//账套名称
            base.AddClientContext("companyid", CompanyID());//企业编码
            BindInitialData();
        }
        /// <summary>
        /// 账套名称
        /// </summary>
        /// <returns></returns>
        private string dbName()
        {
            return this.pageParams.DbName;
        }
        /// <summary>
        /// 企业关联ID
        /// </summary>
        /// <returns></returns>
        private long CompanyID()
        {
            return SessionManager.CompanyID;
        }
        /// <summary>
        /// Type comes from the page parameters and decides, through CreateConn and GetFilter, which
        /// database is read and whether rows are filtered by year.
        /// </summary>
        private int SourceType
        {
            get { return this.pageParams.Type; }
        }
        /// <summary>
        /// Type 1 opens the file database named by DbName; every other value uses the default
        /// connection.
        /// </summary>
        private IDbContext CreateConn()
        {
            if (SourceType == 1)
            {
                return IocInstance.Resolve<IDbContextFactory>().CreateFileConn(dbName());
            }
            return IocInstance.Resolve<IDbContextFactory>().Create();
        }
        /// <summary>
        /// 默认会计年份
        /// </summary>
        /// <returns></returns>
        private int GetFYear()
        {
            // A blank Fyear gives the current year; otherwise the text is converted, with the
            // current year passed to ConvertInt as the fallback.
            if (this.pageParams.Fyear.IsNullOrWhiteSpace()) return DateTime.Now.Year;
            return this.pageParams.Fyear.ConvertInt(DateTime.Now.Year);
        }
        /// <summary>
        /// 生成指定年度的默认期间数据
        /// </summary>
        /// <param name="nowfyear"></param>
        /// <returns></returns>
        private IDictionary<string, IList<Ac_Period_Model>> GenerateDetails(int nowfyear)
        {

            //当年期间
            var data = new Dictionary<string, IList<Ac_Period_Model>>();
            var result = new List<Ac_Period_Model>();
            // Builds one period per calendar month. The end is the first day of the next month
            // minus one day, and fday counts both ends; February 2024, for example, runs from 1 to
            // 29 February with fday 29, and December ends on 31 December.
            for (int i = 1; i < 13; i++)
            {
                var model = new Ac_Period_Model();
                var monthstart = new DateTime(nowfyear, i, 1);
                var monthend = new DateTime(nowfyear, i, 1).AddMonths(1).AddDays(-1);
                var pdays = monthend.Subtract(monthstart).Days + 1;
                model.fyear = nowfyear; model.fperiod = i;
                model.fbegin = monthstart; model.fend = monthend;
                model.fday = pdays;
                result.Add(model);
            }
            // The single entry is keyed by the year as text, the same key form that
            // BindInitialData and CreateTabel use.
            data.Add(nowfyear.ToString(), result);
            return data;
        }
        /// <summary>
        /// 获取当前账套信息：会计年，期间
        /// </summary>
        /// <returns></returns>
        private IHashObject GetOpenPeroid()
        {

            using (var db = CreateConn())
            {
                // Reads the FYear and Period settings. Keys are lowercased and trimmed, so callers
                // look them up as fyear and period, and a missing setting simply leaves its key
                // absent.
                string sql = @"SELECT configname, value  FROM sys_userconfig where configName IN('FYear','Period') ";
                var hashDbArgs = new SqlDbParameters();
                hashDbArgs.Add("@fyear", GetFYear());
                IHashObject rows = new HashObject();
                db.Select(sql, hashDbArgs).AsList().ForEach(item =>
                 {
                     string Key = item.GetValue<string>("configname").ToLower().Trim();
                     rows[Key] = item.GetValue<string>("value", "");
                 });
                return rows;
            }
        }
        /// <summary>
        /// 是否存在会计期间数据
        /// </summary>
        /// <returns></returns>
        private bool ExistsYearsData()
        {
            using (var db = CreateConn())
            {
                string sql = "SELECT COUNT(1) FROM Ac_Period ";
                // True when Ac_Period holds any row at all, whatever the year.
                return db.ExecuteScalar<int>(sql) > 0;
            }
        }

        /// <summary>
        /// Passes year 0 unless told otherwise, which is how BindInitialData calls
        /// Web_GetAcPeriodList; a null result from AsList becomes an empty list.
        /// </summary>
        private IList<Ac_Period_Model> GetAcPeriodList(IDbContext db, int year = 0)
        {
            var getArgs = new SqlDbParameters();
            getArgs.Add("@year", year);
            var list = db.Query<Ac_Period_Model>("Web_GetAcPeriodList", getArgs, commandType: System.Data.CommandType.StoredProcedure);
            return list.AsList() ?? new List<Ac_Period_Model>();
        }
        private string GetFilter()
        {
            // Only file databases (Type 1) are restricted by FYear; the filter text relies on the
            // @fyear parameter that GetMasterBindData adds.
            if (this.SourceType != 1)
            {
                return "";
            }
            else
            {
                return " and FYear=@fyear";
            }
        }
        private IHashObject GetMasterBindData()
        {
            // Takes the earliest row flagged IsCurrent. se is 1 when NatureCount is 12 and ss is 1
            // when it is 13, and a null isnature reads as 0.
            var sql = @" SELECT TOP 1  fyear
                                                                ,fmonth
                                                                , ISNULL(isnature,0) isnature
                                                                ,CASE WHEN NatureCount=12 THEN 1 ELSE 0 END se
                                                                ,CASE WHEN NatureCount=13 THEN 1 ELSE 0 END ss
                                        FROM Ac_Period where 1=1 AND IsCurrent=1 " + GetFilter() + " ORDER BY FYear ASC,FMonth ASC";
            using (var db = CreateConn())
            {
                var getArgs = new SqlDbParameters();
                getArgs.Add("@fyear", GetFYear());
                return db.SelectFirstRow(sql, getArgs);
            }
        }
        /// <summary>
        /// 账套是否已进行初始
        /// </summary>
        /// <returns></returns>
        private bool IsInitialled()
        {
            using (var db = CreateConn())
            {
                var sql = @" SELECT value FROM sys_userconfig  where configName='inicanmodify'";
                // Only a stored value of "1" counts as initialised; any other value means the
                // account set is not initialised.
                return db.ExecuteSingle<string>("0", sql) == "1";//1表示证明已经做过初始化
            }
        }
        /// <summary>
        /// 获取数据的年份列表
        /// </summary>
        /// <returns></returns>
        private IList<int> GetDBYearList(IDbContext db)
        {
            var sql = "SELECT distinct fyear FROM Ac_Period";
            // Returns the distinct years present in Ac_Period, in no guaranteed order.
            return db.Query<int>(sql).AsList() ?? new List<int>();
        }
        private string FYearsList(IList<int> list, out int maxYear)
        {
            // Max throws on an empty list, so callers must pass at least one year. The years come
            // back joined by commas, for example 2023,2024.
            maxYear = list.Max();
            return string.Join(",", list);
        }
        /// <summary>
        /// 绑定初始的数据
        /// </summary>
        private void BindInitialData()
        {
            var data = new HashObject();
            IList<Ac_YearList> fyearlist = new List<Ac_YearList>();
            //当前账套存在年份信息
            if (ExistsYearsData())
            {

                //当前账套信息
                var currdata = GetOpenPeroid();
                //当前账套年份
                var openYear = currdata.GetValue<int>("fyear", DateTime.Now.Year);
                //当前账套期间
                var openPeriod = currdata.GetValue<int>("period", DateTime.Now.Month);
                IList<Ac_Period_Model> list = new List<Ac_Period_Model>();
                IDictionary<string, List<Ac_Period_Model>> alldbdata;//会计期间列表数据
                IList<Ac_Period_Model> griddata;
                using (var db = CreateConn())
                {
                    // All years are loaded in one call and grouped in memory below.
                    list = GetAcPeriodList(db);
                }
                //按年份分组
                var groupBy = list.GroupBy(item => item.fyear);
                IList<Ac_YearList> ExistsYearList = new List<Ac_YearList>();
                int existsMaxYear = 0;
                //会计期间绑定的的列表库数据
                alldbdata = groupBy.ToDictionary(group =>
                {
                    // The key selector also adds each year to ExistsYearList and tracks the
                    // highest year, so both are filled as a side effect of building the
                    // dictionary.
                    var year = group.Key;
                    if (year > existsMaxYear) existsMaxYear = year;
                    ExistsYearList.Add(new Ac_YearList { id = year, text = year.ToString() });
                    return year.ToString();
                }, group => group.ToList());
                //当前年份的期间列表
                griddata = alldbdata.Where(item => item.Key.Equals(openYear.ToString())).FirstOrDefault().Value ?? new List<Ac_Period_Model>();
                // When the open year has no periods, the lookup above yields a default pair whose
                // Value is null, and the grid falls back to an empty list. For example, data for
                // 2023 and 2024 with open year 2025 gives an empty grid and fmaxyear 2024. The max
                // year stays 0 only when no rows came back, and it then becomes the current year.
                if (existsMaxYear <= 0) existsMaxYear = DateTime.Now.Year;

                //当前年份
                data["fyear"] = openYear;
                // The year fields take the open year, and the year-system flags isnature, se and
                // ss are set to fixed values in this branch.
                data["fyearlist"] = openYear;// 年份列表
                data["fmaxyear"] = existsMaxYear;//已存在的最大年份
                data["fmonth"] = openPeriod;//当前账套期间
                data["isnature"] = 1;// 系统日期的年制
                data["se"] = 1;//系统日期的年制是否为1
                data["ss"] = 0;//系统日期的年制是否为2
                data["fyeardate"] = openYear;//默认年份
                data["gridlist"] = griddata;
                data["fyeardbdata"] = alldbdata;
                //设置初始化年份列表列表数据
                fyearlist = ExistsYearList.OrderBy(key => key.id).AsList();
            }
            else
            {
                DateTime now = DateTime.Now;
                int DefaultYear = now.Year;// 系统时间的年份
                data = new HashObject();
                data["fyear"] = DefaultYear;// 系统时间的年份
                data["fyearlist"] = DefaultYear;// 年份列表
                data["fmaxyear"] = DefaultYear;//系统日期的年份
                data["fmonth"] = DateTime.Now.Month;//系统日期的月份
                data["isnature"] = 1;// 系统日期的年制
                data["se"] = 1;//系统日期的年制是否为1
                data["ss"] = 0;//系统日期的年制是否为2
                data["zd"] = 0;//是否自动计算日期
                //第一期已自动计算
                var alldbdata = GenerateDetails(DefaultYear);
                // With no stored periods, the grid shows the twelve generated months of the
                // current year, and the year list holds only that year.
                data["gridlist"] = alldbdata[DefaultYear.ToString()];
                data["fyeardbdata"] = alldbdata;
                //设置初始化年份列表列表数据
                fyearlist = bindCurrYearsList();
            }
            // Both branches set isnature to 1, so ssReadOnly is true in every case shown here.
            this.Context["ssReadOnly"] = data.GetValue<int>("isnature", 1) == 1;//制度是否只读
            this.Context["fyearlist"] = fyearlist;//初始化年份列表数据
            this.Context["data"] = data;
        }
        /// <summary>
        /// 默认的会计年份列表
        /// </summary>
        /// <returns></returns>
        private IList<Ac_YearList> bindCurrYearsList()
        {
            // Returns a single entry for the current year, with both id and text set to it.
            var year = DateTime.Now.Year;
            List<Ac_YearList> list = new List<Ac_YearList>();
            Ac_YearList rateList = new Ac_YearList();
            rateList.id = year;
            rateList.text = year.ToString();
            list.Add(rateList);
            return list;
        }
        /// <summary>
        /// 会计期间保存执行方式2
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo SaveAcPeriodNew(AcPeriodSaveDto dto)
        {
            var result = new ResultInfo();
            var dbName = dto.dbname ?? "";
            try
            {
                // A null data set is replaced by an empty one, which CreateTabel accepts and turns
                // into an empty table.
                if (dto.data == null) dto.data = new Dictionary<string, IList<Ac_Period_Model>>(); ;//所有会计期间数据
                var tabresult = CreateTabel(dto.data);
                var table = tabresult.ResultData;
                // Validation failures return CreateTabel's code and message before any connection
                // is opened.
                if (tabresult.Code != Core.RETURN_STATUS.SUCCESS.ToString())
                {
                    result.Msg = tabresult.Msg;
                    result.Code = tabresult.Code;
                    return result;
                }
                // flag 1 opens the file database named in dto.dbname, and any other flag uses the
                // default connection; the same flag is also sent as @Type.
                using (var db = dto.flag == 1 ? IocInstance.Resolve<IDbContextFactory>().CreateFileConn(dbName) : IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var SaveArgs = new SqlDbParameters();
                    SaveArgs.Add("@Fyear", dto.fyear);
                    SaveArgs.Add("@Period", dto.fperiod);
                    SaveArgs.Add("@IsNature", dto.isnature);
                    SaveArgs.Add("@Naturecount", dto.naturecount);
                    SaveArgs.Add("@isdynamic", dto.isdynamic);
                    SaveArgs.Add("@Eid", SessionManager.EID);
                    SaveArgs.Add("@Type", dto.flag);
                    // The validated rows go as a table-valued parameter of the database type
                    // Type_AcPeriodInitail, built in CreateTabel with the columns fyear, fperiod,
                    // fbegin and fend.
                    SaveArgs.Add("@Grid", table, "Type_AcPeriodInitail");
                    db.ExecuteReturnValueProcedure("GP_SaveAcPeriodInitail", SaveArgs);
                    // The month settings cache for this account and company is cleared only after
                    // the procedure returns without throwing.
                    StypeMonthProcSetting.InvalidateCache(SessionManager.AccountId(), SessionManager.CompanyID);
                }

            }
            catch (System.Data.SqlClient.SqlException sqlex)
            {
                // SQL errors reach the client with their message and the DBTip code; any other
                // exception is logged, and only its log id is returned.
                result.Msg = sqlex.Message;
                result.Code = Core.RETURN_STATUS.DBTip.ToString();
                return result;
            }
            catch (Exception ex)
            {
                var log = IocInstance.Log.Error(ex);
                result.Msg = string.Format("发生未知异常,logID={0}", log);
                result.Code = Core.RETURN_STATUS.ERROR.ToString();
                return result;
            }
            result.Code = Core.RETURN_STATUS.SUCCESS.ToString();
            return result;
        }
        /// <summary>
        /// 获取连接字符串 
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        private string getConnectionString(string dbName)
        {
            // When IsLoginOp is true, a database name is required and that database's own
            // connection string is used. Otherwise the current session's connection string is
            // returned and dbName is ignored.
            bool islogin = SessionManager.IsLoginOp;
            if (islogin && string.IsNullOrWhiteSpace(dbName))
            {
                throw new MessageException("数据库为空");
            }
            return (islogin ? TelriDor.DbConnection.ConnectionUtils.GetConnectionString(dbName) : TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString);
        }
        /// <summary>
        /// 检查是否可以删除年度
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo CheckDelYear(AcYearsDto dto)
        {
            var result = new ResultInfo();
            // The result starts as success and stays so unless the connection lookup or
            // Web_CheckDelYear throws.
            result.Code = Core.RETURN_STATUS.SUCCESS.ToString();
            try
            {
                bool islogin = SessionManager.IsLoginOp;//是否已经登录
                //创建一个会计年表
                var goodtabl = new DataTable();
                // The year is sent as a one-row table with a single text column, FYear.
                goodtabl.Columns.Add("FYear", typeof(string));//会计期间年
                var row = goodtabl.NewRow();
                row["FYear"] = dto.year;
                goodtabl.Rows.Add(row);
                //获取连接字符串
                string connstr = getConnectionString(dto.dbname);
                using (var db = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connstr))
                {
                    var searchArgs = new SqlDbParameters();
                    searchArgs.Add("@Fyear", goodtabl);
                    db.ExecuteReturnValueProcedure("Web_CheckDelYear", searchArgs);
                }
            }
            catch (System.Data.SqlClient.SqlException sqlex)
            {
                // Errors raised by the procedure arrive as a SqlException, whose message is
                // returned with the SQLERROR code.
                result.Code = Core.RETURN_STATUS.SQLERROR.ToString();
                result.Msg = sqlex.Message;
                return result;
            }
            catch (Exception e)
            {
                // A missing database name from getConnectionString also lands here, so it is
                // logged and reported only with a log id.
                var log = IocInstance.Log.Error(e);//记录日志
                result.Code = Core.RETURN_STATUS.ERROR.ToString();
                result.Msg = "未知异常！LogID=" + log;
                return result;
            }
            return result;
        }
        #region 生成保存会计期间的Table构造
        /// <summary>
        /// 生成会计期间的Table构造
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private ResultOutput<DataTable> CreateTabel(IDictionary<string, IList<Ac_Period_Model>> list)
        {
            var result = new ResultOutput<DataTable>();
            // Every early return below keeps the CheckNoPass code, with a message naming the year
            // key and the 1-based row.
            result.Code = Core.RETURN_STATUS.CheckNoPass.ToString();
            //创建一个会计年表
            var gooddtal = new DataTable();
            gooddtal.Columns.Add("fyear", typeof(int));//会计期间年
            gooddtal.Columns.Add("fperiod", typeof(int));//会计期间月
            gooddtal.Columns.Add("fbegin", typeof(DateTime));//会计期间开始时间
            gooddtal.Columns.Add("fend", typeof(DateTime));//会计期间结束时间
            #region 会计期间设置行数据为空验证
            // A null map returns PeriodEmpty with an empty table. A map with no years, or with
            // years whose lists are empty, passes and yields an empty table.
            if (list == null)
            {
                result.Code = Core.RETURN_STATUS.PeriodEmpty.ToString();
                result.Msg = "";
                result.ResultData = gooddtal;
                return result;
            }
            #endregion
            #region 会计期间设置
            foreach (var item in list)
            {
                var griddata = item.Value;
                if (griddata != null && griddata.Count > 0)
                {
                    var index = 0;
                    // currTime is reset for each year, so continuity is checked only between rows
                    // of the same year.
                    DateTime? currTime = null;
                    foreach (var itemopen in griddata)
                    {
                        index++;
                        if (itemopen.fday <= 0)
                        {
                            result.Msg = string.Format("【{0}】年的第{1}行的期间天数为【{2}】天，设置的期间天数必须大于等于1天！", item.Key, index, itemopen.fday);
                            return result;
                        }
                        if (itemopen.fperiod <= 0)
                        {
                            result.Msg = string.Format("【{0}】年的第{1}行没有填写会计期间，请填写！", item.Key, index);
                            return result;
                        }
                        // Periods must be numbered 1, 2, 3 and so on in row order; a year that
                        // lists period 2 first fails at row 1.
                        if (itemopen.fperiod != index)
                        {
                            result.Msg = string.Format("【{0}】年的第{1}行行会计期间不正确，应为{2}！", item.Key, index, index);
                            return result;
                        }
                        if (!itemopen.fbegin.HasValue)
                        {
                            result.Msg = string.Format("【{0}】年的第{1}行没有选择开始时间！", item.Key, index);
                            return result;
                        }
                        if (!itemopen.fend.HasValue)
                        {
                            result.Msg = string.Format("【{0}】年的第{1}行没有选择结束时间！", item.Key, index);
                            return result;
                        }
                        if (currTime.HasValue)
                        {
                            // Each start must fall on the day after the previous end, compared as
                            // short date text so that times of day are ignored. An end of 31
                            // January, for example, needs the next row to start on 1 February.
                            if (!currTime.Value.AddDays(1).ToShortDateString().Equals(itemopen.fbegin.Value.ToShortDateString()))
                            {
                                result.Msg = string.Format("【 {0}】年的第{1}行的开始时间与上一条日期不连续，请确认！", item.Key, index);
                                return result;
                            }
                        }
                        var newRow = gooddtal.NewRow();
                        // fyear is taken from each row, not from the dictionary key, and fday is
                        // checked above but not written to the table.
                        newRow["fyear"] = itemopen.fyear;
                        newRow["fperiod"] = itemopen.fperiod;
                        newRow["fbegin"] = itemopen.fbegin;
                        newRow["fend"] = itemopen.fend;
                        gooddtal.Rows.Add(newRow);
                        currTime = itemopen.fend;
                    }
                }
            }
            // Success is reached only after every row of every year has passed the checks.
            result.Code = Core.RETURN_STATUS.SUCCESS.ToString();
            result.ResultData = gooddtal;
            #endregion
            return result;
        }
        #endregion
    }
}
