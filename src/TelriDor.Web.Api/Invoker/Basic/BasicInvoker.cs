/*
 * Base for the basic-data API handlers. Invoke prepares the session and login context for the
 * request, then hands over to the subclass's Execute. It writes the user ID, the database name and
 * the connection string into the ASP.NET session. It then reads the user's login row and the
 * account row from the master connection, merges both into one LoginUserInfo and passes that to
 * SessionManager.SetLoginInfo. Only after that does it store the parameter and call Execute.
 * Logger is set in IocBinding, which therefore has to run before Invoke. Any exception on this
 * path ends as an ExecuteFailed response carrying the exception message.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Galbenia.Configuration;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Core.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.MasterDB;
using JalviTec.ORM;


namespace TelriDor.Web.Api.Invoker.Basic
{
    /// <summary>
    /// 调用基本信息API基类
    /// </summary>
    public abstract class BasicInvoker : OpenApi
    {
        /// <summary>
        /// Session key names come from app settings and fall back to "dbname" and "userinfo" when
        /// the setting is absent; each is read once per process.
        /// </summary>
        public static readonly string SessionDBNameKey = AppSettings.GetString("TelriDor.Session.DBName", "dbname");
        public static readonly string SessionUserInfo = AppSettings.GetString("TelriDor.Session.UserInfo", "userinfo");

        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// 接口请求AipParameter
        /// </summary>
        protected ApiParameter ApiParameter { get; set; }

        /// <summary>
        /// 执行API方法
        /// </summary>
        /// <param name="apiParameter"></param>
        /// <returns></returns>
        protected abstract ApiResponse Execute(ApiParameter apiParameter);

        /// <summary>
        /// The base binding runs first so that IocManager is available to resolve the logger.
        /// </summary>
        public override void IocBinding(IIocManager ioc)
        {
            base.IocBinding(ioc);
            Logger = GetLog();
        }

        private ILogger GetLog()
        {
            // When no ILogger is registered, a NullLogger is used, so Logger is not null after
            // binding.
            if (IocManager.IsRegistered<ILogger>())
            {
                return IocManager.Resolve<ILogger>();
            }
            return new NullLogger();
        }

        /// <summary>
        /// 调用基本信息API
        /// </summary>
        /// <param name="apiParameter"></param>
        /// <returns></returns>
        public override ApiResponse Invoke(ApiParameter apiParameter)
        {
            try
            {
                // All three session entries are written before any query runs; the third holds the
                // connection string built from the requested database name.
                HttpContext.Current.Session[AppConfig.Current.SessionUserIDKey] = apiParameter.UserId;
                HttpContext.Current.Session[SessionDBNameKey] = apiParameter.ApiInfo.DBName;
                HttpContext.Current.Session[AppConfig.Current.LogConfig.ConnectionStringSessionVar] = ConnectionUtils.GetConnectionString(apiParameter.ApiInfo.DBName);
                //供应链登录信息
                using (var conn = IocManager.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    // Each ']' is doubled so the name stays one bracket-quoted identifier once
                    // formatted into the SQL, e.g. "a]b" becomes [a]]b]; a null name becomes
                    // empty.
                    var quotedDbName = (apiParameter.ApiInfo.DBName ?? string.Empty).Replace("]", "]]");
                    var sql = new StringBuilder();
                    // The batch selects only when sys.databases has the named database. Both {0}
                    // and {1} receive the same quoted name, because a database name in FROM cannot
                    // be supplied as a query parameter.
                    sql.AppendFormat(@"
                            if EXISTS (select 1 from sys.databases where name =@DBName)
                            BEGIN
                                    SELECT Top 1
                                                   e.typeid as etypeid
						                    ,e.eid as userid
						                    ,e.fullname
						                    ,e.usercode
						                    ,l.isapp
						                    ,l.iserp
						                    ,l.ispos
						                    ,l.issys
						                    ,e.[sid]
				                    FROM [{0}].dbo.Sys_LoginUser l INNER JOIN  [{1}].dbo.Bas_Employee e ON l.eid=e.eid
				                    where l.EID=@EID
                            END ", quotedDbName, quotedDbName);
                    var param = new SqlDbParameters();
                    param.Add("@EID", apiParameter.UserId);
                    param.Add("@DBName", apiParameter.ApiInfo.DBName);

                    // When no row comes back, an empty LoginUserInfo is used and is filled with
                    // the account fields below.
                    var LoginUserinfo = conn.Query<LoginUserInfo>(sql.ToString(), param).FirstOrDefault() ?? new LoginUserInfo();
                    var sql2 = @"
                                SELECT   [id]
                                              ,aguid
                                              ,acode
                                              ,aname
                                              ,dbname
                                              ,display
                                              ,displayorder
                                              ,actived
                                              ,isnull(companyid,0) as companyid
                                              ,createtime
                                              ,yuncid
                                FROM [dbo].[FMD_AccountList]
                                WHERE   DBName=@dbname";
                    var paramx = new SqlDbParameters();
                    paramx.Add("@dbname", apiParameter.ApiInfo.DBName);
                    // The account row is matched by database name and, like the login row, falls
                    // back to an empty model when missing; its ID, code, name, company, active
                    // flag and YunCID fill the account part of the login info.
                    var accountinfo = conn.Query<AccountList_Model>(sql2, paramx).FirstOrDefault() ?? new AccountList_Model();
                    //公司id
                    LoginUserinfo.CompanyID = accountinfo.CompanyID;
                    LoginUserinfo.DataBase = apiParameter.ApiInfo.DBName;
                    LoginUserinfo.IsActived = accountinfo.Actived;
                    LoginUserinfo.IsLoginOpManage = false;
                    LoginUserinfo.AccountID = accountinfo.ID;
                    LoginUserinfo.AccountCode = accountinfo.ACode;
                    LoginUserinfo.AccountName = accountinfo.AName;
                    LoginUserinfo.ConnectionString = ConnectionUtils.GetConnectionString(apiParameter.ApiInfo.DBName); ;
                    LoginUserinfo.YunCID = accountinfo.YunCID;
                    SessionManager.SetLoginInfo(LoginUserinfo);
                }

                // Subclass handlers read ApiParameter.Body rather than their argument, so this
                // assignment has to come before Execute.
                ApiParameter = apiParameter;
                return Execute(apiParameter);
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the response text appends that same message.
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.ExecuteFailed, "调用基本信息API失败！失败原因：" + ex.Message);
            }
        }
    }
}
