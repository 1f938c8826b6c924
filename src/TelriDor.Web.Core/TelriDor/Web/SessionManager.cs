/*
 * Keeps the logged-in user's state in the ASP.NET session and reads it back through static
 * helpers. SetLoginInfo handles an ordinary login and SetOpManageInfo an operations login. Each
 * writes company, user, tenant, database and connection string keys, the whole LoginUserInfo
 * object, and a flag that tells the two kinds apart. The getters return an empty string, 0, false
 * or a fresh LoginUserInfo when there is no HTTP context, no session or no stored value, so they
 * can be called outside a request. CheckLogin combines the stored user ID and the operations flag
 * with attributes on a type to decide whether a page's login requirement is met.
 */
using System;
using System.Web;
using System.Web.SessionState;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;
using Galbenia.Web.Script;
namespace TelriDor.Web
{
    /// <summary>
    /// Extends the session login info with DID; [Serializable] lets instances go into a session
    /// store that serializes its items.
    /// </summary>
    [Serializable]
    public class LoginUserInfoEntity : LoginUserInfo
    {
        /// <summary>
        /// （非Session中常模）经销商ID。
        /// </summary>
        public int DID { get; set; }
    }


    /// <summary>
    /// Stored whole under the user-info key by both setters, which also copy several of its fields
    /// into separate session keys read by SessionManager's properties.
    /// </summary>
    [Serializable]
    public class LoginUserInfo : ISeseionEntity, IEntity, IModel
    {
        /// <summary>
        /// 账套ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 登录人ID
        /// </summary>
        public int UserID { get; set; }
        /// <summary>
        /// 登录人：员工类型
        /// </summary>
        public string EtypeID { get; set; }
        /// <summary>
        /// 登录人 账号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 登录人 姓名
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 数据库
        /// </summary>
        public string DataBase { get; set; }
        /// <summary>
        /// 账套连接字符串
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// 账户是否启用 
        /// </summary>
        public int IsActived { get; set; }
        /// <summary>
        /// 手机端登录
        /// </summary>
        public bool IsLoginOpManage { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string AccountName { get; set; }
        /// <summary>
        /// 账户编号
        /// </summary>
        public string AccountCode { get; set; }
        /// <summary>
        /// 账号ID
        /// </summary>
        public int AccountID { get; set; }
        /// <summary>
        /// 是否使用 READY 权限ERP：可登录
        /// </summary>
        public int IsERP { get; set; }
        /// <summary>
        /// 是否使用 APP 权限
        /// </summary>
        public int IsPos { get; set; }
        /// <summary>
        /// 是否使用 WX 权限
        /// </summary>
        public int IsApp { get; set; }
        /// <summary>
        /// 是否使用 小程序 权限
        /// </summary>
        public int IsMiniProgram { get; set; }
        /// <summary>
        /// 是否是系统人员（运营人员，开发人员）
        /// </summary>
        public int IsSys { get; set; }
        /// <summary>
        /// 公司ID
        /// </summary>
        public long CompanyID { get; set; }
        /// <summary>
        /// 企业名称
        /// </summary>
        public string CompanyName { get; set; }

        public string AGuid { get; set; }

        /// <summary>
        /// 运营商员ID
        /// </summary>
        public string YunCID { get; set; }

        /// <summary>
        /// Builds and returns a new default instance and leaves this one unchanged. Strings are
        /// empty and IDs and flags are 0, except SID 2 (the same value as SessionManager.SID) and
        /// IsERP 1.
        /// </summary>
        public ISeseionEntity Init()
        {
            return new LoginUserInfo
            {
                AccountCode = "",
                SID = 2,
                AccountID = 0,
                AccountName = "",
                AGuid = "",
                CompanyID = 0,
                ConnectionString = "",
                DataBase = "",
                EtypeID = "",
                FullName = "",
                IsActived = 0,
                IsApp = 0,
                IsERP = 1,
                IsLoginOpManage = false,
                IsMiniProgram = 0,
                IsPos = 0,
                IsSys = 0,
                UserCode = "",
                UserID = 0,
                YunCID = ""
            };
        }
    }

