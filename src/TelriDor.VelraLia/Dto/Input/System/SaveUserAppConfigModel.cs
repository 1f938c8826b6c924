/*
 * Request to save user app configuration as a list of ConfigKey and ConfigValue pairs, on top of
 * the shared request fields.
 */
using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Input.System
{
    public class SaveUserAppConfigModel : PubReqDataModel
    {
        /// <summary>
        /// Not initialized, so it stays null unless the request supplies it.
        /// </summary>
        public List<UserAppConfigModel> UserAppConfig { get; set; }
    }

    public class UserAppConfigModel
    {
        /// <summary>
        /// 配置键
        /// </summary>
        public string ConfigKey { get; set; }

        /// <summary>
        /// 配置值
        /// </summary>
        public string ConfigValue { get; set; }
    }
}
