namespace Ac.Core.Session
{
    /// <summary>
    /// 财务独立版：登录信息写在与商流版相同的会话键中
    /// </summary>
    public class AcSessionProvider : S3SessionProvider
    {
    }
}
