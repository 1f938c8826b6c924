/*
 * Lets an operator set a password on first login, with no session. Initialize looks up the tenant
 * connection for the account and exposes the operator's code and full name.
 * OrginalPasswordValidate checks a typed old password, while PasswordSave re-checks every rule,
 * writes the new hash and increments LogNum. GetDbName reads the account list in the master
 * database, and GetUserInfo and UpdateUserInfo work on the tenant database given by a connection
 * string. Results return as ResultInfo; PasswordSave also sets a machine-readable Code.
 */
using System;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using Galbenia.Web.Script.UI.Configurations;
using Galbenia.Web.Common;
using Galbenia.Web.UI.Grid.Formula;
using System.Data;
using TelriDor.Web.Core.GalbeniaImplementaction;
using Galbenia.Web.Printer;
using TelriDor.Web.Accounts;
using Galbenia.Web.UI.Grid;
using Galbenia.Web.UI;

using TelriDor.Web.Core.Operator;
using Galbenia.AutoMappers;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

using TelriDor.Web.Logins;
using System.Data.SqlClient;
using System.Linq.Expressions;
using TelriDor.Web.Caches;
using TelriDor.Web.Logins.Validation;
using System.Collections.Concurrent;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Logins.Validation;

using JalviTec.ORM;

using TelriDor.Web.Config.ControlsEx;

using Galbenia.Web.Caches;
using TelriDor.Web.BillPublicService.PanelConfigProvider;
using TelriDor.Web.CommonModules;


using JalviTec.ORM;

