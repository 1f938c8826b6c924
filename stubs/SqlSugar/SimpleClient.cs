// Stand-in replacement for SqlSugar (see SqlSugar.csproj): the generic repository over one entity type,
// only the members its callers use, each handed to the client's queryable/insertable/updateable chains.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SqlSugar
{
    public class SimpleClient<T> where T : class, new()
    {
        public SimpleClient(ISqlSugarClient context)
        {
            Context = context;
        }

        public ISqlSugarClient Context { get; set; }

        public ISugarQueryable<T> AsQueryable()
        {
            return Context.Queryable<T>();
        }

        public IInsertable<T> AsInsertable(T insertObj)
        {
            return Context.Insertable(insertObj);
        }

        public IUpdateable<T> AsUpdateable(T updateObj)
        {
            return Context.Updateable(updateObj);
        }

        public T GetFirst(Expression<Func<T, bool>> whereExpression)
        {
            return Context.Queryable<T>().First(whereExpression);
        }

        public bool IsAny(Expression<Func<T, bool>> whereExpression)
        {
            return Context.Queryable<T>().Any(whereExpression);
        }

        public bool Delete(Expression<Func<T, bool>> whereExpression)
        {
            return Context.Deleteable<T>().Where(whereExpression).ExecuteCommand() > 0;
        }

        public List<T> GetList()
        {
            return Context.Queryable<T>().ToList();
        }

        public List<T> GetList(Expression<Func<T, bool>> whereExpression)
        {
            return Context.Queryable<T>().Where(whereExpression).ToList();
        }
    }
}
