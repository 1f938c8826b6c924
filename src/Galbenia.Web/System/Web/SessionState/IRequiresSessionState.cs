namespace System.Web.SessionState
{
    /// <summary>
    /// 旧版 ASP.NET 的标记: 处理程序要读写会话
    /// </summary>
    public interface IRequiresSessionState
    {
    }
}
