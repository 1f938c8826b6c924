/*
 * Holds the license client's fixed settings: two signature-checking public key strings, a version
 * marker, account and user limits, and the app credentials, RSA and AES keys and host URLs that
 * DefaultApiConfig gathers into one APIConfiguration. The ErrorCodes enum below gives each license
 * failure a fixed number and, through EnumDescriptionAttribute, a user-facing message.
 * Dog_Scan_TimeExpir and Dog_Stop have a {0} slot in their message that string formatting must
 * fill before it is shown. RSA_Sign_NotPass and Token_Check_Error share the same message text, so
 * only the numeric code tells them apart.
 */
using SqlSugar;
using JalviTec.DogClient.Repositorys;
using JalviTec.DogSdk;
using JalviTec.Standard.Extensions;
using JalviTec.DogClient.Entitys;


using EnumDescriptionAttribute = TelriDor.EnumDescriptionAttribute;

namespace JalviTec.DogClient.Constants
{
    /// <summary>
    /// Contains only const fields and one static property, so nothing in it needs an instance.
    /// </summary>
    public class DogClientConstants
    {
        /// <summary>
        /// Public const, so assemblies that reference it copy the value in at their own compile
        /// time; a change reaches them only after they are rebuilt.
        /// </summary>
        public const string SignPublicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAzvh5JPPb92O45tJryCSPIPWD7TUtdRGvq5jD4T8BOG8LudZ2C11AZt2AQWhVpVu7PtBsN28QrTBejLghyQoVQ/fDs+qaU02rPIaWaIXwMCyzHCMt1cJvztuI4xsk/N5md9TmitJXOZ0S5GiWHWEhFpedIG+GVncxfFzOpXUKgK+v5nFWnKeGN/SDnND/iaYBUiZc0XL5RtchbIKrAwdAtE6XY+SJACXq2yOZfPzsZ9Ddcvi/GQt1BlpL4YbQqwWqvWikCyIxcSp88iCDNqfSgsTV7d87Z5u4SFAzKc905L31umBwCYK3Dglk9ywQPRbnPp2UkdUEdwbZT4SL/qcsaQIDAQAB";
        /// <summary>
        /// RSA public key in the RSAKeyValue XML layout, with base64 Modulus and Exponent elements,
        /// which .NET's RSA.FromXmlString reads; the same rebuild rule as SignPublicKey applies.
        /// </summary>
        public const string signPublicXMLKey = "<RSAKeyValue><Modulus>zvh5JPPb92O45tJryCSPIPWD7TUtdRGvq5jD4T8BOG8LudZ2C11AZt2AQWhVpVu7PtBsN28QrTBejLghyQoVQ/fDs+qaU02rPIaWaIXwMCyzHCMt1cJvztuI4xsk/N5md9TmitJXOZ0S5GiWHWEhFpedIG+GVncxfFzOpXUKgK+v5nFWnKeGN/SDnND/iaYBUiZc0XL5RtchbIKrAwdAtE6XY+SJACXq2yOZfPzsZ9Ddcvi/GQt1BlpL4YbQqwWqvWikCyIxcSp88iCDNqfSgsTV7d87Z5u4SFAzKc905L31umBwCYK3Dglk9ywQPRbnPp2UkdUEdwbZT4SL/qcsaQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        /// <summary>
        /// Client version marker kept as a string; as an internal const it is inlined wherever this
        /// assembly uses it.
        /// </summary>
        internal const string ClientCurrentNewVersion = "7.3";
        /// <summary>
        /// 软硬狗结合,账套表中新增LicenseCode,用于保存登录所需的后续内容
        /// </summary>
        internal const string Account_Write_SignVer = "2.0";

        /// <summary>
        /// 账套个数限制
        /// </summary>
        internal const int AccountNumber_Max = 99;

        /// <summary>
        /// 账套激活个数限制
        /// </summary>
        internal const int AccountNumber_Active_Max = 3;

        /// <summary>
        /// 授权用户数(默认)
        /// </summary>
        internal const int Default_Usercount = 5;


        #region 服务端参数
        /// <summary>
        /// 客户端主键
        /// </summary>
        internal const string APP_ID = "YOUR_APP_ID";


        /// <summary>
        /// 客户端标识
        /// </summary>
        internal const string APP_SECRET = "YOUR_APP_SECRET";


        /// <summary>
        /// 服务端公钥
        /// </summary>
        internal const string SERVER_PUBLIC_KEY = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAsy3Nj4qCsJNafLQh2UMRoQ4o+BYmwyetkn2VM2utK8P30LEDIT3Z1MVTVaPrjsyV34OxWimi3j/GRqnwzLXhZ6bn/eyhLD6EJFfUv6raeKA/m2tCOVnFJscf61JsJfRKKRHNELPOr2zhk1TpcVqXN7ZuGd+as4SVmbCKUWvlApza9Yi+9DBw3pWaXN9qNWVSu6Ztawb2wa+IBuKsbC5dnJijqUGIvM2JK3UTByeQX8dyAHZL6I2cg+5vEPHzS5zgjK0Bhuh9eFIPffp0iEgA+BGH3aYaSZnGKe8GhTEY3OpS9RZchnJG1AXN81ll4CL70urx/YdNKTDQRnLi5e6ELQIDAQAB";


