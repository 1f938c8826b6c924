using System.Collections.Generic;

namespace TelriDor.QuanQDSDK
{
    /// <summary>
    /// 请根据自己的平台进行添加
    /// 返回的字典需包含 XOP_Url、AppKey、AppSecret
    /// 另外，xop_url可以写到实体配置文件中进行读取
    /// </summary>
    public interface IQuanQDSDKConfig
    {
        /// <summary>
        /// Must contain XOP_Url, AppKey and AppSecret; a missing key throws during send.
        /// </summary>
        Dictionary<string, string> Load();
    }
}
