using System;
using System.Collections.Generic;

namespace TelriDor.Web.YunAiApi.Entitys
{
    /// <summary>
    /// 回调服务请求参数
    ///</summary>
    [Serializable]
    public class CallBackServiceRequest
    {
        /// <summary>
        /// Sql语句
        /// </summary>
        public string SqlStatement { get; set; }

        /// <summary>
        /// 一些自定义参数
        /// </summary>
        public Dictionary<string, string> CustomParams { get; set; }
    }

}
