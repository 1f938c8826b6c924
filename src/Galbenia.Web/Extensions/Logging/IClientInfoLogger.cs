namespace Galbenia.Web.Extensions.Logging
{
    /// <summary>
    /// 客户端日志记录器（ClientInfoLogger 的服务）
    /// </summary>
    public interface IClientInfoLogger
    {
    }
}
