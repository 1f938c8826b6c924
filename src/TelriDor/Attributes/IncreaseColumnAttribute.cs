using System;

namespace TelriDor.Attributes
{
    /// <summary>
    /// 标记为自增列,为增加友好性所增加此属性,目前系统对于:
    /// long类型可以使用数据库自带的自增列SED语法标记（数据库设置）
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class IncreaseColumnAttribute : Attribute
    {

    }
}
