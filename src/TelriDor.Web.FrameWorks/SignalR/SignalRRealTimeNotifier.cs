/*
 * Pushes user notifications to connected clients through the CommonHub context. It chooses the
 * recipients for each notification, starts all sends at once, and completes when every send has
 * finished.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Galbenia.Dependency;
using Microsoft.AspNetCore.SignalR;
using TelriDor.Web.FrameWorks.Notifications;

namespace TelriDor.Web.FrameWorks.SignalR
{
    /// <summary>
    /// 通过公共集线器(/commonHub)把通知推送给在线用户的客户端(客户端方法 getNotification):
    /// TenantId 为 -1 时发给全部连接, UserId 为 -1 时发给该租户的全部连接, 否则发给该用户的连接
    /// </summary>
    public class SignalRRealTimeNotifier : IRealTimeNotifier, ISingletonDependency
    {
        public const string ClientMethod = "getNotification";

        public Task SendNotificationsAsync(UserNotification[] userNotifications)
        {
            // the program's web host; where none runs, no client is connected
            var hub = Galbenia.Web.App.Resolve<IHubContext<CommonHub>>();
            // With no hub context or a null array, nothing is sent and a completed task is
            // returned.
            if (hub == null || userNotifications == null)
            {
                return Task.CompletedTask;
            }
            var sends = new List<Task>();
            foreach (var notification in userNotifications)
            {
                // Example: TenantId 4 with UserId -1 goes to tenant_4, and TenantId 4 with UserId
                // 9 goes to user_4_9; TenantId -1 ignores UserId.
                IClientProxy clients = notification.TenantId == -1 ? hub.Clients.All
                    : notification.UserId == -1 ? hub.Clients.Group(CommonHub.TenantGroup(notification.TenantId))
                    : hub.Clients.Group(CommonHub.UserGroup(notification.TenantId, notification.UserId));
                sends.Add(clients.SendAsync(ClientMethod, notification));
            }
            // A failed send faults the returned task.
            return Task.WhenAll(sends);
        }
    }
}
