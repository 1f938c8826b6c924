/*
 * Checks a login against two databases. The master database, through CreateFxMaster, holds the
 * account-set list, company, config and admin tables; each account set's own database, through
 * CreateDbContext, holds the users, version rows and login counters. Login runs the whole ERP path
 * in a fixed order: it resolves the account set, checks that its database is reachable, compares
 * product type, version and master name, checks the user's password and the licence, checks the
 * online-user count, and only then writes the session and the online entry. SaasIfLogin repeats
 * those checks without writing anything. The operations-admin login and the mini-program account
 * checks work against the master tables. Every expected refusal comes back as a LoginResultData or
 * ResultInfo code and message; Login and SaasIfLogin map thrown EnCodeException codes and other
 * exceptions into that same result.
 */
using Galbenia.Dependency;
using Galbenia.Language;
using Galbenia.Web.Script;
using GartaDor.SDK;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Updates;
using GartaDor.SDK.Validation;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Accounts;
using TelriDor.Web.Authorizations;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.RealTime;
using TelriDor.Web.Logins;
using TelriDor.Web.Logins.Validation;
using TelriDor.Web.Models.MasterDB;
using TelriDor.Web.OpManage.Login.Dto;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;
using JalviTec.ORM;
using JalviTec.Standard.Encrypt.md5;

namespace TelriDor.Web.Logins
{
    /// <summary>
    /// 登录服务
    /// </summary>
    public class LoginService : ILoginService
    {
        /// <summary>
        /// Creates every database context here: CreateFxMaster for the master tables and
        /// CreateDbContext for a given account-set connection string.
        /// </summary>
        private  IDbContextFactory dbFactory;
        private readonly ILogger Logger;
        private readonly IAccountInfo accountInfo;
        /// <summary>
        /// Shared online-user store; onlineUserValidation writes to it, and
        /// ValidationOnLineUserCount reads it to count ERP users and to find an earlier login of
        /// the same user.
        /// </summary>
        private readonly IOnlineUserManager onlineUserManager;
        /// <summary>
        /// Runs the licence auto-update step; a non-zero result Code stops the login with DOG_NOT.
        /// </summary>
        private IUpdateDogData dogUpdate;
        /// <summary>
        /// Builds the licence checker for a SeriesSecurityConfiguation, and its VerificaDogInfo
        /// result decides the second DOG_NOT refusal.
        /// </summary>
        private ISeriesSecurityManager dogManager;

        /// <summary>
        /// All six dependencies arrive through the constructor, so the service holds no per-request
        /// state of its own; the session and HttpContext.Current are read when the methods run.
        /// </summary>
        public LoginService(IDbContextFactory facotry, ILogger log, IAccountInfo account, IOnlineUserManager onlineUser, IUpdateDogData dogUpdate, ISeriesSecurityManager dogManager)
        {
            this.Logger = log;
            this.dbFactory = facotry;
            this.accountInfo = account;
            this.onlineUserManager = onlineUser;
            this.dogUpdate = dogUpdate;
            this.dogManager = dogManager;
        }