    /// <summary>
    /// Session 管理
    /// </summary>
    public class SessionManager
    {
        /// <summary>
        /// True only when the operations flag holds a value that converts to true. SetOpManageInfo
        /// writes true and SetLoginInfo writes false.
        /// </summary>
        public static bool IsLoginOp
        {
            get
            {
                try
                {
                    if ((System.Web.HttpContext.Current == null) || (System.Web.HttpContext.Current.Session == null))
                    {
                        return false;
                    }

                    if (HttpContext.Current.Session[TelriDorSessionSettings.SessionOpManageKey] == null)
                    {
                        return false;
                    }

                    // Any conversion error falls to the catch below, so a missing context, session
                    // or key, or an unconvertible value, all give false.
                    return Convert.ToBoolean(HttpContext.Current.Session[TelriDorSessionSettings.SessionOpManageKey]);
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 功能简述：根据员工类型识别系统管理员
        /// 创建时间：2017/2/9 16:56:21
        /// </summary>
        /// <returns></returns>
        public static bool IsAdmin =>  "00001".Equals(GetLoginUserInfo().EtypeID);

        /// <summary>
        /// 功能简述：员工类型
        /// 创建时间：2017/2/9 17:00:21
        /// </summary>
        public static string ETypeID
        {
            // Fixed code compared with EtypeID by calling Equals on the literal, so a null EtypeID
            // yields false instead of throwing.
            get
            {
                if ((System.Web.HttpContext.Current == null) || System.Web.HttpContext.Current.Session == null) return string.Empty;
                // A stored info with a null EtypeID reads as an empty string.
                return GetLoginUserInfo().EtypeID ?? string.Empty;
            }
        }

        /// <summary>
        /// 功能简述：姓名
        /// 创建时间：2017/2/9 17:15:32
        /// </summary>
        public static string UserName
        {
            get
            {
                if ((System.Web.HttpContext.Current == null) || System.Web.HttpContext.Current.Session == null) return string.Empty;
                return GetLoginUserInfo().FullName ?? string.Empty;
            }
        }

        /// <summary>
        /// 功能简述：用户名
        /// 创建时间：2017/2/9 17:15:39
        /// </summary>
        public static string UserCode
        {
            get
            {
                if ((System.Web.HttpContext.Current == null) || System.Web.HttpContext.Current.Session == null) return string.Empty;
                return GetLoginUserInfo().UserCode ?? string.Empty;
            }
        }

        /// <summary>
        /// 功能简述：账套ID。
        /// 创建时间：2017/1/5 12:15:13
        /// </summary>
        public static int TenantId
        {
            // Holds AccountID after SetLoginInfo and -9999 after SetOpManageInfo.
            get
            {
                if ((System.Web.HttpContext.Current == null) || System.Web.HttpContext.Current.Session == null) return 0;

                if (HttpContext.Current.Session[TelriDorSessionSettings.SessionTenantIdKey] == null) return 0;

                int result;

                // Parses the ToString form, so any stored value that is not an integer reads as 0;
                // for example, a stored 15 gives "15" and then 15.
                if (!int.TryParse(HttpContext.Current.Session[TelriDorSessionSettings.SessionTenantIdKey].ToString(), out result)) return 0;

                return result;
            }
        }

        /// <summary>
        /// 功能简述：从Session中获取值。
        /// 创建时间：2017/1/20 16:09:12
        /// </summary>
        private static T getSessionValue<T>(string key)
        {
            // Returns default(T) when nothing is stored. Otherwise it converts with
            // Convert.ChangeType, so a stored 42 of any numeric type comes back as 42L for T =
            // long. A value that cannot convert throws, because there is no catch here.
            if ((System.Web.HttpContext.Current == null) || System.Web.HttpContext.Current.Session == null)
                return default(T);

            if (HttpContext.Current.Session[key] == null) return default(T);

            return (T)Convert.ChangeType(HttpContext.Current.Session[key], typeof(T));
        }

        /// <summary>
        /// 功能简述：登录人ID。
        /// 创建时间：2017/1/5 12:15:17
        /// </summary>
        public static int EID
        {
            // Both setters write UserID under this key. CheckLogin treats a value above 0 as
            // logged in.
            get
            {
                if ((System.Web.HttpContext.Current == null) || System.Web.HttpContext.Current.Session == null) return 0;

                if (HttpContext.Current.Session[AppConfig.Current.SessionUserIDKey] == null) return 0;

                int result;

                // A stored value that is not numeric gives 0, the same as no login.
                if (!int.TryParse(HttpContext.Current.Session[AppConfig.Current.SessionUserIDKey].ToString(), out result)) return 0;

                return result;
            }
        }

        /// <summary>
        /// 功能简述：账套名字。
        /// 创建时间：2017/1/5 12:14:40
        /// </summary>
        public static string DataBase
        {
            // Returns the trimmed database name written by the setters. Any exception is logged
            // and the property falls through to an empty string.
            get
            {
                try
                {
                    if ((System.Web.HttpContext.Current == null) || System.Web.HttpContext.Current.Session == null)
                        return string.Empty;

                    if (HttpContext.Current.Session[TelriDorSessionSettings.SessionDBNameKey] == null)
                        return string.Empty;

                    return HttpContext.Current.Session[TelriDorSessionSettings.SessionDBNameKey].ToString();
                }
                catch (Exception ex)
                {
                    IocInstance.Log.Error("SessionManager.DataBase", ex);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 功能简述：用户连接字符串。
        /// 创建时间：2017/1/20 16:33:47
        /// </summary>
        public static string UserConnectionString
        {
            get
            {
                if (HttpContext.Current == null || HttpContext.Current.Session == null) return string.Empty;
                // A missing entry becomes "" before ToString, so this never returns null.
                return (HttpContext.Current.Session[AppConfig.Current.LogConfig.ConnectionStringSessionVar] ?? "").ToString();
            }
        }

        /// <summary>
        /// 功能简述：获取登录信息。
        /// </summary>
        /// <returns></returns>
        public static LoginUserInfo GetLoginUserInfo()
        {
            // The empty results below are plain new LoginUserInfo objects with language defaults
            // (null strings, 0), not the values from Init.
            if (HttpContext.Current == null)
            {
                return new LoginUserInfo();
            }

            if (HttpContext.Current.Session == null)
            {
                return new LoginUserInfo();
            }

            // Reads the literal key "userinfo", while the setters write
            // TelriDorSessionSettings.SessionUserInfo; both must stay the same string for the
            // stored info to come back.
            if (HttpContext.Current.Session["userinfo"] != null)
            {
                // The as cast yields null when the stored object is not a LoginUserInfo.
                // LoginUserInfoEntity instances come back as they are, since that type derives
                // from LoginUserInfo.
                return HttpContext.Current.Session["userinfo"] as LoginUserInfo;
            }
            return new LoginUserInfo();
        }

        /// <summary>
        /// 功能简述：账户ID
        /// 创建时间：2017/1/19 10:28:35
        /// </summary>
        /// <returns></returns>
        public static int AccountId()
        {
            // Covers the null that GetLoginUserInfo can return through its as cast; the second
            // call re-reads the same session entry.
            if (GetLoginUserInfo() == null)
                return 0;
            try
            {
                return GetLoginUserInfo().AccountID;
            }
            catch (Exception ex)
            {
                IocInstance.Log.Error("SessionManager.AccountId Get失败(Row:158)", ex);
                return 0;
            }
        }

        /// <summary>
        /// 功能简述：是否启用
        /// 创建时间：2017/1/20 14:58:10
        /// </summary>
        /// <returns></returns>
        public static bool AccountIsActive()
        {
            // Only the value 1 counts as active; every other value reads as inactive.
            return GetLoginUserInfo().IsActived == 1;
        }

        /// <summary>
        /// 功能简述：设置登录信息。
        /// 创建时间：2017/1/19 13:19:21
        /// </summary>
        public static void SetLoginInfo(LoginUserInfo loginInfo)
        {
            // Ordinary logins only: an info with IsLoginOpManage set is left to SetOpManageInfo,
            // and nothing is written.
            if (loginInfo.IsLoginOpManage)
                return;
            // Needs a current HttpContext with a session and a non-null DataBase; without them
            // these writes throw.
            HttpContext.Current.Session[TelriDorSessionSettings.SessionCompanyIDKey] = loginInfo.CompanyID;
            HttpContext.Current.Session[AppConfig.Current.SessionUserIDKey] = loginInfo.UserID;
            HttpContext.Current.Session[TelriDorSessionSettings.SessionTenantIdKey] = loginInfo.AccountID;
            HttpContext.Current.Session[TelriDorSessionSettings.SessionDBNameKey] = loginInfo.DataBase.ToString().Trim();
            HttpContext.Current.Session[AppConfig.Current.LogConfig.ConnectionStringSessionVar] = loginInfo.ConnectionString;
            // Marks the session as an ERP login, so IsLoginOp reads false and CheckLogin applies
            // the non-operations rule.
            HttpContext.Current.Session[TelriDorSessionSettings.SessionOpManageKey] = false;
            HttpContext.Current.Session[TelriDorSessionSettings.SessionUserInfo] = loginInfo;
            // After all keys are written, drops any connection ConnectionUtils holds for this
            // company and account pair.
            ConnectionUtils.RemoveConnection(loginInfo.CompanyID, loginInfo.AccountID);
        }

        /// <summary>
        /// 功能简述：使用类型（固定2.ERP类型）
        /// 创建时间：2017/1/20 14:27:59
        /// </summary>
        public static int SID
        {
            // Constant 2, the same value Init puts into LoginUserInfo.SID.
            get { return 2; }
        }

        /// <summary>
        /// 功能简述：获取 SessionID
        /// 创建时间：2017/2/27 10:43:31
        /// </summary>
        public static string SessionID
        {
            get
            {
                if (System.Web.HttpContext.Current == null) return string.Empty;
                if (System.Web.HttpContext.Current.Session == null) return string.Empty;
                return System.Web.HttpContext.Current.Session.SessionID;
            }
        }

        /// <summary>
        /// 功能简述：公司ID。
        /// 　　　　　备注：在Session中，无法以int存取正常数据
        /// 创建时间：2017/2/6 10:05:15
        /// </summary>
        public static long CompanyID
        {
            // Both setters store the long CompanyID, which getSessionValue converts back; when the
            // key is absent this returns 0.
            get { return getSessionValue<long>(TelriDorSessionSettings.SessionCompanyIDKey); }
        }

        /// <summary>
        /// 功能简述：设置运营人员登录账套的信息
        /// 创建时间：2017/1/24 8:55:50
        /// </summary>
        /// <param name="loginInfo"></param>
        public static void SetOpManageInfo(LoginUserInfo loginInfo)
        {
            // Mirror of SetLoginInfo for operations logins; an info without IsLoginOpManage is
            // ignored.
            if (loginInfo.IsLoginOpManage == false)
            {
                return;
            }
            // Sets the flag read by IsLoginOp, which switches CheckLogin to its operations rule.
            HttpContext.Current.Session[TelriDorSessionSettings.SessionOpManageKey] = true;
            HttpContext.Current.Session[TelriDorSessionSettings.SessionCompanyIDKey] = loginInfo.CompanyID;
            // Stores -9999 instead of AccountID, so TenantId returns -9999 for such a session,
            // while RemoveConnection below still receives loginInfo.AccountID.
            HttpContext.Current.Session[TelriDorSessionSettings.SessionTenantIdKey] = -9999;
            HttpContext.Current.Session[AppConfig.Current.SessionUserIDKey] = loginInfo.UserID;
            HttpContext.Current.Session[TelriDorSessionSettings.SessionDBNameKey] = loginInfo.DataBase.Trim();
            HttpContext.Current.Session[AppConfig.Current.LogConfig.ConnectionStringSessionVar] = loginInfo.ConnectionString;
            HttpContext.Current.Session[TelriDorSessionSettings.SessionUserInfo] = loginInfo;
            ConnectionUtils.RemoveConnection(loginInfo.CompanyID, loginInfo.AccountID);
        }

        /// <summary>
        /// 功能简述：是否已登录。
        /// 创建时间：2017/1/5 12:14:15
        /// </summary>
        public static bool CheckLogin(HttpSessionState session)
        {
            // The argument is only checked for null; EID itself reads HttpContext.Current.Session.
            if (session == null)
                return false;
            return EID > 0;
        }

        /// <summary>
        /// 功能简述：判断标签 NeedLoginAttribute
        /// 创建时间：2017/2/14 15:51:01
        /// </summary>
        public static bool CheckLogin(Type type,out WebSysType sysType)
        {
            // sysType is assigned before any return because it is an out parameter; callers get
            // the default whenever no IsLoginAttribute is read.
            sysType = default(WebSysType);
            // HttpContext.Current must be non-null here, as only the session is checked.
            if (HttpContext.Current.Session == null)
                return false;
            // Both lookups pass true, so attributes declared on base types also count.
            var firstCMSNeedLoginAttribute = type.IsDefined(typeof(NeedLoginAttribute), true) ;
            var firstCMSNeedLoginAttribute1 = type.IsDefined(typeof(IsLoginAttribute), true);
            //如果有了标记登录，如果未登录返回False
            if (firstCMSNeedLoginAttribute || firstCMSNeedLoginAttribute1)
            {
                //如果是WEB页显示HTML的登录标签需要单独处理
                if (firstCMSNeedLoginAttribute1)
                {
                    // Reads the attribute through a cached lookup to get its SysType, which is
                    // also handed back to the caller.
                    var isLoginAttribute = AttributeExtensions.GetCacheCustomAttribute<IsLoginAttribute>(type);
                    sysType = isLoginAttribute.SysType;
                    //如果 是运营 标记，直接使用运营Session判断
                    if (isLoginAttribute.SysType == WebSysType.Operation)
                        return EID > 0 && IsLoginOp;
                }
                //都按照登录ERP处理
                return (EID > 0 && (!IsLoginOp));
            }
            // Types with neither attribute need no login and always pass.
            return true;
        }
    }
}
