/*
 * Registers one notification definition, with a fixed name and a display title, with the context's
 * manager each time the framework calls SetNotifications.
 */
using TelriDor.Web.FrameWorks.Notifications;

namespace TelriDor.Web.Core.Notifications
{
    public class AuditingBillNotification : NotificationProvider
    {
        public AuditingBillNotification() { }

        public override void SetNotifications(INotificationDefinitionContext context)
        {
            NotificationDefinition notification = new NotificationDefinition("TelriDor.Notification.Auditing.Message",null, "审核消息通知", null);

            context.Manager.Add(notification);

        }

    }
}