using TelriDor.Web.Config.ControlsEx;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;
namespace TelriDor.Web
{
    [NoNeedLogin]
    public class LoginPasswordSet : NoNeedLoginPageController<LoginPasswordSetPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // EId and AccountId are echoed to the page so later calls can send them back in
            // LoginPasswordDto.
            Context["EId"] = pageParams.EId;
            Context["AccountId"]= pageParams.AccountId;
            // The value returned here is the tenant connection string for the account, which
            // GetUserInfo uses to open its context.
            var dbname = IocInstance.Resolve<IDbContextFactory>("").GetTeantConnectionString(pageParams.AccountId, 0);
            var dbuser = GetUserInfo(dbname, pageParams.EId);
            // If the operator is not found, GetUserInfo returns an empty object and both fields
            // fall back to empty strings.
            Context["usercode"] = dbuser.GetValue<string>("usercode", "");
            Context["fullname"] = dbuser.GetValue<string>("fullname", "");
        }
        /// <summary>
        /// 验证原密码是否正确
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo OrginalPasswordValidate(LoginPasswordDto dto)
        {
            ResultInfo result = new ResultInfo();

            // A null DTO is rejected before any database access.
            if (dto == null)
            { result.Error("参数错误。"); return result; }
            try
            {

                // A null old password is treated as an empty string before hashing.
                var pwd = dto.OrginalPassword?? ""; var eid = dto.EId;
                var DBName = GetDbName(dto.AccountId);
                var connectionString = IocInstance.Resolve<IDbContextFactory>("").GetTeantConnectionString(dto.AccountId, 0);
                var dbuser = GetUserInfo(connectionString, eid);
              var  config = new  OperatorConfigHelper();
                // The typed password is hashed with ApplicationUtil.GetMd5 and compared,
                // untrimmed, with the stored value as an exact string match.
                var encodeString = ApplicationUtil.GetMd5(pwd);



                var dbPassword = dbuser.GetValue<string>("password", "");
                if (encodeString != dbPassword)
                { result.Error("密码错误"); return result; }

                result.Success("密码验证成功");
                return result;

            }
            catch (Exception ex)
            {
                // Any failure is logged and its message is returned as the error instead of
                // propagating to the caller.
                IocInstance.Log.Error(ex);
                result.Error(ex.Message);
                return result;
            }

        }
        /// <summary>
        /// 登录设置密码（旧密码已经验证）
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo PasswordSave(LoginPasswordDto dto)
        {
            ResultInfo result = new ResultInfo();
            try
            {
                // The checks run in a fixed order and stop at the first failure, each with its own
                // Code, so the client can tell which rule failed. Cheap input checks come before
                // any database lookup.
                if (dto == null)
                {
                    result.Code = "DATA_NULL";
                    result.Msg = "非法的数据请求"; return result;
                }
                if ((dto.NewPassword ?? "") == "")
                {
                    result.Code = "PWD_EMPTY";
                    result.Msg = "输入的密码不允许为空"; return result;
                }
                // Both entries are trimmed before comparison, so "abc " and "abc" count as equal.
                // The saved hash is likewise taken from the trimmed value.
                if ((dto.NewPassword ?? "").Trim() != (dto.ConfirmPassword ?? "").Trim())
                {
                    result.Code = "PWD_NOT_EQ";
                    result.Msg = "两次输入的密码不一致"; return result;
                }
                if (dto.EId <= 0)
                {
                    result.Code = "EID_ZERO";
                    result.Msg = "操作员不能为空"; return result;
                }
                if (dto.AccountId <= 0)
                {
                    result.Code = "ACCOUNT_ZERO";
                    result.Msg = "账套不允许为空"; return result;
                }
                // The account must exist in the master account list with a non-blank database name
                // before the tenant connection is requested.
                if (GetDbName(dto.AccountId).IsNullOrWhiteSpace())
                {
                    result.Code = "ACCOUNT_NOT_EXISTS";
                    result.Msg = "账套信息不存在"; return result;
                }
                var dbName = IocInstance.Resolve<IDbContextFactory>("").GetTeantConnectionString(dto.AccountId, 0);
                var dbuser = GetUserInfo(dbName, dto.EId);
                // An empty HashObject from GetUserInfo means there is no matching login row.
                if (dbuser.Count <= 0)
                {
                    result.Code = "USERINFO_NOT_EXISTS";
                    result.Msg = "用户信息不存在"; return result;
                }
                var dbPassword = dbuser.GetValue<string>("password", "").Trim();
                var lognum = dbuser.GetValue<int>("lognum", 0);
                // Only operators with a login count of zero may set a password here. Anyone who
                // has logged in before is refused with LOGIN_COUNT_MIN.
                if (lognum > 0)
                {
                    result.Code = "LOGIN_COUNT_MIN";
                    result.Msg = "非首次登录，请登录之后再修改操作员密码"; return result;
                }
                // Here the old password is trimmed and hashed with GetCustomMD5, then compared
                // with the trimmed stored value.
                if (JalviTec.Standard.Encrypt.md5.MD5Utils.GetCustomMD5((dto.OrginalPassword ?? "").Trim()) != dbPassword)
                {
                    result.Code = "LOGIN_COUNT_MIN";
                    result.Msg = "旧密码不一致，请重新输入"; return result;
                }
                var newpwd = JalviTec.Standard.Encrypt.md5.MD5Utils.GetCustomMD5((dto.NewPassword ?? "").Trim());
                // Saving also increments LogNum, so after one success a second call with the same
                // EId fails the lognum check above.
                UpdateUserInfo(dbName, dto.EId, newpwd);
                result.Code = "SUCCESS";
                result.Msg = "密码设置成功";
                return result;
            }
            catch (System.Exception ex)
            {
                // Exceptions are returned with Code ERROR and the exception message.
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }


        /// <summary>
        /// Runs one parameterised UPDATE on the tenant database and returns the number of affected
        /// rows.
        /// </summary>
        private int UpdateUserInfo(string connectionString, int eid,string pwd)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").CreateDbContext(connectionString))
            {

                var sql = $@" UPDATE  dbo.Sys_Loginuser SET LogNum=LogNum+1,[password]=@pwd WHERE EID=@eid;";
                var parmsv = new SqlDbParameters();
                parmsv.Add("@eid", eid);
                parmsv.Add("@pwd", pwd);
                return context.Execute(sql, parmsv);
            }
        }
        /// <summary>
        /// Looks up the account's database name in FMD_AccountList on the master database. It
        /// returns an empty string when the id has no row.
        /// </summary>
        private string GetDbName(int id)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                var sql = "SELECT top 1 id,dbname FROM FMD_AccountList WHERE id=@id";
                var parmsv = new SqlDbParameters();
                parmsv.Add("@id", id);
                var rt = context.SelectFirstRow(sql, parmsv);
                if (rt == null)
                {
                    rt = new HashObject();
                }

                return rt.GetValue<string>("dbname", "");

            }


        }
        /// <summary>
        /// Fetches the login row joined with the employee record for the given EID. Because of the
        /// inner join, an operator without a Bas_Employee row reads as not found. A missing row
        /// yields an empty HashObject, never null.
        /// </summary>
        private IHashObject GetUserInfo(string connectionString, int eid)
        {

            using (var context = IocInstance.Resolve<IDbContextFactory>("").CreateDbContext(connectionString))
            {
                var sql = "SELECT l.eid,l.[password],l.lognum,e.usercode,e.fullname FROM dbo.Sys_Loginuser l " +
                          " INNER JOIN dbo.Bas_Employee e ON l.EID=e.EID "+
                          "  WHERE l.eid =@eid";
                var parmsv = new SqlDbParameters();
                parmsv.Add("@eid", eid);
                var rt = context.SelectFirstRow(sql, parmsv);

                if (rt == null)
                {
                    rt = new HashObject();
                }

                return rt;
            }

        }

    }
    /// <summary>
    /// Request body for both web methods. It inherits AccountId and EId, so the calls need no
    /// session.
    /// </summary>
    [Serializable]
    public class LoginPasswordDto :LoginPasswordSetPageParams
    {
        public string OrginalPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }
    }


    [Serializable]
    public class LoginPasswordSetPageParams : PageBaseParams
    {
        public int AccountId { get; set; }
        public int EId { get; set; }

    }
}
