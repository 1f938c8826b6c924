namespace Galbenia.Dependency
{
    /// <summary>
    /// Stands for a service that is not registered: its Object is the default value and disposing
    /// releases nothing.
    /// </summary>
    public class NullDependencyObjectWrapper<T> : IDisposableDependencyObjectWrapper<T>
    {
        private readonly IIocManager _iocManager;

        public T Object => default(T);

        public NullDependencyObjectWrapper(IIocManager iocManager)
        {
            _iocManager = iocManager;
        }

        public void Dispose()
        {
        }
    }
}
