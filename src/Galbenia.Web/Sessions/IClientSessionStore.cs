using Galbenia.Web.Script;

namespace Galbenia.Web.Sessions
{
    /// <summary>
    /// 客户端 Session 存储: 给出交给浏览器的 session 数据
    /// </summary>
    public interface IClientSessionStore
    {
        /// <summary>
        /// 获取存储信息
        /// </summary>
        IHashObject GetData(ClientSessionStoreEntity entity);
    }
}
