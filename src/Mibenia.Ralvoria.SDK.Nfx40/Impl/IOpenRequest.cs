/*
 * Declares the open call that sends a validation code.
 */
namespace Mibenia.Ralvoria.SDK.Nfx40.Impl
{
    /// <summary>
    /// 开放接口请求
    /// </summary>
    public interface IOpenRequest
    {
        bool SendValidCode(string apiHost, string appKey, string appSecret, string mobileNum);
    }
}
