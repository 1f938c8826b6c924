using System;

namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// 发给一个租户的通知
    /// </summary>
    [Serializable]
    public class TenantNotification
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public int TenantId { get; set; }

        public string NotificationName { get; set; }

        public NotificationData Data { get; set; }

        public NotificationSeverity Severity { get; set; }

        public DateTime CreationTime { get; set; } = DateTime.Now;
    }
}
