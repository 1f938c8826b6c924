namespace Galbenia.Dependency
{
    /// <summary>
    /// 实现此接口的类按约定注册为单例
    /// </summary>
    public interface ISingletonDependency
    {
    }
}
