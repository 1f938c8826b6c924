/*
 * Wraps a response body of type T and decodes its Content on demand. ToContentObject returns
 * default for a null model or blank content. Otherwise it AES-decrypts with Constant's key and IV
 * and deserializes the result into TContent.
 */
using TelriDor.Common.Encrypt.AES;

using System;

#nullable disable
namespace GartaDor.SDK
{
    [Serializable]
    public class ApiResultObject<T, TContent>
        where T : ApiResultBody
        where TContent : new()
    {
        /// <summary>
        /// Set only by the constructor. Content is read on each call, so a change to the model
        /// after construction shows up in later results.
        /// </summary>
        public T Model { get; private set; }

        public ApiResultObject(T model)
        {
            Model = model;
        }

        public TContent ToContentObject()
        {
            if (Model is null)
            {
                return default(TContent);
            }
            if (string.IsNullOrWhiteSpace(Model.Content))
            {
                return default(TContent);
            }
            return Descrypt().ToObject<TContent>(false);
        }

        private string Descrypt()
        {
            if (string.IsNullOrWhiteSpace(Model.Content))
            {
                return string.Empty;
            }
            return AESUtils.Descrypt(Model.Content, Constant.HbAESKey, Constant.HbAESIVKey);
        }
    }
}
