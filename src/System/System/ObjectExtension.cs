/*
 * Reads and writes one property of any object, either by a lambda that is compiled and run or by a
 * name looked up through reflection on the static type T. Try turns a thrown exception into a
 * logged message.
 */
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
        /// 执行 action：成功时返回 null，出错时写日志并返回异常信息
        /// </summary>
        public static string Try(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception ex)
            {
                // The full exception goes to the log while the caller gets only its Message, so a
                // null result means the action finished.
                LogTools.Error(ex, null);
                return ex.Message;
            }
        }

        /// <summary>
        /// 按表达式读取属性值，如 target.GetPropertyValue(p => p.Aid)
        /// </summary>
        public static TValue GetPropertyValue<T, TValue>(this T target, Expression<Func<T, TValue>> property)
        {
            // The expression is compiled on every call, so this is slower than reading the
            // property directly.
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
            // The cast unboxes, so the type must match exactly: an int property read as long
            // throws InvalidCastException.
            return (TValue)property.GetValue(target);
        }

        /// <summary>
        /// 按表达式读取属性值，值为 null 时返回 defaultValue
        /// </summary>
        public static TValue GetPropertyValue<T, TValue>(this T target, Expression<Func<T, TValue>> property, TValue defaultValue)
        {
            var value = property.Compile()(target);
            // When TValue is a non-nullable value type, the value is never null, so defaultValue
            // is never returned.
            return value == null ? defaultValue : value;
        }

        /// <summary>
        /// 按属性名读取属性值，如 setting.GetPropertyValue("NumberLength2", 1)；没有该属性或值为 null 时返回 defaultValue
        /// </summary>
        public static TValue GetPropertyValue<T, TValue>(this T target, string propertyName, TValue defaultValue)
        {
            var value = typeof(T).GetProperty(propertyName)?.GetValue(target);
            // ChangeType lets an int property be read as long or as string. A property name that
            // is not found counts as a null value.
            return value == null ? defaultValue : (TValue)Convert.ChangeType(value, typeof(TValue));
        }

        /// <summary>
        /// 按表达式写入属性值，如 model.SetPropertyValue(p => p.IsStop, true)
        /// </summary>
        public static void SetPropertyValue<T, TValue>(this T target, Expression<Func<T, TValue>> property, TValue value)
        {
            // A lambda whose body needs a conversion arrives wrapped in a UnaryExpression, so it
            // is unwrapped first to reach the member.
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            // Only property access is accepted here, so a lambda that reads a field or calls a
            // method throws ArgumentException.
            if (body is not MemberExpression member || member.Member is not Reflection.PropertyInfo info)
                throw new ArgumentException("表达式必须是属性", nameof(property));
            info.SetValue(target, value);
        }
    }
}
