/*
 * Describes the Dogs.ClearDogIdentity call, whose reply is a ClearDogIdentity_Response. Encryption
 * is always requested and the parameter dictionary is empty. The provider's ClearDogIdentity sets
 * no version, so GetApiVersion returns null there unless a caller calls SetApiVersion first.
 */
using System.Collections.Generic;

namespace GartaDor.SDK.Entitys
{
    internal class ClearDogIdentity_Request : BaseRequest, IAopRequest<ClearDogIdentity_Response>
    {

        public string GetApiName()
        {
            return "Dogs.ClearDogIdentity";
        }

        public string GetApiVersion()
        {
            return apiVersion;
        }

        /// <summary>
        /// Stores the version in the shared base field that GetApiVersion reads back.
        /// </summary>
        public override void SetApiVersion(string apiVersion)
        {
            this.apiVersion = apiVersion;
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
            return string.Empty;
        }

        public void SetContentModel(AopObject contentModel)
        {
            this.contentModel = contentModel;
        }
    }
}
