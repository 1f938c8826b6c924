/*
 * Notification content held as named values. Names ignore case, and a missing name reads as null.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// 通知内容: 按名存取的属性(名称不分大小写)
    /// </summary>
    [Serializable]
    public class NotificationData
    {
        public IDictionary<string, object> Properties { get; private set; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string key]
        {
            // A name that was never set reads as null and does not throw.
            get => Properties.TryGetValue(key, out var value) ? value : null;
            // Setting a name that already exists replaces its value.
            set => Properties[key] = value;
        }
    }
}
