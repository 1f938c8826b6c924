using AutoMapper;

namespace Galbenia.AutoMappers
{
    /// <summary>
    /// A module's mapping profile
    /// </summary>
    public abstract class GalbeniaMapperProfile : Profile
    {
        /// <summary>
        /// 单据 dto 与实体之间的映射，不要求两边成员全部对应
        /// </summary>
        protected IMappingExpression<TSource, TDestination> CreateEnityMap<TSource, TDestination>()
        {
            return CreateMap<TSource, TDestination>(MemberList.None);
        }
    }
}
