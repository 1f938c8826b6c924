/*
 * Decides at login whether a user may take a seat within the licensed number of concurrent users,
 * and on success stores the user in the session. The constructor checks its inputs through Init
 * and reads the account database's admin ID. LoginUser lets the admin, and users whose IsActived
 * is not 1, through directly; every other user goes through CheckUserCountIsPass. That check looks
 * up the user's account_userid entry in the shared OnlineLoginUserApplication pool. It accepts a
 * returning same-session or same-client login and rejects a recent entry from elsewhere. In any
 * other case it compares the pool size with the licensed count before writing a fresh entry.
 */
using System;
using System.Web;
using Galbenia.Configuration;
using Galbenia.Web.Script;
using GartaDor.SDK;
using TelriDor;
using TelriDor.Web.Authorizations;

namespace TelriDor.Web.Authorizations
{
    /// <summary>
    /// 登录时，检验用户是否在线的数据接口实现。
    /// </summary>
    public class LoginUserOnlineValidation : ILoginUserOnlineValidation
    {
        /// <summary>
        /// 登录时，检验用户是否在线的数据模型
        /// </summary>
        private OnlineUserLoginModel Model;

        /// <summary>
        /// 用来缓存从数据库获取的当前用户数据
        /// </summary>
        private LoginUserInfo UserModel;

        /// <summary>
        /// 管理员ID
        /// </summary>
        private int AdminID;

        /// <summary>
        /// 构造登录检测器
        /// </summary>
        /// <param name="model">检查数据来源对象</param>
        /// <param name="userInfo">登录的用户信息对象</param>
        public LoginUserOnlineValidation(OnlineUserLoginModel model, LoginUserInfo userInfo)
        {
            this.Model = model;
            this.UserModel = userInfo;
            // Init must run after both fields are set because it reads Model and UserModel, and it
            // throws EnCodeException before any database access if a required input is missing.
            this.Init();
            // GetAdminID returns 0 when no IsSys=1 row exists, and Init already rejects user IDs
            // at or below 0, so in that case no user matches the admin bypass.
            this.AdminID = this.GetAdminID(this.Model.AccountDBConnection);
        }

        /// <summary>
        /// 检验登录的用户是否可以登录
        /// </summary>
        public void LoginUser()
        {
            //管理员免控制
            if (this.UserModel.UserID == this.AdminID || this.UserModel.IsActived != 1)
            {
                // The bypass writes the session without touching the online pool, so these logins
                // take no licensed seat.
                SessionManager.SetLoginInfo(this.UserModel);
                return;
            }
            //校验，若是超过登录用户数，则提示当前用户数已经到达上线，请稍后再试
            if (!this.CheckUserCountIsPass())
                throw new EnCodeException("USERCOUNT_MAX", @"登录用户数已超过软件授权用户数，请稍后再试");

            //写入session登录信息
            SessionManager.SetLoginInfo(this.UserModel);
        }

        /// <summary>
        /// 账套是否免控
        /// </summary>
        /// <returns></returns>
        private bool GetIsQuery()
        {
            string masterConnection = this.Model.MasterConnection;
            if (masterConnection.IsNullOrWhiteSpace())
                throw new EnCodeException("ACCOUNT_CONNECTION_EMPTY", @"获取账套连接字符串失败，请重新登录");

            using (DbHelper dbHelper = new DbHelper(masterConnection)) {
                dbHelper.AddParameter("@db", UserModel.DataBase);
                var row = dbHelper.SelectFirstRow("SELECT  TOP 1 actived FROM FMD_AccountList WHERE DBName=@db");
                // A missing account row becomes an empty HashObject, so the default 0 is read and
                // the method returns true.
                if (row == null) row = new HashObject();
                return row.GetValue<int>("actived", 0) == 0;
            }
        }

