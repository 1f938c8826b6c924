/*
 * A fluent update builder over SqlSugar: each configuration call only records its expression and
 * returns the same instance, and Execute replays the records onto a new SqlSugar updateable and
 * runs the command. Entities given to the constructor are updated as a batch. Without them, the
 * update relies on SetColumns and Where expressions. Configuration calls may come in any order,
 * but Execute always applies the ignore, update, where-column, set and where lists in that fixed
 * order. The lists are never cleared, so a second Execute reapplies everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace JalviTec.ORM.SqlSugarExs
{
    internal class SqlSugarUpdateable<T> : IUpdateable<T> where T : class, new()
    {
        /// <summary>
        /// Null when the context-only constructor is used, which makes Execute take the entity-less
        /// update path.
        /// </summary>
        private IEnumerable<T> entitys;
        private readonly IORMContext dbContext;
        /// <summary>
        /// Taken from the context once, at construction, and reused by every Execute.
        /// </summary>
        private readonly SqlSugar.ISqlSugarClient sqlSugarClient;

        protected readonly IList<Expression<Func<T, object>>> handleColumns =
            new List<Expression<Func<T, object>>>();
        protected readonly IList<Expression<Func<T, object>>> ignoreColumns =
            new List<Expression<Func<T, object>>>();
        protected readonly IList<Expression<Func<T, object>>> whereColumns =
            new List<Expression<Func<T, object>>>();


        /// <summary>
        /// setColumns and setTColumns hold the two lambda shapes accepted by SqlSugar's SetColumns
        /// overloads: bool-returning and T-returning.
        /// </summary>
        protected readonly IList<Expression<Func<T, bool>>> setColumns =
            new List<Expression<Func<T, bool>>>();
        protected readonly IList<Expression<Func<T, T>>> setTColumns =
            new List<Expression<Func<T, T>>>();
        protected readonly IList<Expression<Func<T, bool>>> setWhereColumns =
            new List<Expression<Func<T, bool>>>();

        public SqlSugarUpdateable(IORMContext dbContext, IEnumerable<T> entitys)
        {
            this.entitys = entitys;
            this.dbContext = dbContext;

            this.sqlSugarClient = dbContext.Client();
        }


        public SqlSugarUpdateable(IORMContext dbContext)
        {
            this.dbContext = dbContext;

            this.sqlSugarClient = dbContext.Client();
        }


        public int Execute()
        {
            SqlSugar.IUpdateable<T> updateable;

            if (entitys != null)
            {
                updateable = sqlSugarClient.Updateable<T>(entitys);
            }
            else
            {
                updateable = sqlSugarClient.Updateable<T>();
            }

            
            // Expressions are applied in insertion order. Reassigning updateable keeps the chain
            // intact whatever instance SqlSugar returns.
            foreach (var colums in ignoreColumns)
            {
                updateable = updateable.IgnoreColumns(colums);
            }
            foreach (var colums in handleColumns)
            {
                updateable = updateable.UpdateColumns(colums);
            }
            foreach (var colums in whereColumns)
            {
                updateable = updateable.WhereColumns(colums);
            }
            
            foreach (var colums in setColumns)
            {
                updateable = updateable.SetColumns(colums);
            }
            
            foreach (var colums in setTColumns)
            {
                updateable = updateable.SetColumns(colums);
            }

            foreach (var colums in setWhereColumns)
            {
                updateable = updateable.Where(colums);
            }
            

            // Returns the affected row count from ExecuteCommand.
            var result = updateable.ExecuteCommand();
            return result;
        }
        public IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columnsExpression)
        {
            ignoreColumns.Add(columnsExpression);
            return this;
        }

        public IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columnsExpression)
        {
            handleColumns.Add(columnsExpression);
            return this;
        }

        /// <summary>
        /// When the flag is false, nothing is recorded, so conditional column lists can be chained
        /// inline.
        /// </summary>
        public IUpdateable<T> UpdateColumnsIF(bool isUpdateColumns, Expression<Func<T, object>> columnsExpression)
        {
            return isUpdateColumns ? UpdateColumns(columnsExpression) : this;
        }

        public IUpdateable<T> WhereColumns(Expression<Func<T, object>> keysExpression)
        {
            whereColumns.Add(keysExpression);
            return this;
        }
        public IUpdateable<T> SetColumns(Expression<Func<T, bool>> keysExpression)
        {
            setColumns.Add(keysExpression);
            return this;
        }
        public IUpdateable<T> SetColumns(Expression<Func<T, T>> keysExpression)
        {
            setTColumns.Add(keysExpression);
            return this;
        }
        /// <summary>
        /// Where conditions are stored apart from the WhereColumns keys, and Execute applies both.
        /// </summary>
        public IUpdateable<T> Where(Expression<Func<T, bool>> keysExpression)
        {
            setWhereColumns.Add(keysExpression);
            return this;
        }


    }
}
