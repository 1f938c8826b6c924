/*
 * Applies MapFrom attributes to every map of a configuration, not only to maps made through
 * AttributeMapExtensions.CreateMap. AddMemberConfiguration wraps a configuration expression. Each
 * AddName registers a ForAllMaps callback that runs the chosen rule on every type map when the
 * configuration is built.
 */
using AutoMapper;
using AutoMapper.Internal;
using System.Linq;
using System.Reflection;

namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 成员命名规则：目标成员上的 MapFrom 特性指定其来源成员（源类型有该成员时）
    /// </summary>
    public class MapFromNameMapperAttributesMember
    {
        public void Apply(TypeMap typeMap, IMappingExpression map)
        {
            foreach (var member in typeMap.DestinationType.GetMembers(BindingFlags.Public | BindingFlags.Instance).Where(m => m is PropertyInfo || m is FieldInfo))
            {
                var mapFrom = member.GetCustomAttribute<MapFromAttribute>(true);
                // The lookup ignores case, but the map uses the member's real name, so
                // MapFrom("customername") binds CustomerName. A dotted path such as "A.B" is not a
                // member name, so the lookup finds nothing and the attribute is skipped here,
                // unlike in AttributeMapExtensions.CreateMap.
                var source = mapFrom == null ? null : typeMap.SourceType.GetMember(mapFrom.SourceMember ?? "", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).FirstOrDefault();
                if (source != null)
                    map.ForMember(member.Name, option => option.MapFrom(source.Name));
            }
        }
    }

    /// <summary>
    /// 一个映射配置的成员命名规则，AddName 加入的规则用于该配置的每个映射
    /// </summary>
    public class MemberConfigurationExpression
    {
        private readonly IMapperConfigurationExpression configuration;

        public MemberConfigurationExpression(IMapperConfigurationExpression configuration)
        {
            this.configuration = configuration;
        }

        public MemberConfigurationExpression AddName<TNameMapper>() where TNameMapper : MapFromNameMapperAttributesMember, new()
        {
            var nameMapper = new TNameMapper();
            // One rule instance is shared by all maps, and ForAllMaps also reaches maps created
            // after this call.
            configuration.Internal().ForAllMaps((typeMap, map) => nameMapper.Apply(typeMap, map));
            return this;
        }
    }

    public static class MemberConfigurationExtensions
    {
        public static MemberConfigurationExpression AddMemberConfiguration(this IMapperConfigurationExpression configuration)
        {
            return new MemberConfigurationExpression(configuration);
        }
    }
}
