/*
 * Turns a property lambda into the lowercased member name that validation results bind to, so x =>
 * x.UserCode gives "usercode".
 */
using System;
using System.Linq.Expressions;

namespace TelriDor.Web.Core.Billings.Validation
{
    /// <summary>
    /// 实体属性名：校验结果绑定到表格、表头的字段名（小写，如 usercode、eid）
    /// </summary>
    public static class EntityPropertyName<T>
    {
        public static string Field<TProperty>(Expression<Func<T, TProperty>> property)
        {
            // When TProperty differs from the property's own type, such as object, the member sits
            // inside a conversion node, which is peeled off first.
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return ((MemberExpression)body).Member.Name.ToLower();
        }
    }
}
