/*
 * Contract for one licence-service call; T is the response type that DefaultAopClient.Execute
 * deserializes the answer into.
 */
namespace GartaDor.SDK
{
    /// <summary>
    /// 授权服务的请求：接口名与版本，T为其应答
    /// </summary>
    public interface IAopRequest<T> where T : AopResponse
    {
        string GetApiName();

        string GetApiVersion();

        void SetApiVersion(string apiVersion);
    }
}
