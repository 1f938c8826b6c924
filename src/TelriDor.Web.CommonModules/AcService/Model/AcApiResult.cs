using System;

namespace TelriDor.Web.CommonModules.AcService.Model
{
    /// <summary>
    ///  Ac返回结果
    /// </summary>
    [Serializable]
    public class AcApiResult<T>
    {
        /// <inheritdoc/>
        public AcApiResult(T data)
        {
            // code defaults to 200 and message to null, so a result built from data alone reads as
            // success.
            this.data = data;
        }
        /// <summary>
        /// http状态码
        /// </summary>
        public int code { get; set; } = 200;
        /// <summary>
        /// 返回信息
        /// </summary>
        public string message { get; set; } = null;
        /// <summary>
        /// 传回内容
        /// </summary>
        public T data { get; set; }
    }

    /// <summary>
    /// BatchCreateVouchers 返回结果
    /// </summary>
    [Serializable]
    public class BatchCreateVouchersResponse
    {
        /// <summary>
        /// 成功数
        /// </summary>
        public int Success { get; set; }

        /// <summary>
        /// 失败数
        /// </summary>
        public int Fail { get; set; }
    }
}
