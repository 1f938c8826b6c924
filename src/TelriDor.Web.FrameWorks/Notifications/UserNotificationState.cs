/*
 * Whether a user has read a notification; new notifications start as Unread.
 */
namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// 用户通知的状态
    /// </summary>
    public enum UserNotificationState
    {
        Unread = 0,
        Read = 1
    }
}
