/*
 * Generic repository contract for any IEntity type, extending ITransientDependency. It covers
 * queries, single-row lookups, insert, update, delete, counts, stop and start, and custom column
 * values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;

namespace TelriDor.Web.BasicConfigModules.Domain.IRepositories
{
    public interface IRepository<TEntity> : ITransientDependency where TEntity : IEntity
    {

        IQueryable<TEntity> GetAll();

        List<TEntity> GetAllList();

        List<TEntity> GetAllList(Expression<Func<TEntity, bool>> predicate);

        /// <summary>
        /// queryMethod receives the entity IQueryable, and whatever T it computes is the result, so
        /// callers can filter, project or aggregate in one call.
        /// </summary>
        T Query<T>(Func<IQueryable<TEntity>, T> queryMethod);

        TEntity Single(Expression<Func<TEntity, bool>> predicate);
      
        TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predicate);
        int Insert(TEntity entity);
        object InsertAndGetId(TEntity entity);


        void Update(TEntity entity);

        /// <summary>
        /// Both Delete overloads work on IEntity rather than TEntity, so their argument or
        /// predicate is not limited to this repository's type.
        /// </summary>
        void Delete(IEntity entity);

        void Delete(Expression<Func<IEntity, bool>> predicate);

        int Count();

        int Count(Expression<Func<TEntity, bool>> predicate);

        long LongCount();

        long LongCount(Expression<Func<TEntity, bool>> predicate);

        void StopOrStart(IEntity entity);

        DataTable GetStopOrStartBaseIds(string TypeId, int IsStart, string tableName);

        /// <summary>
        /// 获取自定义列值
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        CustomValueEntity GetCustomValueDto(CustomInputEntity entity);

    }
}
