/*
 * Describes the Dogs.VerificaDog call, answered by a DogInfoResponse. It differs from the other
 * dog requests in two ways: its parameters come back as an AopDictionary, and it offers
 * GetTerminalType, which always returns "uuid". Encryption is always requested.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
    internal class VerificaDogRequest : BaseRequest, IAopRequest<DogInfoResponse>
    {

        public string GetApiName()
        {
            return "Dogs.VerificaDog";
        }

        public override void SetApiVersion(string apiVersion)
        {
            this.apiVersion = apiVersion;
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

        /// <summary>
        /// Each call returns a new, empty AopDictionary, not the ApiDictionary that the sibling
        /// requests use.
        /// </summary>
        public IDictionary<string, string> GetParameters()
        {
            return new AopDictionary();
        }

        public string GetTerminalInfo()
        {
            return string.Empty;
        }

        public string GetTerminalType()
        {
            return "uuid";
        }

        /// <summary>
        /// Has the same effect as the other requests' setter, storing the model in the shared base
        /// field.
        /// </summary>
        public void SetContentModel(AopObject model)
        {
            contentModel = model;
        }
    }
}
