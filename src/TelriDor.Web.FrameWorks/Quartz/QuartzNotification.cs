/*
 * Wraps the result of a background job as a notification for the user who started the job, and
 * pushes it at once through the registered real-time notifier.
 */
using TelriDor.Web.FrameWorks.Notifications;

namespace TelriDor.Web.FrameWorks.Quartz
{
    /// <summary>
    /// Pushes the result of a background (Quartz) job to the user who started it, in real time.
    /// </summary>
    public class QuartzNotification
    {
        /// <summary>
        /// The name under which these job results are sent; clients tell them apart from other
        /// notifications by this name.
        /// </summary>
        private const string NOTIFICATION_NAME = "telriDor.QuartzNotification.Received";

        public enum EventType
        {
            CreateOrder
        }

        public void RealTimeNotify(TelriDor.IUserIdentifier userIdentifier, EventType eventType, object result)
        {
            if (userIdentifier == null)
            {
                // Without a user there is no one to notify, so nothing is sent.
                return;
            }
            var data = new NotificationData();
            // The event kind is sent as its enum name, for example "CreateOrder", next to the raw
            // result under "data".
            data["eventtype"] = eventType.ToString();
            data["data"] = result;
            var notification = new UserNotification
            {
                TenantId = userIdentifier.TenantId,
                UserId = userIdentifier.UserId,
                State = UserNotificationState.Unread,
                Notification = new TenantNotification
                {
                    TenantId = userIdentifier.TenantId,
                    NotificationName = NOTIFICATION_NAME,
                    Data = data,
                    Severity = NotificationSeverity.Info
                }
            };
            // Wait blocks the calling job until the push finishes. A failure in the send comes
            // back here as an AggregateException.
            IocInstance.Resolve<IRealTimeNotifier>().SendNotificationsAsync(new[] { notification }).Wait();
        }
    }
}
