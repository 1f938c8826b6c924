/*
 * Collects property names picked by lambda selectors into the public Columns list, which the
 * statement builders use to narrow or exclude columns. Each GetColumns call appends, so names
 * accumulate and duplicates are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;


namespace JalviTec.ORM.ContextExtensions.Common
{
    internal class HandleColumns<T> where T:class
    {


        public void GetColumns(Expression<Func<T, object>> propertyExpression)
        {

            var columnNames = GetPropertyNames(propertyExpression);
            this.Columns.AddRange(columnNames);
        
        }


      
            private List<string> GetPropertyNames(Expression<Func<T, object>> expression)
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

            throw new ArgumentException("Update更新错误：无法解析Lamda表达式");
        }

        /// <summary>
        /// Starts empty, which the builders treat as no restriction.
        /// </summary>
        public readonly List<string> Columns = new List<string>();
        
    }
}
