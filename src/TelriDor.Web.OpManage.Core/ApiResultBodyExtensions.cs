using GartaDor.SDK;
using TelriDor.Common.Encrypt.AES;

namespace TelriDor.Web.OpManage.Core
{
    /// <summary>
    /// Reads the login service's envelope: its code and message as a result, its content (AES
    /// encrypted when IsEncry) as an object.
    /// </summary>
    public static class ApiResultBodyExtensions
    {
        public static ResultInfo ToResultInfo(this ApiResultBody body)
        {
            if (body == null)
            {
                return new ResultInfo().ToError("Api返回结果为NULL");
            }
            return new ResultInfo { Code = body.Code, Msg = body.Msg };
        }

        public static TContent ToContentObject<TContent>(this ApiResultBody body)
        {
            if (body == null || string.IsNullOrWhiteSpace(body.Content))
            {
                return default(TContent);
            }
            var content = body.IsEncry ? AESUtils.Descrypt(body.Content, Constant.HbAESKey, Constant.HbAESIVKey) : body.Content;
            return content.ToObject<TContent>();
        }
    }
}
