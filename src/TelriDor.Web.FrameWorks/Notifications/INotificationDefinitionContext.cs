namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// What a NotificationProvider adds its notice kinds to.
    /// </summary>
    public interface INotificationDefinitionContext
    {
        INotificationDefinitionManager Manager { get; }
    }
}
