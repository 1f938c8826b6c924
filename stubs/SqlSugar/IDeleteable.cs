// Stand-in replacement for the SqlSugar library: a DELETE by condition, by keys or of given entities.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SqlSugar
{
    public interface IDeleteable<T>
    {
        IDeleteable<T> Where(Expression<Func<T, bool>> expression);
        IDeleteable<T> Where(string whereString, object parameters = null);
        IDeleteable<T> In<PkType>(params PkType[] primaryKeyValues);
        IDeleteable<T> WhereColumns(List<Dictionary<string, object>> columns);
        IDeleteable<T> AS(string tableName);
        int ExecuteCommand();
        bool ExecuteCommandHasChange();
    }
}
