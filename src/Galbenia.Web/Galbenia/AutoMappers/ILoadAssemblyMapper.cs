/*
 * Startup hook whose implementation fills the cache of mapping-profile types ahead of first use.
 */
namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 启动时载入已加载程序集的映射配置(GalbeniaMapperProfile)
    /// </summary>
    public interface ILoadAssemblyMapper
    {
        void Initialize();
    }
}
