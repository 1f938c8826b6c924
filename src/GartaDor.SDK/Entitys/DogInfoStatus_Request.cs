/*
 * Request descriptor for the encrypted "Dogs.DogInfoStatus" call, typed to DogInfoStatus_Response.
 * The version and content model live in BaseRequest fields set through the setters, and it adds no
 * parameters and no terminal info.
 */
using System.Collections.Generic;

namespace GartaDor.SDK.Entitys
{
    internal class DogInfoStatus_Request : BaseRequest, IAopRequest<DogInfoStatus_Response>
    {
        public string GetApiName()
        {
            return "Dogs.DogInfoStatus";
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

        public IDictionary<string, string> GetParameters()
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
