/*
 * Notification content that carries only one text, stored under the property name "Message".
 */
using System;

namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// 只带一段消息文字的通知内容(属性 Message)
    /// </summary>
    [Serializable]
    public class MessageNotificationData : NotificationData
    {
        public MessageNotificationData(string message)
        {
            // Property names ignore case, so reading "message" returns this same value.
            this["Message"] = message;
        }
    }
}
