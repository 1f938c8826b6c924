/*
 * Binds, unbinds and looks up links between third-party login identities and local operator
 * accounts inside an account set's own database. Every public method first runs allValidator. It
 * resolves the AGUID through the master account list, rejects duplicate account or DBName entries
 * and unreachable databases, and writes the connection string back onto the dto. The later
 * database steps depend on that side effect. Binding also decrypts an RSA payload into UserInput
 * and checks the operator's password hash. The matched employee id is then stored as EID in
 * bas_thirdlogin.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.Standard.Encrypt.md5;
using Newtonsoft.Json;
using TelriDor.Web.OpManage.Core.Dtos;
using TelriDor.Web.Models.MasterDB;

namespace TelriDor.Web.OpManage.Core.Application
{
    /// <summary>
    /// 第三方登录用户绑定应用处理服务
    /// </summary>
    public class UserAppService
    {
        private readonly ILogger Log;
        /// <summary>
        /// Supplies both the master-database context and per-account-set contexts; each method
        /// opens its own context in a using block and disposes it before returning.
        /// </summary>
        private IDbContextFactory factory;

        public UserAppService(IDbContextFactory factory, ILogger log)
        {
            this.factory = factory;
            this.Log = log ?? new NullLogger();
        }

        /// <summary>
        /// Validation, then password check, then duplicate check, then insert: each stage returns
        /// its failure result immediately, so nothing is written unless the operator's credentials
        /// matched exactly one account.
        /// </summary>
        public ResultInfo BindUserInfo(UserInfo dto)
        {
            if (allValidator(dto) is var result && result != null) return result; //先效验相关数据是否正确

            // The decrypted text must be JSON shaped like UserInput; only its Password is used,
            // and the user name comes from the dto instead.
            var input = JsonConvert.DeserializeObject<UserInput>(TelriDor.Web.FrameWorks.Utils.RSAUtils.RSADecrypt(dto.LoginEncrypt));
            // On success, Msg carries the matched employee id as a string, which is reused below
            // as @EID.
            var sRes = this.CheckLoginUser(dto.DBConnectionString, dto.UserName, input.Password);
            if (!sRes.IsSuccess()) return sRes;

            using (var dbCtx = this.factory.CreateDbContext(dto.DBConnectionString))
            {
                // One parameter set serves both statements; the duplicate check references only
                // type, AGUID and UserName, and the rest are consumed by the insert.
                var pars = new SqlDbParameters();
                pars.Add("@type", dto.type);
                pars.Add("@AGUID", dto.AGUID);
                pars.Add("@unionid", dto.unionid);
                pars.Add("@EID", sRes.Msg);
                pars.Add("@UserName", dto.UserName);
                pars.Add("@ThirdUserName", dto.ThirdUserName);
                pars.Add("@ThirdHeadImg", dto.ThirdHeadImg);
                // 绑定之前先判断是否已经绑定了，如果绑定了则报错，不允许重复绑定
                if (dbCtx.QueryFirstOrDefault<int>("select id from bas_thirdlogin where type=@type and AGUID=@AGUID and UserName=@UserName", pars) > 0)
                {
                    // The duplicate key is type + AGUID + UserName, not unionid, so an operator
                    // can hold only one binding per login type and account set, whichever
                    // third-party identity tries to bind.
                    return new ResultInfo(ResultCode.ERROR.ToString(), "请不要重复绑定！");
                }
                else
                {
                    // Success needs at least one affected row; a zero row count becomes the
                    // bind-failed error.
                    if (dbCtx.Execute(@"insert into bas_thirdlogin(type,AGUID,unionid,EID,UserName,ThirdUserName,ThirdHeadImg) 
                                          values(@type,@AGUID,@unionid,@EID,@UserName,@ThirdUserName,@ThirdHeadImg)", pars) > 0)
                    {
                        return new ResultInfo();
                    }
                    else
                    {
                        return new ResultInfo(ResultCode.ERROR.ToString(), "绑定失败！");
                    }
                }
            }
        }

        public ResultInfo UnBindUserInfo(UserInfo dto)
        {
            if (allValidator(dto) is var result && result != null) return result; //先效验相关数据是否正确

            using (var dbCtx = this.factory.CreateDbContext(dto.DBConnectionString))
            {
                var pars = new SqlDbParameters();
                pars.Add("@type", dto.type);
                pars.Add("@AGUID", dto.AGUID);
                pars.Add("@unionid", dto.unionid);
                pars.Add("@UserName", dto.UserName);
                // Deleting nothing, for example when the identity was never bound, counts as
                // failure and returns the unbind-failed error.
                if (dbCtx.Execute(@"delete bas_thirdlogin where type=@type and AGUID=@AGUID and unionid=@unionid", pars) > 0)
                {
                    return new ResultInfo();
                }
                else
                {
                    return new ResultInfo(ResultCode.ERROR.ToString(), "解绑失败！");
                }
            }
        }

        /// <summary>
        /// A validator failure is copied field by field into a ResultOutput so the caller gets the
        /// same Code and Msg under this return type.
        /// </summary>
        public ResultOutput GetBindUserInfo(UserInfo dto)
        {
            if (allValidator(dto) is var result && result != null) return new ResultOutput() { Code = result.Code, Msg = result.Msg }; //先效验相关数据是否正确

            using (var dbCtx = this.factory.CreateDbContext(dto.DBConnectionString))
            {
                var pars = new SqlDbParameters();
                pars.Add("@type", dto.type);
                pars.Add("@unionid", dto.unionid);
                pars.Add("@username", dto.UserName);

                // The operator is matched on either FullName or UserCode equal to the supplied
                // name, and the third-party row must carry the same unionid and type.
                string sql = @"SELECT l.[password]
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
                                INNER JOIN Bas_ThirdLogin T ON UserName=@username
                                where  (FullName=@username OR UserCode=@username) and t.unionid=@unionid and t.type=@type";

                var resDatas = dbCtx.Query(sql, pars, null, true);
                // Exactly one row is success, with the row as data; if one employee's FullName and
                // another's UserCode both equal the name, two rows come back and the ambiguity
                // error is returned instead.
                if (resDatas.Count() > 1)
                {
                    return new ResultOutput(ResultCode.ERROR.ToString(), $"获取到多个用户，请联系管理员解绑后重试！");
                }
                else if (resDatas.Count() == 1)
                {
                    return new ResultOutput(ResultCode.SUCCESS.ToString(), "", resDatas.FirstOrDefault());
                }
                else
                {
                    return new ResultOutput(ResultCode.ERROR.ToString(), $"获取用户失败！");
                }
            }
        }


        #region 内部处理方法

        /// <summary>
        /// Returns null when every check passes, otherwise the first failing ResultInfo; the checks
        /// run cheapest first and the database is contacted only after the basic fields are
        /// present.
        /// </summary>
        private ResultInfo allValidator(UserInfo dto)
        {
            #region Show errors
            if (dto == null) return new ResultInfo(ResultCode.ERROR.ToString(), $"用户数据不能为空!");// 基础验证参数
            if (string.IsNullOrWhiteSpace(dto.AGUID)) return new ResultInfo(ResultCode.ERROR.ToString(), $"请指定账套!");// 基础验证参数
            if (string.IsNullOrWhiteSpace(dto.unionid)) return new ResultInfo(ResultCode.ERROR.ToString(), $"请指定用户标识!");// 基础验证参数
            if (string.IsNullOrWhiteSpace(dto.UserName)) return new ResultInfo(ResultCode.ERROR.ToString(), $"请指定登录用户名!");// 基础验证参数

            // 效验查询主数据库是否有指定的账套数据配置信息
            var accList = this.GetAccountList(dto.AGUID) ?? new List<AccountList_Model>();
            // Zero matching account rows means the account set does not exist; more than one means
            // its AGUID is duplicated in the master list.
            if (accList.Count <= 0) return new ResultInfo(ResultCode.ERROR.ToString(), $"账套信息不存在!");// 基础验证参数
            if (accList.Count() > 1) return new ResultInfo(ResultCode.ERROR.ToString(), $"指定的账套信息重复!");// 基础验证参数

            // 判断指定的“账套信息DBName是否有重复数据”
            var acc = accList.FirstOrDefault();
            // Even with a unique AGUID, two account entries pointing at the same DBName are
            // rejected as duplicates.
            if (CheckAccountDBIsReplay(acc.DBName))
            {
                return new ResultInfo(ResultCode.ERROR.ToString(), $"指定的账套信息重复!");// 基础验证参数
            }

            // 判断“账套对应的数据库信息是否可以正常连接”
            dto.DBConnectionString = TelriDor.DbConnection.ConnectionUtils.GetConnectionString(acc.DBName);
            // dto.DBConnectionString has already been set at this point, so callers receive it
            // even when this connectivity check fails.
            if (!CheckAccountDataBaseExists(dto.DBConnectionString))
            {
                return new ResultInfo(ResultCode.ERROR.ToString(), $"指定连接的账套“{{0}}”数据库连接失败，请稍后重试!");// 基础验证参数
            }


            #endregion

            return null;
        }

        /// <summary>
        /// In SaaS mode a blank aguid returns an empty list without touching the database, which
        /// allValidator then reports as a missing account set.
        /// </summary>
        private List<AccountList_Model> GetAccountList(string aguid)
        {
            if (MasterConfigSettings.IsSaas && string.IsNullOrWhiteSpace(aguid)) return new List<AccountList_Model>();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT ");
            sb.AppendLine($@"
                                    ac.[id]
                                    , ac.aguid
                                    , ac.acode
                                    , ac.aname
                                    , ac.dbname
                                    , ac.display
                                    , ac.displayorder
                                    , ac.actived
                                    , ac.createtime ");
            // ISNULL turns missing values into 0 or an empty string so account rows with no linked
            // company still map onto AccountList_Model.
            sb.AppendLine($@"        ,ISNULL(ac.companyid,0) as companyid");
            sb.AppendLine($@"        ,ISNULL(ac.yuncid,'') as yuncid ");
            sb.AppendLine($@"        ,ISNULL(cm.dealerid,0) as dealerid");

            sb.AppendLine($@" FROM [dbo].[FMD_AccountList] ac ");
            // The LEFT JOIN keeps accounts whose companyid has no FMD_Company row; their dealerid
            // comes back as 0.
            sb.AppendLine($@" LEFT JOIN FMD_Company  cm  ON ac.companyid=cm.id ");
            sb.AppendLine($@" WHERE  ac.aguid=@aguid");

            using (var dbCtx = this.factory.CreateFxMaster())
            {
                var pars = new SqlDbParameters();
                pars.Add("@aguid", aguid);
                return dbCtx.Query<AccountList_Model>(sb.ToString(), pars).ToList();
            }
        }

        private bool CheckAccountDBIsReplay(string dbname)
        {
            string sql = $@"SELECT COUNT(1) as rcount FROM dbo.FMD_AccountList WHERE DBName=@dbname";
            using (var dbCtx = this.factory.CreateFxMaster())
            {
                var pars = new SqlDbParameters();
                pars.Add("@dbname", dbname);
                // A count of 1 is the normal case; only counts above 1 mean another account entry
                // shares the DBName, and 0 also returns false.
                return dbCtx.QueryFirstOrDefault<int>(sql, pars) > 1;
            }
        }

        /// <summary>
        /// Reachability is proved by opening a real connection; any exception, including a
        /// malformed connection string, yields false.
        /// </summary>
        private bool CheckAccountDataBaseExists(string connString)
        {
            SqlConnection sqlConn = null;
            bool flag = true;
            try
            {
                sqlConn = new SqlConnection(connString);
                sqlConn.Open();
            }
            catch
            {
                return false;
            }
            finally
            {
                // Runs on both paths, including the early false return, so a half-opened
                // connection is always closed and disposed.
                if (sqlConn != null)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }
            return flag;
        }

        /// <summary>
        /// The trimmed password is hashed with GetCustomMD5 and compared with the stored l.password
        /// in SQL, so the plain password never appears in the query.
        /// </summary>
        private ResultInfo CheckLoginUser(string dbconnectionString, string username, string pwd)
        {
            LoginUserInfo loginUser = new LoginUserInfo();
            using (var master = this.factory.CreateDbContext(dbconnectionString))
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@username", username);
                pars.Add("@pwd", MD5Utils.GetCustomMD5(pwd.Trim()));
                string sql = @"SELECT l.[password]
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
                var datas = master.Query(sql, pars, null, true);
                // No match and several matches both return the code "USER_ERROR" rather than
                // ResultCode.ERROR, which lets callers tell credential problems apart from
                // validation errors.
                if (datas == null || datas.Count() <= 0)
                {
                    return new ResultInfo("USER_ERROR", $"对不起，操作员【{username}】不存在，或密码输入错误");
                }
                else if (datas.Count() >= 2)
                {
                    return new ResultInfo("USER_ERROR", $"输入的操作员、密码，匹配出超过2位以上的用户信息，请联系系统管理员处理");
                }
                // The single row's userid is converted to a string and placed where BindUserInfo
                // reads it as the EID to store.
                return new ResultInfo(ResultCode.SUCCESS.ToString(), Convert.ChangeType(datas.First().userid, typeof(string)));
            }
        }

        #endregion
    }

    /// <summary>
    /// 请求输入
    /// </summary>
    public class UserInput
    {
        public string AID { get; set; }
        public string AText { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Password is the only member BindUserInfo reads after decrypting the login payload.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Defaults to an empty string so the property is non-null when the JSON omits it.
        /// </summary>
        public string CompanyName { get; set; } = "";
    }
}
