/*
 * Request descriptor for the date call, typed to ServerDateEntity, with the version and content
 * model kept in BaseRequest fields. Unlike the other requests here, it returns an AopDictionary
 * for parameters and also exposes GetTerminalType. Both are empty, and encryption is always
 * requested.
 */
using System.Collections.Generic;

namespace GartaDor.SDK.Entitys
{
    internal class ServerDateRequest : BaseRequest, IAopRequest<ServerDateEntity>
    {
        public string GetApiName()
        {
            return " Dogs.GetDate";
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
            return new AopDictionary();
        }

        public string GetTerminalInfo()
        {
            return string.Empty;
        }

        public string GetTerminalType()
        {
            return string.Empty;
        }

        public override void SetApiVersion(string apiVersion)
        {
            this.apiVersion = apiVersion;
        }

        public void SetContentModel(AopObject bizModel)
        {
            contentModel = bizModel;
        }
    }
}
