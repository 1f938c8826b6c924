/*
 * Contract for pushing a batch of user notifications to their clients in real time.
 */
using System.Threading.Tasks;

namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// 把通知实时推送给在线用户的客户端
    /// </summary>
    public interface IRealTimeNotifier
    {
        Task SendNotificationsAsync(UserNotification[] userNotifications);
    }
}
