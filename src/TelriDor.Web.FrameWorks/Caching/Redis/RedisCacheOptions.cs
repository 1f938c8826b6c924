namespace TelriDor.Web.FrameWorks.Caching.Redis
{
    /// <summary>
    /// Redis 缓存的选项(程序启动时注册到容器；基础资料缓存整表载入时创建)，调用方尚未读取其中的项
    /// </summary>
    public class RedisCacheOptions
    {
    }
}
