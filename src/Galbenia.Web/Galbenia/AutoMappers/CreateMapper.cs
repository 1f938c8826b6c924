/*
 * Injectable wrapper over CreateMapperExtensions. It holds no state of its own, so registering it
 * as a singleton shares only the static mapper cache behind it.
 */
using Galbenia.Dependency;

namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 对象转换服务，按 source 的实际类型映射；source 为 null 时返回 default
    /// </summary>
    public class CreateMapper : ICreateMapper, ISingletonDependency
    {
        public TDestination Map<TDestination>(object source, MapperconfigExpression expression = null)
        {
            if (source == null)
                return default(TDestination);
            // Uses the runtime type, so a derived instance passed as object maps with its own
            // members. It uses the same cache entry as the MapTo<TDestination> extension.
            return (TDestination)CreateMapperExtensions.GetMapper(source.GetType(), typeof(TDestination), MapperValidation.None, expression).Map(source, source.GetType(), typeof(TDestination));
        }

        public TDestination Map<TSource, TDestination>(TSource source, MapperconfigExpression expression = null)
        {
            // Goes through the MapperValidation.None overload, which also returns default for a
            // null source.
            return CreateMapperExtensions.MapTo<TSource, TDestination>(source, expression);
        }

        public TDestination Map<TSource, TDestination>(TSource source, TDestination destination, MapperconfigExpression expression = null)
        {
            return CreateMapperExtensions.MapTo(source, destination, expression);
        }
    }
}
