/*
 * Builds SQL text fragments for an entity type T by reflecting over its public properties: INSERT
 * column and parameter lists, an UPDATE SET list, key-based or lambda-based WHERE text, and the
 * bracketed table name. Column names come from ColumnMapperAttribute.ColumnName when it is set,
 * otherwise from the property name, while the reflected fragments always name parameters
 * @PropertyName, so values must be bound by property name. A non-empty handle list narrows the
 * properties, an ignore list removes names, and attribute flags drop ignored and identity columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;


namespace JalviTec.ORM.ContextExtensions.Common
{
    internal class ExtenseableCommon<T> where T:class
    {
        internal string GetInsertColumns(HandleColumns<T> handleColumns, HandleColumns<T> ignoreColumns)
        {
            var sbColumnList = new StringBuilder();
            var sbParameterList = new StringBuilder();
            var allProperties =  typeof(T).GetProperties();
            var seperator = "";
            // An empty handle list means all properties. Matching is by property name, not by
            // mapped column name.
            if (handleColumns.Columns.Count > 0)
            {
                allProperties = allProperties.Where(a => handleColumns.Columns.Contains(a.Name)).ToArray();
            }
           // Ignore names are removed after the handle filter, so they win when a name is in both
           // lists.
           allProperties = allProperties.Where(a => !ignoreColumns.Columns.Contains(a.Name)).ToArray();

            sbColumnList.Append("(");
            sbParameterList.Append("(");
            foreach (var property in allProperties)
            {
                var customAttribute = property.GetCustomAttribute<ColumnMapperAttribute>();

                var columnName = property.Name;

                if (customAttribute != null)
                {
                    // A skipped property does not change the separator, so no stray comma appears,
                    // and the column and parameter lists stay aligned position by position.
                    if (customAttribute.IsIgnored || customAttribute.IsIdentity)
                        continue;
                    if (!string.IsNullOrWhiteSpace(customAttribute.ColumnName))
                    {
                        columnName = customAttribute.ColumnName;

                    }
                }
                sbColumnList.Append((seperator + columnName));
                sbParameterList.Append(seperator + "@" + property.Name);
                seperator = " , ";
            }
            sbColumnList.Append(")");
            sbParameterList.Append(")");

            return sbColumnList.ToString() + " values " +  
                   sbParameterList.ToString();
        }


        internal string GetUpdateColumns(HandleColumns<T> handleColumns, HandleColumns<T> ignoreColumns, IEnumerable<string> keys)
        {
            var sbColumnList = new StringBuilder();
            var allProperties = typeof(T).GetProperties();
            var seperator = "";
            if (handleColumns.Columns.Count > 0)
            {
                allProperties = allProperties.Where(a => handleColumns.Columns.Contains(a.Name)).ToArray();
            }
            // A key is dropped here even if it is also listed in the handle columns.
            allProperties = allProperties.Where(a => !ignoreColumns.Columns.Contains(a.Name) && !keys.Contains(a.Name)).ToArray();


            foreach (var property in allProperties)
            {
                var customAttribute = property.GetCustomAttribute<ColumnMapperAttribute>();

                var columnName = property.Name;

                if (customAttribute != null)
                {
                    if (customAttribute.IsIgnored ||
                        customAttribute.IsIdentity)
                        continue;
                    if (!string.IsNullOrWhiteSpace(customAttribute.ColumnName))
                    {
                        columnName = customAttribute.ColumnName;

                    }
                }

                sbColumnList.Append(
                    seperator + columnName + " = @" + property.Name + " ");

                seperator = " , ";
            }


            return sbColumnList.ToString();
        }

        internal  string GetWhereClause(IEnumerable<string> keys)
        {
            var sbWhereLst = new StringBuilder();
            var allProperties = typeof(T).GetProperties().Where(a => keys.Contains(a.Name)).ToArray();
            var sep = "";
            foreach (var property in allProperties)
            {
                var customAttribute = property.GetCustomAttribute<ColumnMapperAttribute>();

                var columnName = property.Name;
                if (customAttribute != null)
                {
                    if (customAttribute.IsIgnored)
                        continue;
                    if (!string.IsNullOrWhiteSpace(customAttribute.ColumnName))
                    {
                        columnName = customAttribute.ColumnName;
                    }
                }


                sbWhereLst.Append(
                    sep + columnName + " = @" + property.Name + " ");

                sep = " AND ";
            }
            return sbWhereLst.ToString();
        }
        /// <summary>
        /// Translates each predicate through LambdaInterpreter and joins the results with AND after
        /// a leading " WHERE ". An empty list yields an empty string, so the result can be appended
        /// unconditionally.
        /// </summary>
        internal string GetWhereClause(List<Expression<Func<T, bool>>> expressions)
        {
            var sbWhereLst = new StringBuilder();
            if (expressions.Count > 0)
            {
                sbWhereLst.Append(" WHERE ");
                for (var i = 0; i < expressions.Count; i++)
                {
                    if (i > 0)
                    {
                        sbWhereLst.Append(" AND ");
                    }

                    var item = expressions[i];
                    sbWhereLst.Append(LambdaInterpreter.GetWhereByLambda(item));
                }
            }

            return sbWhereLst.ToString();
        }
        /// <summary>
        /// A selector like a =&gt; new { a.Name, a.Age } gives [Name, Age], and a =&gt; a.Name
        /// gives [Name]. Any other body shape throws ArgumentException.
        /// </summary>
        internal IList<string> GetPropertyNames(Expression<Func<T, object>> expression)
        {
            if (expression.Body is NewExpression exp)
            {
                return exp.Members.Select(m => m.Name).ToList();
            }
            var body = expression.Body as MemberExpression;
            if (body != null)
            {
                return new List<string> { body.Member.Name };
            }

            throw new ArgumentException("无法解析Lamda表达式");
        }


        /// <summary>
        /// Reads TableMapperAttribute, including inherited ones, strips existing brackets and
        /// re-wraps the name, so "dbo.Users" and "[dbo.Users]" both become "[dbo.Users]". Throws
        /// when the attribute or its TableName is missing.
        /// </summary>
        internal string GetTableName()
        {
            string tableName = (typeof(T).GetCustomAttributes(typeof(TableMapperAttribute),true).FirstOrDefault() as TableMapperAttribute)?.TableName;
            if (tableName == null)
            {
                throw new Exception("类：" + typeof(T).Name + " 未指定表名称");
            }

            return "[" + tableName.Replace("[", "").Replace("]", "") + "]";
        }
    }
}
