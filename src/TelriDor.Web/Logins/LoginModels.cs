/*
 * Defines the data returned to the login pages. LoginResultData carries a status code, a message
 * and an optional payload, and LoginResult builds ready-made instances for each outcome. Callers
 * such as ChangeUser branch on Code, and only the literal "SUCCESS" counts as success. Some
 * failure factories share a code, so those cases can be told apart only by their message.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.ORM;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Logins
{
    [Serializable]
    public class LoginPageParams : PageBaseParams
    {
    }

    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class LoginResultData
    {
        [Field("code")]
        public string Code
        {
            get;
            set;
        }

        [Field("message")]
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// No constructor sets this property, so it stays null unless a caller assigns it.
        /// </summary>
        public object ResultData 
        {
            get;
            set;
        }

        /// <summary>
        /// Chaining to the two-argument constructor makes an instance built without arguments a
        /// success with an empty message.
        /// </summary>
        public LoginResultData() : this("SUCCESS", "") { }
        public LoginResultData(string code, string msg)
        {
            this.Code = code;
            this.Message = msg;
        }
    }

    /// <summary>
    /// Each factory returns a new instance, so callers can change the result without affecting
    /// other calls.
    /// </summary>
    public class LoginResult
    {
        public static LoginResultData Success()
        {
            return new LoginResultData();
        }

        /// <summary>
        /// 未找到账套表
        /// </summary>
        public static LoginResultData LoginAccountNotExists()
        {
            return new LoginResultData("Account_Not_Exists", "登录失败，账套信息不存在");
        }


        public static LoginResultData LoginAccountNameNotExists()
        {
            return new LoginResultData("AccountName_Not_Exists", "登录失败，账套名称不允许为空");
        }

        public static LoginResultData LoginCompanyNameNotExists()
        {
            return new LoginResultData("CompanyName_Not_Exists", "登录失败，公司名称不允许为空");
        }

        /// <summary>
        /// 未找到字段
        /// </summary>
        public static LoginResultData AccountNotField(string field)
        {
            // The missing field's name is inserted into the message.
            return new LoginResultData("DBValue_Error", string.Format("账套列表中缺少必要的字段{0}", field));
        }

        /// <summary>
        /// 账套列表中账套编号和账套栏目重复
        /// </summary>
        public static LoginResultData DuplAccount()
        {
            // This shares the code "Account_Rep" with AccountDBReplay, so only the message shows
            // whether names or databases were duplicated.
            return new LoginResultData("Account_Rep", "您所指定的账套，在账套列表中有名称或编号重复的情况，不允许登录，请确认后重试");
        }

        /// <summary>
        /// 账套连接的数据库重复
        /// </summary>
        public static LoginResultData AccountDBReplay()
        {
            return new LoginResultData("Account_Rep", "您所登录的账套，与其他账套列表指向了相同的数据库，不允许登录，请确认后重试");
        }

        /// <summary>
        /// 账套的CommpanyID为空类型的错误
        /// </summary>
        public static LoginResultData Account_CompanyIDEmpty()
        {
            return new LoginResultData("Account_CompanyIDEmpty", "无法获取当前登录的账套所在的公司信息，请确认后重试");
        }

        /// <summary>
        /// 账套数据库连接失败
        /// </summary>
        public static LoginResultData AccountConnectionFaild(string acName)
        {
            // The account-set name is inserted into the message.
            return new LoginResultData("DBConn_Error",string.Format("指定连接的账套“{0}”数据库连接失败，请稍后重试",acName));
        }

        /// <summary>
        /// 主数据库连接失败
        /// </summary>
        public static LoginResultData FXMasterDbNotFound()
        {
            return new LoginResultData("DBMaster_Error", "指定连接的【主数据库】连接失败，请稍后重试");
        }

        /// <summary>
        /// This shares the code "VerificationError" with VerificationError(). An expired or absent
        /// stored code gets the separate code "VerificationIsNULL".
        /// </summary>
        internal static LoginResultData VerificationEmpty()
        {
            return new LoginResultData("VerificationError", "验证码不能为空，请重新输入");
        }

        internal static LoginResultData VerificationError()
        {
            return new LoginResultData("VerificationError", "验证码不正确，请重新输入");
        }

        internal static LoginResultData VerificationIsNULL()
        {
            return new LoginResultData("VerificationIsNULL", "验证码已过期，请点击验证码刷新");
        }

        internal static LoginResultData MatchAccountTip()
        {
            // The message here is a fixed token rather than text meant for display.
            return new LoginResultData("MatchAccountTip", "MatchAccount");
        }

        /// <summary>
        /// 登录失败
        /// </summary>
        public static LoginResultData LoginFaild()
        {
            return new LoginResultData("LoginFaild", "登录失败！"+" 未知异常，请与管理员联系或稍候再试");
        }

        /// <summary>
        /// 应用程序版本与主库版本不一致 
        /// </summary>
        public static LoginResultData LoginAppError()
        {
            // All three version-mismatch factories return the code "Version" and differ only in
            // their message.
            return new LoginResultData("Version", "程序与主库版本号不一致");
        }

        /// <summary>
        /// 应用程序版本与账套库版本不一致 
        /// </summary>
        public static LoginResultData LoginAccountVer()
        {
            return new LoginResultData("Version", "程序与账套库版本号不一致");
        }

        /// <summary>
        /// 主库版本与账套库版本不一致
        /// </summary>
        public static LoginResultData LoginDatabaseVer()
        {
            return new LoginResultData("Version", "主库版本与账套库版本号不一致");
        }

        /// <summary>
        /// 主库名称不一致
        /// </summary>
        public static LoginResultData MasterDbName()
        {
            return new LoginResultData("MasterDbName", "业务库和主库必须一致才能登录，请联系管理员在运维平台，重新引入后再登录！");
        }

        public static LoginResultData ProductNotMatch(string verTag)
        {
            // The required product tag is inserted into the message.
            return new LoginResultData("ProductNotMatch", string.Format("产品序列不匹配,请升级账套为（{0}）后重试！", verTag));
        }

        public static LoginResultData ProductMasterNotMatch(string verTag)
        {
            return new LoginResultData("ProductNotMatch", string.Format("主库与应用程序的产品序列不匹配！", verTag));
        }

    }
}