        /// <summary>
        /// 获取账套数据库连接字符串 -- 返回连接字符串
        /// </summary>
        /// <param name="isSaas"></param>
        /// <param name="companyID"></param>
        /// <param name="accountDBName"></param>
        /// <returns></returns>
        private string getCompanyConnectionString(bool isSaas, long companyID, string accountDBName)
        {
            // Only accountDBName reaches ConnectionUtils, so the connection string is the same in
            // SaaS and non-SaaS mode and for any companyID.
            return ConnectionUtils.GetConnectionString(accountDBName);
        }
        public IHashObjectList GetAcountList(string companyname)
        {
            // Reads from the master database, and only account sets with Display=1 are returned.
            using (var db = dbFactory.CreateFxMaster())
            {
                var param = new SqlDbParameters()
                .Add("@CustomerName", companyname);
                // The company must match FullName exactly, and the rows come back in DisplayOrder.
                // AccountID is the AGUID column and not the numeric id.
                return db.Select(@"select p.AGUID AccountID,p.AName AccountName,p.ACode AccountCode from FMD_Company c 
inner join FMD_AccountList p on p.CompanyID = c.ID 
where c.FullName = @CustomerName and p.Display=1
ORDER BY DisplayOrder ASC", param);
            }
        }
        /// <summary>
        /// 系统登录
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public LoginResultData Login(UserInput dto)
        {
            try
            {
                // loginMode is read but plays no part in the checks below.
                var loginMode = MasterConfigSettings.LoginMode;
                var isSaas = MasterConfigSettings.IsSaas;

                // A null or blank account text is refused before any database access. ToEmptyTrim
                // avoids a null dereference at this point; the Trim call at 826 runs only after
                // this check has passed.
                if (StringExtensions.ToEmptyTrim(dto.AText).IsNullOrWhiteSpace())
                {
                    return LoginResult.LoginAccountNameNotExists();
                }
                // In SaaS mode the company name is what narrows the account lookup in
                // GetAccountList, so a blank name is refused here.
                if (isSaas && StringExtensions.ToEmptyTrim(dto.CompanyName).IsNullOrWhiteSpace())
                {
                    return LoginResult.LoginCompanyNameNotExists();
                }

                IList<AccountList_Model> accountList = new List<AccountList_Model>();

                AccountList_Model accountInfo = new AccountList_Model();

                // Matches the text against either the account-set name or its code. A null result
                // is turned into an empty list so that the count checks below work.
                accountList = this.GetAccountList(dto.AText.Trim(), StringExtensions.ToEmptyTrim(dto.CompanyName)) ?? new List<AccountList_Model>();

                if (accountList.Count <= 0) return LoginResult.LoginAccountNotExists();

                // Two account sets whose name or code equals the same text make the login
                // ambiguous, so it is refused and no account set is picked.
                if (accountList.Count() > 1) return LoginResult.DuplAccount();

                accountInfo = accountList.FirstOrDefault();

                // Refused when the same database name is registered for more than one account set
                // in FMD_AccountList.
                if (CheckAccountDBIsReplay(accountInfo.DBName)) return LoginResult.AccountDBReplay();

                long companyID = accountInfo.CompanyID;
                string accountDBName = accountInfo.DBName.Trim();

                // GetAccountList maps a missing company to 0 through ISNULL, so under SaaS an
                // account set without a company stops here.
                if (isSaas && companyID <= 0)
                {
                    return LoginResult.Account_CompanyIDEmpty();
                }
                if (accountDBName.IsNullOrWhiteSpace())
                {
                    return LoginResult.AccountNotField("dbname:" + accountInfo.DBName);
                }

                string dbconnectionString = getCompanyConnectionString(isSaas, accountInfo.CompanyID, accountDBName);

                // Opening a real connection proves that the account-set database exists and can be
                // reached before any query is run on it.
                if (!CheckAccountDataBaseExists(dbconnectionString))
                {
                    return LoginResult.AccountConnectionFaild(dto.AText);
                }

                string sVer_thisVer = VersionInfo.GetVersion;
                string sVer_thisDate = VersionInfo.GetReleaseTime;

                // The master database's ProductType setting must agree with the program's
                // ProductTag (compared with ToLowerEquals), or the login stops before the account
                // database is read for versions.
                string masterProdcutType = getProductType();

                if (!VersionInfo.ProductTag.ToString().ToLowerEquals(masterProdcutType))
                {
                    return LoginResult.ProductMasterNotMatch(masterProdcutType);
                }


                // Missing Version, ReleaseDate or ProductType rows fall back to the defaults given
                // here, and those defaults then take part in the comparisons that follow.
                IHashObject ver = getBussVer(dbconnectionString);
                string aVer_ver = ver.GetValue<string>("ver", "a0");
                string aVer_date = ver.GetValue<string>("releasedate", "a1900");
                string aVer_proType = ver.GetValue<string>("producttype", "s0");
                // A product-type mismatch in the account set is logged with the tag, the stored
                // type and the database name, and the caller gets only the ProductNotMatch result.
                if (!VersionInfo.ProductTag.ToString().ToLowerEquals(aVer_proType))
                {
                    var errlogStr = "";
                    errlogStr += "产品序号验证错误！序号：" + VersionInfo.ProductTag.ToString();
                    errlogStr += "aVer_producttype:" + aVer_proType;
                    errlogStr += "accountDBName:" + accountDBName;
                    this.Logger.Error(errlogStr);
                    return LoginResult.ProductNotMatch(VersionInfo.ProductTag.ToString());
                }

                string masterDbName = getMasterDbName(dbconnectionString);


                // An empty stored master name, or SaasType 999, makes the configured master name
                // authoritative and writes it back into the account set, so after this branch the
                // comparison below always agrees.
                if (string.IsNullOrEmpty(masterDbName) || MasterConfigSettings.SaasType == 999)
                {
                    masterDbName = ConnectionUtils.GetFxMasterDBName;
                    updateMasterDbName(dbconnectionString, masterDbName);
                }
                // Reached with a different name only when the account set already stored one; for
                // example, a stored name that differs from GetFxMasterDBName in more than letter
                // case is refused with MasterDbName.
                if (!string.IsNullOrEmpty(masterDbName) && !masterDbName.ToLower().Equals(ConnectionUtils.GetFxMasterDBName.ToLower()))
                {
                    return LoginResult.MasterDbName();
                }

                // Both values must be exactly equal: a program built from the same version but
                // with another release date is still refused with LoginAccountVer.
                if (!sVer_thisVer.Equals(aVer_ver) || !sVer_thisDate.Equals(aVer_date))
                {
                    return LoginResult.LoginAccountVer();
                }
                // CheckLoginUser throws EnCodeException when the name or password does not match,
                // and that exception becomes the result in the catch block below.
                LoginUserInfo userInfo = CheckLoginUser(dbconnectionString, accountDBName, dto.Name, dto.Password, dto.MacAddress, dto.IsQrCodeLogin);
                userInfo.IsActived = accountInfo.Actived;
                userInfo.IsLoginOpManage = false;
                userInfo.AccountID = accountInfo.ID;
                userInfo.AGuid = accountInfo.AGuid;
                userInfo.YunCID = accountInfo.YunCID;
                userInfo.AccountCode = accountInfo.ACode;
                userInfo.AccountName = accountInfo.AName;
                userInfo.CompanyID = accountInfo.CompanyID;
                // The last argument marks a system user, so the licence checks can treat sys
                // accounts apart from others.
                SeriesSecurityConfiguation seriesSecurity = new SeriesSecurityConfiguation(dbconnectionString, accountInfo.CompanyID, userInfo.UserID, userInfo.IsSys == 1);
                var resultUpdate = dogUpdate.AutoUpdate(seriesSecurity, accountInfo.CompanyID);
                if (resultUpdate.Code != 0)
                {
                    this.Logger.Error(string.Format("软狗校验失败！result.Code:{0}，result.Msg:{1}", resultUpdate.Code, resultUpdate.Msg));
                    return new LoginResultData { Code = "DOG_NOT", Message = $"软狗校验失败！原因如下：{resultUpdate.Code}：{resultUpdate.Msg}" };
                }
                // The second licence step only runs after AutoUpdate has returned code 0.
                var series = dogManager.Apply(seriesSecurity);
                VerificaDogInfoDto verificaDog = new VerificaDogInfoDto();
                verificaDog.ProductTag = VersionInfo.ProductTag.ToString();
                verificaDog.ProductInfo = VersionInfo.GetVersion;
                verificaDog.CompanyID = accountInfo.CompanyID;
                var resultSeries = series.VerificaDogInfo(verificaDog);
                if (resultSeries.Code != 0)
                {
                    this.Logger.Error(string.Format("软狗校验失败！result.Code:{0}，result.Msg:{1}", resultSeries.Code, resultSeries.Msg));
                    return new LoginResultData { Code = "DOG_NOT", Message = $"软狗校验失败！原因如下：{resultSeries.Code}：{resultSeries.Msg}" };
                }

                //首次登录强制修改密码
                if (!isSaas && FirstChangePwd(accountInfo.DBName, userInfo.UserID))
                {
                    var firstChangeResult = new LoginResultData { Code = "FIRST_CHANGE_PWD", Message = "首次登录必须设置密码" };
                    var firstChangeData = new HashObject();
                    firstChangeData["eid"] = userInfo.UserID;
                    firstChangeData["accountid"] = accountInfo.ID;
                    firstChangeResult.ResultData = firstChangeData;
                    return firstChangeResult;
                }

                // Clears any taken-offline mark for this user before the new login is registered,
                // so the fresh session is not reported as taken offline.
                OnlineUserCheck.DeleteDownOnlineUser(accountInfo.CompanyID, accountInfo.ID, userInfo.UserID);
                // May throw USERCOUNT_MAX or USERLOGIN_EXISTS. It runs before SetLoginInfo, so a
                // refused login leaves the session untouched.
                onlineUserValidation(userInfo, accountInfo);
                SessionManager.SetLoginInfo(userInfo);
                // Raises LogNum, which FirstChangePwd reads, so once this has run the forced
                // password change no longer triggers for this user.
                UpdateLoginCount(dbconnectionString, userInfo.UserID);
                if (dto.IsQrCodeLogin)
                {
                    // QR-code logins also count in Bas_ThirdLogin, the table that login type uses.
                    UpdateThirdLoginCount(dbconnectionString, userInfo.UserID);
                }
                // Clears the cached user and system settings for this account set so the new
                // session reads fresh values.
                UserInfoSetting.InvalidateUserCache(userInfo.UserID, accountInfo.ID, accountInfo.CompanyID);
                SysDataSetting.InvalidateCache(accountInfo.ID, accountInfo.CompanyID);
                AppLanguage.InitLang("CN");
                return LoginResult.Success();
            }
            catch (EnCodeException enc)
            {
                return new LoginResultData { Code = enc.Code, Message = enc.Message };
            }
            catch (Exception ex)
            {
                // Other failures are logged and the caller gets the log record ID, which points to
                // the logged details.
                var resultTip = string.Format("登录失败。错误原因：{0}", ex.Message);
                var logRecordId = this.Logger.Error(resultTip, ex);
                return new LoginResultData { Code = "LoginFaild", Message = $"{resultTip},\r\n异常ID:{logRecordId}" };
            }
        }

        /// <summary>
        /// 校验已经在线的用户
        /// </summary>
        /// <param name="userInfo"></param>
        private void onlineUserValidation(LoginUserInfo userInfo, AccountList_Model account)
        {
            // Outside SaaS, a system user neither counts against the licence nor gets an online
            // entry.
            if (MasterConfigSettings.IsSaas == false && userInfo.IsSys == 1) return;

            this.ValidationOnLineUserCount(userInfo, account);

            // The entry is keyed by company, account set and user, and holds the current session
            // ID, which OnlineUserCheck later compares against each request's session.
            var onlineUser = new OnlineUser(userInfo.CompanyID, userInfo.AccountID, userInfo.UserID, TelriDor.Web.SessionManager.SessionID);

            onlineUser["IsErp"] = userInfo.IsERP;
            onlineUser["IsApp"] = userInfo.IsApp;
            onlineUser["IsMiniProgram"] = userInfo.IsMiniProgram;
            onlineUser["IsSys"] = userInfo.IsSys;
            // Address, agent and database name are stored so that CheckUserIdentity can recognise
            // a later login from the same client.
            onlineUser["UserHostAddress"] = GetUserHostAddress();
            onlineUser["UserAgent"] = GetUserAgent();
            onlineUser["DBName"] = userInfo.DataBase;

            // The account set's active flag goes along with the entry, and the count check below
            // only limits active account sets.
            onlineUserManager.AddOrUpdateTenantAndUser(userInfo.CompanyID, userInfo.AccountID, account.Actived == 1, onlineUser);
        }
        /// <summary>
        /// 校验在线用户数是否超过授权
        /// </summary>
        /// <param name="userInfo"></param>
        private void ValidationOnLineUserCount(LoginUserInfo userInfo, AccountList_Model account)
        {
            StringBuilder logContent = new StringBuilder();
            try
            {
                logContent.AppendLine("============授权信息登录验证（ValidationOnLineUserCount）BEGIN  ==============");
                var dogInfo = DogSecuritySettings.DogInfoCache(account.CompanyID);
                // Only LicenseType 0 runs the user-count and duplicate-login checks; any other
                // value passes straight through to the return.
                int isFxPro = dogInfo.LicenseType;
                int userCount = dogInfo.UserCount;
                if (Logger.IsEnabeld(LogLevel.Error))
                {
                    logContent.AppendLine(string.Format("授权信息(DogInfoWithProduct):{0}", dogInfo.ToJsonString()));
                    logContent.AppendLine(string.Format("登录模式:{0}", isFxPro));
                }
                if (isFxPro == 0)
                {
                    logContent.AppendLine(string.Format("account.CompanyID:{0}", account.CompanyID));
                    // Expired users are removed first so that they do not count against the limit.
                    onlineUserManager.ClearAllExpiringUser();// 去除超时用户
                    int erpCount = onlineUserManager.GetERPUserCount(account.CompanyID);//获取在线erp用户数
                    logContent.AppendLine(string.Format("ERP授权用户:{0}", userCount));
                    logContent.AppendLine(string.Format("ERP登录用户数:{0}", erpCount + 1));
                    // The +1 counts the user who is logging in now. For example, with UserCount 5
                    // and 5 ERP users online, 6 > 5 refuses an ERP user of an active account set,
                    // while a non-ERP user is still let in.
                    if (account.Actived == 1 && userInfo.IsERP == 1 && (erpCount + 1) > userCount)
                    {
                        throw new EnCodeException("USERCOUNT_MAX", $"登录的【ERP用户数】已超过软件授权用户数 {dogInfo.UserCount}个，请稍后再试");
                    }
                    var oldUser = onlineUserManager.GetUser(userInfo.CompanyID, userInfo.AccountID, userInfo.UserID);
                    // The existing-login check covers ordinary users always and system users only
                    // under SaaS.
                    if (oldUser != null && (userInfo.IsSys != 1 || (MasterConfigSettings.IsSaas && userInfo.IsSys == 1)))
                    {
                        // Logging in again from the same session is allowed. A different session
                        // is allowed only when CheckUserIdentity sees the same database, user,
                        // address and user agent.
                        if (GetSeesionID() != oldUser.SessionID)
                        {
                            if (!CheckUserIdentity(userInfo, oldUser))
                                throw new EnCodeException("USERLOGIN_EXISTS", $"当前用户已经登录或存在非法退出，请稍后重试。");
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                // Every exception, including the expected EnCodeException refusals, is logged and
                // rethrown so that the calling login turns it into its result.
                Logger.Error("ValidationOnLineUserCount Exception:", ex);
                throw ex;
            }
            finally
            {
                // The collected trace is written in finally, so it is logged at Debug level
                // whether the check passes or throws.
                logContent.AppendLine("============授权信息登录验证（ValidationOnLineUserCount）END  ==============");
                Logger.Debug(logContent.ToString());
            }
        }
        private bool CheckUserIdentity(LoginUserInfo loginUser, IOnlineUser onlineUser)
        {
            var extense = onlineUser.Properties;
            var userId = onlineUser.UserId;
            // The stored values are trimmed and lower-cased, and missing properties read as empty
            // strings; the current values from the helpers below are also trimmed and lower-cased.
            var dbname = extense.GetValue<string>("DBName", "").ToLower().Trim();
            var ip = extense.GetValue<string>("UserHostAddress", "").ToLower().Trim();
            var userAgent = extense.GetValue<string>("UserAgent", "").ToLower().Trim();
            //该模式主识别用户身份 非客户机识别身份
            return (dbname == loginUser.DataBase.Trim().ToLower() && userId == loginUser.UserID && ip == GetUserHostAddress() && userAgent == GetUserAgent());
        }
        /// <summary>
        /// 获取SessionID
        /// </summary>
        /// <returns></returns>
        private string GetSeesionID()
        {
            // Without a request context this returns an empty string, which differs from any
            // stored non-empty session ID.
            if (HttpContext.Current == null) return string.Empty;

            return HttpContext.Current.Session.SessionID;
        }

        private string GetUserHostAddress()
        {
            if (HttpContext.Current == null) return string.Empty;

            var request = HttpContext.Current.Request;
            if (request == null) return string.Empty;

            return request.UserHostAddress.Trim().ToLower();
        }

        private string GetUserAgent()
        {
            if (HttpContext.Current == null) return string.Empty;

            var request = HttpContext.Current.Request;
            if (request == null) return string.Empty;

            // A request with no User-Agent header gives an empty string instead of throwing.
            return (request.UserAgent ?? string.Empty).Trim().ToLower();
        }

        /// <summary>
        /// 根据账套的连接字符串，更新系统的登录次数
        /// </summary>
        /// <param name="dbConnectionString"></param>
        /// <param name="eid"></param>
        private void UpdateLoginCount(string dbConnectionString, int eid)
        {
            // getdate() stamps LastLoginTime with the database server's clock and not the web
            // server's.
            string updateSql = "UPDATE  dbo.Sys_Loginuser SET LogNum=LogNum+1,LastLoginTime=getdate() WHERE EID=@eid";

            using (var db = dbFactory.CreateDbContext(dbConnectionString))
            {
                var param = new SqlDbParameters().Add("@eid", eid);
                db.Execute(updateSql, param);
            }
        }

        private void UpdateThirdLoginCount(string dbConnectionString, int eid)
        {
            string updateSql = "UPDATE  dbo.Bas_ThirdLogin SET LoginCount=LoginCount+1,LastLoginDateTime=getdate() WHERE EID=@eid";

            using (var db = dbFactory.CreateDbContext(dbConnectionString))
            {
                var param = new SqlDbParameters().Add("@eid", eid);
                db.Execute(updateSql, param);
            }
        }

        private bool FirstChangePwd(string dbname, int eid)
        {
            using (var db = dbFactory.CreateFxMaster())
            {
                // The forced change is on only when exactly one FirstForceModi row holds 1. No
                // such row, or more than one, turns it off.
                var rc = db.QuerySingle<int>(@"SELECT COUNT(1) AS rcount FROM FMD_SysConfig WHERE ConfigKey='FirstForceModi' AND ConfigValue=1");
                if (rc == 1)
                {
                    // Reads the account set's user table through the master connection by
                    // three-part name; doubling ] keeps the bracketed database name intact.
                    var s = string.Format(@"SELECT ISNULL(LogNum,0) as lognum FROM [{0}].dbo.Sys_Loginuser where eid=@eid", (dbname ?? string.Empty).Replace("]", "]]"));
                    var r = db.ExecuteScalar<int?>(s, new SqlDbParameters().Add("@eid", eid));
                    // A user row whose LogNum is NULL or 0 forces the change, and a missing user
                    // row (null) does not.
                    return r == 0 ? true : false;
                }
                else
                {
                    return false;
                }
            }

        }

        private int IsActive(string dbname)
        {
            using (var db = dbFactory.CreateFxMaster())
            {
                var id = db.SelectFirstRow("SELECT  TOP 1 actived FROM FMD_AccountList WHERE DBName=@db", new SqlDbParameters().Add("@db", dbname));
                if (id == null) id = new HashObject();
                // An account set without a row reads as 0 (inactive).
                return id.GetValue<int>("actived", 0);
            }
        }
        /// <summary>
        /// 校验登录用户
        /// 
        /// </summary>
        /// <param name="dbconnectionString"> </param>
        /// <param name="accountDBName"> </param>
        /// <param name="username"> </param>
        /// <param name="pwd"></param>
        /// <param name="IsQrCodeLogin">默认false</param>
        /// <returns></returns>
        private LoginUserInfo CheckLoginUser(string dbconnectionString, string accountDBName, string username, string pwd, string macAddr, bool IsQrCodeLogin = false)
        {
            LoginUserInfo userInfo = new LoginUserInfo();
            IHashObjectList rows = new HashObjectList();
            using (var db = dbFactory.CreateDbContext(dbconnectionString))
            {
                var param = new SqlDbParameters()
                .Add("@username", username)
                .Add("@pwd", IsQrCodeLogin ? pwd.Trim() : MD5Utils.GetCustomMD5(pwd.Trim()));
                // Matches either the employee's FullName or UserCode, so one text can find a user
                // by name or by code.
                var sql = @"SELECT l.[password]
                                                    , e.typeid as etypeid
                                                    ,e.eid as userid
                                                    ,e.fullname
                                                    ,e.usercode
                                                    ,l.isapp
                                                    ,l.iserp
                                                    ,l.ispos
                                                    ,l.issys
                                                    ,e.[sid]
                                FROM Sys_LoginUser l 
                                     INNER JOIN Bas_Employee e ON l.eid=e.eid
                                where  (FullName=@username OR UserCode=@username)  AND  l.[password]=@pwd";
                rows = db.Select(sql, param);
            }

            if (rows == null || rows.Count <= 0)
            {
                throw new EnCodeException("USER_ERROR", string.Format("对不起，操作员【{0}】不存在，或密码输入错误", username));
            }

            // Two or more matches, for example two employees sharing a name and password, are
            // refused rather than picking one.
            if (rows.Count >= 2)
            {
                throw new EnCodeException("USER_ERROR", string.Format("输入的操作员、密码，匹配出超过2位以上的用户信息，请联系系统管理员处理", username));
            }

            IHashObject row = rows[0];

            // Every registered ILoginValidationBase runs with the connection, user ID, entered
            // name and MAC address before the user info is filled, and an exception from any of
            // them ends the login.
            foreach (var item in IocManager.Instance.ResolveAll<ILoginValidationBase>())
            {
                item.Excute(dbconnectionString, row.GetValue<int>("userid"), username, macAddr);
            }

            userInfo.ConnectionString = dbconnectionString;
            userInfo.DataBase = accountDBName;  //当前账套DB
            userInfo.EtypeID = row.GetValue<string>("etypeid");
            userInfo.UserID = row.GetValue<int>("userid");
            userInfo.FullName = row.GetValue<string>("fullname");
            userInfo.UserCode = row.GetValue<string>("usercode");
            userInfo.IsApp = row.GetValue<int>("isapp", 0);
            userInfo.IsERP = row.GetValue<int>("iserp", 0);
            userInfo.IsPos = row.GetValue<int>("ispos", 0);
            userInfo.IsSys = row.GetValue<int>("issys", 0);
            userInfo.SID = row.GetValue<int>("sid", 2);   // 来源:PC ERP(2)/微信(0)
            return userInfo;
        }

        private List<AppLoginDto> CheckAppLoginUser(string dbconnectionString)
        {
            using (var db = dbFactory.CreateDbContext(dbconnectionString))
            {
                var param = new SqlDbParameters();
                var sql = @"SELECT phone,IsMiniProgram,password,IsMiniProgram,EID,uguid 
                            FROM Sys_LoginUser where IsMiniProgram=1";
                // Returns every mini-program user of the given account-set database, with no
                // filter on phone or password.
                return db.Query<AppLoginDto>(sql, buffered: true).ToList();
            }
        }

        /// <summary>
        /// 账套数据库是否存在。
        /// </summary>
        /// <param name="connString"></param>
        /// <returns>true:存在 false:不存在。</returns>
        private bool CheckAccountDataBaseExists(string connString)
        {
            SqlConnection sqlconn = null;
            try
            {
                sqlconn = new SqlConnection(connString);
                sqlconn.Open();
                return true;
            }
            catch
            {
                // Any failure to open, whether a wrong name, no access or no server, reads as
                // "does not exist".
                return false;
            }
            finally
            {
                if (sqlconn != null)
                {
                    // The connection is closed and disposed in finally, whether Open succeeded or
                    // threw.
                    sqlconn.Close();
                    sqlconn.Dispose();
                }
            }
        }

        /// <summary>
        /// 检查账套是否重复
        /// </summary>
        /// <param name="dbname"></param>
        /// <returns></returns>
        private bool CheckAccountDBIsReplay(string dbname)
        {
            string accountSql = @"SELECT COUNT(1) as rcount FROM dbo.FMD_AccountList WHERE DBName=@dbname";

            using (var db = dbFactory.CreateFxMaster())
            {
                var param = new SqlDbParameters().Add("@dbname", dbname);
                var num = db.QueryFirstOrDefault<int>(accountSql, param);

                // A count of 0 or 1 counts as not duplicated; only two or more registrations of
                // one database name do.
                return (num > 1);

            }
        }

        /// <summary>
        /// 获取系统里面所有的账套列表
        /// </summary>
        private List<AccountList_Model> GetAccountList(string aname, string companyname)
        {
            bool isSaas = MasterConfigSettings.IsSaas;
            // SaaS without a company name returns empty without querying, which the callers report
            // as account not found.
            if (isSaas && string.IsNullOrWhiteSpace(companyname))
            {
                return new List<AccountList_Model>();
            }

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@" SELECT ");
            sbSql.AppendLine(@"
                                    ac.[id]
                                    , ac.aguid
                                    , ac.acode
                                    , ac.aname
                                    , ac.dbname
                                    , ac.display
                                    , ac.displayorder
                                    , ac.actived
                                    , ac.createtime "); //账套表
            // ISNULL turns a missing company or cloud ID into 0 or an empty string, so the mapped
            // model never holds NULL for these.
            sbSql.AppendLine(@"        ,ISNULL(ac.companyid,0) as companyid"); //账套表 关联公司表
            sbSql.AppendLine(@"        ,ISNULL(ac.yuncid,'') as yuncid "); //账套表  UCID

            sbSql.AppendLine(@"        ,ISNULL(cm.dealerid,0) as dealerid");  //公司表授权商ID

            sbSql.AppendLine(@" FROM [dbo].[FMD_AccountList] ac ");
            // The LEFT JOIN keeps account sets that have no company outside SaaS; under SaaS the
            // FullName filter below drops them.
            sbSql.AppendLine(@" LEFT JOIN FMD_Company  cm  ON ac.companyid=cm.id ");
            sbSql.AppendLine(@" WHERE  (ac.aname=@aname OR  ac.acode=@aname) ");

            if (isSaas)
            {
                sbSql.AppendLine(@"and cm.FullName=@companyname");
            }

            using (var db = dbFactory.CreateFxMaster())
            {
                // @companyname is always added, but the SQL only refers to it in SaaS mode.
                var param = new SqlDbParameters().Add("@aname", aname).Add("@companyname", companyname);
                return db.Query<AccountList_Model>(sbSql.ToString(), param).ToList();
            }
        }

        /// <summary>
        /// 获得产品类型
        /// </summary>
        /// <returns></returns>
        private string getProductType()
        {
            using (var db = dbFactory.CreateFxMaster())
            {
                var sql = string.Format("SELECT TOP 1 configvalue FROM fmd_sysconfig WHERE ConfigKey='ProductType'");
                var row = db.SelectFirstRow(sql);
                if (row == null) row = new HashObject();
                // With no ProductType row the master reads as "S0".
                return row.GetValue<string>("configvalue", "S0");
            }
        }

        private IHashObject getMasterVer()
        {
            var proTable = Versions.TelriDorConditional.ProductTable;
            // An empty ProductTable name raises GetVer before any query runs.
            if (proTable.IsNullOrWhiteSpace())
            {
                this.Logger.Info("getMasterVer--name");
                throw new EnCodeException("GetVer", "应用程序版本异常-DEBUG模式");
            }

            using (var db = dbFactory.CreateFxMaster())
            {
                var sql = string.Format(@"SELECT  ver,releasedate FROM [{0}]  ", proTable);
                var ver = db.SelectFirstRow(sql);
                if (ver == null) ver = new HashObject();
                // A table without rows also raises GetVer, so the result always holds at least one
                // column.
                if (ver.Count <= 0)
                {
                    this.Logger.Info("getMasterVer--程序版本异常-001");
                    throw new EnCodeException("GetVer", "应用程序版本异常-001");
                }

                return ver;
            }
        }

        private IHashObject getBussVer(string connectionString)
        {
            using (var db = dbFactory.CreateDbContext(connectionString))
            {
                // Each UNION ALL branch labels its value with a fixed key, so the three settings
                // can be read by name after the loop.
                var sql = string.Format(@"SELECT   subvalue,'ver' as keys FROM Sys_SysData  where SubName='Version'
                                             UNION ALL
                                             SELECT   subvalue, 'releasedate' as keys FROM Sys_SysData  where SubName = 'ReleaseDate' 
                                             UNION ALL
                                             SELECT   subvalue, 'producttype' as keys FROM Sys_SysData  where SubName = 'ProductType' ");
                var verList = db.Select(sql);
                if (verList == null) verList = new HashObjectList();
                // An account set with none of the three rows raises GetVer, which Login returns as
                // that code.
                if (verList.Count <= 0)
                {
                    this.Logger.Info("getBussVer--程序版本异常-002");
                    throw new EnCodeException("GetVer", "程序版本异常-002");
                }
                IHashObject data = new HashObject();
                // If a setting appears in more than one row, the last row read sets the value.
                verList.ToList().ForEach(keyItem =>
                {
                    data[keyItem.GetValue<string>("keys")] = keyItem["subvalue"];
                });
                return data;
            }
        }

        /// <summary>
        /// 获取账套内主数据对应的数据库名
        /// </summary>
        /// <returns></returns>
        private string getMasterDbName(string connectionString)
        {
            var masterDbName = "";

            using (var db = dbFactory.CreateDbContext(connectionString))
            {
                var sql = string.Format(@"select subvalue from [Sys_SysData] where subname='MasterDBName' ");
                var list = db.Select(sql);
                if (list == null) list = new HashObjectList();
                // Without a MasterDBName row the name stays empty, which makes the caller write
                // the configured name back.
                if (list.Count > 0)
                {
                    masterDbName = list[0]["subvalue"].ToString();
                }

                return masterDbName;
            }
        }

        private Boolean updateMasterDbName(string connectionString, string MasterDBName)
        {

            using (var db = dbFactory.CreateDbContext(connectionString))
            {
                try
                {
                    // Only updates; when the account set has no MasterDBName row nothing is
                    // inserted, and the method still returns true.
                    var sql = string.Format(@"update [Sys_SysData] set subvalue=@MasterDBName where subname='MasterDBName' ");
                    var param = new SqlDbParameters()
                    .Add("@MasterDBName", MasterDBName);
                    db.Execute(sql, param, db.Transaction);

                    return true;
                }
                catch (Exception ex)
                {
                    // Errors are logged and turned into false; both callers go on to the name
                    // comparison either way.
                    this.Logger.Error(ex.Message);
                    return false;
                }
            }
        }
        #region 多账套APP登录验证

        //根据条件获取账套信息
        public List<AccountList_Model> GetAppUserAccountList(string aguids)
        {
            // Splits on commas without trimming; the query then reads every account set, and only
            // those whose AGUID is exactly one of the listed values are kept in memory.
            List<string> aguidList = aguids.Split(',').ToList();

            string strSql = @"SELECT DBName,AGUID,CompanyID from dbo.FMD_AccountList ";
            var param = new SqlDbParameters().Add("@aguids", aguids);
            using (var db = dbFactory.CreateFxMaster())
            {
                return db.Query<AccountList_Model>(strSql, param)
                    .ToList()
                    .Where(s => aguidList.Contains(s.AGuid))
                    .ToList();
            }
        }

        //账套列表验证是否登录
        public LoginResultData AppByLogin(List<AccountList_Model> accountList, string phone, string pwd)
        {
            var result = new LoginResultData();
            var isSaas = MasterConfigSettings.IsSaas;
            //账套验证结果
            Dictionary<int, string> dicResult = new Dictionary<int, string>();
            Dictionary<string, List<string>> dicAguids = new Dictionary<string, List<string>>();
            List<string> winLoginAguids = new List<string>();
            List<string> allLoginAguids = new List<string>();

            // count rises only when an account set fails, so each failure is keyed by its order
            // among the failures, and key 1 is always the first one.
            int count = 1;
            foreach (var account in accountList)
            {
                if (CheckAccountDBIsReplay(account.DBName))
                {
                    dicResult.Add(count, "该用户对应的账套存在重复！");
                    count += 1;
                    continue;
                }

                long companyID = account.CompanyID;
                string accountDBName = account.DBName.Trim();

                if (isSaas && companyID <= 0)
                {
                    dicResult.Add(count, "无法获取当前登录的账套所在的公司信息，请确认后重试");
                    count += 1;
                    continue;
                }
                if (accountDBName.IsNullOrWhiteSpace())
                {
                    dicResult.Add(count, $"该用户对应账套的名称为空！");
                    count += 1;
                    continue;
                }

                string dbconnectionString = getCompanyConnectionString(isSaas, account.CompanyID, accountDBName);

                if (!CheckAccountDataBaseExists(dbconnectionString))
                {
                    dicResult.Add(count, $"该用户对应账套数据库不存在！");
                    count += 1;
                    continue;
                }

                //小程序用户数不能多于购买的用户数。
                try
                {
                    var dogInfo = GartaDor.SDK.DogSecuritySettings.DogInfoCache(account.CompanyID);
                    int userCount = dogInfo.UserCount;
                    var appUsers = this.CheckAppLoginUser(dbconnectionString);
                    if (appUsers.Count <= 0)
                    {
                        dicResult.Add(count, "该用户对应账套数据库不存在！");
                        count += 1;
                        continue;
                    }
                    // An account set over the mini-program limit is recorded as a failure but is
                    // still added to winLoginAguids, so that list holds every account set in
                    // allLoginAguids plus the over-limit ones.
                    if (appUsers.Count > userCount)
                    {
                        dicResult.Add(count, $"抱歉，小程序用户数{appUsers.Count}个超过了狗用户数{userCount}个。请到PC端【小程序管理→小程序用户管理】删除{appUsers.Count - userCount}个小程序用户，再来登录！");
                        count += 1;
                        winLoginAguids.Add(account.AGuid);
                        continue;
                    }

                    // The password is compared as stored, without hashing, together with the phone
                    // number.
                    var toWinUser = appUsers.Where(s => s.phone == phone && s.password == pwd).FirstOrDefault();
                    if (toWinUser == null)
                    {
                        dicResult.Add(count, "您填写的账号或者密码错误，请重试！");
                        count += 1;
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the licence read or the user query fails only this
                    // account set, and the loop goes on to the next one.
                    dicResult.Add(count, ex.Message);
                    count += 1;
                    continue;
                }
                winLoginAguids.Add(account.AGuid);
                allLoginAguids.Add(account.AGuid);
            }

            // The whole call fails only when every account set failed. An empty list also lands
            // here (0 == 0) and gets the generic mismatch message, since there is no key 1.
            if (dicResult.Count == accountList.Count)
            {
                result.Code = "ERROR";
                if (dicResult.ContainsKey(1))
                {
                    result.Message = dicResult[1];
                }
                else
                {
                    result.Message = "用户名密码不匹配！";
                }

                return result;
            }
            dicAguids.Add("WinAguids", allLoginAguids);
            dicAguids.Add("AllAguids", winLoginAguids);
            result.Code = "SUCCESS";
            result.ResultData = dicAguids;
            return result;
        }

        //判断切换账户时是否可以登录
        public string ChangeAppUserLogin(string phone, string pwd, string aguid)
        {
            List<AccountList_Model> accounts = this.GetAppUserAccountList(aguid);
            // The licence limit is taken from the first matched account set's company.
            if (accounts.Count() <= 0) return "账套不存在，请联系管理员重试！";
            int userCount = GartaDor.SDK.DogSecuritySettings.DogInfoCache(accounts.FirstOrDefault().CompanyID).UserCount;

            string sql = @"SELECT phone,IsMiniProgram,password,IsMiniProgram,EID,uguid 
                            FROM Sys_LoginUser where IsMiniProgram=1";
            // The user and config queries run on the context from IocInstance's factory, not on a
            // connection built from the matched account set.
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                List<AppLoginDto> appUsers = db.Query<AppLoginDto>(sql).ToList();
                if (appUsers.Count <= 0)
                    return $"该账套不存在小程序用户";
                // Checks run in order: no mini-program users, over the licence, wrong phone or
                // password, then mini-program not enabled. The first failure is returned as text.
                if (appUsers.Count > userCount)
                    return $"抱歉，小程序用户数{appUsers.Count}个超过了狗用户数{userCount}个。请到PC端【小程序管理→小程序用户管理】删除{appUsers.Count - userCount}个小程序用户，再来登录！";
                var toWinUser = appUsers.Where(s => s.phone == phone && s.password == pwd).FirstOrDefault();
                if (toWinUser == null)
                    return "您填写的账号或者密码错误，请重试！";

                string useApp = "select value from sys_userconfig where configname = 'isuseapp'";
                var isuseapp = db.QuerySingle<int>(useApp);
                if (isuseapp != 1)
                {
                    return "当前账套未启用小程序，请联系管理员开启小程序功能！";
                }

            }
            // An empty string means the switch is allowed; every refusal is a non-empty message.
            return string.Empty;
        }


        #endregion

        #region 管理端相关校验(OPManage)
        /// <summary>
        /// 校验管理员帐号
        /// </summary>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public LoginDto AdminLogin(string pwd, string masterName)
        {
            // The password is matched exactly as passed in; no hashing happens inside this method.
            string sql = @"SELECT TOP 1 s.id, s.username, s.Pwd,s.LoginCount,s.dealerid as dealerid 
                            FROM FMD_SysAdmin  s
                            WHERE s.UserName=@username and s.pwd=@pwd";
            var param = new SqlDbParameters();
            param.Add("@username", masterName);
            param.Add("@pwd", pwd);

            using (var db = dbFactory.CreateFxMaster())
            {
                var rows = db.Query<LoginDto>(sql, param).FirstOrDefault();
                // No match gives an empty LoginDto rather than null.
                if (rows == null) return new LoginDto();
                return rows;
            }
        }

        /// <summary>
        /// 成功登录管理员后台
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public bool UpdateOPSLoginCount(int ID)
        {
            // ID is an int, so the formatted SQL can only contain digits.
            string accountSql = string.Format(@"UPDATE FMD_SysAdmin SET LoginCount = LoginCount + 1 WHERE ID = {0}", ID);

            using (var db = dbFactory.CreateFxMaster())
            {
                var rows = db.Execute(accountSql);
                // True when at least one admin row was updated.
                return rows > 0;
            }
        }
        #endregion//管理端登录验证

        /// <summary>
        /// Saas登入逻辑判断。
        /// </summary>
        /// <param name="dto">登入信息</param>
        /// <returns></returns>
        public LoginResultData SaasIfLogin(UserInput dto)
        {
            LoginResultData result = new LoginResultData();
            try
            {
                var loginMode = MasterConfigSettings.LoginMode;
                var isSaas = MasterConfigSettings.IsSaas;

                IList<AccountList_Model> accountList = new List<AccountList_Model>();

                AccountList_Model accountInfo = new AccountList_Model();

                // Unlike Login, the account text is not checked for blank first, so a null AText
                // throws here and ends as a LoginFaild result.
                accountList = this.GetAccountList(dto.AText.Trim(), StringExtensions.ToEmptyTrim(dto.CompanyName)) ?? new List<AccountList_Model>();

                if (accountList.Count <= 0) return LoginResult.LoginAccountNotExists();

                if (accountList.Count() > 1) return LoginResult.DuplAccount();

                accountInfo = accountList.FirstOrDefault();

                if (CheckAccountDBIsReplay(accountInfo.DBName)) return LoginResult.AccountDBReplay();

                long companyID = accountInfo.CompanyID;
                string accountDBName = accountInfo.DBName.Trim();

                // The SaaS company-ID check of Login is not made here; only an empty database name
                // is refused.
                if (string.IsNullOrEmpty(accountDBName))
                {
                    return LoginResult.AccountNotField("dbname:" + accountInfo.DBName);
                }

                var dbconnectionString = getCompanyConnectionString(isSaas, companyID, accountDBName);

                if (!CheckAccountDataBaseExists(dbconnectionString))
                {
                    return LoginResult.AccountConnectionFaild(dto.AText);
                }

                string sVer_thisVer = VersionInfo.GetVersion;
                string sVer_thisDate = VersionInfo.GetReleaseTime;

                string masterProdcutType = getProductType();

                if (!VersionInfo.ProductTag.ToString().ToLowerEquals(masterProdcutType))
                {
                    return LoginResult.ProductMasterNotMatch(masterProdcutType);
                }

                IHashObject ver = getBussVer(dbconnectionString);

                string aVer_ver = ver.GetValue<string>("ver", "a0");
                string aVer_date = ver.GetValue<string>("releasedate", "a1900");
                string aVer_proType = ver.GetValue<string>("producttype", "s0");

                if (!VersionInfo.ProductTag.ToString().ToLowerEquals(aVer_proType))
                {
                    var errlogStr = "";
                    errlogStr += "产品序号验证错误,序列：" + VersionInfo.ProductTag.ToString();
                    errlogStr += "aVer_producttype:" + aVer_proType;
                    errlogStr += "accountDBName:" + accountDBName;
                    this.Logger.Error(errlogStr);

                    return LoginResult.ProductNotMatch(VersionInfo.ProductTag.ToString());
                }

                string masterDbName = getMasterDbName(dbconnectionString);


                if (string.IsNullOrEmpty(masterDbName) || MasterConfigSettings.SaasType == 999)
                {
                    masterDbName = ConnectionUtils.GetFxMasterDBName;
                    updateMasterDbName(dbconnectionString, masterDbName);
                }
                if (!string.IsNullOrEmpty(masterDbName) && !masterDbName.ToLower().Equals(ConnectionUtils.GetFxMasterDBName.ToLower()))
                {
                    return LoginResult.MasterDbName();
                }

                if (!sVer_thisVer.Equals(aVer_ver) ||
                    !sVer_thisDate.Equals(aVer_date))
                {
                    return LoginResult.LoginAccountVer();
                }

                // The same user, licence and version checks as Login run in the same order, but
                // nothing below writes the session, the online entry or the login counters.
                LoginUserInfo userInfo = CheckLoginUser(dbconnectionString, accountDBName, dto.Name, dto.Password, dto.MacAddress, dto.IsQrCodeLogin);
                SeriesSecurityConfiguation seriesSecurity = new SeriesSecurityConfiguation(dbconnectionString, accountInfo.CompanyID, userInfo.UserID, userInfo.IsSys == 1);
                var resultUpdate = dogUpdate.AutoUpdate(seriesSecurity, accountInfo.CompanyID);
                if (resultUpdate.Code != 0)
                {
                    this.Logger.Error(string.Format("软狗校验失败！result.Code:{0}，result.Msg:{1}", resultUpdate.Code, resultUpdate.Msg));
                    return new LoginResultData { Code = "DOG_NOT", Message = $"软狗校验失败！原因如下：{resultUpdate.Code}：{resultUpdate.Msg}" };
                }
                var series = dogManager.Apply(seriesSecurity);
                VerificaDogInfoDto verificaDog = new VerificaDogInfoDto();
                verificaDog.ProductTag = VersionInfo.ProductTag.ToString();
                verificaDog.ProductInfo = VersionInfo.GetVersion;
                verificaDog.CompanyID = accountInfo.CompanyID;
                var resultSeries = series.VerificaDogInfo(verificaDog);
                if (resultSeries.Code != 0)
                {
                    this.Logger.Error(string.Format("软狗校验失败！result.Code:{0}，result.Msg:{1}", resultSeries.Code, resultSeries.Msg));
                    return new LoginResultData { Code = "DOG_NOT", Message = $"软狗校验失败！原因如下：{resultSeries.Code}：{resultSeries.Msg}" };
                }

                userInfo.IsActived = accountInfo.Actived;
                userInfo.IsLoginOpManage = false;
                userInfo.AccountID = accountInfo.ID;
                userInfo.AGuid = accountInfo.AGuid;
                userInfo.YunCID = accountInfo.YunCID;
                userInfo.AccountCode = accountInfo.ACode;
                userInfo.AccountName = accountInfo.AName;
                userInfo.CompanyID = accountInfo.CompanyID;
                //判断是超限
                ValidationOnLineUserCount(userInfo, accountInfo);

                result = LoginResult.Success();
                this.Logger.Error("登录成功:Success");
                return result;

            }
            catch (EnCodeException enc)
            {
                return new LoginResultData { Code = enc.Code, Message = enc.Message };
            }
            catch (Exception ex)
            {
                var resultTip = string.Format("登录失败。错误原因：{0}", ex.Message);
                var logRecordId = this.Logger.Error(resultTip, ex);
                return new LoginResultData { Code = "LoginFaild", Message = $"{resultTip},\r\n异常ID:{logRecordId}", ResultData = $"{resultTip},\r\n{ex.StackTrace}" };
            }
        }

        /// <summary>
        /// Saas后台管理登录。
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public LoginResultData SaasOpManageIfLogin(UserInput input)
        {
            LoginResultData result = new LoginResultData();
            try
            {
                //验证登录逻辑
                //操作员信息
                string pwd = MD5Utils.GetCustomMD5(input.Password);  //参数：比較新密碼
                TelriDor.Web.OpManage.Login.Dto.LoginDto login = new OpManage.Login.Dto.LoginDto();
                // SaasAdminLogin can insert an initial admin account, so even this check may write
                // to FMD_SysAdmin.
                login = this.SaasAdminLogin(input);
                if (login == null)
                {
                    result.Code = "USER_ERROR";
                    result.Message = "公司信息或操作员信息不存在!";
                    return result;
                }
                else
                {
                    // A blank user name from the lookup counts as a mismatch.
                    if (string.IsNullOrWhiteSpace(login.UserName))
                    {
                        result.Code = "USER_ERROR";
                        result.Message = "用户名或密码不匹配,请确认后重试!";
                        return result;
                    }
                    string strLoginPwd = login.Pwd ?? "";
                    if (pwd.Trim() != strLoginPwd.Trim())
                    {
                        result.Code = "USER_ERROR";
                        result.Message = "密码输入错误,请确认后重试!";
                        return result;
                    }
                }

                // Success here writes no session; SaasOpManageLogin does the real login.
                return LoginResult.Success();
            }
            catch (Exception ex)
            {
                var resultTip = string.Format("登录失败。错误原因：{0}", ex.Message);
                var logRecordId = this.Logger.Error(resultTip, ex);
                return new LoginResultData { Code = "LoginFaild", Message = $"{resultTip},\r\n异常ID:{logRecordId}", ResultData = $"{resultTip},\r\n{ex.StackTrace}" };
            }
        }

        /// <summary>
        /// Saas。账套后台管理员登录
        /// </summary>
        /// <param name="input"></param>
        public TelriDor.ResultInfo SaasOpManageLogin(UserInput input)
        {
            TelriDor.ResultInfo result = new TelriDor.ResultInfo();
            try
            {
                //验证登录逻辑
                //操作员信息
                string pwd = MD5Utils.GetCustomMD5(input.Password);  //参数：比較新密碼
                TelriDor.Web.OpManage.Login.Dto.LoginDto login = new OpManage.Login.Dto.LoginDto();
                login = this.SaasAdminLogin(input);

                if (login == null)
                {
                    result.Error("公司信息或操作员信息不存在!");
                    return result;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(login.UserName))
                    {
                        result.Error("用户名或密码不匹配,请确认后重试!");
                        return result;
                    }

                    string strLoginPwd = login.Pwd ?? "";
                    if (pwd.Trim() != strLoginPwd.Trim())
                    {
                        result.Error("密码输入错误,请确认后重试!");
                        return result;
                    }
                }

                //更新登录次数
                this.UpdateOPSLoginCount(login.ID);

                // The session points at the master database, and AccountID -9999 marks an
                // operations login with no account set.
                var userInfo = new LoginUserInfo
                {
                    ConnectionString = ConnectionUtils.GetFxMasterDBConnection(),
                    DataBase = ConnectionUtils.GetFxMasterDBName,
                    FullName = login.UserName,
                    UserCode = login.UserName,
                    UserID = login.ID,
                    IsLoginOpManage = true,
                    AccountID = -9999,
                    CompanyID = login.CompanyID
                };
                // Account name and code are set to empty strings, since an operations login has no
                // account set.
                userInfo.AccountName = userInfo.AccountCode = "";
                SessionManager.SetOpManageInfo(userInfo);
                //缓存初始化
                UserConfigSetting.InvalidateCache();
                DigitConfigSetting.InvalidateCache();
                MulStockSetting.InvalidateCache();
                MasterConfigSettings.InvalidateCache();

                result.Success("");
                return result;
            }
            catch (Exception ex)
            {
                TelriDor.Web.FrameWorks.IocInstance.Log.Error(ex);
                // Errors are logged through IocInstance and returned as a failure holding the
                // exception message.
                result.Failure(ex.Message);
                return result;
            }
        }

        private TelriDor.Web.OpManage.Login.Dto.LoginDto SaasAdminLogin(UserInput input)
        {
            string pwd = MD5Utils.GetCustomMD5(input.Password);
            TelriDor.Web.OpManage.Login.Dto.CompanyQueryDto compan;
            //公司信息
            using (var db = dbFactory.CreateFxMaster())
            {
                // The company is matched by exact full name; with no match the method returns
                // null, and the callers report company or operator not found.
                var sql = @"SELECT  c.Id as CompanyID,c.YunCID,c.YunServerID,c.FullName as CompanyName FROM FMD_Company c WHERE c.fullname=@CompanyName";
                var param = new SqlDbParameters();
                param.Add("@CompanyName", input.CompanyName);
                compan = db.Query<TelriDor.Web.OpManage.Login.Dto.CompanyQueryDto>(sql, param).FirstOrDefault();

                if (compan == null)
                    return null;
            }

            using (var db = dbFactory.CreateFxMaster())
            {
                //操作员信息
                var sql = @"SELECT TOP 1 s.id, s.username, s.Pwd,s.LoginCount,s.CompanyID  FROM FMD_SysAdmin  s where s.companyid=@CompanyID";
                var param = new SqlDbParameters();
                param.Add("@CompanyID", compan.CompanyID);
                var login = db.Query<TelriDor.Web.OpManage.Login.Dto.LoginDto>(sql, param).FirstOrDefault();
                // A company with no admin gets an initial account with a fixed name and hashed
                // password, and the returned object carries those values for the caller's
                // comparison.
                if (login == null)
                {
                    login = new TelriDor.Web.OpManage.Login.Dto.LoginDto();
                    login.UserName = "master";
                    login.Pwd = MD5Utils.GetCustomMD5("123456");

                    //不存在后台管理员帐号自动添加一个初始化帐号
                    var param1 = new SqlDbParameters();
                    param1.Add("@UserName", login.UserName);
                    param1.Add("@Pwd", login.Pwd);
                    param1.Add("@CompanyId", compan.CompanyID);
                    // IF NOT EXISTS keeps a second admin row from being created when two logins
                    // hit this branch for the same company.
                    sql = @"  IF NOT EXISTS(SELECT 1 FROM FMD_SysAdmin where CompanyId=@CompanyId)
                                BEGIN
                                    INSERT INTO FMD_SysAdmin(UserName,Pwd,DealerId,CompanyId) values(@UserName,@Pwd,1,@CompanyId)
                                END";
                    db.Execute(sql, param1);
                }


                return login;
            }
        }

        /// <summary>
        /// 通过CompanyID获取公司HeadName
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public string GetCompanyName(long CompanyID)
        {
            string accountSql = @"select FullName from FMD_Company c where c.id = @CompanyID";
            var param = new SqlDbParameters().Add("@CompanyID", CompanyID);
            using (var db = dbFactory.CreateFxMaster())
            {
                // Returns null when no company has the ID.
                var rows = db.QueryFirstOrDefault<string>(accountSql, param);

                return rows;
            }
        }


        //验证密码的规则
        private LoginResultData CheckPasswordRule(UserInput input)
        {
            LoginResultData result = new LoginResultData();

            //密码的位数8-20位
            int count = input.Password.Length;
            // Length counts characters, so for example a 7-character "Abcdef1" fails here before
            // any other rule is checked.
            if (count < 8 || count > 20)
            {
                return new LoginResultData("PASSWORD_ERROR", "密码位数为8-20位！");
            }

            //密码不能为3位相同
            if (System.Text.RegularExpressions.Regex.Match(input.Password, @"(\w)*(\w)\2{2}(\w)*").Success)
            {
                return new LoginResultData("PASSWORD_ERROR", "不能为3位或以上的相同字符，如：111");
            }

            //密码要符合规则
            if (!System.Text.RegularExpressions.Regex.Match(input.Password, @"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d).{8,}$").Success)
            {
                return new LoginResultData("PASSWORD_ERROR", "密码必须包含字母大小写和数字组成！");
            }

            //密码前后不能为空格
            if (System.Text.RegularExpressions.Regex.Match(input.Password, @"^\s|\s$").Success)
            {
                return new LoginResultData("PASSWORD_ERROR", "密码前后不能为空格！");
            }

            // All rules passed gives the empty LoginDto result created at the start.
            return result;
        }
    }

}
