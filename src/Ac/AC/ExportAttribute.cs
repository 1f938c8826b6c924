using System;

namespace AC
{
    /// <summary>
    /// Marks a service class as the implementation exported for ServiceType, with the lifetime
    /// its instances have in the container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }

        public LifeTime LifeTime { get; set; }
    }
}
