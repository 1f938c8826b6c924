namespace Galbenia.Dependency
{
    /// <summary>
    /// 实现此接口的类按约定注册为瞬时对象
    /// </summary>
    public interface ITransientDependency
    {
    }
}
