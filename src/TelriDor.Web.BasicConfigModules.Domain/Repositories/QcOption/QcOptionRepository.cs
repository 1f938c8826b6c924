/*
 * Reads, inserts, updates and deletes QC option records through the IDbContext held by
 * RepositoryBase. GetAll runs raw SQL against Bas_PQSolution. Delete points a DeleteEntity at
 * Bas_PQItems before passing it to the base class.
 */
using System.Data.SqlClient;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcOption;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.QcOption
{
    using Galbenia.Dependency;

    /// <summary>
    /// 质检选项
    /// </summary>
    public class QcOptionRepository : RepositoryBase<TB_Bas_QcOption_Entity>, IQcOptionRepository, ITransientDependency
    {
        public QcOptionRepository(IDbContext dbContext) : base(dbContext) { }

        /// <summary>
        /// 根据表名删除数据
        /// </summary>
        /// <param name="entity"></param>
        public override void Delete(IEntity entity)
        {
            // The as-cast gives null for null or any other IEntity type, so those inputs are
            // skipped silently.
            var deleteEntity = entity as DeleteEntity;
            if (deleteEntity != null)
            {
                // This overwrites any table the caller set, so every delete here targets
                // Bas_PQItems.
                deleteEntity.Table = "Bas_PQItems";
                base.Delete(deleteEntity);
            }
        }

        /// <summary>
        /// 获取全部数据
        /// </summary>
        /// <returns></returns>
        public override IQueryable<TB_Bas_QcOption_Entity> GetAll()
        {
            // Each call re-runs the full SELECT with no WHERE clause, and the selected column
            // names must match the entity's properties to map.
            return this._dbContext.Query<TB_Bas_QcOption_Entity>(@"SELECT PQSId,PID,ProcedureID,PQID,PQSComment,CreateDate,Creater
              FROM dbo.Bas_PQSolution; ").AsQueryable();
        }

        /// <summary>
        /// 插入数据 
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override int Insert(TB_Bas_QcOption_Entity entity)
        {
           // The context's int result is returned unchanged.
           return base._dbContext.Insert<TB_Bas_QcOption_Entity>(entity);
        }

        /// <summary>
        /// 更新 
        /// </summary>
        /// <param name="entity"></param>
        public override void Update(TB_Bas_QcOption_Entity entity)
        {
            base._dbContext.Update<TB_Bas_QcOption_Entity>(entity);
        }
    }
}