        /// <summary>
        /// 初始化model数据
        /// </summary>
        private void Init()
        {
            HttpContext Context = this.Model.Context;
            if (this.Model == null)
                throw new EnCodeException("OnlineUserLoginModel_NULL", @"登录时需要有参数为NULL");
            if (Context == null)
                throw new EnCodeException("Context_NULL", @"登录时，缺少上下文内容");
            if (string.IsNullOrWhiteSpace(this.Model.MasterConnection))
                throw new EnCodeException("MasterConnection_NULL", @"请指定应用程序主库连接");
            if (string.IsNullOrWhiteSpace(this.Model.AccountDBName))
                throw new EnCodeException("AccountDBName_NULL", @"请指定应用程序账套名称");
            if (this.UserModel.UserID <= 0)
                throw new EnCodeException("USER_NULL", @"无指定的用户");
            // A session is required because GetSeesionID reads Session.SessionID when pool entries
            // are built and compared.
            if (Context.Session == null)
                throw new EnCodeException("session_NULL", @"取不会登录用户的Session信息 ");
        }

        /// <summary>
        /// 以账套名称和用户ID作为标识
        /// </summary>
        /// <returns></returns>
        private string UserKey()
        {
            // Example: account database ABC and user 7 give the key ABC_7; RemoveAccount in the
            // pool matches keys by this account-plus-underscore prefix.
            return string.Format(@"{0}_{1}", Model.AccountDBName, UserModel.UserID);
        }

        /// <summary>
        /// 获取SessionID
        /// </summary>
        /// <returns></returns>
        private string GetSeesionID()
        {
            return Model.Context.Session.SessionID;
        }

        /// <summary>
        /// 获取用户浏览器
        /// </summary>
        /// <returns></returns>
        private string GetUserAgent(HttpRequest request)
        {
            if (request == null || request.UserAgent == null)
                return string.Empty;
            // The value is trimmed and lower-cased so that the stored value and the later
            // comparison in CheckUserIdentity use the same form.
            return request.UserAgent.Trim().ToLower();
        }

        /// <summary>
        /// 获取用户登录地址
        /// </summary>
        /// <returns></returns>
        private string GetUserHostAddress(HttpRequest request)
        {
            if (request == null)
                return string.Empty;
            return request.UserHostAddress.Trim().ToLower();
        }

        /// <summary>
        /// 创建登录用户信息对象
        /// </summary>
        /// <returns></returns>
        private IHashObject CreateLoginUserInfo(string key)
        {
            string UserAgent = this.GetUserAgent(this.Model.Context.Request);
            string UserHostAddress = this.GetUserHostAddress(this.Model.Context.Request);
            IHashObject row = new HashObject();
            row["sessionid"] = this.GetSeesionID();
            row["account"] = this.Model.AccountDBName;
            row["userid"] = this.UserModel.UserID;
            row["logintime"] = DateTime.Now;
            row["clientip"] = UserHostAddress;
            row["useragent"] = UserAgent;
            return row;
        }

        /// <summary>
        /// 获取管理员ID
        /// </summary>
        /// <param name="acConnectionString">账套库连接字符串</param>
        /// <returns>账套的管理员ID</returns>
        private int GetAdminID(string acConnectionString)
        {
            using (DbHelper dbHelper = new DbHelper(acConnectionString))
            {
                string sql = @"SELECT top 1 eid FROM dbo.Sys_Loginuser WHERE IsSys=1";
                var row = dbHelper.SelectSingleRow(sql);
                if (row == null) row = new HashObject();
                // An empty HashObject stands in for a missing row, so the default 0 is returned
                // instead of reading from null.
                return row.GetValue<int>("eid", 0);
            }
        }

        /// <summary>
        /// 获取授权登录用户数
        /// </summary>
        /// <returns></returns>
        private int GetUserCount()
        {
            // When no dongle info is loaded, a new DogInfoWithProduct is used, so the limit is
            // whatever UserCount that default object carries.
            return (DogSecuritySettings.DogInfo == null ? new GartaDor.SDK.Entitys.DogInfoWithProduct() : DogSecuritySettings.DogInfo).UserCount;
        }

