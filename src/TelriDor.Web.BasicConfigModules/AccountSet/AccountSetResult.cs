using System;

namespace TelriDor.Web.BasicConfigModules.AccountSet
{
    /// <summary>
    /// 账套设置界面
    /// </summary>
    [Serializable]
     public class AccountSetResult
    {
        /// <summary>
        /// 返回
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// 返回的信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 返回的账套设置对象
        /// </summary>
        public AccountSetDto Data { get; set; }

    }
}
