/*
 * Single-method client contract that DefaultAopClient implements.
 */
namespace GartaDor.SDK.Util
{
    /// <summary>
    /// 调用授权服务接口的客户端
    /// </summary>
    public interface IAopClient
    {
        T Execute<T>(IAopRequest<T> request) where T : AopResponse;
    }
}
