/*
 * Support for building predicates from lambdas and plain objects, and for naming SQL parameters so
 * that repeated properties never clash.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace JalviTec.ORM.DapperExtensions
{
    /// <summary>
    /// 谓词用的反射帮助: 取表达式的属性, 登记参数
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// f => f.Name (值类型属性经过 Convert 装箱) 的成员
        /// </summary>
        public static MemberInfo GetProperty(LambdaExpression lambda)
        {
            Expression expr = lambda.Body;
            // A value-type property, as in f => f.Age, arrives wrapped in a Convert node, which is
            // stripped first.
            if (expr is UnaryExpression unary && (expr.NodeType == ExpressionType.Convert || expr.NodeType == ExpressionType.ConvertChecked))
            {
                expr = unary.Operand;
            }
            if (expr is MemberExpression member)
            {
                // For f => f.A.B this is B, the outermost member; method calls and constants throw
                // instead.
                return member.Member;
            }
            throw new ArgumentException("Expression is not a member access: " + lambda, nameof(lambda));
        }

        /// <summary>
        /// 谓词: IPredicate 原样返回; 其他对象的每个属性与 T 的同名属性相等, 以 AND 连接
        /// </summary>
        public static IPredicate GetPredicate<T>(object predicate) where T : class
        {
            if (predicate is IPredicate wherePredicate)
            {
                return wherePredicate;
            }
            var predicates = new List<IPredicate>();
            // predicate must not be null. new { Name = "x", Age = (int?)null } gives Name = "x"
            // AND Age IS NULL.
            foreach (var property in predicate.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                predicates.Add(new FieldPredicate<T> { PropertyName = property.Name, Operator = Operator.Eq, Value = property.GetValue(predicate) });
            }
            return new PredicateGroup { Operator = GroupOperator.And, Predicates = predicates };
        }

        /// <summary>
        /// 以属性名加序号登记参数(同一属性可登记多次), 返回带前缀的参数名
        /// </summary>
        public static string SetParameterName(SqlParameters parameters, string parameterName, object value, string parameterPrefix)
        {
            // The suffix is the count before adding: an empty set gives Name_0 and returns
            // "@Name_0", and the next call gives Name_1.
            var name = string.Format("{0}_{1}", parameterName, parameters.Count());
            parameters.Add(name, value);
            return parameterPrefix + name;
        }
    }
}
