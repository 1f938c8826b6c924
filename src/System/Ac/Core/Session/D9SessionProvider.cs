namespace Ac.Core.Session
{
    /// <summary>
    /// D9版：登录信息写在与商流版相同的会话键中
    /// </summary>
    public class D9SessionProvider : S3SessionProvider
    {
    }
}
