/*
 * Builds AutoMapper mappers on demand for a pair of source and destination types. GetMapper either
 * returns a cached mapper or calls Build, which makes a new MapperConfiguration from several parts
 * in order: every GalbeniaMapperProfile found by ProfileTypes, a direct map, the attribute maps of
 * both types and then the caller's expression, so the caller's settings apply last. Every MapTo
 * overload and CreateMapper pass through GetMapper. Those taking a bare source return default for
 * null.
 */
using AutoMapper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 对象转换：先加入各模块的映射配置（GalbeniaMapperProfile），再按同名成员建立源类型到目标类型的映射，再加上两个类型特性声明的映射和调用方给出的配置。
    /// 没有附加配置时，每对类型的映射只建一次。
    /// </summary>
    public static class CreateMapperExtensions
    {
        /// <summary>
        /// Keyed by source type, destination type and memberList. A mapper built with an expression
        /// is never stored, since two delegates cannot be told apart as the same configuration.
        /// </summary>
        private static readonly ConcurrentDictionary<(Type, Type, MapperValidation), IMapper> mappers = new ConcurrentDictionary<(Type, Type, MapperValidation), IMapper>();

        /// <summary>
        /// 映射 source 的类型到 destination 类型的 IMapper
        /// </summary>
        internal static IMapper GetMapper(Type source, Type destination, MapperValidation memberList, MapperconfigExpression expression)
        {
            // Every call with an expression compiles a fresh configuration, profiles included, so
            // such calls cost far more than cached ones. Under concurrent first calls, GetOrAdd
            // may run Build more than once, but it keeps only one mapper.
            if (expression == null)
                return mappers.GetOrAdd((source, destination, memberList), key => Build(key.Item1, key.Item2, key.Item3, null));
            return Build(source, destination, memberList, expression);
        }

        private static IMapper Build(Type source, Type destination, MapperValidation memberList, MapperconfigExpression expression)
        {
            return new MapperConfiguration(cfg =>
            {
                // the modules' mapping profiles first: their maps (detail rows, renamed members) carry
                // the nested and configured maps a bill's dto needs on its way to its entity
                foreach (var profile in ProfileTypes())
                    cfg.AddProfile(profile);
                AttributeMapExtensions.CreateMap(cfg, source, destination, (MemberList)memberList);
                // Adds the maps declared by attributes on both types, including the nested types
                // they ask to scan, after the direct map from source to destination.
                cfg.CreateAutoAttributeMaps(source, destination);
                expression?.Invoke(cfg);
            }).CreateMapper();
        }

        /// <summary>
        /// Starts empty with a count of zero, so the first ProfileTypes call always scans.
        /// </summary>
        private static Type[] profileTypes = new Type[0];
        private static int scannedAssemblies;

        /// <summary>
        /// The GalbeniaMapperProfile classes of the loaded assemblies, looked up again when more are loaded
        /// </summary>
        internal static Type[] ProfileTypes()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Only the number of loaded assemblies is compared. One more assembly, say 121 instead
            // of 120, triggers a full rescan; an unchanged count reuses the last result.
            if (assemblies.Length != scannedAssemblies)
            {
                profileTypes = assemblies.SelectMany(LoadableTypes)
                    .Where(type => type.IsClass && !type.IsAbstract && typeof(GalbeniaMapperProfile).IsAssignableFrom(type)).ToArray();
                scannedAssemblies = assemblies.Length;
            }
            return profileTypes;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types that failed to load appear as null entries. The rest are kept, so one bad
                // assembly does not stop the scan.
                return e.Types.Where(type => type != null);
            }
        }

        /// <summary>
        /// 把 source 的值填入已有的 destination
        /// </summary>
        public static TDestination MapTo<TSource, TDestination>(TSource source, TDestination destination, MapperconfigExpression expression = null)
        {
            // Has no null check of its own; source and destination go straight to the mapper.
            return GetMapper(typeof(TSource), typeof(TDestination), MapperValidation.None, expression).Map(source, destination);
        }

        public static TDestination MapTo<TSource, TDestination>(TSource source, MapperconfigExpression expression = null)
        {
            return MapTo<TSource, TDestination>(source, MapperValidation.None, expression);
        }

        /// <summary>
        /// 按 source 的实际类型转换为 TDestination；source 为 null 时返回 null
        /// </summary>
        public static TDestination MapTo<TDestination>(this object source, MapperconfigExpression expression = null)
        {
            if (source == null)
                return default(TDestination);
            // Same path as CreateMapper.Map<TDestination>, keyed by the runtime type.
            return (TDestination)GetMapper(source.GetType(), typeof(TDestination), MapperValidation.None, expression).Map(source, source.GetType(), typeof(TDestination));
        }

        public static TDestination MapTo<TSource, TDestination>(TSource source)
        {
            return MapTo<TSource, TDestination>(source, MapperValidation.None, null);
        }

        /// <summary>
        /// memberList 为要求全部对应的一方；source 为 null 时返回 null
        /// </summary>
        public static TDestination MapTo<TSource, TDestination>(TSource source, MapperValidation memberList, MapperconfigExpression expression = null)
        {
            if (source == null)
                return default(TDestination);
            // memberList is part of the cache key, so the same type pair with a different
            // memberList gets its own mapper.
            return GetMapper(typeof(TSource), typeof(TDestination), memberList, expression).Map<TSource, TDestination>(source);
        }
    }
}
