/*
 * Class attribute that carries a name. A class can be registered under that name and resolved by
 * it.
 */
using System;

namespace Galbenia.Dependency
{
    /// <summary>
    /// 按约定注册时以此名称注册，供按名称解析
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class IocServiceNamedAttribute : Attribute
    {
        /// <summary>
        /// ServiceName stays null here unless the property is set afterwards.
        /// </summary>
        public IocServiceNamedAttribute()
        {
        }

        public IocServiceNamedAttribute(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; set; }
    }
}
