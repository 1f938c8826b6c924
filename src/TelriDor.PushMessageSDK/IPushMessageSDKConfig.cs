/*
 * Defines the contract that supplies the push settings as a string dictionary.
 */
using System.Collections.Generic;

namespace TelriDor.PushMessageSDK
{
    public  interface IPushMessageSDKConfig
    {
        /// <summary>
        /// 推送的URL地址和app_key
        /// </summary>
        Dictionary<string, string> Load();
    }
}
