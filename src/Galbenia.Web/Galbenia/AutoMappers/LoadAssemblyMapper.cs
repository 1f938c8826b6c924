/*
 * Warms the profile type list in CreateMapperExtensions, so the first Build rescans only if more
 * assemblies load afterwards.
 */
namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 载入已加载程序集的映射配置, 首次转换时不再查找
    /// </summary>
    public class LoadAssemblyMapper : ILoadAssemblyMapper
    {
        public void Initialize()
        {
            CreateMapperExtensions.ProfileTypes();
        }
    }
}
