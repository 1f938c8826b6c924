/*
 * Lets IClientSessionStore.GetData read the current request when building data.
 */
namespace Galbenia.Web.Sessions
{
    /// <summary>
    /// 客户端session存储实体: 取数时的请求上下文
    /// </summary>
    public class ClientSessionStoreEntity
    {
        public System.Web.HttpContext HttpContext { get; set; }
    }
}
