/*
 * Turns a received ApiResultBody into usable results. ToResultInfo copies only the code and
 * message. ToContentObject AES-decrypts Content with the key and IV from Constant, then
 * deserializes the JSON into the caller's type.
 */
using TelriDor.Common.Encrypt.AES;
using Newtonsoft.Json;

namespace GartaDor.SDK
{
    public static class ApiResultBodyExtensions
    {
        public static ApiResultInfo ToResultInfo(this ApiResultBody body)
        {
            // A null body is turned into a new ApiResultInfo set through ToError instead of
            // throwing.
            if (body is null)
            {
                return new ApiResultInfo().ToError<ApiResultInfo>("Api返回结果为NULL");
            }

            return new ApiResultInfo
            {
                Code = body.Code,
                Msg = body.Msg,
            };
        }

        public static TContent ToContentObject<TContent>(this ApiResultBody body)
        {
            if (body is null)
            {
                return default(TContent);
            }
            // A body that is blank or only whitespace gives default(TContent) without trying to
            // decrypt.
            if (string.IsNullOrWhiteSpace(body.Content))
            {
                return default(TContent);
            }
            var content = AESUtils.Descrypt(body.Content, Constant.HbAESKey, Constant.HbAESIVKey);
            return content.ToObject<TContent>();
        }
    }
}
