using System;

namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// A kind of notice, known by its unique name; EntityType, when set, is the kind of record
    /// its notices are about.
    /// </summary>
    public class NotificationDefinition
    {
        public string Name { get; private set; }

        public Type EntityType { get; private set; }

        public string DisplayName { get; private set; }

        public string Description { get; private set; }

        public NotificationDefinition(string name, Type entityType, string displayName, string description)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));
            Name = name;
            EntityType = entityType;
            DisplayName = displayName;
            Description = description;
        }
    }
}
