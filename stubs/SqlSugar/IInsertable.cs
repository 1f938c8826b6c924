// Stand-in replacement for the SqlSugar library: an INSERT of one or more entities.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    public interface IInsertable<T>
    {
        IInsertable<T> InsertColumns(Expression<Func<T, object>> columns);
        IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columns);
        IInsertable<T> IgnoreColumns(bool ignoreNullColumn, bool isOffIdentity = false);
        int ExecuteCommand();
        int ExecuteReturnIdentity();
        long ExecuteReturnBigIdentity();
        bool ExecuteCommandIdentityIntoEntity();
    }
}
