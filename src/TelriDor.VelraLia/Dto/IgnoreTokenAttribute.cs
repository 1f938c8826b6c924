using System;

namespace TelriDor.VelraLia.Dto
{
    /// <summary>
    /// 忽略token特性
    /// 被此特性声明的方法在执行时能够忽略token验证，如通用方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class IgnoreTokenAttribute : Attribute
    {
    }
}
