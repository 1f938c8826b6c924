/*
 * Abstract base for entity repositories. The constructor stores the given IDbContext, and
 * subclasses run every query through it and its Transaction. Each subclass must supply Insert and
 * Update. BatchInsert and Delete are virtual defaults that throw NotImplementedException, so a
 * subclass that supports them overrides them.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Btype;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories
{
    public abstract class BaseRepository<TEntity> : IBaseRepository<TEntity> where TEntity : IEntity
    {
        /// <summary>
        /// This property is separate from dbContext.Transaction, which is the one the repositories
        /// pass to their queries.
        /// </summary>
        protected IDbTransaction Transaction { get; set; }

        public BaseRepository(IDbContext db)
        {
            this.dbContext = db;
        }

        protected IDbContext dbContext
        {
            get;
            set;
        }

        public virtual int BatchInsert(List<TEntity> entity)
        {
            throw new NotImplementedException();
        }
        public virtual bool Delete(int id)
        {
            throw new NotImplementedException();
        }

        public abstract int Insert(TEntity entity);

        public abstract bool Update(TEntity entity);
    }
}
