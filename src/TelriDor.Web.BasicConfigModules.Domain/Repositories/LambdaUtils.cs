/*
 * Builds LINQ expression trees from a member name known only at runtime, for sorting and equality
 * filters. The member must exist on T, or building the expression throws ArgumentException.
 */
using System;
using System.Linq.Expressions;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories
{
    public class LambdaUtils
    {
        /// <summary>
        /// 用排序字符串生成表达式
        /// </summary>
        /// <param name="propertyName"></param>
        public static Expression<Func<T, TKey>> GetOrderExpression<T, TKey>(string propertyName)
        {
            // Builds p => p.propertyName. The property's type must fit TKey; for example, an int
            // property with TKey of long makes Expression.Lambda throw.
            var parameter = Expression.Parameter(typeof(T), "p");
            return Expression.Lambda<Func<T, TKey>>(
              Expression.Property(parameter, propertyName), parameter
              );
        }

        /// <summary>
        /// 用于将属性比较成相等
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public static Expression<Func<T, bool>> CreateEqual<T>(string propertyName, object propertyValue)
        {
            var parameter = Expression.Parameter(typeof(T), "p");
            var memberExpression = Expression.PropertyOrField(parameter, propertyName);  //x =>x.UserCode 
            // The constant takes the runtime type of propertyValue. Expression.Equal throws
            // InvalidOperationException when that type differs from the member's type, for example
            // a long value compared with an int member.
            var rightExpression = Expression.Constant(propertyValue);   //x =>"0002"
            return Expression.Lambda<Func<T, bool>>(
                Expression.Equal(memberExpression, rightExpression),
                parameter
                );
        }
 

    }
}
