/*
 * Request and response pair for "WLT.DogChange", built on WLTBaseRequest. The response returns the
 * dog number and the license code.
 */
namespace GartaDor.SDK.Entitys.WLT
{
    public class DogChange_Request : WLTBaseRequest, IAopRequest<DogChange_Response>
    {
        public override string GetApiName()
        {
            return "WLT.DogChange";
        }

        public override void SetApiVersion(string apiVersion)
        {
            this.apiVersion = apiVersion;
        }
    }

    public class DogChange_Response : AopResponse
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
