/*
 * The out variance lets a wrapper of a derived service stand in for one of its base type.
 */
using System;

namespace Galbenia.Dependency
{
    /// <summary>
    /// 包装解析出的对象，释放时将其交还容器
    /// </summary>
    public interface IDisposableDependencyObjectWrapper<out T> : IDisposable
    {
        T Object { get; }
    }
}
