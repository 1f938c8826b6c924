namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 对象转换服务（与 CreateMapper 相同）
    /// </summary>
    public class GalbeniaObjectMapper : CreateMapper, IGalbeniaObjectMapper
    {
    }
}
