namespace TelriDor.Web.FrameWorks.RealTime
{
    /// <summary>
    /// 在线用户: 用户标识、会话ID 及按名存取的附加信息(IsErp、DBName...)
    /// </summary>
    public interface IOnlineUser : global::TelriDor.IUserIdentifier
    {
        string SessionID { get; }

        object this[string key] { get; set; }
    }
}
