/*
 * Passes stype price operations to SQL Server stored procedures through the injected database
 * context: two procedures named for copying prices (from FSID to TSID, or to other stype ids), a
 * batch price update driven by filter and update-SQL text from the caller, and a query for product
 * units. Every call runs on the context's current transaction, so the caller decides when these
 * writes commit or roll back.
 */
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.StypePriceInfo
{
    public class StypePmPriceRepository : IStypePmPriceRepository
    {
        /// <summary>
        /// Its Transaction property is passed to every call, so the work joins whatever transaction
        /// the caller has open.
        /// </summary>
        protected readonly IDbContext _dbContext;

        public StypePmPriceRepository(IDbContext dbContext)
        {
            _dbContext = dbContext;   
        }

        public int ImportPriceInfo(CopyStypePriceEntity entity)
        {
            var dynamicParameter = new SqlDbParameters();
            dynamicParameter.Add("@fsid", entity.FSID);
            dynamicParameter.Add("@tsid", entity.TSID);
            dynamicParameter.Add("@ntype", entity.Ntype);
            _dbContext.Execute("Gp_CopyPTypePrice", dynamicParameter, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
            return 0;
        }

        public int CopyPriceInfoToOther(CopyPriceToOtherEntity entity)
        {
            var dynamicParameter = new SqlDbParameters();
            dynamicParameter.Add("@fsid", entity.FSID);
            // The operator id comes from the session, not the entity, so callers cannot set it.
            dynamicParameter.Add("@OperatorID", SessionManager.EID);
            dynamicParameter.Add("@tstypeid", entity.TStypeid);
            var result= 0;
            _dbContext.Execute("Gp_CopyPriceInfoToOtherStype", dynamicParameter, _dbContext.Transaction,
                commandType: CommandType.StoredProcedure);
            
            return result;
        }

        public bool SaveBatchUpdata(StypePmPriceBatchEntity entity)
        {
            var dynamicParameter = new SqlDbParameters();
            dynamicParameter.Add("@OperatorID", SessionManager.EID);
            // Null fields are sent as 0 or empty strings, so each of these parameters reaches the
            // procedure with a value.
            dynamicParameter.Add("@sid", entity.SID??0);
            dynamicParameter.Add("@ptypeidfilter", entity.PtypeidFilter ?? string.Empty);
            dynamicParameter.Add("@ptypefilter", entity.PtypeFilter ?? string.Empty);
            dynamicParameter.Add("@platformfilters", entity.PlatformFilters ?? string.Empty);
            dynamicParameter.Add("@updatesql", entity.UpdateSql ?? string.Empty);
            dynamicParameter.Add("@updatezerosql", entity.UpdateZeroSql ?? string.Empty);
            dynamicParameter.Add("@displayzero", entity.DisplayZero);
            _dbContext.Execute("GP_ProductStypePriceUpdate", dynamicParameter, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
            return true;
        }

        public IEnumerable<UnitsNameEntity> GetUnitsName(int pid)
        {
            // The anonymous object's properties become the EID and PID procedure parameters.
            return _dbContext.Query<UnitsNameEntity>("Web_GetStypePUnits", new{EID = SessionManager.EID, PID = pid}, _dbContext.Transaction, true, commandType: CommandType.StoredProcedure);
        }
    }
}
