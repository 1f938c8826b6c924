/*
 * Request and response pair for "WLT.DogDelay", built on WLTBaseRequest. The response returns only
 * the dog number.
 */
using System;

namespace GartaDor.SDK.Entitys.WLT
{
    public class DogDelay_Request : WLTBaseRequest, IAopRequest<DogDelay_Response>
    {
        public override string GetApiName()
        {
            return "WLT.DogDelay";
        }

        public override void SetApiVersion(string apiVersion)
        {
            this.apiVersion = apiVersion;
        }
    }

    [Serializable]
    public class DogDelay_Response : AopResponse
    {
        /// <summary>
        /// 硬件序列号
        /// </summary>
        public string DogNumber { get; set; }
    }
}
