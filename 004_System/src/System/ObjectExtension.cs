using System.Linq.Expressions;

namespace System
{
    /// <summary>
    /// 对象扩展
    /// </summary>
    public static class ObjectExtension
    {
        /// <summary>
        /// 序列化为 JSON
        /// </summary>
        public static string ToJson(this object value)
        {
            return JsonTools.ToJson(value);
        }

        /// <summary>
        /// 按表达式读取属性值，如 target.GetPropertyValue(p => p.Aid)
        /// </summary>
        public static TValue GetPropertyValue<T, TValue>(this T target, Expression<Func<T, TValue>> property)
        {
            return property.Compile()(target);
        }

        /// <summary>
        /// 按属性名读取属性值，如 setting.GetPropertyValue&lt;Ac_Sys_Finacial_Setting, int&gt;("NumberLength2")；
        /// 没有该属性时抛出异常
        /// </summary>
        public static TValue GetPropertyValue<T, TValue>(this T target, string propertyName)
        {
            var property = typeof(T).GetProperty(propertyName);
            if (property == null)
                throw new ArgumentException($"{typeof(T).Name}没有属性{propertyName}", nameof(propertyName));
            return (TValue)property.GetValue(target);
        }
    }
}
