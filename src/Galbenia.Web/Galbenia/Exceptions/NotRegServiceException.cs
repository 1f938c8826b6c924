/*
 * Thrown when a service type has no registration; the message shows the type's full name.
 */
using System;

namespace Galbenia.Exceptions
{
    /// <summary>
    /// 依赖注入中找不到服务
    /// </summary>
    public class NotRegServiceException : GalbeniaException
    {
        public NotRegServiceException(Type serviceType) : base(string.Format("服务 {0} 未注册", serviceType.FullName))
        {
        }
    }
}
