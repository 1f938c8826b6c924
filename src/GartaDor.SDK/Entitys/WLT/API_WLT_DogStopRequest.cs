/*
 * Request and response pair for "WLT.DogStop", built on WLTBaseRequest. The response returns an
 * integer stop flag.
 */
using System;

namespace GartaDor.SDK.Entitys.WLT
{
    public class DogStop_Request : WLTBaseRequest, IAopRequest<DogStop_Response>
    {
        public override string GetApiName()
        {
            return "WLT.DogStop";
        }

        public override void SetApiVersion(string apiVersion)
        {
            this.apiVersion = apiVersion;
        }
    }

    [Serializable]
    public class DogStop_Response : AopResponse
    {
        /// <summary>
        /// 停用标志
        /// </summary>
        public int IsStop { get; set; }
    }
}
