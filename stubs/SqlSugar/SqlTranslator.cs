// Stand-in replacement for the SqlSugar library: turns the callers' lambda expressions into SQL
// Server SQL. Columns come from the entity mapping, every value becomes a parameter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    internal class SqlTranslator
    {
        private readonly SqlSugarProvider context;
        private readonly Func<object, string> addParameter;
        private readonly Dictionary<ParameterExpression, QueryTable> tables = new Dictionary<ParameterExpression, QueryTable>();

        /// <summary>The lambda's parameters stand for the query's tables, in order.</summary>
        internal SqlTranslator(SqlSugarProvider context, LambdaExpression lambda, IList<QueryTable> queryTables, Func<object, string> addParameter)
        {
            this.context = context;
            this.addParameter = addParameter;
            for (var i = 0; i < lambda.Parameters.Count && i < queryTables.Count; i++) tables[lambda.Parameters[i]] = queryTables[i];
        }

        /// <summary>A condition: a bare bool column becomes "column = 1", a value known before the query 1=1 or 1=0.</summary>
        internal string Predicate(Expression e)
        {
            e = StripConvert(e);
            if (e is LambdaExpression l) return Predicate(l.Body);
            if (!UsesParameter(e)) return Equals(Evaluate(e), true) ? "(1=1)" : "(1=0)";
            if (e is MemberExpression m && m.Expression is ParameterExpression) return "(" + Sql(e) + " = 1)";
            return Sql(e);
        }

        /// <summary>The columns of "p => p.A" or "p => new { p.A, p.B }".</summary>
        internal List<string> Columns(Expression e, bool withTable = true)
        {
            e = StripConvert(e);
            if (e is NewExpression n) return n.Arguments.SelectMany(a => Columns(a, withTable)).ToList();
            if (e is MemberInitExpression mi) return mi.Bindings.OfType<MemberAssignment>().SelectMany(b => Columns(b.Expression, withTable)).ToList();
            if (e is NewArrayExpression na) return na.Expressions.SelectMany(a => Columns(a, withTable)).ToList();
            if (!withTable && StripConvert(e) is MemberExpression m && m.Expression is ParameterExpression p) return new List<string> { Column(p, m.Member).DbColumnName };
            return new List<string> { Sql(e) };
        }

        /// <summary>A select list: "expr AS [Name]" for each member of a new object, else the single expression.</summary>
        internal string SelectList(Expression e)
        {
            e = StripConvert(e);
            if (e is MemberInitExpression mi)
                return string.Join(", ", mi.Bindings.OfType<MemberAssignment>().Select(b => Sql(b.Expression) + " AS [" + b.Member.Name + "]"));
            // A named class built through its constructor takes the constructor's parameter names.
            if (e is NewExpression n && n.Arguments.Count > 0)
                return string.Join(", ", n.Arguments.Select((a, i) => Sql(a) + " AS [" + (n.Members?[i].Name ?? n.Constructor.GetParameters()[i].Name) + "]"));
            if (e is ParameterExpression p) return tables.TryGetValue(p, out var t) ? "[" + t.Alias + "].*" : "*";
            if (e is MemberExpression m && m.Expression is ParameterExpression) return Sql(e) + " AS [" + m.Member.Name + "]";
            return Sql(e);
        }

        internal string Sql(Expression e)
        {
            if (e is LambdaExpression lambda) return Predicate(lambda.Body);
            if (!UsesParameter(e)) return Value(Evaluate(e));
            switch (e)
            {
                case BinaryExpression b: return Binary(b);
                case UnaryExpression u:
                    if (u.NodeType == ExpressionType.Not) return u.Operand.Type == typeof(bool) || u.Operand.Type == typeof(bool?) ? "NOT " + Predicate(u.Operand) : "~" + Sql(u.Operand);
                    if (u.NodeType == ExpressionType.Negate) return "-(" + Sql(u.Operand) + ")";
                    return Sql(u.Operand);
                case MemberExpression m: return Member(m);
                case MethodCallExpression c: return Call(c);
                case ConditionalExpression c when !UsesParameter(c.Test):
                    var branch = Equals(Evaluate(c.Test), true) ? c.IfTrue : c.IfFalse;
                    return c.Type == typeof(bool) ? Predicate(branch) : Sql(branch);
                case ConditionalExpression c:
                    return "(CASE WHEN " + Predicate(c.Test) + " THEN " + Sql(c.IfTrue) + " ELSE " + Sql(c.IfFalse) + " END)";
                case ParameterExpression p when tables.TryGetValue(p, out var t): return "[" + t.Alias + "].*";
            }
            throw new NotSupportedException("SqlSugar stand-in: expression not supported: " + e);
        }

        private string Binary(BinaryExpression b)
        {
            switch (b.NodeType)
            {
                case ExpressionType.AndAlso: return "(" + Predicate(b.Left) + " AND " + Predicate(b.Right) + ")";
                case ExpressionType.OrElse: return "(" + Predicate(b.Left) + " OR " + Predicate(b.Right) + ")";
                case ExpressionType.Coalesce: return "ISNULL(" + Sql(b.Left) + ", " + Sql(b.Right) + ")";
                case ExpressionType.Equal:
                case ExpressionType.NotEqual:
                    var isEqual = b.NodeType == ExpressionType.Equal;
                    var flagSide = IsBoolConstant(b.Right) ? b.Left : IsBoolConstant(b.Left) ? b.Right : null;
                    // "condition == false" on a condition (not a bit column) becomes NOT condition.
                    if (flagSide != null && !(StripConvert(flagSide) is MemberExpression column && column.Expression is ParameterExpression))
                        return Equals(Evaluate(flagSide == b.Left ? b.Right : b.Left), isEqual) ? Predicate(flagSide) : "NOT " + Predicate(flagSide);
                    var columnSide = IsNull(b.Right) ? b.Left : IsNull(b.Left) ? b.Right : null;
                    if (columnSide != null) return "(" + Sql(columnSide) + (isEqual ? " IS NULL)" : " IS NOT NULL)");
                    return "(" + Sql(b.Left) + (isEqual ? " = " : " <> ") + Sql(b.Right) + ")";
            }
            var op = b.NodeType switch
            {
                ExpressionType.GreaterThan => ">", ExpressionType.GreaterThanOrEqual => ">=",
                ExpressionType.LessThan => "<", ExpressionType.LessThanOrEqual => "<=",
                ExpressionType.Add or ExpressionType.AddChecked => "+", ExpressionType.Subtract or ExpressionType.SubtractChecked => "-",
                ExpressionType.Multiply or ExpressionType.MultiplyChecked => "*", ExpressionType.Divide => "/", ExpressionType.Modulo => "%",
                ExpressionType.And => "&", ExpressionType.Or => "|",
                _ => throw new NotSupportedException("SqlSugar stand-in: operator not supported: " + b.NodeType)
            };
            return "(" + Sql(b.Left) + " " + op + " " + Sql(b.Right) + ")";
        }

        private string Member(MemberExpression m)
        {
            if (m.Expression is ParameterExpression p) return ColumnSql(p, m.Member);
            var owner = m.Expression;
            if (m.Member.Name == "Value" && Nullable.GetUnderlyingType(owner.Type) != null) return Sql(owner);
            if (m.Member.Name == "HasValue" && Nullable.GetUnderlyingType(owner.Type) != null) return "(" + Sql(owner) + " IS NOT NULL)";
            if (m.Member.Name == "Length" && owner.Type == typeof(string)) return "LEN(" + Sql(owner) + ")";
            if (m.Member.Name == "Date" && (owner.Type == typeof(DateTime) || owner.Type == typeof(DateTime?))) return "CAST(" + Sql(owner) + " AS DATE)";
            throw new NotSupportedException("SqlSugar stand-in: member not supported: " + m);
        }

        private string Call(MethodCallExpression c)
        {
            var name = c.Method.Name;
            var args = c.Arguments;
            // Every SqlFunc method becomes a LIKE here, chosen by its name: a prefix match for
            // StartsWith, a suffix match for EndsWith, otherwise a substring match. SqlSugar's
            // SqlFunc has many other methods, such as SqlFunc.IsNullOrEmpty, and it turns each of
            // them into its own SQL.
            if (c.Method.DeclaringType == typeof(SqlFunc) || c.Object?.Type == typeof(string) && (name == "Contains" || name == "StartsWith" || name == "EndsWith"))
            {
                var target = c.Object ?? args[0];
                var value = c.Object != null ? args[0] : args[1];
                var like = name == "StartsWith" ? "{0} + '%'" : name == "EndsWith" ? "'%' + {0}" : "'%' + {0} + '%'";
                return "(" + Sql(target) + " LIKE " + string.Format(like, Sql(value)) + ")";
            }
            if (name == "Contains" && (c.Object != null ? args.Count == 1 : args.Count == 2))
            {
                var list = SpanSource(c.Object ?? args[0]);
                var item = c.Object != null ? args[0] : args[1];
                if (!UsesParameter(list))
                {
                    var values = ((IEnumerable)Evaluate(list) ?? new object[0]).Cast<object>().ToList();
                    return values.Count == 0 ? "(1=0)" : "(" + Sql(item) + " IN (" + string.Join(",", values.Select(Value)) + "))";
                }
            }
            switch (name)
            {
                case "ToString" when args.Count == 0: return "CAST(" + Sql(c.Object) + " AS NVARCHAR(MAX))";
                case "ToString" when args.Count == 1 && args[0].Type == typeof(string): return "FORMAT(" + Sql(c.Object) + ", " + Sql(args[0]) + ")";
                case "Trim" when args.Count == 0: return "LTRIM(RTRIM(" + Sql(c.Object) + "))";
                case "ToUpper": return "UPPER(" + Sql(c.Object) + ")";
                case "ToLower": return "LOWER(" + Sql(c.Object) + ")";
                case "Equals" when c.Object != null: return "(" + Sql(c.Object) + " = " + Sql(args[0]) + ")";
                case "IsNullOrEmpty": return "(" + Sql(args[0]) + " IS NULL OR " + Sql(args[0]) + " = '')";
                case "IsNullOrWhiteSpace": return "(" + Sql(args[0]) + " IS NULL OR LTRIM(RTRIM(" + Sql(args[0]) + ")) = '')";
            }
            if (c.Method.DeclaringType == typeof(Convert) && args.Count == 1)
            {
                var sqlType = c.Type == typeof(string) ? "NVARCHAR(MAX)" : c.Type == typeof(int) ? "INT" : c.Type == typeof(long) ? "BIGINT"
                    : c.Type == typeof(decimal) ? "DECIMAL(28,10)" : c.Type == typeof(DateTime) ? "DATETIME" : c.Type == typeof(bool) ? "BIT" : c.Type == typeof(double) ? "FLOAT" : null;
                if (sqlType != null) return "CAST(" + Sql(args[0]) + " AS " + sqlType + ")";
            }
            throw new NotSupportedException("SqlSugar stand-in: method not supported in a query: " + c.Method);
        }

        private string ColumnSql(ParameterExpression p, MemberInfo member)
        {
            var table = tables.TryGetValue(p, out var t) ? t : null;
            var name = Column(p, member)?.DbColumnName ?? member.Name;
            return table?.Alias == null ? "[" + name + "]" : "[" + table.Alias + "].[" + name + "]";
        }

        private EntityColumnInfo Column(ParameterExpression p, MemberInfo member)
        {
            var type = tables.TryGetValue(p, out var t) ? t.EntityType : p.Type;
            return context.EntityMaintenance.GetEntityInfo(type).Columns.FirstOrDefault(c => c.PropertyName == member.Name)
                ?? new EntityColumnInfo { PropertyName = member.Name, DbColumnName = member.Name };
        }

        private string Value(object value) => value == null ? "NULL" : addParameter(value is bool flag ? (flag ? 1 : 0) : value);

        private static bool IsBoolConstant(Expression e) => (e.Type == typeof(bool) || e.Type == typeof(bool?)) && !UsesParameter(e) && Evaluate(e) is bool;

        private bool IsNull(Expression e) => !UsesParameter(e) && Evaluate(e) == null;

        /// <summary>The array behind an implicit conversion to a span, as newer compilers write "array.Contains(x)".</summary>
        private static Expression SpanSource(Expression e)
        {
            if (e is MethodCallExpression m && (m.Method.Name == "op_Implicit" || m.Method.Name == "AsSpan") && m.Arguments.Count == 1) return m.Arguments[0];
            if (e is UnaryExpression u && u.Method?.Name == "op_Implicit") return u.Operand;
            return e;
        }

        private static Expression StripConvert(Expression e)
        {
            while (e is UnaryExpression u && (u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.ConvertChecked || u.NodeType == ExpressionType.Quote)) e = u.Operand;
            return e;
        }

        internal static object Evaluate(Expression e)
        {
            if (e is ConstantExpression constant) return constant.Value;
            return Expression.Lambda<Func<object>>(Expression.Convert(e, typeof(object))).Compile().Invoke();
        }

        internal static bool UsesParameter(Expression e)
        {
            var finder = new ParameterFinder();
            finder.Visit(e);
            return finder.Found;
        }

        /// <summary>Finds a parameter of the outer lambda; those of lambdas inside (list.Select(s => ...)) don't count.</summary>
        private class ParameterFinder : ExpressionVisitor
        {
            private readonly HashSet<ParameterExpression> bound = new HashSet<ParameterExpression>();
            internal bool Found;

            protected override Expression VisitParameter(ParameterExpression node)
            {
                if (!bound.Contains(node)) Found = true;
                return node;
            }

            protected override Expression VisitLambda<T>(Expression<T> node)
            {
                foreach (var p in node.Parameters) bound.Add(p);
                Visit(node.Body);
                foreach (var p in node.Parameters) bound.Remove(p);
                return node;
            }
        }
    }
}
