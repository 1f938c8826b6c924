using System;
using System.Net;

namespace Mibenia.Ralvoria.SDK.Nfx40.Common.Http
{
    /// <summary>
    /// 接口响应实体
    /// </summary>
    /// <typeparam name="T">数据类型</typeparam>
    [Serializable]
    public class ResponseEntity<T>
    {
        /// <summary>
        /// 状态码，200成功
        /// </summary>
        public HttpStatusCode code { get; set; }
        /// <summary>
        /// 反馈信息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public T data { get; set; }
    }
}