        /// <summary>
        ///  校验用户是否可以登录，必须是相同sessionID的，或者相同浏览器的相同IP的
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool CheckUserIdentity(IHashObject row)
        {
            string sessionid = row.GetValue<string>("sessionid", "");
            string account = row.GetValue<string>("account", "");
            int userid = row.GetValue<int>("userid", 0);
            string clientip = row.GetValue<string>("clientip", "");
            string useragent = row.GetValue<string>("useragent", "");
            // Returns true only when the account name (trimmed and compared case-insensitively),
            // the user ID, the client IP and the user agent all equal the current request's
            // values.
            return account.Trim().ToLower() == Model.AccountDBName.Trim().ToLower() && userid == UserModel.UserID && clientip == GetUserHostAddress(Model.Context.Request) && useragent == GetUserAgent(Model.Context.Request);
        }

        /// <summary>
        /// 更新用户信息，缓存有效期为 autoExpirSeconds+requestTime 秒
        /// </summary>
        private void UpdateUserInfo(string key)
        {
            // An entry older than requestTime+2 seconds is dropped first. SetCache then writes a
            // fresh row and resets both the sliding expiry and the AddTime that CheckIsExpir
            // reads.
            OnlineLoginUserApplication.ClearAllUserUserExpir_LoopTime(key);
            IHashObject row = this.CreateLoginUserInfo(key);
            OnlineLoginUserApplication.SetCache(key, row);
        }

        /// <summary>
        /// 校验用户数是否已经超过授权用户数，
        /// 若已经登录并且clientip，userid，account全部一致，则认为是相同用户在再次执行登录逻辑
        /// 不符合上述判定，clientip和userid至少有一个是不一致的，则再判定是否已经过期
        /// 若已过期，则可以登录。若未过期，那么还有可能是其他用户登录，则需再判定授权用户数，
        /// 若登录用户个数小于或等于授权数，那么就可以登录
        /// 若登录用户个数大于授权数，那么就不可以登录
        /// </summary>
        /// <returns></returns>
        private bool CheckUserCountIsPass()
        {
            string key = this.UserKey();
            IHashObject row = OnlineLoginUserApplication.GetData(key);
            if (row != null)
            {
                //若是单机登录模式，仅根据账套和用户来认定，避免重复登录事件出现
                if (OnlineLoginUserApplication.CheckLicenseType == 1)
                {
                    // With license type 1, any existing entry for the same account and user is
                    // accepted and refreshed, so a repeat login replaces the old entry instead of
                    // being rejected.
                    UpdateUserInfo(key);
                    return true;
                }
                string sessionid = row.GetValue<string>("sessionid", "");
                // A matching session ID, or a matching IP and browser, counts as the same user
                // logging in again, and the entry is refreshed without a seat count check.
                if (this.GetSeesionID() == sessionid || this.CheckUserIdentity(row))
                {
                    UpdateUserInfo(key);
                    return true;
                }
                // An entry from another session and client is rejected only while it is younger
                // than requestTime+2 seconds; after that the code falls through to the seat count.
                if (!OnlineLoginUserApplication.CheckIsExpir(key))
                  throw new EnCodeException("USERLOGIN_EXISTS", @"当前用户已经登录或存在非法退出，请稍后重试。");
            }
            long temp = Convert.ToInt64(this.GetUserCount());
            // Example: with a licensed count of 5 and 5 rows in the pool, 5+1 > 5 returns false;
            // with 4 rows the check passes and the new entry takes the fifth seat.
            if (OnlineLoginUserApplication.CacheUserCount() + 1 > temp)
                return false;
            UpdateUserInfo(key);
            return true;
        }
    }

    /// <summary>
    /// Timing record kept by the pool for each cached row: AddTime is when the entry was last
    /// written, and AutoExpirsTime is AddTime plus autoExpirSeconds+requestTime.
    /// </summary>
    public class OnlineLoginDatetime
    {
        public DateTime AddTime { get; set; }
        public DateTime AutoExpirsTime { get; set; }
    }
}
