using GartaDor.SDK.Util;

namespace GartaDor.SDK.Parser
{
    /// <summary>
    /// T is constrained to AopResponse, so each parser pairs with IAopRequest&lt;T&gt; in the sign
    /// and decrypt members.
    /// </summary>
    public interface IAopParser<T> where T : AopResponse
    {
        /// <summary>
        /// charset names the encoding used to read body.
        /// </summary>
        T Parse(string body, string charset);
        /// <summary>
        /// 获取响应消息的ISV校验信息
        /// </summary>
        /// <param name="request"></param>
        /// <param name="responseBody"></param>
        /// <returns></returns>
        SignItem GetSignItem(IAopRequest<T> request, string responseBody);

        /// <summary>
        /// 响应消息解密
        /// </summary>
        /// <param name="request"></param>
        /// <param name="body"></param>
        /// <param name="encryptType"></param>
        /// <param name="encryptKey"></param>
        /// <param name="charset"></param>
        /// <returns></returns>
        string DencryptSourceData(IAopRequest<T> request, string body, string encryptType, string encryptKey, string charset);
    }
}
