/*
 * Shared base for the WLT requests. It returns the apiVersion and contentModel fields held in
 * BaseRequest, always asks for encryption and returns an empty parameter dictionary and empty
 * terminal info. Subclasses add only the API name and the version setter, and any member here can
 * be overridden.
 */
using System.Collections.Generic;

namespace GartaDor.SDK.Entitys.WLT
{
    public abstract class WLTBaseRequest : BaseRequest
    {
        #region WLT请求封装
        /// <summary>
        /// 获取API接口名称
        /// </summary>
        /// <returns></returns>
        public abstract string GetApiName();

        public virtual string GetApiVersion()
        {
            return apiVersion;
        }

        public virtual AopObject GetContentModel()
        {
            return contentModel;
        }

        public virtual bool GetNeedEncrypt()
        {
            return true;
        }

        public  virtual IDictionary<string, string> GetParameters()
        {
            // A new empty dictionary is returned on each call.
            return new ApiDictionary();
        }

        public virtual string GetTerminalInfo()
        {
            return string.Empty;
        }

        public virtual void SetContentModel(AopObject contentModel)
        {
            this.contentModel = contentModel;
        }
        #endregion
    }
}
