/*
 * Fetches the first row matching an expression through DbManger and returns it either as the
 * entity type or mapped to a second type.
 */
using System;
using System.Linq.Expressions;

using Ac.Model;

using Ac.IBusiness.BasicSet.BaseInfo;

namespace Ac.Business.BasicSet.BaseInfo
{
    public class BasicService : IBasicService
    {
        public T GetFirst<T>(Expression<Func<T, bool>> expression) where T : class, new()
        {
            return DbManger.GetFirst(expression);
        }

        /// <summary>
        /// The expression filters T1 rows; T2 is only the type the fetched row is mapped into.
        /// </summary>
        public T2 GetFirst<T1, T2>(Expression<Func<T1, bool>> expression) where T1 : class, new()
        {
            var db = DbManger.GetFirst(expression);

            return db.Mapping<T2>();
        }
    }
}
