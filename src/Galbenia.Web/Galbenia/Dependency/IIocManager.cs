/*
 * Single entry point that combines registration and resolution over the Castle Windsor container
 * exposed as IocContainer.
 */
using Castle.Windsor;

namespace Galbenia.Dependency
{
    /// <summary>
    /// 依赖注入容器
    /// </summary>
    public interface IIocManager : IIocRegistrar, IIocResolver, System.IDisposable
    {
        IWindsorContainer IocContainer { get; }

        new bool IsRegistered(System.Type type);

        new bool IsRegistered<T>();
    }
}
