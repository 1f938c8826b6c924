namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// The known notice kinds, by name.
    /// </summary>
    public interface INotificationDefinitionManager
    {
        void Add(NotificationDefinition notificationDefinition);

        /// <summary>
        /// The notice kind of the name; null when none is known.
        /// </summary>
        NotificationDefinition GetOrNull(string name);
    }
}
