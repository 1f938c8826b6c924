/*
 * Turns a boolean lambda over an entity into the text of a SQL Server WHERE condition. Every Visit
 * override pushes SQL fragments onto one shared stack in reverse reading order, and Condition()
 * joins the stack from top to bottom and clears it. Entity members become bracketed column names,
 * renamed by ColumnMapperAttribute where set. Captured variables and static members are evaluated
 * and written as literals. Contains, StartsWith, EndsWith and Equals calls become IN, LIKE or =
 * clauses: their handlers visit two sub-expressions, pop the two fragments and push the combined
 * clause. ConditionVisitorExtension maps expression node types to SQL operators.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using ExpressionVisitor = System.Linq.Expressions.ExpressionVisitor;

namespace JalviTec.ORM.ContextExtensions.Common
{
    /// <summary>
    /// 将lambda表达式转换为sql where语句的解析器
    /// </summary>
    internal class ConditionVisitor : ExpressionVisitor
    {
        /// <summary>
        /// Fragments are pushed last part first; enumerating a Stack starts at the most recent
        /// push, which restores reading order.
        /// </summary>
        private Stack<string> _stringStack = new Stack<string>();

        /// <summary>
        /// 表达式转换sql后的返回值
        /// </summary>
        /// <returns>sql where条件字符串</returns>
        internal string Condition()
        {
            var query = string.Concat(_stringStack.ToArray());
            // Clearing makes each call return only what was visited since the previous call, so
            // one visitor can build several conditions.
            _stringStack.Clear();
            return query;
        }

        /// <summary>
        /// 判断以及逻辑（and or 判断）
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected override Expression VisitBinary(BinaryExpression node)
        {
            // Pushes in reverse: closing paren, right side, operator, left side, opening paren, so
            // t => t.Age > 18 reads " ([Age] > 18)". The right side goes first so its result can
            // be checked before the operator is chosen.
            _stringStack.Push(")");
            Visit(node.Right);
            var sqlOperator = node.NodeType.ToSqlOperator();
            // A bare NULL on top can only come from a null value, because strings are quoted, so
            // == null and != null become IS and IS NOT, e.g. " ([Name] IS NULL)".
            if (_stringStack.Peek() == "NULL")
            {
                sqlOperator = node.NodeType == ExpressionType.Equal ? "IS" : node.NodeType == ExpressionType.NotEqual ? "IS NOT" : sqlOperator;
            }
            _stringStack.Push(" " + sqlOperator + " ");
            // A bool column compared explicitly is written as plain "[col]"; visiting it would add
            // "= 1", so t.IsActive == false correctly reads " ([IsActive] = 0)".
            if ((node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual) && node.Left is MemberExpression leftMember && leftMember.Type.Equals(typeof(bool)))
            {
                _stringStack.Push("[" + GetPropertyColumnName(leftMember) + "]");
            }
            else
            {
                Visit(node.Left);
            }
            _stringStack.Push(" (");

            return node;
        }

        /// <summary>
        /// 解析到成员变量调
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected override Expression VisitMember(MemberExpression node)
        {
            var columnName = GetPropertyColumnName(node);

            // A bool column used alone as a condition, as in t => t.IsActive, becomes "[IsActive]
            // = 1".
            if (node.Type.Equals(typeof(bool)) && !IsValueMember(node))
            {
                _stringStack.Push("[" + columnName + "] = 1");
            }
            else
            {
                if (IsArrayOrListOrEnumerable(node.Type))
                {
                    // A collection is evaluated now by compiling the member access, and its items
                    // are inlined as a comma-separated literal list for IN.
                    var constantValue = Expression.Lambda(node).Compile().DynamicInvoke();
                    if (constantValue != null)
                    {
                        if (constantValue is IEnumerable listObj)
                        {
                            StringBuilder subQuery = new StringBuilder();
                            foreach (var item in listObj)
                            {
                                if (item.GetType().Equals(typeof(string)) || item.GetType().Equals(typeof(DateTime)) || item.GetType().Equals(typeof(char)))
                                {
                                    // Strings, dates and chars are single-quoted with embedded
                                    // quotes doubled, e.g. a'b becomes 'a''b'.
                                    subQuery.Append($",'{item.ToString().Replace("'", "''")}'");
                                }
                                else if (IsNumericValue(item))
                                {
                                    // Numbers use the invariant culture, so 1.5m is written 1.5
                                    // whatever the thread culture.
                                    var number = Convert.ChangeType(item, Type.GetTypeCode(item.GetType()), CultureInfo.InvariantCulture);
                                    subQuery.Append($",{Convert.ToString(number, CultureInfo.InvariantCulture)}");
                                }
                                else
                                {
                                    subQuery.Append($",'{item.ToString().Replace("'", "''")}'");
                                }
                            }
                            // Substring(1) drops the leading comma, so [1,2] gives "1,2"; an empty
                            // collection leaves an empty builder, and Substring(1) then throws.
                            _stringStack.Push(subQuery.ToString().Substring(1));
                        }
                        else
                        {
                            throw new Exception("Lambda表达式不支持的类型");
                        }
                    }
                    else
                    {
                        throw new Exception("Lambda表达式传入值为NULL");
                    }
                }
                else if (IsValueMember(node))
                {
                    // A captured variable or static member is evaluated and written by
                    // VisitConstant, so a local holding "x" becomes 'x' in the SQL.
                    Visit(Expression.Constant(Expression.Lambda(node).Compile().DynamicInvoke(), node.Type));
                }
                else
                {
                    // Otherwise the member is a column reached from the lambda parameter.
                    _stringStack.Push("[" + columnName + "]");
                }
            }
            return node;
        }

        /// <summary>
        /// 解析到非操作如（!）
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected override Expression VisitUnary(UnaryExpression node)
        {
            //解析到非操作如（!）,且对象是比较左侧是，则直接认为是布尔值。
            if (node.Operand is MemberExpression exp && exp != null && !IsValueMember(exp))
            {
                // Reached for !t.Flag and for conversions wrapping an entity member, such as
                // (object)t.Id.
                var columnName = GetPropertyColumnName(exp);

                if (node.Type.Equals(typeof(bool)))
                {
                    // !t.IsActive becomes "[IsActive] = 0".
                    _stringStack.Push("[" + columnName + "] = 0");
                }
                else
                {
                    _stringStack.Push("[" + columnName + "]");
                }
            }
            else if (node.Operand is MethodCallExpression exp1 && exp1 != null)
            {
                // For !ids.Contains(t.Id) the item (last argument) is pushed first and the
                // collection's list second, so the pops below take the list, then the column:
                // "[Id] not in (1,2)".
                Visit(exp1.Arguments[exp1.Arguments.Count - 1]);
                Visit(GetContainsSource(exp1));

                string value = _stringStack.Pop();
                string column = _stringStack.Pop();

                if (exp1.Method.Name == "Contains")
                {
                    _stringStack.Push($"{column} not in ({value})");
                }
                else
                {
                    throw new NotSupportedException(exp1.NodeType + "不支持");
                }
            }
            else if (node.NodeType == ExpressionType.Convert)
            {
                // Other conversions, such as a captured value cast to a nullable type, are
                // unwrapped and the operand is visited.
                Visit(node.Operand);
            }

            return node;
        }

        /// <summary>
        /// 解析对象常量
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected override Expression VisitConstant(ConstantExpression node)
        {
            // null becomes bare NULL, which VisitBinary looks for to switch to IS / IS NOT.
            if (node.Value == null)
            {
                _stringStack.Push("NULL");
                return node;
            }
            var type = node.Value.GetType();
            if (type.Equals(typeof(string)) || type.Equals(typeof(DateTime)) || type.Equals(typeof(char)))
            {
                // String, DateTime and char values are quoted with inner single quotes doubled; a
                // DateTime appears as its ToString() text.
                _stringStack.Push("'" + node.Value?.ToString()?.Replace("'", "''") + "'");
            }
            else if (node.Value is bool boolValue)
            {
                // bool literals are written as the bit values 1 and 0.
                _stringStack.Push(boolValue ? "1" : "0");
            }
            else
            {
                // Other values, such as numbers, use the ConstantExpression's own text.
                _stringStack.Push(node.ToString());
            }
            return node;
        }

        /// <summary>
        /// 处理方法调用（如CompareTo、Contains、ToUpper等）
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            // The collection is either the instance target, as in list.Contains(x), or the first
            // argument of a two-argument static call; the argument-count check admits only these
            // two shapes.
            var listExpression = GetContainsSource(node);
            if (node.Method.Name == "Contains" && listExpression != null && IsArrayOrListOrEnumerable(listExpression.Type) && node.Arguments.Count == (node.Object == null ? 2 : 1))
            {
                // The searched item is the last argument in both shapes; visiting it before the
                // collection leaves the list on top for the first Pop.
                Visit(node.Arguments[node.Arguments.Count - 1]);
                Visit(listExpression);

                string value = _stringStack.Pop();
                string column = _stringStack.Pop();

                if (node.Method.Name == "Contains")
                {
                    // Example: ids = [1,2] with t => ids.Contains(t.Id) gives "[Id] in (1,2)".
                    _stringStack.Push($"{column} in ({value})");
                }
                else
                {
                    throw new NotSupportedException(node.NodeType + "不支持");
                }
            }
            else
            {
                // String methods: the target, normally the column, is visited first and the
                // argument second, so the value pops before the column.
                Visit(node.Object);
                Visit(node.Arguments[0]);

                string value = _stringStack.Pop();
                string column = _stringStack.Pop();

                switch (node.Method.Name)
                {
                    case "StartsWith":
                        // The argument arrives quoted from VisitConstant and EscapeLikePattern
                        // drops the quotes, so t.Name.StartsWith("ab") gives "[Name] LIKE N'ab%'".
                        _stringStack.Push($"{column} LIKE N'{EscapeLikePattern(value)}%'");
                        break;
                    case "EndsWith":
                        _stringStack.Push($"{column} LIKE N'%{EscapeLikePattern(value)}'");
                        break;
                    case "Contains":
                        _stringStack.Push($"{column} LIKE N'%{EscapeLikePattern(value)}%'");
                        break;
                    case "Equals":
                        // Unlike the LIKE forms, the value keeps its quoting, so
                        // t.Code.Equals("A") gives "[Code]='A'".
                        _stringStack.Push($"{column}={value}");
                        break;
                    default:
                        throw new NotSupportedException(node.NodeType + "不支持");
                }
            }

            return node;
        }

        /// <summary>
        /// 获取属性对应的成员真实名称
        /// </summary>
        /// <param name="memberExpression">表达式</param>
        /// <returns>真实名称</returns>
        private static string GetPropertyColumnName(MemberExpression memberExpression)
        {
            // A ColumnName on the attribute replaces the property name unless it is blank.
            var mapAttribute = memberExpression.Member.GetCustomAttribute<ColumnMapperAttribute>();

            var columnName = memberExpression.Member.Name;

            if (mapAttribute != null && !string.IsNullOrWhiteSpace(mapAttribute.ColumnName))
            {
                columnName = mapAttribute.ColumnName;
            }

            return columnName;
        }

        /// <summary>
        /// 成员是否为外部变量或静态成员（而非实体列）
        /// </summary>
        /// <param name="memberExpression">表达式</param>
        /// <returns></returns>
        private static bool IsValueMember(MemberExpression memberExpression)
        {
            // Walks a member chain such as a.b.c down to its root: null means a static member, a
            // ConstantExpression means a captured closure, and a lambda parameter means an entity
            // column.
            Expression current = memberExpression;
            while (current is MemberExpression member)
            {
                current = member.Expression;
            }
            return current == null || current is ConstantExpression;
        }

        /// <summary>
        /// Contains的集合：实例方法取调用对象，静态扩展方法取第一个参数（数组转为Span的隐式转换取其数组）
        /// </summary>
        /// <param name="node">表达式</param>
        /// <returns></returns>
        private static Expression GetContainsSource(MethodCallExpression node)
        {
            var source = node.Object == null && node.Arguments.Count == 2 ? node.Arguments[0] : node.Object;
            // An array passed where a span is expected appears as an op_Implicit call; unwrapping
            // it lets the array itself be evaluated as the list.
            if (source is MethodCallExpression conversion && conversion.Method.Name == "op_Implicit" && conversion.Arguments.Count == 1)
            {
                source = conversion.Arguments[0];
            }
            return source;
        }

        /// <summary>
        /// 将值转换为LIKE匹配中的字面文本
        /// </summary>
        /// <param name="value">值</param>
        /// <returns></returns>
        private static string EscapeLikePattern(string value)
        {
            // Every single quote is removed, which also strips the quotes VisitConstant added. '['
            // is escaped first so the brackets added for % and _ are not escaped again, e.g. 5%_a
            // becomes 5[%][_]a.
            return value.Replace("'", "").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
        }

        /// <summary>
        /// 是否为数值类型
        /// </summary>
        /// <param name="value">值</param>
        /// <returns></returns>
        private static bool IsNumericValue(object value)
        {
            // Decides which IN-list items are written unquoted.
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 是否为数组或者集合
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns></returns>
        private static bool IsArrayOrListOrEnumerable(Type type)
        {
            //数组检查
            if (type.IsArray) return true;

            //检查是否为泛型集合（如 List, HashSet）
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return true;

            //显式排除 string 类型
            if (typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(string)) return true;

            // string implements IEnumerable but is excluded above, so t.Name.Contains("x") is read
            // as LIKE rather than IN.
            return false;
        }
    }

    /// <summary>
    /// 将lamnda表达式操作符转换为sql操作符
    /// </summary>
    internal static class ConditionVisitorExtension
    {
        /// <summary>
        /// 转为sql操作符
        /// </summary>
        /// <param name="type">表达式类型</param>
        /// <returns></returns>
        internal static string ToSqlOperator(this ExpressionType type)
        {
            // Bitwise & and | map to AND and OR just like && and ||. Arithmetic and all other node
            // types throw, so t => t.A + 1 > 2 is rejected.
            switch (type)
            {
                case ExpressionType.AndAlso:
                case ExpressionType.And:
                    return "AND";
                case ExpressionType.OrElse:
                case ExpressionType.Or:
                    return "OR";
                case ExpressionType.Not:
                    return "Not";
                case ExpressionType.NotEqual:
                    return "<>";
                case ExpressionType.GreaterThan:
                    return ">";
                case ExpressionType.GreaterThanOrEqual:
                    return ">=";
                case ExpressionType.LessThan:
                    return "<";
                case ExpressionType.LessThanOrEqual:
                    return "<=";
                case ExpressionType.Equal:
                    return "=";
                default:
                    throw new Exception("不支持该方法");
            }
        }
    }
}
