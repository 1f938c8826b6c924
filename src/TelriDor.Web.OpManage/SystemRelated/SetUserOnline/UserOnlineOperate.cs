/*
 * Operation log report for the session's company. The controller sets default start and end dates
 * and binds a UserOnlineLogDataProvider. SetQueryParams normalizes incoming filters, then Query
 * builds one SQL statement over FMD_OperateLog joined to FMD_AccountList. It adds a parameterized
 * condition for each non-empty filter and sorts newest first.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Attributes;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;

namespace TelriDor.Web.OpManage.SystemRelated.SetUserOnline
{
    [IsLogin(WebSysType.OpManage)]
    public class UserOnlineOperate : ReportBaseController<UserOnlineLogPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // These dates are only the initial values of the date filters.
            Context["startdate"] = UserConfigSetting.MothFirstDay;  //开始日期
            Context["enddate"] = UserConfigSetting.NowDate;       //结束日期        
            //绑定数据源
            Context["LogDataSource"] = new UserOnlineLogDataProvider(pageParams);
        }

        /// <summary>
        /// The title comes straight from the ReportPageInfo built in GetPageInfo.
        /// </summary>
        protected override string PageTitle(ReportPageInfo pageInfo)
        {
            return pageInfo.PageTitle;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "在线人员操作日志"
            };
        }

    }

    /// <summary>
    /// Every filter is a string, and an empty one adds no condition. Of these, only EndDate is
    /// parsed as a date.
    /// </summary>
    [Serializable]
    public class UserOnlineLogPageParam:PageBaseParams
    {
        /// <summary>
        /// 帐套关键字
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 查询开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 查询结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 操作员IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 操作员工号/姓名
        /// </summary>
        public string Employee { get; set; }
    }

    [Serializable]
    public class UserOnlineLogDataProvider : MemoryDataProviderBase<UserOnlineLogPageParam>
    {
        /// <summary>
        /// Queries run on the session connection string.
        /// </summary>
        public UserOnlineLogDataProvider(UserOnlineLogPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {

        }
        protected override DataTable Query()
        {
            using (var context = DbContextFactory.Create())
            {
                var parameters = new SqlDbParameters();
                // Rows are always limited to the session's company. The join also matches
                // companyID, so an account from another company never pairs with a log row.
                parameters.Add("@companyID", SessionManager.CompanyID);
                var sql = string.Format(@"select b.DBName,b.AName,b.ACode,a.eusercode,a.efullname,a.operatetime,a.operateIP 
                          from  FMD_OperateLog a inner join FMD_AccountList b on a.accountid = b.id  and a.companyID = b.companyID where a.companyID = @companyID");
                // StartDate is bound as given and compared inclusively with operatetime.
                if (!string.IsNullOrEmpty(queryParams.StartDate))
                {
                    parameters.Add("@StartDate", queryParams.StartDate);
                    sql = sql + " and A.operatetime >=@StartDate ";
                }
                // EndDate is moved one day later so the whole end day is included; an end date of
                // the 5th becomes the 6th. If parsing fails, SetDateStr stays empty and the empty
                // string is still bound.
                if (!string.IsNullOrEmpty(queryParams.EndDate))
                {
                    string SetDateStr = "";
                    DateTime OccurDate = DateTime.Now;
                    if (DateTime.TryParse(queryParams.EndDate, out OccurDate))
                    {
                        SetDateStr = OccurDate.AddDays(1).ToString("yyyy-MM-dd");
                    }
                    parameters.Add("@EndDate", SetDateStr);
                    sql = sql + " and A.operatetime <=@EndDate ";
                }
                if (!string.IsNullOrEmpty(queryParams.Account))
                {
                    // Wrapping in % makes a contains match on DBName, AName or ACode. Any % or _
                    // typed by the user keeps its LIKE meaning.
                    parameters.Add("@Account", "%" + queryParams.Account + "%");
                    sql = sql + " and (b.DBName like @Account or b.AName like @Account or b.ACode like @Account)";
                }
                if (!string.IsNullOrEmpty(queryParams.IP))
                {
                    parameters.Add("@IP", "%" + queryParams.IP + "%");
                    // IP also uses a contains match, so a partial address matches every IP that
                    // contains it.
                    sql = sql + " and A.operateIP like @IP ";
                }
                if (!string.IsNullOrEmpty(queryParams.Employee))
                {
                    parameters.Add("@Employee", "%" + queryParams.Employee + "%");
                    // Matches either the employee code or the full name.
                    sql = sql + " and (a.eusercode like @Employee or a.efullname like @Employee)";
                }
                // Newest operations come first.
                sql = sql + string.Format(" order by A.operatetime desc");
                return context.QueryDataTable(sql, parameters);
            }
        }

        /// <summary>
        /// Copies each filter with null turned into empty and surrounding spaces trimmed, so a
        /// blank or whitespace-only field adds no condition in Query.
        /// </summary>
        public override void SetQueryParams(UserOnlineLogPageParam argument)
        {
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull().Trim();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull().Trim();
            queryParams.IP = argument.IP.AsEmptyIfNull().Trim();
            queryParams.Account  = argument.Account.AsEmptyIfNull().Trim();
            queryParams.Employee = argument.Employee.AsEmptyIfNull().Trim();
        }
    }

}
