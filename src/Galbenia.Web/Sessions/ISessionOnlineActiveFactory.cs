/*
 * Lets custom code record session activity and decide which requests the online-state handling
 * should skip.
 */
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace Galbenia.Web.Sessions
{
    /// <summary>
    /// 自定义介入在线状态的判断工厂
    /// </summary>
    public interface ISessionOnlineActiveFactory
    {
        /// <summary>
        /// Session 被激活时
        /// </summary>
        Task UpdateLastActiveTime(ISession session, string sessionId, string userIdentifierValue);
        /// <summary>
        /// Decides from the request's HttpContext alone.
        /// </summary>
        bool Skip(HttpContext context);
    }
}
