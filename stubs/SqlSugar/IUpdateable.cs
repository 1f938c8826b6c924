// Stand-in replacement for the SqlSugar library: an UPDATE of entities, or of set columns under a condition.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    /// <summary>
    /// Declares only part of SqlSugar's IUpdateable; members such as ExecuteCommandAsync and AS are
    /// not declared here.
    /// </summary>
    public interface IUpdateable<T>
    {
        IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columns);
        IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columns);
        IUpdateable<T> WhereColumns(Expression<Func<T, object>> columns);
        IUpdateable<T> SetColumns(Expression<Func<T, bool>> column);
        IUpdateable<T> SetColumns(Expression<Func<T, T>> columns);
        IUpdateable<T> SetColumns(Expression<Func<T, object>> column, object value);
        IUpdateable<T> SetColumnsIF(bool isUpdate, Expression<Func<T, T>> columns);
        IUpdateable<T> Where(Expression<Func<T, bool>> expression);
        IUpdateable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
        IUpdateable<T> Where(string whereSql, object parameters = null);
        int ExecuteCommand();
        bool ExecuteCommandHasChange();
    }
}
