/*
 * Generic base for dog operations. It keeps the configuration and API service in protected fields
 * for subclasses, each of which implements Execute for its own DTO type.
 */
using GartaDor.SDK.Provider;

namespace GartaDor.SDK.Application
{
    /// <summary>
    /// 软狗操作的基类：持有授权配置与授权服务接口
    /// </summary>
    internal abstract class DogAppBaseProvider<T>
    {
        protected ISeriesSecurityConfiguation configuation;
        protected IAPIProvider apiService;

        protected DogAppBaseProvider(ISeriesSecurityConfiguation configuation, IAPIProvider apiService)
        {
            this.configuation = configuation;
            this.apiService = apiService;
        }

        public abstract SeriesSecurityResult Execute(T entity);
    }
}
