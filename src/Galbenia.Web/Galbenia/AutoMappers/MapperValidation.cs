/*
 * Which side's members a map must cover; the value is part of the mapper cache key in
 * CreateMapperExtensions.
 */
namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 映射要求全部对应的成员：不要求、源对象的全部成员、目标对象的全部成员
    /// </summary>
    public enum MapperValidation
    {
        None = 0,
        Source = 1,
        Destination = 2
    }
}
