namespace Galbenia.Web.Extensions.Logging
{
    /// <summary>
    /// 客户端信息日志记录器
    /// </summary>
    public class ClientInfoLogger : IClientInfoLogger
    {
    }
}
