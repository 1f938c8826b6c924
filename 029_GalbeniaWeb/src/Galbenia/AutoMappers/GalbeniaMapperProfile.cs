using AutoMapper;

namespace Galbenia.AutoMappers
{
    /// <summary>
    /// A module's mapping profile
    /// </summary>
    public abstract class GalbeniaMapperProfile : Profile
    {
    }
}
