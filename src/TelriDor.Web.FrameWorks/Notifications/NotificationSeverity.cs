/*
 * Severity levels of a notification, from informational up to fatal.
 */
namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// 通知级别
    /// </summary>
    public enum NotificationSeverity
    {
        Info = 0,
        Success = 1,
        Warn = 2,
        Error = 3,
        Fatal = 4
    }
}
