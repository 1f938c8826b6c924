/*
 * Holds a resolved object together with the IIocManager that produced it, so disposing the
 * wrapper, typically in a using block, hands the object back to the container.
 */
namespace Galbenia.Dependency
{
    /// <summary>
    /// Releases the resolved object through the container when disposed.
    /// </summary>
    internal class DisposableDependencyObjectWrapper<T> : IDisposableDependencyObjectWrapper<T>
    {
        private readonly IIocManager _iocManager;

        public T Object { get; private set; }

        public DisposableDependencyObjectWrapper(IIocManager iocManager, T obj)
        {
            _iocManager = iocManager;
            Object = obj;
        }

        public void Dispose()
        {
            // A null Object is never passed to Release.
            if (Object != null)
            {
                _iocManager.Release(Object);
            }
        }
    }
}
