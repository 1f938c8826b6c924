/*
 * Describes the encrypted "Wlt.DogReg" call and its response. WLTDogRegRequest hands back the
 * apiVersion and content model stored through its setters, adds no parameters and sends empty
 * terminal info. WLTDogRegResponse carries the dog number and license code that come back.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
    internal class WLTDogRegRequest : BaseRequest, IAopRequest<WLTDogRegResponse>
    {
        public string GetApiName()
        {
            return "Wlt.DogReg";
        }

        public string GetApiVersion()
        {
            return apiVersion;
        }

        public AopObject GetContentModel()
        {
            return contentModel;
        }

        /// <summary>
        /// Every call built from this request asks for encryption.
        /// </summary>
        public bool GetNeedEncrypt()
        {
            return true;
        }

        public IDictionary<string, string> GetParameters()
        {
           // A new empty dictionary is returned on each call, so no extra parameters are sent.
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
    /// <summary>
    /// 狗注册返回参数
    /// </summary>
    internal class WLTDogRegResponse:AopResponse
    {
        /// <summary>
        /// 硬件序列号
        /// </summary>
        public string DogNumber { get; set; }

        /// <summary>
        /// 硬件许可证号
        /// </summary>
        public string LicenseCode { get; set; }
    }

}
