/*
 * SignalR hub that puts each new connection into a tenant group and a user group, both read from
 * the ASP.NET Core session of the connecting request, so senders can reach one tenant or one user
 * by group name. Example: tenant 3, user 12 joins tenant_3 and user_3_12; SignalRRealTimeNotifier
 * builds the same names.
 */
using System.Threading.Tasks;
using System.Web.SessionState;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.SignalR;
using TelriDor.Web.FrameWorks.Runtime.Session;

namespace TelriDor.Web.FrameWorks.SignalR
{
    /// <summary>
    /// 实时消息的公共集线器(/commonHub): 连接时按会话中登录的租户、用户加入其组, 通知按组送达
    /// </summary>
    public class CommonHub : Hub
    {
        /// <summary>
        /// 一个租户的全部连接
        /// </summary>
        public static string TenantGroup(int tenantId) => "tenant_" + tenantId;

        /// <summary>
        /// 一个用户的全部连接
        /// </summary>
        public static string UserGroup(int tenantId, int userId) => "user_" + tenantId + "_" + userId;

        public override async Task OnConnectedAsync()
        {
            // the login that the session of the connecting request holds (SessionManager.SetLoginInfo)
            var session = Context.GetHttpContext()?.Features.Get<ISessionFeature>()?.Session;
            if (session != null)
            {
                var state = new HttpSessionState(session);
                // Both ids must parse as integers. If either is missing or not numeric, the
                // connection joins no group and only receives sends to all clients.
                if (int.TryParse(state[TelriDorSessionSettings.SessionTenantIdKey]?.ToString(), out int tenantId)
                    && int.TryParse(state[TelriDorSessionSettings.SessionUserKey]?.ToString(), out int userId))
                {
                    await Groups.AddToGroupAsync(Context.ConnectionId, TenantGroup(tenantId));
                    await Groups.AddToGroupAsync(Context.ConnectionId, UserGroup(tenantId, userId));
                }
            }
            await base.OnConnectedAsync();
        }
    }
}
