namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// A module's notice kinds: SetNotifications adds them to the context's manager.
    /// </summary>
    public abstract class NotificationProvider
    {
        public abstract void SetNotifications(INotificationDefinitionContext context);
    }
}
