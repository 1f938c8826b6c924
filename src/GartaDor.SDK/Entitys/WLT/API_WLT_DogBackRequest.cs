/*
 * Request and response pair for "WLT.DogBack". All request handling comes from WLTBaseRequest, so
 * only the name and the version setter are defined here. The response returns the dog number and a
 * BackID.
 */
using System;

namespace GartaDor.SDK.Entitys.WLT
{
    public class DogBack_Request : WLTBaseRequest, IAopRequest<DogBack_Response>
    {
        public override string GetApiName()
        {
            return "WLT.DogBack";
        }

        public override void SetApiVersion(string apiVersion)
        {
            this.apiVersion = apiVersion;
        }
    }


    [Serializable]
    public class DogBack_Response : AopResponse
    {
        /// <summary>
        /// 硬件序列号
        /// </summary>
        public string DogNumber { get; set; }

        /// <summary>
        /// 返回单号ID
        /// </summary>
        public long BackID { get; set; }
    }

}
