/*
 * Mapping and MappingList both go through GetMapper. Its concurrent cache holds one mapper for
 * each exact runtime source type and target type, so repeat calls skip configuration.
 */
using AutoMapper;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace System
{
    /// <summary>
    /// 对象映射：按同名属性把一个对象复制为另一类型（AutoMapper），每对类型的映射配置只建一次
    /// </summary>
    public static class ObjectMapper
    {
        private static readonly ConcurrentDictionary<(Type, Type), IMapper> mappers = new ConcurrentDictionary<(Type, Type), IMapper>();

        private static IMapper GetMapper(Type source, Type destination)
        {
            // When first calls run at the same time, GetOrAdd may build the configuration more
            // than once, but only one mapper is kept.
            return mappers.GetOrAdd((source, destination), key => new MapperConfiguration(cfg =>
            {
                cfg.CreateMap(key.Item1, key.Item2);
            }).CreateMapper());
        }

        /// <summary>
        /// 映射为 T；source 为 null 时返回 default(T)
        /// </summary>
        public static T Mapping<T>(this object source)
        {
            if (source == null)
                return default(T);
            // The key uses the runtime type of source, so a derived instance gets its own cached
            // mapper.
            return (T)GetMapper(source.GetType(), typeof(T)).Map(source, source.GetType(), typeof(T));
        }

        /// <summary>
        /// 逐项映射为 T 的列表；source 为 null 时返回空列表
        /// </summary>
        public static List<T> MappingList<T>(this IEnumerable source)
        {
            if (source == null)
                return new List<T>();
            // Items are boxed to object so any non-generic sequence works. A null item becomes
            // default(T) in the list.
            return source.Cast<object>().Select(item => item.Mapping<T>()).ToList();
        }
    }
}
