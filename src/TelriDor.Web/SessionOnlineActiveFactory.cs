/*
 * Ties session activity to the online-user list. Skip never excludes a request, and
 * UpdateLastActiveTime parses the user identifier and refreshes that user's connection time.
 */
using System.Threading.Tasks;
using Galbenia.Web.Sessions;
using Microsoft.AspNetCore.Http;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.RealTime;

namespace TelriDor.Web
{
    /// <summary>
    /// 会话激活时更新在线用户的连接时间(会话里的用户标识 companyid_tenantid_userid)
    /// </summary>
    public class SessionOnlineActiveFactory : ISessionOnlineActiveFactory
    {
        public bool Skip(HttpContext context)
        {
            return false;
        }

        public Task UpdateLastActiveTime(ISession session, string sessionId, string userIdentifierValue)
        {
            var user = new SessionOnlineActive(userIdentifierValue);
            // Identifiers that yield no positive UserId are ignored. The update runs
            // synchronously, and an already completed task is returned.
            if (user.UserId > 0)
            {
                IocInstance.Resolve<IOnlineUserManager>().UpdateConnectionTime(user.CompanyID, user.TenantId, user.UserId);
            }
            return Task.CompletedTask;
        }
    }
}
