/*
 * Maps source to a new TDestination with the framework's MapTo, then lets afterCopy, if given,
 * fill what the mapping left before the destination is returned.
 */
using System;

namespace TelriDor
{
    /// <summary>
    /// 按同名成员把一个对象复制成另一个类型（框架的对象转换），再由调用方补上其余成员
    /// </summary>
    public static class PropertyMapper
    {
        public static TDestination Copy<TSource, TDestination>(TSource source, Action<TSource, TDestination> afterCopy)
        {
            var destination = Galbenia.AutoMappers.CreateMapperExtensions.MapTo<TSource, TDestination>(source);
            afterCopy?.Invoke(source, destination);
            return destination;
        }
    }
}
