namespace Galbenia.Web.Extensions.Logging
{
    /// <summary>
    /// 客户端速度日志记录器
    /// </summary>
    public class ClientSpeedLogger : IClientSpeedLogger
    {
    }
}
