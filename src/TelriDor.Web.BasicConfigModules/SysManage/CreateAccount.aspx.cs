/*
 * Runs the opening-balance account creation page. Initialize fills the page context with the
 * current branch's opening status and display flags. The web methods let the client re-query that
 * status, check whether a branch verifies itself, and run the opening. Create runs the optional
 * fixed-assets initialization and the Gp_OkIniAll procedure in one transaction on the session
 * database, commits, and then marks the account as activated in the master database through a
 * separate context. Every result sent to the client is an object array of a numeric code, a
 * message and a tag naming the step ("kz", "gd" or "error"); a negative code means the work was
 * rolled back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using JalviTec.ORM;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.RealTime;
using TelriDor.Web.Core.Dogs;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.SysManage
{
    public class CreateAccount : PageController
    {
        public override void Initialize()
        {
            base.Initialize();
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The status text is built for the logged-in user's own branch, with ckAccount and
                // ckBuisness both set to 1, the same inputs the client can later send to
                // GetAccountIniInfo.
                this.Context["info"] = GetInfo(UserInfoSetting.SID, 1, 1, dbContext);
            }
            this.Context["mstypeid"] = UserInfoSetting.PublicManStyM;
            this.Context["usfullname"] = UserInfoSetting.SFullName;
            this.Context["usid"] = UserInfoSetting.SID;
            this.Context["SysIniDate"] = StypeMonthProcSetting.SysStartDate;
            // The caption asks the user to pick a branch when IfSType is on; otherwise it shows
            // system-wide opening information.
            this.Context["stypeCaption"] = UserConfigSetting.IfSType ? "请选择分支机构开账" : "系统开账信息";
            this.Context["initialvisible"] = UserConfigSetting.Assets == 1;
            this.Context["acPanel"] = UserConfigSetting.isuseacsystem;
            this.Context["ifstype"] = UserConfigSetting.IfSType;
            // ifacsystem is only ever written as false here; when both settings are on, the key is
            // left unset rather than set to true.
            if (!UserConfigSetting.isuseacsystem || !UserConfigSetting.StypeIndependentOpen)
            {
                this.Context["ifacsystem"] = false;
            }
            // The default notice names both posted serial-number adjustment bills and member
            // stored-value top-up bills as blocking a reverse opening; the version check below
            // replaces it with text that names only the top-up bills.
            this.Context["message"] = "● 确认期初建账后，当系统存在已过账序列号调整单或者会员储值充值单将禁止反开账。如有这类业务，开账前请再次确认期初数据录入正确。";
            if (VersionInfo.IsS1OrS3Version())
            {
                this.Context["message"] = "● 确认期初建账后，当系统存在已过账会员储值充值单将禁止反开账。 如有这类业务，开账前请再次确认期初数据录入正确。";
            }
        }

        /// <summary>
        /// Lets the client refresh the status text for any branch; a fresh context is opened for
        /// the call and disposed after GetInfo returns.
        /// </summary>
        [WebMethod, NeedSyncProxy]
        public string GetAccountIniInfo(int sid, int ckAccount, int ckBuisness)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return this.GetInfo(sid, ckAccount, ckBuisness, dbContext);
            }
        }

        [WebMethod, NeedSyncProxy]
        public bool IsSelfVerify(int sid)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // A branch with no Bas_SType row counts as self-verifying; otherwise the result is
                // true only when its VerifyID equals its own SID.
                var row = dbContext.SelectFirstRow("SELECT VerifyID FROM Bas_SType WHERE SID=" + sid);
                if (row == null)
                {
                    return true;
                }
                return row.GetValue<int>("verifyid") == sid;//分支机构为自己审核
            }
        }

        /// <summary>
        /// endinitial 1 first runs the fixed-assets initialization, with isrecrete passed through
        /// to it; any other value skips straight to Gp_OkIniAll. The returned array is either the
        /// one from the step that failed or the Gp_OkIniAll result with any activation message
        /// appended.
        /// </summary>
        [WebMethod]
        public object[] Create(int sid, int isrecrete, int endinitial, int ckbusiness, int ckaccount, int keepOn)
        {
            ResultInfo resultInfo = new ResultInfo();
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The session database name is captured here because Actived matches it against
                // DBNAME in the master account list and also updates Sys_SysData in that database.
                var spDbName = dbContext.Database;
                dbContext.BeginTransaction();
                try
                {
                    if (endinitial != 1)
                    {
                        var result = Create(sid, ckbusiness, ckaccount, keepOn, dbContext);
                        // A negative code from Gp_OkIniAll rolls back everything and returns its
                        // message unchanged; activation is not attempted.
                        if (Convert.ToInt32(result[0]) < 0)
                        {
                            dbContext.Rollback();
                            return result;
                        }
                        // The commit comes before activation, so Actived, which opens its own
                        // master-database context and transaction, runs only after the opening is
                        // saved and cannot undo it.
                        dbContext.Commit();
                        resultInfo = Actived(ConnectionUtils.GetFxMasterDBName, spDbName, SessionManager.AccountId(), SessionManager.CompanyID);//期初建账后直接激活账套
                        // Activation problems only append text to the message slot, and slot 0
                        // keeps the Gp_OkIniAll code. An account that is already active produces
                        // an empty message, so nothing is appended.
                        if (!string.IsNullOrWhiteSpace(resultInfo.Msg))
                        {
                            result[1] += resultInfo.Msg;
                        }
                        return result;
                    }
                    var objects = this.ProcessFixedAssetsInit(sid, isrecrete, dbContext);
                    // An empty array means the fixed-assets step returned 0, and the opening goes
                    // on. A positive code or -3 also lets Gp_OkIniAll run, while any other
                    // negative code aborts. For example, {-2, msg, "gd"} is rolled back and
                    // returned, but {-3, msg, "gd"} is discarded and the opening continues.
                    if (objects.Length != 0 && Convert.ToInt32(objects[0]) < 0 && Convert.ToInt32(objects[0]) != -3)
                    {
                        dbContext.Rollback();
                        return objects;
                    }
                    var result2 = Create(sid, ckbusiness, ckaccount, keepOn, dbContext);
                    if (Convert.ToInt32(result2[0]) < 0)
                    {
                        dbContext.Rollback();
                        return result2;
                    }
                    dbContext.Commit();
                    resultInfo = Actived(ConnectionUtils.GetFxMasterDBName, spDbName, SessionManager.AccountId(), SessionManager.CompanyID);//期初建账后直接激活账套
                    if (!string.IsNullOrWhiteSpace(resultInfo.Msg))
                    {
                        result2[1] += resultInfo.Msg;
                    }
                    return result2;
                }
                catch (Exception ex)
                {
                    // Exceptions from either procedure are logged and rethrown by the wrappers.
                    // They land here and are reported as code -1 with the exception message and
                    // the "error" tag.
                    dbContext.Rollback();
                    return new object[]
                    {
                        -1,
                        ex.Message,
                        "error"
                    };
                }
            }
        }

        /// <summary>
        /// Activates the account in the master database and sets ifValidateAccount to 1 in the
        /// account database. A non-positive accountID fails at once. An already active account
        /// returns an Error with an empty message. A rejection from ValidateActiveAccount returns
        /// its message with a failure prefix. Success returns code "SUCCESS" with an empty message.
        /// </summary>
        private ResultInfo Actived(string masterdbName, string accountName, int accountID, long companyID)
        {
            ResultInfo resultInfo = new ResultInfo();
            if (accountID <= 0)
            {
                resultInfo.Error("账套激活失败！失败原因：获取账套ID失败!");
                return resultInfo;
            }
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                #region 检查账套是否已激活
                // Database names cannot be bound as parameters, so they are formatted in as
                // bracketed identifiers; only ID and companyID are bound.
                var checkSql = string.Format(@"SELECT count(1) as rcount FROM [{0}].dbo.FMD_AccountList WHERE ID=@ID AND actived=1  and companyID=@companyID", masterdbName);
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@ID", accountID);
                pars.Add("@companyID", companyID);
                var actived = dbContext.ExecuteSingle<int>(0, checkSql, pars, dbContext.Transaction);
                // Create appends only non-blank messages, so returning an Error with an empty text
                // keeps the already-active case silent.
                if (actived > 0)
                {
                    resultInfo.Error("");
                    return resultInfo;
                }
                resultInfo = IocInstance.Resolve<IDogsAppService>("").ValidateActiveAccount(dbContext, accountID, companyID);
                if (!resultInfo.IsSuccess())
                {
                    resultInfo.Msg = "账套激活失败！失败原因：" + resultInfo.Msg;
                    return resultInfo;
                }
                try
                {
                    // Both updates run as one batch in one transaction. One sets the master list
                    // row matched by DBNAME; the other sets the ifValidateAccount flag in the
                    // database named by accountName.
                    dbContext.BeginTransaction();
                    var sql1 = new System.Text.StringBuilder();
                    sql1.AppendLine(string.Format("UPDATE [{0}].dbo.FMD_AccountList SET actived=1 WHERE DBNAME=@dbName", masterdbName));
                    sql1.AppendLine(string.Format("Update  [{0}].dbo.Sys_SysData SET SubValue=1 WHERE SubName='ifValidateAccount'", accountName));
                    SqlDbParameters parsU = new SqlDbParameters();
                    parsU.Add("@dbName", accountName);
                    dbContext.Execute(sql1.ToString(), parsU, dbContext.Transaction);
                    dbContext.Commit();
                }
                catch (Exception e)
                {
                    dbContext.Rollback();
                    return new ResultInfo { Code = "ERROR", Msg = e.Message };
                }
                #endregion 检查账套是否已激活 
            }
            // This is reached only after the activation commit succeeds; the account ID and true
            // go to the online user manager's UpdateTenant.
            IocInstance.Resolve<IOnlineUserManager>("").UpdateTenant(accountID, true);
            return new ResultInfo { Code = "SUCCESS", Msg = "" };
        }

        /// <summary>
        /// Builds the status line shown on the page. A StypeID of "00000" yields an empty string.
        /// When independent branch opening is on, the work goes to GetSTypeIndependInfo. Otherwise
        /// the branch's stypeinicanmodify and startdate settings are read.
        /// </summary>
        private string GetInfo(int sid, int ckAccount, int ckBuisness, IDbContext dbContext)
        {
            if (UserInfoSetting.StypeID == "00000")
            {
                return string.Empty;
            }
            if (UserConfigSetting.StypeIndependentOpen)
            {
                return this.GetSTypeIndependInfo(sid, ckAccount, ckBuisness, dbContext);
            }
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@SID", sid);
            // ISNULL(U.SID,0) lets configuration rows with no SID match when sid is 0.
            var row = dbContext.SelectFirstRow("SELECT top 1 U.Value FROM Sys_SType_Config C,Sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND ISNULL(U.SID,0) = @sid", sqlParams);
            string item;
            if (row == null)
            {
                item = string.Empty;
            }
            else
            {
                item = row["value"].ToString();
            }
            row = dbContext.SelectFirstRow("SELECT top 1 DBO.F_FormatDateForIniInput(U.Value) Value FROM Sys_SType_Config C,Sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'startdate' AND ISNULL(U.SID,0)  = @sid", sqlParams);
            string item2;
            if (row == null)
            {
                item2 = string.Empty;
            }
            else
            {
                item2 = row["value"].ToString();
            }
            var txt = UserConfigSetting.IfSType ? "该分支机构" : "系统";

            string info;
            // Only a value of exactly "1" counts as opened, and then the formatted start date is
            // appended. A missing row, an empty value or any other value all report the
            // opening-balance state.
            if (item != string.Empty)
            {
                if (item == "1")
                {
                    info = txt + "已经开账，开账时间为：" + item2;
                }
                else
                {
                    info = txt + "处于期初建账状态";
                }
            }
            else
            {
                info = txt + "处于期初建账状态";
            }
            return info;
        }

        /// <summary>
        /// Queries run only when ckBuisness is 1; any other value returns an empty string. The
        /// opening date shown is the earliest StartDate in Sys_MonthProc for the branch, formatted
        /// by F_FormatDateForIniInput.
        /// </summary>
        private string GetSTypeIndependInfo(int sid, int ckAccount, int ckBuisness, IDbContext dbContext)
        {
            string info = string.Empty;
            string item = string.Empty;

            var bisInfo = string.Empty; //业务系统开账信息
            if (ckBuisness == 1)
            {
                var row1 = dbContext.SelectFirstRow("SELECT top 1 U.Value FROM Sys_SType_Config C,Sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND ISNULL(U.SID,0) = " + sid);
                if (row1 == null)
                {
                    bisInfo = string.Empty;
                }
                else
                {
                    bisInfo = row1["value"].ToString();
                }
                row1 = dbContext.SelectFirstRow("SELECT DBO.F_FormatDateForIniInput(MIN(StartDate)) as StartDate FROM Sys_MonthProc WHERE SID = " + sid);
                if (row1 == null)
                {
                    item = string.Empty;
                }
                else
                {
                    item = row1["startdate"].ToString();
                }

                info = string.Empty;

                // As in GetInfo, only "1" means opened. The text starts with a space and is
                // wrapped in 【】, for example " 【业务系统 已经开账 开账时间：<date>】".
                if (bisInfo != string.Empty)
                {
                    if (bisInfo == "1")
                    {
                        info = info + " 【业务系统 已经开账 开账时间：" + item + "】";
                    }
                    else
                    {
                        info = info + " 【业务系统 期初建账 】";
                    }
                }
                else
                {
                    info = info + " 【业务系统 期初建账 】";
                }

            }
            return info;
        }

        /// <summary>
        /// Runs Gp_OkIniAll in the caller's transaction with a 3600-second timeout and reads the
        /// output code and message. On a non-negative code the cached settings are invalidated so
        /// later reads see the opened state. Exceptions are logged and rethrown so the caller can
        /// roll back.
        /// </summary>
        private object[] Create(int sid, int ckbusiness, int ckaccount, int keepOn, IDbContext dbContext)
        {
            try
            {
                var num = 0;
                var strD = string.Empty;
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@OperatorId", SessionManager.EID);
                pars.Add("@sid", sid);
                pars.Add("@ckbusiness", ckbusiness);
                pars.Add("@ckaccount", ckaccount);
                pars.Add("@MastDBName", ConnectionUtils.GetFxMasterDBName);
                pars.Add("@DBName", dbContext.Database);
                // keepOn 1 keeps the backup data and 0 does not.
                pars.Add("@intKeepOn", keepOn);//是否保留备份数据；1：保留；0：不保留
                pars.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                pars.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                dbContext.Execute("Gp_OkIniAll", pars, dbContext.Transaction, 3600, CommandType.StoredProcedure);
                num = pars.Get<int>("@intReturn");
                strD = pars.Get<string>("@strMsg");
                if (num >= 0)
                {
                    SysDataSetting.InvalidateCache();
                    UserConfigSetting.InvalidateCache();
                    DigitConfigSetting.InvalidateCache();
                    StypeMonthProcSetting.InvalidateCache();
                    LimitSetting.InvalidateCache();
                }
                return new object[]
                {
                    num,
                    strD,
                    "kz"
                };
            }
            catch (Exception ex)
            {
                this.Logger.Error("开账异常：" + ex);
                throw;
            }
        }

        /// <summary>
        /// Normalizes the fixed-assets result. A code of 0 becomes an empty array. Any other code
        /// gets the "gd" tag appended, so {-2, "msg"} becomes {-2, "msg", "gd"}.
        /// </summary>
        private object[] ProcessFixedAssetsInit(int sid, int isReCreate, IDbContext dbContext)
        {
            var list = new List<object>();
            list.AddRange(this.FixedAssetsInitCreate(sid, isReCreate, dbContext));
            var val = "gd";
            if (Convert.ToInt32(list[0]) != 0)
            {
                list.Add(val);
                return list.ToArray();
            }
            return new object[0];
        }

        /// <summary>
        /// Runs Gp_FixedAssetsIniAll in the caller's transaction, with isrecreate passed through,
        /// and returns its output code and message as a two-element array.
        /// </summary>
        private object[] FixedAssetsInitCreate(int sid, int isReCreate, IDbContext dbContext)
        {
            try
            {
                var num = 0;
                var strD = string.Empty;

                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@sid", sid);
                pars.Add("@OperatorId", SessionManager.EID);
                pars.Add("@isrecreate", isReCreate);
                pars.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                pars.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                dbContext.Execute("Gp_FixedAssetsIniAll", pars, dbContext.Transaction, null, CommandType.StoredProcedure);
                num = pars.Get<int>("@intReturn");
                strD = pars.Get<string>("@strMsg");
                return new object[]
                {
                    num,
                    strD
                };
            }
            catch (Exception ex)
            {
                this.Logger.Error("固定资产初始化异常：" + ex);
                throw ex;
            }
        }

        private bool ActiveAccount(IDbContext dbContext)
        {
            IHashObject hashObject = null;
            try
            {
                hashObject = dbContext.SelectFirstRow(string.Format(@"update Sys_SysData  set SubValue=1 where SubName='ifValidateAccount'; select count(1) as count from Sys_SysData  where SubName='ifValidateAccount'  AND SubValue=1  ;"), null, dbContext.Transaction);//账套激活

                if (hashObject != null && hashObject.GetValue<int>("count", 0) > 0)
                {
                    SysDataSetting.InvalidateCache();
                }
            }
            catch
            {
                return false;//账套激活失败
            }
            return true;//账套激活成功
        }

        /// <summary>
        /// The logger is resolved once per page instance; both procedure wrappers use it to record
        /// exceptions before rethrowing.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>("");
    }
}