        /// <summary>
        /// 客户端公钥
        /// </summary>
        public const string CLIENT_PUBLIC_KEY = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA0gV3cjcFPs+AdSiI/nMYDpE/3bNM/x29Seh1YxxMkjpCXoSSdjmTQTeRhlB7aKb0vZfpoEF20Og01j6laBjmbrCFQ+cLOOszhcIbUXQReLsF0EenfH4yTqWpZea225qOpuODlzVodYVpPB8+L13P4ib+CKxUhb5Z/0GjuTElykxZSjFkQBnBhnHo0FA4I+Rra4BDXGaQ5i6g1WiC+KI7oroCV86HJP38gVrj4R86Q2TsS9aJCfBY9o7srhh1+hKn6jETbiz9BFCaD0DZEKyqkG0cshjBzdmyVZLaIdabkdw4E3d1smDm96xSEptswruJH1EEk1awfxhdONBkriXn4wIDAQAB";
        /// <summary>
        /// 客户端私钥
        /// </summary>
        internal const string CLIENT_PRIVATE_KEY = "YOUR_CLIENT_PRIVATE_KEY";

        /// <summary>
        /// AES is symmetric, so content encrypted under this key and the IV below decrypts only
        /// with the same pair; DefaultApiConfig passes both on as AesKey and AesIV.
        /// </summary>
        internal const string CLient_AES_KEY = "YOUR_AES_KEY";
        internal const string CLient_AES_IV = "";

        /// <summary>
        /// Only this production host feeds DefaultApiConfig; the test and localhost URLs below are
        /// not referenced by it.
        /// </summary>
        internal const string CORE_SERVER_HOSTURL = "http://dogcore.example/";
        internal const string CORE_SERVER_HOSTURL_TEST = "http://test-dogcore.example/";
        /// <summary>
        /// Uses https on a local port, unlike the two plain-http hosts above.
        /// </summary>
        internal const string CORE_LOCAL_HOSTURL_TEST = "https://localhost:44342/";

        /// <summary>
        /// Expression-bodied with new(), so each read builds a fresh APIConfiguration, and a caller
        /// can change fields such as HostUrl on its copy without affecting later reads.
        /// </summary>
        internal static APIConfiguration DefaultApiConfig => new()
        {
            HostUrl = CORE_SERVER_HOSTURL,
            PrivateKey_Client = CLIENT_PRIVATE_KEY,
            PublicKey_Client = CLIENT_PUBLIC_KEY,
            PublicKey_Server = SERVER_PUBLIC_KEY,
            AppID = APP_ID,
            AppSecret = APP_SECRET,
            AesIV = CLient_AES_IV,
            AesKey = CLient_AES_KEY,
        };

        #endregion
    }

    /// <summary>
    /// 异常编码
    /// </summary>
    public enum ErrorCodes
    {

        /// <summary>
        /// 狗授权信息getLicense接口解析异常
        /// </summary>
        [EnumDescriptionAttribute("软狗授权许可读取异常")]
        Content_AES_Null = 0,
        /// <summary>
        /// RSA 签名验证失败
        /// </summary>
        [EnumDescriptionAttribute("软狗授权已失效,请重新激活")]
        RSA_Sign_NotPass = 1,

        /// <summary>
        /// 本地授权信息二次解密失败
        /// </summary>
        [EnumDescriptionAttribute("软狗授权已失效,请重新激活")]
        Token_Check_Error = 2,

        /// <summary>
        /// 本地软狗未注册超过30天
        /// </summary>
        [EnumDescriptionAttribute("软狗已超过30天未注册，禁止使用")]
        No_Registration_Period = 3,

        /// <summary>
        /// 软狗授权到期
        /// </summary>
        [EnumDescriptionAttribute("软狗产品授权已到期,请重新激活后再试")]
        Dog_ExpiringTime = 4,

        /// <summary>
        /// 软狗授权耘云服务器租用到期
        /// </summary>
        [EnumDescriptionAttribute("软狗云服务器已过期,请重新激活后再试")]
        Dog_Server_ExpiringTime = 5,

        /// <summary>
        /// 软狗授权账套用户数
        /// </summary>
        [EnumDescriptionAttribute("超出授权的用户数,请使用管理员账号登录系统后删除多余操作员")]
        Dog_AllowUserCount_Error = 6,

        #region 异常情况
        /// <summary>
        /// 授权内容错误
        /// </summary>
        [EnumDescriptionAttribute("软狗授权验证失败")]
        Content_IS_ERROR = 7,

        /// <summary>
        /// 授权请求网络异常
        /// </summary>
        [EnumDescriptionAttribute("软狗授权请求过程中发生网络异常")]
        Request_Error = 8,

        /// <summary>
        /// 软狗未激活
        /// </summary>
        [EnumDescriptionAttribute("软狗未激活")]
        Dog_NotActive = 9,


        /// <summary>
        /// 软狗授权编码为空
        /// </summary>
        [EnumDescriptionAttribute("狗号不能为空")]
        Dog_Number_IsEmpty = 10,


        /// <summary>
        /// 软狗授权验证码为空
        /// </summary>
        [EnumDescriptionAttribute("验证码不能为空")]
        Dog_RegisterCode_IsEmpty = 11,


        /// <summary>
        /// 软狗授权已停用超过限制时间
        /// </summary>
        [EnumDescriptionAttribute("狗号已停用且已超过延期使用时间")]
        Dog_Stop_ExpiringTime = 12,


        /// <summary>
        /// 软狗授权内容与签名不匹配
        /// </summary>
        [EnumDescriptionAttribute("软狗授权签名验证失败")]
        Dog_Data_Sign_Is_Error = 13,



        /// <summary>
        /// 软狗授权已失效
        /// </summary>
        [EnumDescriptionAttribute("狗已经超过验证日期:{0}")]
        Dog_Scan_TimeExpir = 14,

        /// <summary>
        /// 软狗授权服务已经停用
        /// </summary>
        [EnumDescriptionAttribute("狗号已停用 {0}")]
        Dog_Stop = 15,

        #endregion
    }

}
