/*
 * Turns CreateMapTo, CreateMapFrom, MapFrom and MapTo attributes into AutoMapper maps on a
 * configuration expression. CreateAutoAttributeMaps walks each type through Scan, which reads the
 * class-level attributes and calls CreateMap for every declared pair. CreateMap then applies the
 * member-level attributes and, for MapTo properties, scans their types as well. A set of visited
 * types per configuration, shared across calls and recursion, stops cycles and repeated work.
 */
using AutoMapper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 按 CreateMapTo / CreateMapFrom / MapFrom 特性建立映射
    /// </summary>
    public static class AttributeMapExtensions
    {
        /// <summary>
        /// 每个配置已处理过的类型，同一类型在一次配置中只处理一次
        /// </summary>
        private static readonly ConditionalWeakTable<IMapperConfigurationExpression, HashSet<Type>> scanned = new ConditionalWeakTable<IMapperConfigurationExpression, HashSet<Type>>();

        /// <summary>
        /// 建立 types 各类上特性所声明的映射
        /// </summary>
        public static IMapperConfigurationExpression CreateAutoAttributeMaps(this IMapperConfigurationExpression configuration, params Type[] types)
        {
            // The set belongs to this configuration object and goes away with it, so each new
            // MapperConfiguration starts with nothing visited.
            var done = scanned.GetOrCreateValue(configuration);
            foreach (var type in types)
                Scan(configuration, type, done);
            return configuration;
        }

        /// <summary>
        /// 建立 T 上特性所声明的映射
        /// </summary>
        public static IMapperConfigurationExpression CreateAutoAttributeMaps<T>(this IMapperConfigurationExpression configuration)
        {
            return configuration.CreateAutoAttributeMaps(typeof(T));
        }

        private static void Scan(IMapperConfigurationExpression configuration, Type type, HashSet<Type> done)
        {
            // Add returns false for a type already visited, so an Order whose Customer property
            // points back to Order is handled in one pass.
            if (type == null || !done.Add(type))
                return;
            bool scanProperty = false;
            foreach (var attribute in type.GetCustomAttributes<CreateMapToAttribute>(true))
            {
                foreach (var target in attribute.TargetTypes)
                {
                    CreateMap(configuration, type, target);
                    if (attribute.ReverseMap)
                        CreateMap(configuration, target, type);
                }
                // One attribute with ScanProperty set is enough to scan all properties, even when
                // the type's other attributes leave it off.
                scanProperty |= attribute.ScanProperty;
            }
            foreach (var attribute in type.GetCustomAttributes<CreateMapFromAttribute>(true))
            {
                foreach (var source in attribute.SourceTypes)
                {
                    CreateMap(configuration, source, type);
                    if (attribute.ReverseMap)
                        CreateMap(configuration, type, source);
                }
                scanProperty |= attribute.ScanProperty;
            }
            if (scanProperty)
            {
                // Each property type is reduced to its element type first, so a List<OrderLine>
                // property scans OrderLine. Types without attributes are just marked visited.
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    Scan(configuration, ElementType(property.PropertyType), done);
            }
        }

        /// <summary>
        /// 建立 source 到 destination 的映射，目标属性上的 MapFrom 指定其来源成员，源属性上的 MapTo 指定其目标成员（连同该属性类型上标注的映射）
        /// </summary>
        public static void CreateMap(IMapperConfigurationExpression configuration, Type source, Type destination, MemberList memberList = MemberList.None)
        {
            var map = configuration.CreateMap(source, destination, memberList);
            // Members come from the destination. A public instance property or field with a
            // non-empty MapFrom reads the named source member instead of the one with the same
            // name.
            foreach (var member in destination.GetMembers(BindingFlags.Public | BindingFlags.Instance).Where(m => m is PropertyInfo || m is FieldInfo))
            {
                var mapFrom = member.GetCustomAttribute<MapFromAttribute>(true);
                if (mapFrom != null && !string.IsNullOrEmpty(mapFrom.SourceMember))
                    map.ForMember(member.Name, option => option.MapFrom(mapFrom.SourceMember));
            }
            foreach (var property in source.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var mapTo = property.GetCustomAttribute<MapToAttribute>(true);
                // A MapTo naming a member the destination lacks is skipped, so one source class
                // can carry MapTo entries for several destination types.
                if (mapTo == null || destination.GetMember(mapTo.DestinationMember, BindingFlags.Public | BindingFlags.Instance).Length == 0)
                    continue;
                map.ForMember(mapTo.DestinationMember, option => option.MapFrom(property.Name));
                // Goes through the configuration's visited set, so a nested type's attribute maps
                // are added once even when many properties share that type.
                configuration.CreateAutoAttributeMaps(ElementType(property.PropertyType));
            }
        }

        /// <summary>
        /// Arrays give their element type and generic enumerables their last type argument: int[]
        /// gives int, List&lt;Item&gt; gives Item, Dictionary&lt;string, Item&gt; gives Item.
        /// Non-generic collections and all other types come back as is.
        /// </summary>
        private static Type ElementType(Type type)
        {
            if (type.IsArray)
                return type.GetElementType();
            if (type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type) && type.IsGenericType)
                return type.GetGenericArguments().Last();
            return type;
        }
    }
}
