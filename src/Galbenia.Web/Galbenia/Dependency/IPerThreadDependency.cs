namespace Galbenia.Dependency
{
    /// <summary>
    /// 实现此接口的类按约定注册为每线程一个对象
    /// </summary>
    public interface IPerThreadDependency
    {
    }
}
