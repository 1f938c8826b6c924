/*
 * Describes the Dogs.ActiveDog call, whose reply is read as a DogInfoResponse. Encryption is
 * always requested and the parameter dictionary is empty. The provider sets version "1.0" or "2.0"
 * and the content model before sending.
 */
using System.Collections.Generic;

namespace GartaDor.SDK.Entitys
{
    internal class ActiveDogRequest : BaseRequest, IAopRequest<DogInfoResponse>
    {

        public string GetApiName()
        {
            return "Dogs.ActiveDog";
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

        public override void SetApiVersion(string apiVersion)
        {
            this.apiVersion = apiVersion;
        }

        public string GetApiVersion()
        {
            return apiVersion;
        }

        /// <summary>
        /// Empty terminal info, as in the other dog requests.
        /// </summary>
        public string GetTerminalInfo()
        {
            return string.Empty;
        }

        public void SetContentModel(AopObject contentModel)
        {
            this.contentModel = contentModel;
        }
    }
}
