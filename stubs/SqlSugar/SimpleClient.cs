// Stand-in replacement for the SqlSugar library: a repository base over one entity type.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SqlSugar
{
    public class SimpleClient<T> where T : class, new()
    {
        public SimpleClient(ISqlSugarClient context) { Context = context; }

        public ISqlSugarClient Context { get; set; }

        public IInsertable<T> AsInsertable(T insertObj) => Context.Insertable(insertObj);
        public IUpdateable<T> AsUpdateable(T updateObj) => Context.Updateable(updateObj);
        public List<T> GetList() => Context.Queryable<T>().ToList();
        public List<T> GetList(Expression<Func<T, bool>> whereExpression) => Context.Queryable<T>().Where(whereExpression).ToList();
        public T GetFirst(Expression<Func<T, bool>> whereExpression) => Context.Queryable<T>().First(whereExpression);
        public bool IsAny(Expression<Func<T, bool>> whereExpression) => Context.Queryable<T>().Any(whereExpression);
        public bool Delete(Expression<Func<T, bool>> whereExpression) => Context.Deleteable<T>().Where(whereExpression).ExecuteCommandHasChange();
    }
}
