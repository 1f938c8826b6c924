/*
 * Holds the reflected type of an Ajax service, set once at construction.
 */
using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// Ajax 服务的类型
    /// </summary>
    public class WebServiceTypeData
    {
        public WebServiceTypeData(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }
}
