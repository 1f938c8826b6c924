/*
 * Describes the Dogs.AccessToken call to the request client. The API name is fixed, while the
 * version and content model are set by the caller. Encryption is always requested, and the
 * parameter dictionary is empty, so the whole payload travels in the content model.
 */
using System.Collections.Generic;

namespace GartaDor.SDK.Entitys
{
    internal class AccessTokenRequest : BaseRequest, IAopRequest<AccessTokenResponse>
    {

        public string GetApiName()
        {
            return "Dogs.AccessToken";
        }

        public override void SetApiVersion(string ver)
        {
            this.apiVersion = ver;
        }

        public string GetApiVersion()
        {
            return apiVersion;
        }

        public AopObject GetContentModel()
        {
            return this.contentModel;
        }

        public bool GetNeedEncrypt()
        {
            return true;
        }

        /// <summary>
        /// Each call builds a new, empty ApiDictionary, so entries a caller adds never carry over
        /// to later calls.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, string> GetParameters()
        {
            return new ApiDictionary();
        }

        public string GetTerminalInfo()
        {
            return "";
        }

        public void SetContentModel(AopObject contentModel)
        {
            this.contentModel = contentModel;
        }
    }
}
