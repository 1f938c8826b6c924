namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 对象转换服务
    /// </summary>
    public interface ICreateMapper
    {
        /// <summary>
        /// 把 source 转为 TDestination；expression 为附加的映射配置
        /// </summary>
        TDestination Map<TDestination>(object source, MapperconfigExpression expression = null);

        /// <summary>
        /// 按 TSource 到 TDestination 的映射转换 source
        /// </summary>
        TDestination Map<TSource, TDestination>(TSource source, MapperconfigExpression expression = null);

        /// <summary>
        /// 把 source 的值填入已有的 destination；expression 为附加的映射配置
        /// </summary>
        TDestination Map<TSource, TDestination>(TSource source, TDestination destination, MapperconfigExpression expression = null);
    }
}
