/*
 * Provides the shared entry point for bill API calls. Invoke writes the caller's user id, database
 * name and connection string into the web session, builds a login-user record from the master
 * database and registers it with SessionManager, then stores the request and hands it to the
 * subclass's Execute. IocBinding must run first: it supplies the logger and binds the shared
 * Config to the subclass's BillTypes value, and subclasses pass that Config when resolving their
 * app services. An exception thrown during setup or Execute is logged and turned into an
 * ExecuteFailed response rather than propagating.
 */
using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Invoker;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using Manufacture = TelriDor.Web.Manufacture;
using System;
using System.Linq;
using JalviTec.ORM;
using Newtonsoft.Json;
using Galbenia;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Config;
using Galbenia.Configuration;
using System.Web;
using Exception = System.Exception;
using System.Text;

namespace TelriDor.Web.Api.Invoker.Bill
{


    /// <summary>
    /// 单据调用公共基类
    /// </summary>
    public abstract class BillInvoker : OpenApi
    {

        /// <summary>
        /// Session key names come from app settings, falling back to "dbname" and "userinfo" when
        /// the setting is absent.
        /// </summary>
        public static readonly string SessionDBNameKey = AppSettings.GetString("TelriDor.Session.DBName", "dbname");

        public static readonly string SessionUserInfo = AppSettings.GetString("TelriDor.Session.UserInfo", "userinfo");

        /// <summary>
        /// 单据类型
        /// </summary>
        /// <returns></returns>
        protected abstract BillType BillTypes();

        /// <summary>
        /// Implementations dispatch on the request method name; by the time this runs, the session
        /// is prepared and ApiParameter is set.
        /// </summary>
        protected abstract ApiResponse Execute(ApiParameter apiParameter);

        public ILogger Logger { get; set; }


        /// <summary>
        /// 公共配置
        /// </summary>
        protected IBillAppConfiguration Config { get; set; }

        public BillInvoker() : base()
        {

        }

        public override void IocBinding(IIocManager ioc)
        {
            base.IocBinding(ioc);
            Logger = GetLog();
            // Config is bound to the integer value of this subclass's BillTypes(), and subclasses
            // hand this bound Config to the app services they resolve.
            Config = IocManager.Resolve<IBillAppConfiguration>();
            Config.Bind(this.BillTypes().ToInt(), null);

        }

        /// <summary>
        /// Deserializes the raw JSON body with Json.NET; a body of "null" yields null for reference
        /// types.
        /// </summary>
        protected T ConvertToEntity<T>(ApiParameter apiParameter)
        {
            return JsonConvert.DeserializeObject<T>(apiParameter.Body);
        }

        /// <summary>
        /// 获取日志功能
        /// </summary>
        /// <returns></returns>
        private ILogger GetLog()
        {
            // Falls back to a NullLogger when no ILogger is registered, so Logger.Error in
            // Invoke's catch block always has an object to call.
            if (IocManager.IsRegistered<ILogger>())
            {
                return IocManager.Resolve<ILogger>();
            }
            else
            {
                return new NullLogger();
            }
        }

        /// <summary>
        /// Assigned in Invoke just before Execute; subclass handlers read the request body from
        /// here rather than from Execute's argument, so the order of those two lines matters.
        /// </summary>
        protected ApiParameter ApiParameter { get; set; }

        /// <summary>
        /// 接口调用起始点
        /// </summary>
        /// <param name="apiParameter"></param>
        /// <returns></returns>
        public override ApiResponse Invoke(ApiParameter apiParameter)
        {
            try
            {
                //设置上下文环境，这个非常必须（原因，有些服务是可以接受sessionUserId或者seesionOpmanage等联合登录情况的）
                HttpContext.Current.Session[AppConfig.Current.SessionUserIDKey] = apiParameter.UserId;
                HttpContext.Current.Session[SessionDBNameKey] = apiParameter.ApiInfo.DBName;
                HttpContext.Current.Session[AppConfig.Current.LogConfig.ConnectionStringSessionVar] = TelriDor.DbConnection.ConnectionUtils.GetConnectionString(apiParameter.ApiInfo.DBName);

                #region 设置用户登录信息，以提供兼职或者兼岗单据权限
                using (var masterDbContext = this.IocManager.Resolve<DbConnection.IDbContextFactory>().CreateFxMaster())
                {
                    // Doubles any closing bracket so the name stays inside the [..] delimiters it
                    // is formatted into, e.g. "a]b" becomes "a]]b"; a null name becomes empty.
                    string quotedDbName = (apiParameter.ApiInfo.DBName ?? string.Empty).Replace("]", "]]");
                    StringBuilder sql = new StringBuilder();
                    // The IF EXISTS guard yields no rows when the name is absent from
                    // sys.databases, so the cross-database join runs only against an existing
                    // database; the same quoted name fills both {0} and {1}.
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
                    SqlDbParameters masterSqlparam = new SqlDbParameters();
                    masterSqlparam.Add("@EID", apiParameter.UserId);
                    masterSqlparam.Add("@DBName", apiParameter.ApiInfo.DBName ?? string.Empty);
                    // With no matching row, the user is a fresh LoginUserInfo, so the assignments
                    // below still have an object to fill.
                    LoginUserInfo user = masterDbContext.Query<LoginUserInfo>(sql.ToString(), masterSqlparam).FirstOrDefault() ?? new LoginUserInfo();

                    StringBuilder sql1 = new StringBuilder();
                    sql1.Append(@"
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
                                WHERE   DBName=@dbname");
                    SqlDbParameters param1 = new SqlDbParameters();
                    param1.Add("@dbname", apiParameter.ApiInfo.DBName);
                    // The account row is looked up by database name; a missing row leaves a
                    // default model whose values are copied onto the user as they are.
                    TelriDor.Web.Models.MasterDB.AccountList_Model accountInfo = masterDbContext.Query<TelriDor.Web.Models.MasterDB.AccountList_Model>(sql1.ToString(), param1).FirstOrDefault() ?? new TelriDor.Web.Models.MasterDB.AccountList_Model();


                    // These values overwrite whatever the user query returned for these fields;
                    // IsLoginOpManage is always false on this path.
                    user.CompanyID = accountInfo.CompanyID;
                    user.DataBase = apiParameter.ApiInfo.DBName;
                    user.IsActived = accountInfo.Actived;
                    user.IsLoginOpManage = false;
                    user.AccountID = accountInfo.ID;
                    user.AccountCode = accountInfo.ACode;
                    user.AccountName = accountInfo.AName;
                    user.ConnectionString = TelriDor.DbConnection.ConnectionUtils.GetConnectionString(apiParameter.ApiInfo.DBName);

                    user.YunCID = accountInfo.YunCID;
                    SessionManager.SetLoginInfo(user);

                }
                #endregion

                this.ApiParameter = apiParameter;
                return Execute(apiParameter);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // The response text is the same save-failure message for every method, with only
                // the exception message appended.
                return new ApiResponse(ApiCode.ExecuteFailed, $"单据保存调用失败！失败原因：{ex.Message}");
            }
        }
    }

}
