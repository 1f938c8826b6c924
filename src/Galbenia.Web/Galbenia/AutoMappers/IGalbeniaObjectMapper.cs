namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 对象转换服务
    /// </summary>
    public interface IGalbeniaObjectMapper : ICreateMapper
    {
    }
}
