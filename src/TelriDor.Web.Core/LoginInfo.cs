using Galbenia.Web.ApplicationConfig;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Core
{
    /// <summary>
    /// 登录信息
    /// </summary>
    public class LoginInfo
    {
        /// <summary>
        /// 登录类型，[0公共登录] [1个账套]
        /// </summary>
        public static int LoginType
        {
            // A missing, non-numeric or unreadable setting falls back to 0, the public login.
            // TryParse writes 0 on failure, and any exception from the config read is swallowed.
            get
            {
                int loginType = 0;
                try
                {
                    //读取登录类型，如果读取失败，采用公共登录模式
                   int.TryParse(GalbeniaConfig.GetConfig($"{nameof(LoginInfo)}.{nameof(LoginInfo.LoginType)}", ""),out loginType);
                  
                }
                catch { }
                return loginType;
            }

        }


        /// <summary>
        /// 登录模式，[0vue登录] [1旧版登录]
        /// </summary>
        public static int LoginMode
        {
            // Same fallback as LoginType: anything unreadable gives 0.
            get
            {
                int loginMode = 0;
                try
                {
                    //读取登录方式
                    int.TryParse(GalbeniaConfig.GetConfig($"{nameof(LoginInfo)}.{nameof(LoginInfo.LoginMode)}", ""),out loginMode);

                }
                catch { }
                return loginMode;
            }

        }

    }

    /// <summary>
    /// 登录配置信息
    /// </summary>
    public class LoginInfoConfigDto
    {
        /// <summary>
        /// 登录类型，[0公共登录] [1个账套]
        /// </summary>
        public string LoginType { get; set; }
        /// <summary>
        /// 登录模式  [0vue登录] [1旧版登录]
        /// </summary>
        public string LoginMode { get; set; }

    }

    /// <summary>
    /// XML配置节点
    /// </summary>
    public class LoginInfoConfigKey
    {
        /// <summary>
        /// 登录类型，[0公共登录] [1个账套]
        /// </summary>
        public const string LoginType = nameof(LoginType);

        /// <summary>
        /// 登录模式  [0vue登录] [1旧版登录]
        /// </summary>
        public const string LoginMode = nameof(LoginMode);

    }
}
