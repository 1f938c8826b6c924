// Stand-in replacement for the SqlSugar library: entities split into those to insert and those to update.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    public interface IStorageable<T> where T : class, new()
    {
        IStorageable<T> WhereColumns(Expression<Func<T, object>> columns);
        StorageableResult<T> ToStorage();
    }
}
