/*
 * Describes the Dogs.UpdateDogInfo call, answered by a DogInfoResponse. Encryption is always
 * requested and the parameter dictionary is empty. The provider's UpdateDogInfo sends it without
 * setting a version, so GetApiVersion returns null there, while UpdateDogInfo_V20 sets "2.0".
 */
using System.Collections.Generic;

namespace GartaDor.SDK.Entitys
{
    internal class UpdateDogInfo_Request : BaseRequest, IAopRequest<DogInfoResponse>
    {
        public string GetApiName()
        {
            return "Dogs.UpdateDogInfo";
        }

        public string GetApiVersion()
        {
            return apiVersion;
        }

        public AopObject GetContentModel()
        {
            return contentModel;
        }

        public bool GetNeedEncrypt()
        {
            return true;
        }

        public System.Collections.Generic.IDictionary<string, string> GetParameters()
        {
            return new ApiDictionary();
        }

        public string GetTerminalInfo()
        {
            return "";
        }

        public override void SetApiVersion(string apiVersion)
        {
            this.apiVersion = apiVersion;
        }

        public void SetContentModel(AopObject contentModel)
        {
            this.contentModel = contentModel;
        }
    }
}
