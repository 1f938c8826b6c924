using AutoMapper;

namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 映射时附加的配置，如 cfg => cfg.CreateMap&lt;明细A, 明细B&gt;()
    /// </summary>
    public delegate void MapperconfigExpression(IMapperConfigurationExpression configuration);
}
