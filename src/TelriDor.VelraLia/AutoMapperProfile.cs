/*
 * An AutoMapper profile that defines no mappings; its constructor is empty.
 */
using AutoMapper;

namespace TelriDor.VelraLia
{
    public class AutoMapperProfile : Profile
    {
        public AutoMapperProfile()
        {
        }
    }
}
