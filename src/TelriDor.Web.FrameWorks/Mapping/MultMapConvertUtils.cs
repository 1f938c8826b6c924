/*
 * Maps one source object into a destination type. Afterwards, each writable property on the
 * destination marked with ScanPropertyMap is filled by a separate mapping from the same whole
 * source. The property list and the mapper are built once for each pair of source and destination
 * types.
 */
using System;
using System.Linq;
using System.Reflection;
using AutoMapper;
using Galbenia.AutoMappers;

namespace TelriDor.Web.FrameWorks.Mapping
{
    /// <summary>
    /// 一个源对象映射成多个实体: 目标本身, 以及目标上每个 [ScanPropertyMap] 属性(各自从整个源对象映射)
    /// </summary>
    public static class MultMapConvertUtils<TSource, TDestination>
    {
        /// <summary>
        /// Computed once for each closed generic type. Read-only properties are left out because
        /// they cannot be assigned below.
        /// </summary>
        private static readonly PropertyInfo[] scanProperties = typeof(TDestination).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite && p.IsDefined(typeof(ScanPropertyMapAttribute), true)).ToArray();

        /// <summary>
        /// Lazy delays building the mapper until the first call. The configuration holds a map from
        /// the source both to the destination and to each scanned property's type.
        /// </summary>
        private static readonly Lazy<IMapper> mapper = new Lazy<IMapper>(() => new MapperConfiguration(cfg =>
        {
            AttributeMapExtensions.CreateMap(cfg, typeof(TSource), typeof(TDestination));
            foreach (var property in scanProperties)
                AttributeMapExtensions.CreateMap(cfg, typeof(TSource), property.PropertyType);
        }).CreateMapper());

        public static TDestination MultMapEntity(TSource source)
        {
            // A null source gives the destination's default value, without any mapping.
            if (source == null)
                return default(TDestination);
            var destination = mapper.Value.Map<TSource, TDestination>(source);
            foreach (var property in scanProperties)
                property.SetValue(destination, mapper.Value.Map(source, typeof(TSource), property.PropertyType));
            return destination;
        }
    }
}
