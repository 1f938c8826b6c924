/*
 * A notification addressed to one tenant. It is the shared content inside each per-user
 * notification.
 */
using System;

namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// 发给一个租户的通知
    /// </summary>
    [Serializable]
    public class TenantNotification
    {
        /// <summary>
        /// Each new instance gets a fresh id.
        /// </summary>
        public Guid KeyId { get; set; } = Guid.NewGuid();

        public int TenantId { get; set; }

        public string NotificationName { get; set; }

        public NotificationData Data { get; set; }

        /// <summary>
        /// 通知所涉实体的类型名、类型(不随实时推送发出, 客户端取类型名)与主键
        /// </summary>
        public string EntityTypeName { get; set; }

        /// <summary>
        /// Left out of System.Text.Json output; EntityTypeName carries the type name instead.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public Type EntityType { get; set; }

        public string EntityId { get; set; }

        public NotificationSeverity Severity { get; set; }

        /// <summary>
        /// Defaults to the server's local time when the instance is created.
        /// </summary>
        public DateTime CreationTime { get; set; } = DateTime.Now;
    }
}
