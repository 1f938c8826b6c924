/*
 * Dispatches system API calls by method name to handlers that deserialize the JSON Param into an
 * input model, query either the master database (CreateFxMaster) or one account-set database
 * chosen by ZTDBName, and wrap the outcome in an ExecuteResult. Login runs in three steps.
 * UserLogin finds account sets and matching app users. RefreshToken checks licence, version,
 * device, time window and concurrent sessions, then issues or renews a row in
 * Wlt_Sys_UserLoginBind. LogOut deletes that row. RefreshToken and LogOut keep
 * S3TokenAndKeyManager in step with that binding table. The other handlers return permission and
 * config data, print images and print styles, or save per-user app settings in one transaction.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Common;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Enum;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Dto.Input.System;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Dto.Output.System;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.VelraLia.Invoker.System.Domain;
using TelriDor.VelraLia.IntiDB;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using TelriDor.Web.Models.MasterDB;
using Newtonsoft.Json;
using GartaDor.SDK.DogModules;
using GartaDor.SDK.Entitys;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TelriDor.VelraLia.Invoker.System
{
    /// <summary>
    /// Built from a service type, method name and parameter object, all passed to BasicInvoker.
    /// Callers then use Invoke to run the handler that the method name selects.
    /// </summary>
    public class SystemApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Taken only by RefreshToken. Because it is an instance field, it only serializes
        /// RefreshToken calls made on the same invoker instance; separate instances do not block
        /// each other.
        /// </summary>
        private readonly object lockObject = new object();
        public SystemApiInvoker(Type serviceType, string methodName, object param) : base(serviceType, methodName, param)
        {
        }

        /// <summary>
        /// Chooses the handler by the lower-cased MethodName, so "UserLogin" and "userlogin" both
        /// reach UserLogin. A null MethodName throws before any handler runs.
        /// </summary>
        public ExecuteResult Invoke()
        {
            // Stays the result for any method name that matches no case, giving an Error code with
            // an empty message.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            switch (MethodName.ToLower())
            {
                //api/System/UserLogin
                case "userlogin":
                    result = UserLogin();
                    break;
                case "usermodifypassword":
                    result = UserModifyPassword();
                    break;
                case "refreshtoken":
                    result = RefreshToken();
                    break;
                case "logout":
                    result = LogOut();
                    break;
                case "getsysconfiguserlimit":
                    result = GetSysConfigUserLimit();
                    break;
                case "getappprintimage":
                    result = GetAppPrintImage();
                    break;
                case "saveuserappconfig":
                    result = SaveUserAppConfig();
                    break;
                case "getprintstyleconfig":
                    result = GetPrintStyleConfig();
                    break;
                case "getprintstylelist":
                    result = GetPrintStyleList();
                    break;
                //检查服务端版本类型
                case "testserver":
                    result = TestServer();
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取用户登录账套列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult UserLogin()
        {
            // Works in two stages. First it uses the master database to resolve the company and
            // list the candidate account sets. Then it opens each account set's own database to
            // check that it is enabled and on the running version, and to find app users whose
            // name or code and password match. One UserLoginBackModel is added per matching user
            // per account set.
            try
            {

                var backModel = new List<UserLoginBackModel>();

                //参数转换实体
                var model = JsonConvert.DeserializeObject<UserLoginModel>(this.Param.ToString()); ;

                // Only a LoginMode of exactly "QuiesceLogin" (after trimming) limits the search to
                // the single account set named by ZTCode. Every other value lists all account sets
                // of the company. A null LoginMode throws and ends in the generic error result.
                string loginmode = "UserLogin";
                if (model.LoginMode.Trim() == "QuiesceLogin")
                {
                    loginmode = "QuiesceLogin";
                }

                var aclist = new List<AccountList_Model>();
                var isvaluenum = false;
                // Starts as "0" and is replaced only in SaaS mode. In non-SaaS mode its length is
                // 1, so the CompanyID filter below is still appended, and only account-list rows
                // with CompanyID 0 match.
                string companyID = "0";
                using (var dbmaster = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    var _paramsone = new
                    {
                        CompanyName = model.CompanyName
                    };
                    // The CASE maps any positive IsSaas value to '1' and anything else to '0'. The
                    // null check that follows handles a missing value.
                    var issaas = dbmaster.SelectFirstRow("SELECT CASE WHEN ConfigValue>0 THEN '1' ELSE '0' END AS ConfigValue FROM dbo.FMD_SysConfig WHERE ConfigKey='IsSaas'").GetValue<string>("configvalue");

                    if (issaas != null && issaas.Trim() == "1")
                    {
                        // Finds the company by exact FullName. Only the first row's Id is used if
                        // several companies share the name.
                        var comdatatable = dbmaster.QueryDataTable("SELECT Id as CompanyID FROM dbo.FMD_Company WHERE FullName = @CompanyName ", _paramsone);

                        // An unknown company name stops the login here, before any account-set
                        // database is opened, and returns the empty list with the error.
                        if (comdatatable.Rows.Count == 0)
                        {
                            return new ExecuteResult(ApiCode.Error, string.Format("公司名称不正确，请检查"), backModel);
                        }

                        companyID = comdatatable.Rows[0][0].ToString();

                    }


                    var sbsel = new StringBuilder();
                    sbsel.Append("SELECT * FROM [FMD_AccountList] WHERE ISDeleted=0 ");

                    if (loginmode == "QuiesceLogin")
                    {
                        sbsel.Append(" AND AGUID = @ACode ");
                    }

                    if (companyID.Length > 0)
                    {
                        sbsel.Append(" AND CompanyID = @CompanyID ");
                    }


                    // ACode is bound in both modes, but the SQL only refers to it when the
                    // QuiesceLogin filter was appended.
                    var _params = new
                    {
                        ACode = model.ZTCode,
                        CompanyID = companyID,
                    };

                    aclist = dbmaster.Query<AccountList_Model>(sbsel.ToString(), _params).ToList();
                }
                // Each account set is checked in its own database, whose connection string
                // ConnectionUtils builds from the DBName stored in the master list.
                foreach (var item in aclist)
                {
                    using (var db = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(item.DBName)))
                    {

                        var _config = db.SelectFirstRow("SELECT subvalue FROM dbo.Sys_SysData where subName ='IsInvocation'");
                        // Account sets whose IsInvocation value is "0" are skipped quietly. They
                        // do not set isvaluenum, so they never cause the upgrade message.
                        if (_config.GetValue<string>("subvalue") == "0") { continue; }


                        var _paramstwo = new
                        {
                            releaseTime = VersionInfo.GetReleaseTime,
                            Version = VersionInfo.GetVersion,
                        };

                        // Each half of the UNION returns a row only when the stored value equals
                        // the running VersionInfo value. Two rows therefore mean both match.
                        // Example: Version matches but releaseDate differs, so only 1 row comes
                        // back and the account set is marked outdated and skipped.
                        var sqlvs = $@"SELECT subvalue FROM dbo.Sys_SysData where subName ='Version' AND SubValue=@version
UNION ALL 
SELECT subvalue FROM dbo.Sys_SysData where subName ='releaseDate' AND SubValue=@releaseTime";
                        var vdatatable = db.QueryDataTable(sqlvs, _paramstwo);
                        if (vdatatable.Rows.Count < 2)
                        {
                            isvaluenum = true;
                            continue;
                        }

                        var _params = new
                        {
                            UserName = model.UserName,
                            PassWord = model.PassWord,
                        };

                        // A user matches on either FullName or UserCode, together with the exact
                        // stored password. Only logins with IsApp = 1 count.
                        var sql = @"SELECT l.EID,e.UserCode,e.FullName,l.IsSys FROM [dbo].[Sys_Loginuser] l
                                       INNER JOIN [dbo].[Bas_Employee] e ON l.EID = e.EID
                                       WHERE  l.IsApp = 1 AND (e.FullName = @UserName OR e.UserCode = @UserName) AND l.[password] = @PassWord;";
                        var sysLoginUserList = db.Query<SysLoginUserEntity>(sql, _params).ToList();


                        // Every matching user row becomes its own entry, tagged with the account
                        // set's code, name and activation flag. SuperUser becomes "1" only when
                        // IsSys is true.
                        if (sysLoginUserList != null && sysLoginUserList.Count > 0)
                        {
                            sysLoginUserList.ForEach(x =>
                            {
                                backModel.Add(new UserLoginBackModel
                                {
                                    CompanyID  = companyID,
                                    LoginID = x.EID.ToString().Trim(),
                                    UserCode = x.UserCode.Trim(),
                                    UserName = x.FullName.Trim(),
                                    SuperUser = x.IsSys == true ? "1" : "0",
                                    ZTCode = item.AGuid.ToString().Trim(),
                                    ZTName = item.AName.Trim(),
                                    ZTActivate = item.Actived.ToString().Trim()
                                });
                            });
                        }
                    }
                }
                // An empty list becomes the upgrade error only when some account set was skipped
                // for version. A wrong name or password therefore returns Success with an empty
                // list. A match in any other account set suppresses the upgrade message.
                if (backModel.Count == 0)
                {
                    if (isvaluenum == true)
                    {
                        return new ExecuteResult(ApiCode.Error, string.Format("请升级账套到V{0}版本后使用", VersionInfo.GetVersion), backModel);
                    }

                    return new ExecuteResult(ApiCode.Success, "", backModel);
                }

                return new ExecuteResult(ApiCode.Success, "", backModel);
            }
            catch (Exception e)
            {
                // The full exception goes to the log, and the caller receives only a fixed failure
                // message.
                Logger.Error(e.ToString());

                return new ExecuteResult(ApiCode.Error, "用户登录调用失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 修改用户登录密码
        /// </summary>
        /// <returns></returns>
        public ExecuteResult UserModifyPassword()
        {
            // Loads the login row for LoginID from the account-set database, compares its stored
            // password with OldPassword, and only then calls the Gp_UpdatePass procedure to store
            // NewPassword.
            try
            {
                //参数转换实体
                UserModifyPasswordModel model = JsonConvert.DeserializeObject<UserModifyPasswordModel>(Param.ToString());
                // The connection is chosen by the ZTDBName sent by the client, so the password
                // changes only in that account set.
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                {
                    var msgSql = @"SELECT TOP 1 l.LogNum,l.EID,l.IsSys,l.[password],e.UserCode,e.FullName,e.typeid 
                            FROM Sys_Loginuser l INNER JOIN Bas_Employee e ON l.EID=e.EID
                            WHERE l.EID = @LoginID";
                    var dicParam = new
                    {
                        LoginID = model.LoginID
                    };
                    var user = db.QueryFirstOrDefault<SysLoginUserEntity>(msgSql, dicParam);
                    // No login row for LoginID ends the call before any password comparison.
                    if (user == null)
                    {
                        return new ExecuteResult(ApiCode.Error, "用户信息数据异常", "");
                    }

                    // The comparison is ordinal and case-sensitive against the stored value. A
                    // null stored password throws and lands in the generic error result.
                    if (!user.Password.Equals(model.OldPassword))
                    {
                        return new ExecuteResult(ApiCode.Error, "密码错误", "");
                    }

                    // The user's own EID is passed as both the target and the operator, with
                    // isApply fixed at 0.
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.AddInt("@eid", user.EID);
                    parameters.AddInt("@isApply", 0);
                    parameters.AddInt("@operator", user.EID);
                    parameters.AddString("@Pass", model.NewPassword);
                    // Only a procedure return value of 0 counts as success; any other value is
                    // reported as a failed change.
                    var reval = db.ExecuteReturnValueProcedure("Gp_UpdatePass", parameters);
                    if (reval == 0)
                    {
                        return new ExecuteResult(ApiCode.Success, "修改成功", "");
                    }
                    else
                    {
                        return new ExecuteResult(ApiCode.Error, "修改失败", "");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return new ExecuteResult(ApiCode.Error, "修改密码调用失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 刷新Token
        /// </summary>
        /// <returns></returns>
        public ExecuteResult RefreshToken()
        {
            // The whole refresh runs under the lock. This keeps the count-and-delete steps on the
            // binding table from interleaving between calls on the same instance.
            lock (lockObject)
            {
                // The checks run in a fixed order, and most of them return early with a
                // LoginRegStatus or RefreshCode in backModel. The order is: licence and active
                // account-set count in the master database; licence expiry and the secondary
                // licence; trial bill count; schema version and initialization; app version;
                // device binding; login time window; and finally creating or renewing the session
                // binding. Many refusals still use ApiCode.Success, so clients must read the codes
                // in backModel.
                try
                {
                    RefreshTokenModel model = JsonConvert.DeserializeObject<RefreshTokenModel>(Param.ToString());
                    var backModel = new RefreshTokenBackModel();
                    // These fixed version and script-date strings are reported to the client and
                    // compared, further down, with the values stored in the account-set database.
                    backModel.WLTVersion = "V6.2.0.0";
                    backModel.WLTDate = "2022-11-10";
                    // Starts as "WLTReg". Later checks overwrite it, and several return right away
                    // with the new value.
                    backModel.LoginRegStatus = "WLTReg";//默认主体软件已激活            
                    // Default concurrent-session limit. It is replaced by the secondary licence's
                    // usercount when one is found.
                    var dogCount = 5;
                    var ztactivate = string.Empty;
                    int euacount = 5;
                    string endDate = "";
                    long ncompanyid = 0;

                    // This parameter object is reused for the Actived lookup, the binding lookup
                    // and the binding delete. Each SQL statement uses only the fields it names.
                    var ztactivatenum = new
                    {
                        LoginID = model.LoginID,
                        ZTCode = model.ZTCode,
                        DeviceID = model.DeviceID,
                        Token = model.Token,
                    };

                    GartaDor.SDK.Entitys.DogInfoWithProduct dogInfo;
                    using (var dbmaster = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
                    {
                        var issaas = dbmaster.SelectFirstRow("SELECT CASE WHEN ConfigValue>0 THEN '1' ELSE '0' END AS ConfigValue FROM dbo.FMD_SysConfig WHERE ConfigKey='IsSaas'").GetValue<string>("configvalue");

                        if (issaas != null && issaas.Trim() == "1")
                        {
                            // In SaaS mode the CompanyID must parse to a positive number. For
                            // example, "" or "abc" leave ncompanyid at 0 and return an error. In
                            // non-SaaS mode ncompanyid stays 0 for the licence lookups.
                            long.TryParse(model.CompanyID, out ncompanyid);
                            if (ncompanyid <= 0)
                            {
                                return new ExecuteResult(ApiCode.Error, "数据错误,公司ID不能为空,请联系客服处理", backModel);
                            }

                        }

                        //加密锁注册信息******************
                        dogInfo = new S3DogInfo().GetS3GogInfo(ncompanyid);

                        //获取注册允许用户数
                        euacount = dogInfo.AccountNumber;
                        // The licence end date is kept as a yyyy-MM-dd string and parsed again
                        // below for the expiry check.
                        endDate = dogInfo.EndDate.ToString("yyyy-MM-dd");

                        ztactivate = String.Format("SELECT Actived FROM [FMD_AccountList] WHERE AGUID=@ZTCode AND ISDeleted=0");
                        // Actived of the requested account set. No non-deleted row yields null,
                        // which is reported as RefreshCode "2".
                        ztactivate = dbmaster.SelectFirstRow(ztactivate, ztactivatenum).GetValue<string>("actived");
                        if (ztactivate == null)
                        {
                            backModel.RefreshCode = "2";
                            return new ExecuteResult(ApiCode.Success, "", backModel);
                        }
                        // Counts active, non-deleted account sets. The count is filtered by
                        // company only when the client sent a non-blank CompanyID; a null
                        // CompanyID throws here.
                        var accountlistaccountnum = String.Format("SELECT count(*) as accountlistaccountnum FROM [FMD_AccountList] WHERE Actived=1 AND ISDeleted=0 {0}", model.CompanyID.Trim().Length > 0 ? " AND companyid=@companyid " : string.Empty);
                        int datalimit = dbmaster.SelectFirstRow(accountlistaccountnum, new { companyid = model.CompanyID }).GetValue<int>("accountlistaccountnum");

                        //已达激活账套上限
                        if (euacount < datalimit)
                        {
                            backModel.LoginRegStatus = "S3ZTActivateExceed";
                            return new ExecuteResult(ApiCode.Success, "", backModel);
                        }
                    }

                    var flag = false;
                    if (endDate.Length > 0)
                    {
                        // An expired main licence only sets S3RegExpire and does not return. Any
                        // later assignment, such as the trial statuses or VersionDifferent,
                        // replaces it.
                        TimeSpan tspan = Convert.ToDateTime(endDate) - DateTime.Now;
                        if (tspan.TotalDays < 0)
                            backModel.LoginRegStatus = "S3RegExpire";

                        S3DogInfo.S3WLTDogInfo s3DogInfo = new S3DogInfo.S3WLTDogInfo();
                        // Any failure while reading the secondary licence is swallowed. The
                        // freshly constructed instance is kept, and its dogno decides whether a
                        // secondary licence is treated as present.
                        try
                        {
                            s3DogInfo = new S3DogInfo().GetS3WLTGogInfo(model.LoginID, model.ZTDBName, model.CompanyID);
                        }
                        catch (Exception)
                        {
                        }
                        // With a secondary licence, its usercount becomes the session limit. A
                        // stopped licence (isstop 1) or one whose enddate has passed returns at
                        // once.
                        if (!string.IsNullOrEmpty(s3DogInfo.dogno))
                        {
                            flag = true;
                            dogCount = s3DogInfo.usercount;
                            if (s3DogInfo.isstop == 1)
                            {
                                backModel.LoginRegStatus = "WLTStop";
                                return new ExecuteResult(ApiCode.Success, "", backModel);
                            }
                            TimeSpan span = Convert.ToDateTime(s3DogInfo.enddate) - DateTime.Now;
                            if (span.TotalDays < 0)
                            {
                                backModel.LoginRegStatus = "WLTRegExpire";
                                return new ExecuteResult(ApiCode.Success, "", backModel);
                            }
                        }
                    }

                    // Without a secondary licence the account set is treated as a trial, judged by
                    // its bill count. Example: 199 bills gives WLTTrialNormal and 200 gives
                    // WLTTrialExpire. Neither status returns here.
                    if (!flag)
                    {
                        using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                        {
                            string billCountSql = String.Format("SELECT COUNT(*) AS billcount FROM dbo.V_BillIndexTable");
                            long iBillCount = db.SelectFirstRow(billCountSql).GetValue<int>("billcount");
                            if (iBillCount >= 200)
                            {
                                backModel.LoginRegStatus = "WLTTrialExpire";
                            }
                            else
                            {
                                backModel.LoginRegStatus = "WLTTrialNormal";
                            }
                        }
                    }
                    string dbVersion = string.Empty;
                    string dbEditTime = string.Empty;
                    //版本
                    using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                    {
                        // The UNION ALL is read by position. Row 0 is taken as WLT_Version and row
                        // 1 as WLT_ScriptEditTime.
                        string sqlSearchVersion = string.Format(@"SELECT SubValue FROM dbo.Sys_SysData WHERE SubName='WLT_Version'
                                          UNION ALL 
                                          SELECT SubValue FROM dbo.Sys_SysData WHERE SubName='WLT_ScriptEditTime';");
                        DataTable dtVersion = db.QueryDataTable(sqlSearchVersion);
                        if (dtVersion.Rows.Count > 0)
                        {
                            dbVersion = dtVersion.Rows[0][0].ToString().Trim();
                            dbEditTime = dtVersion.Rows[1][0].ToString().Trim();

                            // If either stored value differs from the fixed strings,
                            // InitWLTS3DB.InitS3DBStart runs on this account set and the two
                            // values are read again. The re-read values are the ones compared with
                            // AppVersion below.
                            if ("V6.2.0.0" != dbVersion || "2022-11-10" != dbEditTime)//版本错误
                            {
                                //进行数据库初始化
                                InitWLTS3DB.InitS3DBStart(model.ZTDBName);

                                //获取服务器版本号
                                sqlSearchVersion = string.Format(@"SELECT SubValue FROM dbo.Sys_SysData WHERE SubName='WLT_Version'
                                          UNION ALL 
                                          SELECT SubValue FROM dbo.Sys_SysData WHERE SubName='WLT_ScriptEditTime';");
                                dtVersion = db.QueryDataTable(sqlSearchVersion);
                                if (dtVersion.Rows.Count > 0)
                                {
                                    dbVersion = dtVersion.Rows[0][0].ToString().Trim();
                                    dbEditTime = dtVersion.Rows[1][0].ToString().Trim();
                                }
                            }
                        }
                        else
                        {
                            // A database with neither setting also goes through initialization
                            // before its version is read.
                            InitWLTS3DB.InitS3DBStart(model.ZTDBName);

                            //获取服务器版本号
                            sqlSearchVersion = string.Format(@"SELECT SubValue FROM dbo.Sys_SysData WHERE SubName='WLT_Version'
                                          UNION ALL 
                                          SELECT SubValue FROM dbo.Sys_SysData WHERE SubName='WLT_ScriptEditTime';");
                            dtVersion = db.QueryDataTable(sqlSearchVersion);
                            if (dtVersion.Rows.Count > 0)
                            {
                                dbVersion = dtVersion.Rows[0][0].ToString().Trim();
                                dbEditTime = dtVersion.Rows[1][0].ToString().Trim();
                            }
                        }

                        // The lowest EID in Sys_Loginuser, with this account set's connection
                        // string and CompanyID, configures DogModulsSecurity. UpdateAccountLicense
                        // then runs with the product tag and ncompanyid on every refresh that gets
                        // this far.
                        string first = @"SELECT TOP 1 EID FROM [dbo].[Sys_Loginuser] ORDER BY eid";
                        var iLoginid = db.ExecuteScalar<int>(first);

                        GartaDor.SDK.DogModules.DogModulsSecurity dogMode = new DogModulsSecurity(new S3DogInfo.SeriesSecurityConfiguation_WLT(ConnectionUtils.GetConnectionString(model.ZTDBName), iLoginid, model.CompanyID));
                        dogMode.UpdateAccountLicense(VersionInfo.ProductTag.ToString(), ncompanyid);
                    }


                    // The database version must equal the client's AppVersion ignoring case. A
                    // mismatch returns VersionDifferent before any device or session checks.
                    if (dbVersion.ToLower() != model.AppVersion.ToLower())
                    {
                        backModel.LoginRegStatus = "VersionDifferent";

                        return new ExecuteResult(ApiCode.Success, "", backModel);
                    }

                    using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                    {
                        StringBuilder strMacAddress = new StringBuilder();
                        // AppMacAddress holds a semicolon-separated device list, compared trimmed
                        // and upper-cased. Example: stored "AA;BB" with DeviceID "bb" passes,
                        // while "CC" is refused with RefreshCode "7". A blank list, or an employee
                        // with TypeId '00001' (which returns no row), means no device restriction.
                        strMacAddress.AppendLine(" SELECT E.UserCode,E.FullName,e.EID,L.AppMacAddress ");
                        strMacAddress.AppendLine(" FROM Sys_LoginUser L,Bas_Employee E ");
                        strMacAddress.AppendLine(" WHERE L.EID = E.EID AND E.TypeId <> '00001' ");
                        strMacAddress.AppendLine(" AND L.IsApp=1 ");
                        strMacAddress.AppendLine(" AND E.EID = @LoginID ");
                        TB_AppMacAddress_Entity dtAdd = db.QueryFirstOrDefault<TB_AppMacAddress_Entity>(strMacAddress.ToString(), new { LoginID = model.LoginID });
                        if (dtAdd != null && dtAdd.AppMacAddress.IsNotNullOrWhiteSpace() && !dtAdd.AppMacAddress.Trim().ToUpper().Split(';').Contains(model.DeviceID.Trim().ToUpper()))
                        {
                            backModel.RefreshCode = "7";
                            return new ExecuteResult(ApiCode.Error, "不允许在该设备上登录,请使用其他设备", backModel);
                        }

                        strMacAddress.Clear();

                        // The time-set table is LEFT JOINed, so a user without a time setting
                        // still gets a row, but with a null _ID, and the window check is skipped.
                        strMacAddress.AppendLine(" SELECT Lo.EID AS EID,E.Typeid AS ETypeId,L._ID ,L.StartTime ,L.EndTime, ");
                        strMacAddress.AppendLine(" L.Mon ,L.Tue ,L.Wed ,L.Thu ,L.Fri ,L.Sat ,L.Sun,L.Etype,E.UserCode,E.FullName ");
                        strMacAddress.AppendLine(" FROM dbo.Sys_Loginuser lo ");
                        strMacAddress.AppendLine(" LEFT JOIN dbo.Bas_Employee E On Lo.EID = E.EID ");
                        strMacAddress.AppendLine(" LEFT JOIN dbo.Sys_LoginUserTimeSet L ON Lo.EID = L.EID ");
                        strMacAddress.AppendLine(" WHERE E.Deleted = 0 AND E.TypeId <> '00001' AND lo.IsApp = 1 AND E.EID = @LoginID ");
                        TB_LoginUserTimeSet_Entity dtLogin = db.QueryFirstOrDefault<TB_LoginUserTimeSet_Entity>(strMacAddress.ToString(), new { LoginID = model.LoginID });

                        if (dtLogin != null)
                        {
                            if (dtLogin._ID.HasValue && dtLogin.StartTime.IsNotNullOrWhiteSpace() && dtLogin.StartTime.IsNotNullOrWhiteSpace())
                            {
                                string sMessage = "已超出登录时间段,允许范围（{0}）";
                                string sEx = "";
                                bool IsNotLoginPeriod = false;
                                //当前登录时间段
                                DateTime tm = DateTime.Now;
                                //获取当前系统时间是一周星期几（英文）
                                string loginDay = Enum.GetName(typeof(DayOfWeeks), (int)tm.DayOfWeek);
                                //获取当前时间（不带日期）
                                DateTime tmCurDate = Convert.ToDateTime(tm.ToShortTimeString());

                                // 时间段起止时间转换
                                DateTime tmStarttime = Convert.ToDateTime(dtLogin.StartTime);
                                DateTime tmEndtime = Convert.ToDateTime(dtLogin.EndTime);
                                //当前时间小于登录开始时间或大于登录结束时间
                                if (DateTime.Compare(tmCurDate, tmStarttime) < 0 || DateTime.Compare(tmCurDate, tmEndtime) > 0)
                                {
                                    IsNotLoginPeriod = true;
                                    backModel.RefreshCode = "6";
                                    sEx = string.Format(sMessage, dtLogin.StartTime + "-" + dtLogin.EndTime);
                                }

                                //获取是否配置当前登录日期登录数据（如：1）
                                int? dayFlag = dtLogin.GetIntValue(loginDay);
                                // A flag of 0 means today is not an allowed day. The message then
                                // lists the allowed days, built from the Sun–Sat properties whose
                                // value is 1 and shown through GetDescriptionByEnum. When the time
                                // window was also broken, the message combines the days with the
                                // time range.
                                if (dayFlag == 0)
                                {
                                    string week = "";
                                    //遍历实体名称与字段名称相同的字段值
                                    PropertyInfo[] field = dtLogin.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                                    foreach (PropertyInfo field1 in field)
                                    {
                                        //获取字段名称
                                        string fieldName = field1.Name;
                                        //获取字段值
                                        object fieldValue = field1.GetValue(dtLogin);
                                        //如果为星期中的数据
                                        if ((new[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" }).Contains(fieldName))
                                        {
                                            // Only value-type or string properties are converted
                                            // to int. A flag of 1 adds that day's description, and
                                            // the trailing separator is trimmed afterwards.
                                            if (field1.PropertyType.IsValueType || field1.PropertyType.Name.StartsWith("String"))
                                            {
                                                if (Convert.ToInt32(fieldValue) == 1)
                                                {
                                                    week += GetDescriptionByEnum((DayOfWeeks)Enum.Parse(typeof(DayOfWeeks), field1.Name)).ToString() + "、";
                                                }
                                            }
                                        }
                                    }
                                    if (week.IsNotNullOrWhiteSpace())
                                    {
                                        week = week.TrimEnd('、');
                                        if (IsNotLoginPeriod)
                                        {
                                            sEx = String.Format(sMessage, week + "；" + dtLogin.StartTime + "-" + dtLogin.EndTime);
                                        }
                                        else
                                        {
                                            IsNotLoginPeriod = true;
                                            backModel.RefreshCode = "6";
                                            sEx = String.Format(sMessage, week);

                                        }
                                    }
                                    else
                                    {
                                        if (IsNotLoginPeriod)
                                        {
                                            sEx = String.Format(sMessage, dtLogin.StartTime + "-" + dtLogin.EndTime);
                                        }
                                        else
                                        {
                                            IsNotLoginPeriod = true;
                                            backModel.RefreshCode = "6";
                                            sEx = "已超出登录时间段";
                                        }
                                    }
                                }
                                // Any time or day violation returns an Error carrying the message
                                // and RefreshCode "6".
                                if (IsNotLoginPeriod)
                                {
                                    return new ExecuteResult(ApiCode.Error, sEx, backModel);
                                }
                            }
                        }
                    }
                    // The session-binding stage works only on the master database, keyed by
                    // LoginID, ZTCode and DeviceID.
                    using (var dbMaster = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
                    {
                        string sqlstr = String.Format(@"SELECT Token,LoginDate FROM [Wlt_Sys_UserLoginBind] WHERE LoginID=@LoginID AND ZTCode=@ZTCode AND DeviceID=@DeviceID;");
                        string oldToken = string.Empty;
                        string logindate = string.Empty;
                        DataTable dtMasTemp = dbMaster.QueryDataTable(sqlstr, ztactivatenum); ;
                        // An existing binding supplies oldToken, which is the key for decrypting
                        // the client's token on renewal, and its last LoginDate.
                        if (dtMasTemp.Rows.Count > 0)
                        {
                            oldToken = dtMasTemp.Rows[0]["Token"].ToString();
                            logindate = dtMasTemp.Rows[0]["LoginDate"].ToString();
                        }
                        // An empty Token means a new login: the binding is rebuilt, concurrency is
                        // enforced and a new token is issued. A non-empty Token means a renewal of
                        // the existing binding.
                        if (model.Token.Trim().Length == 0)
                        {
                            //为解决直接退出，记录不被删除问题
                            string sqlDel = String.Format(@"DELETE FROM [Wlt_Sys_UserLoginBind] WHERE LoginID=@LoginID AND ZTCode=@ZTCode AND DeviceID=@DeviceID;");
                            // For one specific DogNumber value, this deletion and the whole
                            // concurrency check are skipped, and a new binding is inserted
                            // directly.
                            if (dogInfo.DogNumber != "100402414161")
                            {
                                // The caller's own binding for this device is removed first, so it
                                // never counts against the limit and the insert below cannot
                                // duplicate it.
                                dbMaster.Execute(sqlDel, ztactivatenum);

                                // The session limit applies only when the requested account set is
                                // active ("1").
                                if (ztactivate.ToString().Trim() == "1")//数量限制只限制激活账套，否则出现无法重新并发考数量问题
                                {
                                    //判断当前操作人已登录账套数是否大于授权数
                                    int tokenCount = 0;
                                    // Counts bindings on every active account set, ordered oldest
                                    // LoginDate first, so the rows at the front are the first to
                                    // be evicted.
                                    string strToken = String.Format(@"SELECT wu.ZTCode,CAST(wu.LoginID AS NVARCHAR(20)) AS LoginID,wu.DeviceID,wu.LoginDate FROM dbo.Wlt_Sys_UserLoginBind wu,dbo.FMD_AccountList fa WHERE wu.ZTCode=fa.AGUID AND fa.Actived=1 ORDER BY LoginDate");
                                    DataTable dt = dbMaster.QueryDataTable(strToken);
                                    tokenCount = dt.Rows.Count;
                                    // When the limit is reached, rows beyond it are deleted from
                                    // the database and from the local table, starting with the
                                    // oldest. The oldest remaining binding is then tested for
                                    // staleness. If it is fresh, the caller must either already
                                    // hold this account set on another device or receive
                                    // RefreshCode "3".
                                    if (tokenCount >= dogCount)
                                    {
                                        int delCount = tokenCount - dogCount;
                                        if (delCount > 0)
                                        {
                                            for (int i = 0; i <= (delCount); i++)
                                            {
                                                dbMaster.Execute(sqlDel, new
                                                {
                                                    LoginID = dt.Rows[i]["LoginID"].ToString().Trim(),
                                                    ZTCode = dt.Rows[i]["ZTCode"].ToString().Trim(),
                                                    DeviceID = dt.Rows[i]["DeviceID"].ToString().Trim()
                                                });
                                            }
                                            for (int i = 0; i <= (delCount); i++)
                                            {
                                                dt.Rows.Remove(dt.Rows[0]);
                                            }
                                        }//判断登录时间
                                        DateTime dtTime = default(DateTime);
                                        // After the removals, row 0 is the oldest remaining
                                        // binding, and its LoginDate decides whether a slot can be
                                        // freed.
                                        dtTime = Convert.ToDateTime(dt.Rows[0]["LoginDate"].ToString().Trim());
                                        TimeSpan stLogin = new TimeSpan(DateTime.Now.Ticks);
                                        stLogin = stLogin.Subtract(new TimeSpan(dtTime.Ticks));
                                        // Duration makes the gap absolute. Example: a LoginDate 6
                                        // minutes old gives 360 seconds, which is over 310 and
                                        // counts as stale, so that row is deleted.
                                        stLogin = stLogin.Duration();
                                        if (stLogin.TotalSeconds > 310)
                                        {
                                            sqlDel = @"DELETE FROM [Wlt_Sys_UserLoginBind] WHERE LoginID=@LoginID AND ZTCode=@ZTCode AND DeviceID=@DeviceID;";
                                            dbMaster.Execute(sqlDel, new
                                            {
                                                LoginID = dt.Rows[0]["LoginID"].ToString().Trim(),
                                                ZTCode = dt.Rows[0]["ZTCode"].ToString().Trim(),
                                                DeviceID = dt.Rows[0]["DeviceID"].ToString().Trim()
                                            });
                                        }
                                        else
                                        {
                                            //判断是否登录超出数量
                                            var dtSearch = dt.AsEnumerable().Where(rr => rr.Field<string>("ZTCode") == model.ZTCode).Where(rr => rr.Field<string>("LoginID") == model.LoginID);
                                            // The same user on the same account set from another
                                            // device: if that binding is over 310 seconds old, the
                                            // row taken from dt.Rows[0] is deleted. Otherwise
                                            // DisplaceLogin "1" removes all the user's bindings on
                                            // this account set, and anything else returns
                                            // RefreshCode "4".
                                            if (dtSearch.Count() > 0)
                                            {
                                                dtTime = Convert.ToDateTime(dtSearch.First()["LoginDate"].ToString().Trim());
                                                stLogin = new TimeSpan(DateTime.Now.Ticks);
                                                stLogin = stLogin.Subtract(new TimeSpan(dtTime.Ticks));
                                                stLogin = stLogin.Duration();
                                                if (stLogin.TotalSeconds > 310)
                                                {
                                                    sqlDel = @"DELETE FROM [Wlt_Sys_UserLoginBind] WHERE LoginID=@LoginID AND ZTCode=@ZTCode AND DeviceID=@DeviceID;";
                                                    dbMaster.Execute(sqlDel, new
                                                    {
                                                        LoginID = dt.Rows[0]["LoginID"].ToString().Trim(),
                                                        ZTCode = dt.Rows[0]["ZTCode"].ToString().Trim(),
                                                        DeviceID = dt.Rows[0]["DeviceID"].ToString().Trim()
                                                    });
                                                }
                                                else
                                                {
                                                    if (model.DisplaceLogin == "1")//唯一登录
                                                    {
                                                        //删除超过数量的帐套，使得当前操作员每台机只能登录一个帐套
                                                        DataRow dtRevmoe = dtSearch.First();
                                                        sqlDel = @"DELETE FROM [Wlt_Sys_UserLoginBind] WHERE LoginID=@LoginID AND ZTCode=@ZTCode;";
                                                        dbMaster.Execute(sqlDel, new
                                                        {
                                                            LoginID = dtRevmoe["LoginID"].ToString().Trim(),
                                                            ZTCode = dtRevmoe["ZTCode"].ToString().Trim()
                                                        });
                                                    }
                                                    else
                                                    {
                                                        backModel.RefreshCode = "4";
                                                        return new ExecuteResult(ApiCode.Success, "", backModel);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The limit is full and this user holds no binding
                                                // on the account set to displace, so the login is
                                                // refused with RefreshCode "3".
                                                backModel.RefreshCode = "3";
                                                return new ExecuteResult(ApiCode.Success, "", backModel);
                                            }
                                        }
                                    }

                                    // Runs whether or not the limit was reached. It applies the
                                    // same 310-second and DisplaceLogin rules to the user's
                                    // bindings on this account set from other devices.
                                    var tokenCountList = dt.AsEnumerable().Where(rr => rr.Field<string>("ZTCode") == model.ZTCode).Where(rr => rr.Field<string>("LoginID") == model.LoginID);
                                    if (tokenCountList.Count() > 0)
                                    {
                                        DateTime dtfirst = Convert.ToDateTime(tokenCountList.First()["LoginDate"].ToString().Trim());
                                        TimeSpan stfist = new TimeSpan(DateTime.Now.Ticks);
                                        stfist = stfist.Subtract(new TimeSpan(dtfirst.Ticks));
                                        stfist = stfist.Duration();
                                        if (stfist.TotalSeconds > 310)
                                        {
                                            sqlDel = @"DELETE FROM [Wlt_Sys_UserLoginBind] WHERE LoginID=@LoginID AND ZTCode=@ZTCode AND DeviceID=@DeviceID;";
                                            dbMaster.Execute(sqlDel, new
                                            {
                                                LoginID = dt.Rows[0]["LoginID"].ToString().Trim(),
                                                ZTCode = dt.Rows[0]["ZTCode"].ToString().Trim(),
                                                DeviceID = dt.Rows[0]["DeviceID"].ToString().Trim()
                                            });
                                        }
                                        else
                                        {
                                            if (model.DisplaceLogin == "1")//唯一登录
                                            {
                                                //删除超过数量的帐套，使得当前操作员每台机只能登录一个帐套
                                                DataRow dtRevmoe = tokenCountList.First();
                                                sqlDel = @"DELETE FROM [Wlt_Sys_UserLoginBind] WHERE LoginID=@LoginID AND ZTCode=@ZTCode;";
                                                dbMaster.Execute(sqlDel, new
                                                {
                                                    LoginID = dtRevmoe["LoginID"].ToString().Trim(),
                                                    ZTCode = dtRevmoe["ZTCode"].ToString().Trim()
                                                });
                                            }
                                            else
                                            {
                                                backModel.RefreshCode = "4";
                                                return new ExecuteResult(ApiCode.Success, "", backModel);
                                            }
                                        }

                                    }


                                }
                            }

                            // The token text joins a timestamp, DeviceID, ZTCode and LoginID with
                            // semicolons. It is cut to 120 characters before being passed to
                            // RSA.MD5TokenDncrypt, whose result is stored and returned.
                            string newToken = DateTime.Now.ToString("yyyyMMddhhmmss") + ";" + model.DeviceID + ";" + model.ZTCode + ";" + model.LoginID + ";";//时间+；+设备ID+；+账套Fguid+；+EID+；
                            if (newToken.Length > 120)
                            {
                                newToken = newToken.Substring(0, 120);//截取，确保插入的时候不报错
                            }
                            string tonekenstr = RSA.MD5TokenDncrypt(newToken);
                          

                            // LoginKey comes from S3TokenAndKeyManager for this account set. It is
                            // stored with the binding and sent back alongside the token.
                            string loginkey = S3TokenAndKeyManager.GetKey(model.ZTCode);


                            var insertParams = new
                            {
                                LoginID = model.LoginID,
                                ZTCode = model.ZTCode,
                                DeviceID = model.DeviceID,
                                NewToken = tonekenstr,
                                LoginKey = loginkey,
                            };


                            // Style 120 stores server time as text. FirstDate and LoginDate both
                            // start at the insert time, and LoginDate is what the 310-second
                            // checks read.
                            sqlstr = string.Format(
                                @"INSERT INTO dbo.Wlt_Sys_UserLoginBind(ZTCode,LoginID,DeviceID,FirstDate,LoginDate,LoginKey,Token)
                                              VALUES(@ZTCode,@LoginID,@DeviceID,CONVERT(VARCHAR(20),GETDATE(),120),CONVERT(VARCHAR(20),GETDATE(),120),@LoginKey,@NewToken)");
                            dbMaster.Execute(sqlstr, insertParams);

                            // RefreshCode "1" marks a successful new login, returning both the
                            // token and the login key.
                            backModel.RefreshCode = "1";
                            backModel.TokenKey = tonekenstr;
                            backModel.LoginKey = loginkey;
                        }
                        else
                        {
                            // The client token is decrypted with the stored token as the key. An
                            // empty result is reported as RefreshCode "2" and the binding is left
                            // unchanged.
                            var tokenKey = AES.AESDecrypt(model.Token, oldToken);
                            if (tokenKey.Length == 0)
                            {
                                backModel.RefreshCode = "2";
                                return new ExecuteResult(ApiCode.Success, "", backModel);
                            }
                            var updateCilent = new
                            {
                                LoginID = model.LoginID,
                                ZTCode = model.ZTCode,
                                DeviceID = model.DeviceID
                            };
                            // A renewal only moves LoginDate forward. This keeps the binding from
                            // being judged stale by other logins' 310-second checks; no new token
                            // is issued, so TokenKey is emptied.
                            string sqlUpdateClientLoginDate = "UPDATE [Wlt_Sys_UserLoginBind] SET LoginDate=CONVERT(VARCHAR(20),GETDATE(),120) WHERE LoginID=@LoginID AND ZTCode=@ZTCode AND DeviceID=@DeviceID;";
                            dbMaster.Execute(sqlUpdateClientLoginDate, updateCilent);
                            backModel.RefreshCode = "1";
                            backModel.TokenKey = string.Empty;
                        }
                        //更新密钥
                        var sqlstrup = String.Format(@"SELECT ZTCode,LoginID,Token,DeviceID,LoginDate,LoginKey FROM [Wlt_Sys_UserLoginBind]");
                        S3TokenAndKeyManager.RefreshToken(dbMaster.Query<Wlt_Sys_UserLoginBindModel>(sqlstrup).AsList());

                        return new ExecuteResult(ApiCode.Success, "", backModel);
                    }
                }
                catch (Exception e)
                {
                    // Any exception inside the lock is logged and returned as a fixed error
                    // message. The lock is released as the block exits.
                    Logger.Error(e.ToString());
                    return new ExecuteResult(ApiCode.Error, "RefreshToken失败，请确认后重试！");
                }

            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <returns></returns>
        public ExecuteResult LogOut()
        {
            // Deletes the binding for LoginID, ZTCode and DeviceID from the master database. Only
            // when a row was actually removed does it also drop the cached token in
            // S3TokenAndKeyManager.
            try
            {
                //参数转换实体
                var model = JsonConvert.DeserializeObject<LogOutModel>(Param.ToString());
                string sqlstr = string.Empty;
                var param = new
                {
                    LoginID = model.LoginID,
                    DeviceID = model.DeviceID,
                    ZTCode = model.ZTCode
                };
                using (var dbmaster = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    sqlstr = string.Format(@"DELETE FROM [Wlt_Sys_UserLoginBind] WHERE LoginID=@LoginID AND ZTCode=@ZTCode AND DeviceID=@DeviceID;");
                    var val = dbmaster.Execute(sqlstr, param);
                    // Zero deleted rows means no binding matched the three values. This is
                    // reported as an Error, and the cache is left untouched.
                    if (val > 0)
                    {
                        S3TokenAndKeyManager.RemoveToken(model.ZTCode, model.LoginID);
                        return new ExecuteResult(ApiCode.Success, "", "");
                    }
                    else
                    {
                        return new ExecuteResult(ApiCode.Error, "Token与用户信息不一致", "");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return new ExecuteResult(ApiCode.Error, "LogOut调用失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取用户权限数据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetSysConfigUserLimit()
        {
            // Builds one dictionary of named result sets, all read from the account-set database
            // with the same parameter object. The sets are permissions, price limits, default IDs,
            // server and app settings, the user's own app settings, price tracking and decimal
            // digits. The dictionary key names each set in the response.
            try
            {
                PubReqDataModel model = JsonConvert.DeserializeObject<PubReqDataModel>(Param.ToString());
                Dictionary<string, object> dicResult = new Dictionary<string, object>();
                var dicParam = new
                {
                    LoginID = model.LoginID,
                    DeviceID = model.DeviceID,
                };

                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                {
                    //用户权限数据（移动端涉及权限  单据 - 报表 - 前台权限 - 商品/客户 - 巡店）
                    string LimitSql = string.Format(@"
                                        SELECT CAST(LimitID AS NVARCHAR(20)) AS LimitID,'1' AS LimitValue FROM dbo.Sys_LoginUserLimit WHERE EID=@LoginID AND LimitID IN(
                                        --单据
                                        2,71,217,163,4,27,73,165,50,163,5,28,74,166,51,165,679,721,809,777,680,694,722,778,708,777,681,695,723,779,709,778,893,897,915,1023,933,898,916,951,952,1024,934,911,947,1019,929,3462,3466,1309,1327,1363,1417,1345,1556,1570,1598,1640,1584,1555,1569,1597,1639,1583,894,912,948,1020,930,905,923,959,1031,941,904,922,958,1030,940,3353,3354,1311,1329,1365,1419,1347,1558,1572,1600,1642,1586,
                                        --报表信息
                                        1075,1103,1080,3166,3176,1481,1448,1449,229,3728,230,817,1679,1459,2315,2316,217,809,2345,2346,2377,2409,2342,2374,50019,3997,
                                        --前台权限
                                        50002,50004,50003,50006,50007,50022,50023,50024,50009,50010,50011,50012,50013,50014,50016,50015,50017,3402,3151,3093,3103,3608,
                                        --商品，客户
                                        2374,2406,2378,2410,2377,2409,50046,50047,
                                        --巡店
                                        50039,50040,50041,
                                        --审核
                                        3621,3620,
                                        --修改单据
                                        140,142,143,763,764,765,1001,1399,1401,1628,1626,1625,1002,1013,1012,1005,1006,3357,3356,3992
                                        )");

                    dicResult.Add("UserLimitData", db.Select(LimitSql, dicParam));

                    // The LEFT JOIN keeps every price type. LimitValue is '1' only where this user
                    // has a matching Wlt_Sys_PriceLimit row.
                    LimitSql = string.Format(@"SELECT p.SaleOrBuy,p.PriceType,CASE WHEN lp.SysID IS NULL THEN '0' ELSE '1' END AS LimitValue FROM Wlt_Bas_PriceType p 
                                          LEFT JOIN Wlt_Sys_PriceLimit lp ON lp.PriceType=p.PriceType AND lp.SaleOrBuy=p.SaleOrBuy AND lp.LoginID=@LoginID");
                    dicResult.Add("PriceLimitData", db.Select(LimitSql, dicParam));

                    // Key/value rows for defaults. The three per-user keys appear only when the
                    // user has a Bas_Employee_Assist row, so the client may receive fewer keys.
                    LimitSql = string.Format(@"--默认币种
                                        SELECT 'CID' AS ConfigKey,CAST(CID AS NVARCHAR(2)) AS ConfigValue FROM dbo.Ac_Currency where Sysrow=1
                                        UNION ALL
                                        --默认分支机构
                                        SELECT 'SID' AS ConfigKey,CAST(SID AS NVARCHAR(2)) AS ConfigValue FROM Bas_SType where TypeId='00001'
                                        UNION ALL
                                        --默认机构TypeID
                                        SELECT 'STypeID' AS ConfigKey,TypeId AS ConfigValue FROM Bas_SType where TypeId='00001' 
                                        UNION ALL
                                        --操作员对应的职员，每单抹零限额
                                        SELECT 'UserMaxPreference' AS ConfigKey,CAST(MaxPre AS NVARCHAR(20)) as ConfigValue FROM dbo.Bas_Employee_Assist WHERE EID=@LoginID
                                        UNION ALL
                                        --操作员，销售最低下限折扣值
                                        SELECT 'UserSaleMinvalue' AS ConfigKey,CAST(SaleMinvalue AS NVARCHAR(20)) as ConfigValue FROM dbo.Bas_Employee_Assist WHERE EID=@LoginID
                                        UNION ALL
                                        --操作员，采购最低下限折扣值
                                        SELECT 'UserBuyerMinvalue' AS ConfigKey,CAST(BuyerMinvalue AS NVARCHAR(20)) as ConfigValue FROM dbo.Bas_Employee_Assist WHERE EID=@LoginID");
                    dicResult.Add("InfoDefaultData", db.Select(LimitSql, dicParam));

                    // Setting names from Sys_SysData and Sys_Userconfig are both lower-cased. A
                    // name present in both tables yields two rows with the same ConfigKey.
                    LimitSql = string.Format(@"SELECT LOWER(SubName) AS ConfigKey,SubValue AS ConfigValue FROM dbo.Sys_SysData WHERE SubName IN('inicanmodify','costing','Period','usedthirdpartypay','ifusegoodsnumber','ifuseproducedate','IfUseValidDate','isforeigncurrency','userptypebrand','isfreeitem','mngcargospace','serialnumberfunction','mngserial','draftsaveneedserial','serialrelation','allowmodbilldate','btypeall','doubleunit','GridType','DefaultTaxRate','ZekouValue','allowmodbilldate','MaxPre','useserviceproduct','equalentrycode','equalproname','saleminvalue','buyerminvalue','salebasecalcurule','buybasecalcurule','billeditemployee','autocreateresume','ifrefreshsalebilldetailprice','ifrefreshbuybilldetailprice','ifusescan','paymentsreceived','moveinoutklimit','passoneday','alertbillcoderepeat','alertbillcodechange','ordertosalebillaudit','saleOrderArLimit','ordertobuybillaudit')
                                        UNION ALL
                                        SELECT LOWER(ConfigName) AS ConfigKey,Value AS ConfigValue FROM Sys_Userconfig WHERE ConfigName IN ('inicanmodify','costing','Period','usedthirdpartypay','ifusegoodsnumber','ifuseproducedate','IfUseValidDate','isforeigncurrency','userptypebrand','isfreeitem','mngcargospace','serialnumberfunction','mngserial','draftsaveneedserial','serialrelation','allowmodbilldate','btypeall','doubleunit','GridType','DefaultTaxRate','ZekouValue','allowmodbilldate','MaxPre','useserviceproduct','equalentrycode','equalproname','saleminvalue','buyerminvalue','salebasecalcurule','buybasecalcurule','billeditemployee','autocreateresume','ifrefreshsalebilldetailprice','ifrefreshbuybilldetailprice','ifusescan','paymentsreceived','moveinoutklimit','passoneday','alertbillcoderepeat','alertbillcodechange','ordertosalebillaudit','saleOrderArLimit','ordertobuybillaudit',
                                        'ordertobuybillaudit',
                                        'carryjsr',
                                        'clearoldbill',	
                                        'controlsaleqty',	
                                        'checksaleqty',	
                                        'controlbuyqty',	
                                        'checkbuyqty',	
                                        'qtysaleback',	
                                        'qtybuyback',
                                        'salerecordsaleback',	
                                        'salecountsaleback',
                                        'isVirtualStock',
                                        'DraftPosting',
                                        'virtualinventoryjudgment',
                                        'VirtualStockMode',
                                        'VirtualStockBillType'
                                        )");
                    dicResult.Add("S3ServerConfig", db.Select(LimitSql, dicParam));

                    LimitSql = string.Format(@"SELECT CfgName AS ConfigKey,CfgValue AS ConfigValue FROM dbo.Wlt_Sys_SysData WHERE CfgName IN('AddPTypeAutoCodeOfSeed','AddCustomerAutoCodeOfSeed','AddSupplierAutoCodeOfSeed','UserPowerSale','UserPowerSaleTel','SubmitBillSendMessageToAllUser','BillExplainAutoGenerate','OrderQueryBaseInfoOutOfControl','BillTypeDistinguishPriceType','SaleOrderThanStockQtySale','AddPTypeAutoCodeByHead','AddCustomerAutoCodeByHead','AddSupplierAutoCodeByHead')");
                    dicResult.Add("AppServerConfig", db.Select(LimitSql, dicParam));

                    LimitSql = string.Format(@"SELECT CfgName AS ConfigKey,CfgValue AS ConfigValue FROM dbo.Wlt_Sys_AppSysData WHERE LoginID=@LoginID");
                    dicResult.Add("AppUserConfig", db.Select(LimitSql, dicParam));

                    // Names are lower-cased and values cast to text, so every entry arrives as a
                    // string pair.
                    LimitSql = string.Format(@"SELECT LOWER(Name) AS ConfigKey,CAST(Value AS NVARCHAR(20)) AS ConfigValue FROM Bas_PriceTrackConfig");
                    dicResult.Add("PriceTrackConfig", db.Select(LimitSql, dicParam));

                    LimitSql = string.Format(@"SELECT LOWER(ColumnName) AS NumberField, CAST(DecimalDigit AS NVARCHAR(20)) AS DecimalDigit FROM Sys_DigitConfiguration");
                    dicResult.Add("DigitConfiguration", db.Select(LimitSql, dicParam));

                    return new ExecuteResult(ApiCode.Success, "", dicResult);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return new ExecuteResult(ApiCode.Error, "调用失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取App打印图片
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetAppPrintImage()
        {
            // Reads the AppPrintImage bytes from Wlt_Sys_SysData in the account-set database and
            // returns them as a Base64 string under ImageData.
            HashObject result = new HashObject();
            try
            {
                //参数转换实体
                PubReqDataModel model = JsonConvert.DeserializeObject<PubReqDataModel>(Param.ToString());
                string sqlstr = string.Empty;
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                {
                    sqlstr = string.Format(@"SELECT ImageValue FROM dbo.Wlt_Sys_SysData WHERE CfgName='AppPrintImage';");
                    var val = db.ExecuteScalar<byte[]>(sqlstr);
                    // A null scalar, meaning no row or no value, returns an Error that still
                    // carries an empty ImageData entry.
                    if (val != null)
                    {
                        string base64Image = string.Empty;
                        try
                        {
                            // A conversion failure is caught here and reported with its own
                            // message, separate from the generic error below.
                            base64Image = Convert.ToBase64String(val);
                        }
                        catch
                        {
                            return new ExecuteResult(ApiCode.Error, "服务器保存不上一张有效图片");
                        }
                        result.Add("ImageData", base64Image);
                        return new ExecuteResult(ApiCode.Success, "", result);
                    }
                    else
                    {
                        result.Add("ImageData", "");
                        return new ExecuteResult(ApiCode.Error, "没有图片", result);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return new ExecuteResult(ApiCode.Error, "调用失败，请确认后重试！");
            }
        }

        /// <summary>
        /// wlt接口：SaveUserAppConfig
        /// 保存用户配置
        /// </summary>
        /// <returns></returns>
        public ExecuteResult SaveUserAppConfig()
        {
            //参数转换实体
            SaveUserAppConfigModel model = JsonConvert.DeserializeObject<SaveUserAppConfigModel>(Param.ToString());

            // The model was deserialized outside this try, so malformed JSON propagates to the
            // caller instead of becoming an error result. The SQL below is one IF EXISTS upsert,
            // run once per setting.
            try
            {
                //保存用户配置
                var sqlBuilder = new StringBuilder();
                // Only non-deleted rows for the same LoginID and CfgName are updated. When none
                // exists, a new non-deleted row is inserted.
                sqlBuilder.AppendLine(" IF EXISTS(SELECT LoginID FROM dbo.Wlt_Sys_AppSysData WHERE Deleted = 0 AND LoginID = @LoginID AND CfgName = @CfgName)");
                sqlBuilder.AppendLine("     UPDATE dbo.Wlt_Sys_AppSysData SET CfgValue = @CfgValue WHERE Deleted = 0 AND LoginID = @LoginID AND CfgName = @CfgName");
                sqlBuilder.AppendLine(" ELSE");
                sqlBuilder.AppendLine("     INSERT dbo.Wlt_Sys_AppSysData (LoginID,CfgName,CfgValue,Deleted) VALUES (@LoginID,@CfgName,@CfgValue,0)");

                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                {
                    try
                    {
                        // All settings are written in one transaction, so a failure on any item
                        // rolls back every earlier item of the same call.
                        var tran = db.BeginTransaction();

                        model.UserAppConfig.ForEach(x =>
                        {
                            // The transaction object goes with each statement. A null
                            // UserAppConfig throws here and takes the rollback path.
                            db.Execute(sqlBuilder.ToString(), new { LoginID = model.LoginID, CfgName = x.ConfigKey, CfgValue = x.ConfigValue }, tran);
                        });

                        db.Commit();
                    }
                    catch
                    {
                        // The rollback is attempted only when a transaction was actually started,
                        // and the exception is then rethrown to the outer handler.
                        if (db.HasBeginTransaction())
                            db.Rollback();
                        throw;
                    }
                }

                return new ExecuteResult(ApiCode.Success, "");
            }
            catch (Exception ex)
            {
                // The log call's return value is used as an error ID and appended to the message
                // only when it is non-empty.
                string buildID = Logger.Error("wlt接口：SaveUserAppConfig ,错误内容:" + ex.ToString());
                return new ExecuteResult(ApiCode.Error, "配置保存失败！" + (!string.IsNullOrEmpty(buildID) ? "异常ID:" + buildID : string.Empty));
            }
        }

        /// <summary>
        /// 检查服务端版本类型
        /// </summary>
        public ExecuteResult TestServer()
        {
            // Reports whether the server runs in SaaS mode as '1' or '0'. When the setting is
            // missing, the model's default is kept. There is no try here, so database errors
            // propagate.
            TestServerBackModel backModel = new TestServerBackModel();
            using (var db_master = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                string issaas = @"SELECT CASE WHEN ConfigValue>0 THEN '1' ELSE '0' END AS ConfigValue FROM dbo.FMD_SysConfig WHERE ConfigKey='IsSaas'";
                string sSaasType = db_master.SelectFirstRow(issaas).GetValue<string>("configvalue");
                if (sSaasType != null)
                {
                    backModel.IsSaas = sSaasType;
                }
             }

            return new ExecuteResult(ApiCode.Success, "", backModel);

        }

        /// <summary>
        /// 获取用户打印样式配置
        /// </summary>
        public ExecuteResult GetPrintStyleConfig()
        {
            // Deserialization happens outside the try, so bad input throws to the caller. Both
            // queries pivot the user's setting rows into one row by taking MAX over CASE
            // expressions per name.
            PubReqDataModel model = JsonConvert.DeserializeObject<PubReqDataModel>(Param.ToString());

            GetPrintStyleConfigOutputDto backModel = new GetPrintStyleConfigOutputDto();
            try
            {
                var printerConfigSql = new StringBuilder();
                // Without a GROUP BY the aggregate always yields one row. A user with no such
                // settings therefore gets a row of NULL columns rather than no row.
                printerConfigSql.AppendLine(" SELECT TOP 1 MAX(CASE a.CfgName WHEN 'PrinterType' THEN a.CfgValue ELSE '' END) AS PrinterType ");
                printerConfigSql.AppendLine(" ,MAX(CASE a.CfgName WHEN 'PrintWay' THEN a.CfgValue ELSE '' END) AS PrintWay ");
                printerConfigSql.AppendLine(" ,MAX(CASE a.CfgName WHEN 'BluetoothDeviceName' THEN a.CfgValue ELSE '' END) AS BluetoothDeviceName ");
                printerConfigSql.AppendLine(" ,MAX(CASE a.CfgName WHEN 'BluetoothDeviceAddress' THEN a.CfgValue ELSE '' END) AS BluetoothDeviceAddress ");
                printerConfigSql.AppendLine(" ,MAX(CASE a.CfgName WHEN 'PrintEncode' THEN a.CfgValue ELSE '' END) AS PrintEncode ");
                printerConfigSql.AppendLine(" ,MAX(CASE a.CfgName WHEN 'PrintPaper' THEN a.CfgValue ELSE '' END) AS PrintPaper ");
                printerConfigSql.AppendLine(" ,MAX(CASE a.CfgName WHEN 'PrintNumber' THEN a.CfgValue ELSE '1' END) AS PrintNumber ");
                printerConfigSql.AppendLine(" ,MAX(CASE a.CfgName WHEN 'PrintAutoCutPaper' THEN a.CfgValue ELSE '0' END) AS PrintAutoCutPaper ");
                printerConfigSql.AppendLine(" ,MAX(CASE a.CfgName WHEN 'DascomDeviceName' THEN a.CfgValue ELSE '' END) AS DascomDeviceName ");
                printerConfigSql.AppendLine(" ,MAX(CASE a.CfgName WHEN 'DascomDeviceAddress' THEN a.CfgValue ELSE '' END) AS DascomDeviceAddress ");
                printerConfigSql.AppendLine(" ,MAX(CASE a.CfgName WHEN 'DascomPrintPageHeight' THEN a.CfgValue ELSE '' END) AS DascomPrintPageHeight ");
                printerConfigSql.AppendLine(" FROM dbo.Wlt_Sys_AppSysData a WHERE Deleted = 0 AND LoginID = @LoginID  ");
                printerConfigSql.AppendLine(" AND a.CfgName IN ('PrinterType','PrintWay','BluetoothDeviceName','BluetoothDeviceAddress','PrintEncode','PrintPaper','PrintNumber','PrintAutoCutPaper','DascomDeviceName','DascomDeviceAddress','DascomPrintPageHeight') ");

                var billPrintConfigSql = new StringBuilder();
                // Covers the two bill-printing flags the same way, read separately into
                // BillPrintConfig.
                billPrintConfigSql.AppendLine(" SELECT TOP 1 MAX(CASE a.CfgName WHEN 'PrintOfQuick' THEN a.CfgValue ELSE '0' END) AS PrintOfQuick ");
                billPrintConfigSql.AppendLine(" ,MAX(CASE a.CfgName WHEN 'PrintBySubmitBill' THEN a.CfgValue ELSE '0' END) AS PrintBySubmitBill ");
                billPrintConfigSql.AppendLine(" FROM dbo.Wlt_Sys_AppSysData a WHERE Deleted = 0 AND LoginID = @LoginID  ");
                billPrintConfigSql.AppendLine(" AND a.CfgName IN ('PrintOfQuick','PrintBySubmitBill') ");

                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                {
                    backModel.PrinterConfig = db.QueryFirstOrDefault<PrinterConfigData>(printerConfigSql.ToString(), new { LoginID = model.LoginID });
                    backModel.BillPrintConfig = db.QueryFirstOrDefault<BillPrintConfigData>(billPrintConfigSql.ToString(), new { LoginID = model.LoginID });
                }

                return new ExecuteResult(ApiCode.Success, "", backModel);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetPrintStyleConfig ,错误内容:", ex);
                return new ExecuteResult(ApiCode.Error, "获取用户打印样式配置失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取打印样式列表
        /// </summary>
        public ExecuteResult GetPrintStyleList()
        {
            // Lists print styles for BillType, optionally filtered by paper. Paging is done in
            // memory after all matching rows are fetched.
            GetPrintStyleListInputDto model = JsonConvert.DeserializeObject<GetPrintStyleListInputDto>(Param.ToString());
            var backModel = new List<GetPrintStyleListOutputDto>();
            try
            {
                var param = new SqlDbParameters();
                param.Add("@BillType",model.BillType);
                var getPrintStyleListSql = new StringBuilder();
                getPrintStyleListSql.AppendLine(" SELECT a.SysRow,a.StyleID,a.StyleName,a.PaperID AS PrintPaper,a.LineSpacing,a.Padding,a.TopMargin,a.BottomMargin, ");
                getPrintStyleListSql.AppendLine(" a.PrintTable,a.PrintCombination,a.BodyFixedRows,a.StyleJson,a.Comment ");
                getPrintStyleListSql.AppendLine(" FROM dbo.Wlt_Print_Style a ");
                getPrintStyleListSql.AppendLine(" INNER JOIN dbo.Wlt_Print_Paper b ON b.PaperID = a.PaperID ");
                getPrintStyleListSql.AppendLine(" WHERE a.BillType = @BillType ");
                // The PaperID filter and its parameter are added together only when PrintPaper is
                // not blank.
                if (model.PrintPaper.IsNotNullOrWhiteSpace())
                {
                    getPrintStyleListSql.Append(" AND a.PaperID = @PaperID ");
                    param.Add("@PaperID", model.PrintPaper);
                }
               
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                {
                    var dataList = db.Query<GetPrintStyleListOutputDto>(getPrintStyleListSql.ToString(),param);
                    // Page "0" returns every row. Any other value is parsed as a 1-based page of
                    // 50; for example, Page "3" skips 100 rows and takes the next 50. A
                    // non-numeric or null Page throws and ends in the error result.
                    if (model.Page != "0")
                    {
                        backModel = dataList.Skip((int.Parse(model.Page) - 1) * 50).Take(50).ToList();
                    }
                    else
                    {
                        backModel = dataList.ToList();
                    }
                }

                return new ExecuteResult(ApiCode.Success, "查询成功！", backModel);
            }
            catch (Exception ex)
            {
                // Errors are logged with the exception and the caller receives a fixed failure
                // message, not the partial list.
                Logger.Error("wlt接口：GetPrintStyleList ,错误内容:", ex);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
    }
}
