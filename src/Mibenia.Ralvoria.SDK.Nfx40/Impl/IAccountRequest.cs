/*
 * Declares the account calls. Each takes the host, key and secret itself, so implementations need
 * no stored configuration.
 */
using Mibenia.Ralvoria.SDK.Nfx40.Model;

namespace Mibenia.Ralvoria.SDK.Nfx40.Impl
{
    /// <summary>
    /// 账号接口请求
    /// </summary>
    public interface IAccountRequest
    {
        bool Register(string apiHost, string appKey, string appSecret, string mobileNum, string chkCode, string pwd);
        /// <summary>
        /// Logs in with a login name and password and returns the token that the token-taking calls
        /// in the other request interfaces expect.
        /// </summary>
        TokenRespParam BuildToken(string apiHost, string appKey, string appSecret, string loginName, string pwd);
        OssSTSResqParam GetHostSTS(string apiHost, string appKey, string appSecret, string token);
    }
}
