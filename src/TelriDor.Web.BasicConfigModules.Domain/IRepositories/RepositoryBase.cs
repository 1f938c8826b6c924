/*
 * Provides a generic repository base: derived classes supply the entity source through GetAll and
 * the Insert and Update writes, and the list, lookup, count and query helpers all build on GetAll.
 * Delete, DeleteCargo, StopOrStart and GetStopOrStartBaseIds do not use the queryable. They call
 * stored procedures through the shared IDbContext and pass its current Transaction, so they join
 * whatever transaction the context holds. GetCustomValueDto reads one row of UD1 to UD50 values
 * from a caller-named table after it checks the table and key names against a word-character
 * pattern.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.BaseModel;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace TelriDor.Web.BasicConfigModules.Domain.IRepositories
{
    /// <summary>
    /// Generic over aggregate roots; a concrete subclass must implement GetAll, Insert and Update,
    /// because every non-abstract helper relies on GetAll or the injected context.
    /// </summary>
    public abstract class RepositoryBase<TEntity>
      : IRepository<TEntity>, ITransientDependency
        where TEntity : AggregateRoot
    {
        /// <summary>
        /// Every database call below passes _dbContext.Transaction, so the work runs inside the
        /// context's current transaction, if any.
        /// </summary>
        protected readonly IDbContext _dbContext;

        public RepositoryBase(IDbContext dbContext)
        {
            _dbContext = dbContext;
        }
        /// <summary>
        /// Source for every query helper; the derived class decides which rows this covers.
        /// </summary>
        public abstract IQueryable<TEntity> GetAll();
        /// <summary>
        /// 获取全部列表
        /// </summary>
        public virtual List<TEntity> GetAllList()
        {
            return GetAll().ToList();
        }

        /// <summary>
        /// 获取全部列表 根据条件
        /// </summary>
        public virtual List<TEntity> GetAllList(Expression<Func<TEntity, bool>> predicate)
        {
            return GetAll().Where(predicate).ToList();
        }

        /// <summary>
        /// Used to run a query over full table.
        /// </summary>
        /// <param name="queryMethod">This method is used to query over this table</param>
        /// <returns>Query result</returns>
        public virtual T Query<T>(Func<IQueryable<TEntity>, T> queryMethod)
        {
            // Hands the caller the unfiltered queryable so it can compose its own operators; the
            // function's result is returned unchanged, so a query it leaves unenumerated stays
            // deferred.
            return queryMethod(GetAll());
        }


        /// <summary>
        /// 根据条件查找
        /// </summary>
        public virtual TEntity Single(Expression<Func<TEntity, bool>> predicate)
        {
            // Throws when zero or more than one entity matches; use FirstOrDefault when no match
            // is expected.
            return GetAll().Single(predicate);
        }

        /// <summary>
        /// 根据条件查找
        /// </summary>
        public virtual TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predicate)
        {
            // Returns null when nothing matches, since TEntity is a class.
            return GetAll().FirstOrDefault(predicate);
        }

        public virtual object InsertAndGetId(TEntity entity)
        {
            // The int from the derived Insert is returned boxed as object; the derived
            // implementation decides what that number means.
            return Insert(entity);
        }

        public abstract int Insert(TEntity entity);
        public virtual void Delete(IEntity entity)
        {
            // The as cast yields null for any entity that is not a DeleteEntity, so a wrong type
            // and a null argument both end in the ArgumentNullException below.
            var deleteEntity = entity as DeleteEntity;
            if (deleteEntity is null)
            {
                throw new ArgumentNullException("deleteEntity");
            }
            var pars = new SqlDbParameters();

            pars.Add("@typeid", deleteEntity.Typeid);
            pars.Add("@dbname", deleteEntity.Table);
            // Delete always sends @deltype -1, whereas StopOrStart sends its IsStart value through
            // the same parameter of the same procedure.
            pars.Add("@deltype", -1);
            pars.Add("@ifdeleteson", deleteEntity.IsDeleteson);
            pars.Add("@OperatorID", SessionManager.EID);
            var basePars = new SqlDbParameters();
            var baseType = GetBaseType(deleteEntity.Table);
            var baseID = GetBaseID(deleteEntity.Table, deleteEntity.Typeid);
            basePars.Add("@baseid", baseID);
            basePars.Add("@basetype", baseType);
            _dbContext.Execute("GP_DeleteBaseInfo", pars, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }
        /// <summary>
        /// GEt对应基础Id类型
        /// </summary>
        public int GetBaseType(string tablename)
        {
            int baseType = 0;
            // Matching is case-insensitive through ToLower, so "Bas_PType" yields 1; a table
            // outside the three cases returns 0, and a null name throws NullReferenceException.
            switch (tablename.ToLower())
            {

                case "bas_ptype":
                    baseType = 1;
                    break;
                case "bas_btype":
                    baseType = 7;
                    break;
                case "bas_pqitems":
                    baseType = 8;
                    break;
            }
            return baseType;
        }
        public int GetBaseID(string tablename,string typeid)
        {
            int baseid = 0;
            // Reads the pid, bid or pqid column of the row whose typeid matches, within the
            // current transaction; for any other table no query runs and 0 is returned.
            switch(tablename.ToLower())
            {
                case "bas_ptype":
                    var pDt = new SqlDbParameters();
                    pDt.Add("@typeid", typeid);
                    baseid = _dbContext.QueryFirstOrDefault<int>("select pid from bas_ptype where typeid=@typeid", pDt, _dbContext.Transaction);
                    break;
                case "bas_btype":
                    var pDt1 = new SqlDbParameters();
                    pDt1.Add("@typeid", typeid);
                    baseid = _dbContext.QueryFirstOrDefault<int>("select bid from bas_btype where typeid=@typeid", pDt1, _dbContext.Transaction);
                    break;
                case "bas_pqitems":
                    var pDt2 = new SqlDbParameters();
                    pDt2.Add("@typeid", typeid);
                    baseid = _dbContext.QueryFirstOrDefault<int>("select pqid from Bas_PQItems where typeid=@typeid", pDt2, _dbContext.Transaction);
                    break;
            }
            return baseid;
        }
        public virtual void DeleteCargo(IEntity entity)
        {
            // Uses the same cast rule as Delete, but it identifies the row by ID rather than
            // Typeid and sends a fixed @Type of 1 to a different procedure.
            var deleteEntity = entity as DeleteEntity;
            if (deleteEntity is null)
            {
                throw new ArgumentNullException("deleteEntity");
            }
            var pars = new SqlDbParameters();
            pars.Add("@Type", 1);
            pars.Add("@CargoId", deleteEntity.ID);
            _dbContext.Execute("Web_CargoIsStopOrStartOrDelete", pars, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }
        public virtual void Delete(Expression<Func<IEntity, bool>> predicate)
        {
            // ToList materializes the matches before any Delete runs its procedure; a match that
            // is not a DeleteEntity throws partway through, after earlier matches have already
            // been sent.
            foreach (var entity in GetAll().Where(predicate).ToList())
            {
                Delete(entity);
            }
        }

        public virtual int Count()
        {
            return GetAll().Count();
        }

        public virtual int Count(Expression<Func<TEntity, bool>> predicate)
        {
            return GetAll().Where(predicate).Count();
        }

        /// <summary>
        /// Use this instead of Count when the number of rows may exceed int.MaxValue.
        /// </summary>
        public virtual long LongCount()
        {
            return GetAll().LongCount();
        }

        public virtual long LongCount(Expression<Func<TEntity, bool>> predicate)
        {
            return GetAll().Where(predicate).LongCount();
        }

        public abstract void Update(TEntity entity);
        public virtual void StopOrStart(IEntity entity)
        {
            // Uses the same cast rule as Delete: any argument that is not a StartOrStopEntity
            // throws ArgumentNullException.
            var startOrStopEntity = entity as StartOrStopEntity;
            if (startOrStopEntity is null)
            {
                throw new ArgumentNullException("startOrStopEntity");
            }
            var pars = new SqlDbParameters();
            pars.Add("@typeid", startOrStopEntity.Typeid);
            pars.Add("@dbname", startOrStopEntity.Table);
            pars.Add("@deltype", startOrStopEntity.IsStart);
            pars.Add("@OperatorID", SessionManager.EID);
            // @ifdeleteson is sent only when IsStart equals 1; for any other value the procedure
            // receives no such parameter.
            if (startOrStopEntity.IsStart.Equals(1))
            {
                pars.Add("@ifdeleteson", 1);
            }
            _dbContext.Execute("GP_DeleteBaseInfo", pars, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }

        public DataTable GetStopOrStartBaseIds(string typeid, int isStart, string tableName)
        {
            var pars = new SqlDbParameters();
            pars.Add("@typeid", typeid);
            pars.Add("@dbname", tableName);
            pars.Add("@deltype", isStart);
            pars.Add("@OperatorID", SessionManager.EID);
            return _dbContext.QueryDataTable("GP_GetSatrtOrStopBaseInfoIds", pars, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }

        public virtual CustomValueEntity GetCustomValueDto(CustomInputEntity entity)
        {
            // Table and Primarykey are concatenated into the SQL text, so both must pass
            // IsSafeIdentifier first; only the Id value travels as a parameter.
            if (!IsSafeIdentifier(entity.Table) || !IsSafeIdentifier(entity.Primarykey))
            {
                throw new ArgumentException("Invalid table or key name.");
            }
            // Selects UD1 to UD50 from the first matching row, passing UD31 to UD50 through
            // dbo.ClearEndZero and aliasing each result back to its own column name.
            return _dbContext.QueryFirstOrDefault<CustomValueEntity>("SELECT TOP 1  UD1 ,\r\n       UD2,\r\n       UD3,\r\n       UD4,\r\n       UD5,\r\n       UD6,\r\n       UD7,\r\n       UD8,\r\n       UD9,\r\n       UD10,\r\n       UD11,\r\n       UD12,\r\n       UD13,\r\n       UD14,\r\n       UD15,\r\n       UD16,\r\n       UD17,\r\n       UD18,\r\n       UD19,\r\n       UD20,\r\n       UD21,\r\n       UD22,\r\n       UD23,\r\n       UD24,\r\n       UD25,\r\n       UD26,\r\n       UD27,\r\n       UD28,\r\n       UD29,\r\n       UD30,\r\n       dbo.ClearEndZero(UD31)UD31,\r\n       dbo.ClearEndZero(UD32)UD32,\r\n       dbo.ClearEndZero(UD33)UD33,\r\n       dbo.ClearEndZero(UD34)UD34,\r\n       dbo.ClearEndZero(UD35)UD35,\r\n       dbo.ClearEndZero(UD36)UD36,\r\n       dbo.ClearEndZero(UD37)UD37,\r\n       dbo.ClearEndZero(UD38)UD38,\r\n       dbo.ClearEndZero(UD39)UD39,\r\n       dbo.ClearEndZero(UD40)UD40,\r\n       dbo.ClearEndZero(UD41)UD41,\r\n       dbo.ClearEndZero(UD42)UD42,\r\n       dbo.ClearEndZero(UD43)UD43,\r\n       dbo.ClearEndZero(UD44)UD44,\r\n       dbo.ClearEndZero(UD45)UD45,\r\n       dbo.ClearEndZero(UD46)UD46,\r\n       dbo.ClearEndZero(UD47)UD47,\r\n       dbo.ClearEndZero(UD48)UD48,\r\n       dbo.ClearEndZero(UD49)UD49,\r\n       dbo.ClearEndZero(UD50)UD50 FROM  " + entity.Table + " where " + entity.Primarykey + " = @id", new { id = entity.Id });
        }

        private static bool IsSafeIdentifier(string name)
        {
            // Accepts one or more letters, digits, underscores or dots, so "dbo.Bas_PType" passes,
            // while a null or empty name, or one containing spaces, brackets or semicolons, is
            // rejected.
            return name != null && Regex.IsMatch(name, @"^[\w\.]+$");
        }
    }
}
