/*
 * Request and response pair for "Wlt.DogReg", the same name WLTDogRegRequest uses. WLTBaseRequest
 * supplies the request handling, and the response returns the dog number and license code.
 */
using System;

namespace GartaDor.SDK.Entitys.WLT
{
    public class DogReg_Request : WLTBaseRequest, IAopRequest<DogReg_Response>
    {
        public override string GetApiName()
        {
            return "Wlt.DogReg";
        }

        public override void SetApiVersion(string apiVersion)
        {
            this.apiVersion = apiVersion;
        }
    }

    /// <summary>
    /// 狗注册返回参数
    /// </summary>
    [Serializable]
    public class DogReg_Response : AopResponse
    {
        /// <summary>
        /// 硬件序列号
        /// </summary>
        public string DogNumber { get; set; }

        /// <summary>
        /// 硬件注册码
        /// </summary>
        public string LicenseCode { get; set; }
    }
}
