/*
 * One user's copy of a tenant notification, with its own read state. A TenantId or UserId of -1
 * addresses everyone.
 */
using System;

namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// 发给一个用户的通知; TenantId 或 UserId 为 -1 时发给全部
    /// </summary>
    [Serializable]
    public class UserNotification
    {
        /// <summary>
        /// Each new instance gets a fresh id, separate from the inner notification's id.
        /// </summary>
        public Guid KeyId { get; set; } = Guid.NewGuid();

        public int TenantId { get; set; }

        public int UserId { get; set; }

        public UserNotificationState State { get; set; }

        public TenantNotification Notification { get; set; }
    }
}
