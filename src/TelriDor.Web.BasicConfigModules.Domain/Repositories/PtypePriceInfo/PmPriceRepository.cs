/*
 * Product price changes are forwarded to two stored procedures through the injected database
 * context. Every call runs inside whatever transaction the context holds at that moment. Save
 * handles a filtered batch update and stamps it with the current session operator. SavePtypeInfo
 * writes the full set of stored prices for one product and unit.
 */
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypePriceInfo;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.PtypePriceInfo
{
    public class PmPriceRepository : IPmPriceRepository
    {
        protected readonly IDbContext _dbContext;

        public PmPriceRepository(IDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public bool Save(PmPriceBatchEntity data)
        {
            var dyn = new SqlDbParameters();
            // The operator ID is read from the session rather than from data, so the call depends
            // on session state being set up first.
            dyn.Add("@OperatorID", SessionManager.EID);
            dyn.Add("@pcid", data.Pcid);
            // Filter values and the two update-SQL strings are passed through unchanged as
            // parameter values, not assembled into command text here.
            dyn.Add("@ptypeidfilter", data.PtypeidFilter);
            dyn.Add("@ptypefilter", data.PtypeFilter);
            dyn.Add("@unitfilter", data.Unitfilter);
            dyn.Add("@pricefilter", data.Pricefilter);
            dyn.Add("@costpricefilter", data.Costpricefilter);
            dyn.Add("@updatesql", data.UpdateSql);
            dyn.Add("@updatezerosql", data.UpdateZeroSql);
            dyn.Add("@kid", data.Kid);

            _dbContext.Execute("GP_ProductPriceUpdate", dyn, _dbContext.Transaction, null, CommandType.StoredProcedure);
            // Returns true whenever Execute returns; the procedure's row count is not examined.
            return true;
        }

        public int SavePtypeInfo(SavePtypeInfoEntity entity)
        {
            var dyn = new SqlDbParameters();
            // Pid and Uid together pick the product and unit; the other parameters carry its
            // purchase, sale, retail, limit and reference prices.
            dyn.Add("@Pid", entity.Pid);
            dyn.Add("@prebuyprice1", entity.Prebuyprice1);
            dyn.Add("@prebuyprice2", entity.Prebuyprice2);
            dyn.Add("@prebuyprice3", entity.Prebuyprice3);
            dyn.Add("@prebuyprice4", entity.Prebuyprice4);
            dyn.Add("@prebuyprice5", entity.Prebuyprice5);
            dyn.Add("@topbuyprice", entity.Topbuyprice);

            dyn.Add("@presaleprice1", entity.PreSaleprice1);
            dyn.Add("@presaleprice2", entity.PreSaleprice2);
            dyn.Add("@presaleprice3", entity.PreSaleprice3);
            dyn.Add("@presaleprice4", entity.PreSaleprice4);
            dyn.Add("@presaleprice5", entity.PreSaleprice5);
            dyn.Add("@presaleprice6", entity.PreSaleprice6);
            dyn.Add("@presaleprice7", entity.PreSaleprice7);
            dyn.Add("@presaleprice8", entity.PreSaleprice8);
            dyn.Add("@presaleprice9", entity.PreSaleprice9);
            dyn.Add("@presaleprice10", entity.PreSaleprice10);

            dyn.Add("@retailprice", entity.Retailprice);
            dyn.Add("@lowsaleprice", entity.Lowsaleprice);
            dyn.Add("@topsaleprice", entity.Topsaleprice);
            dyn.Add("@recprice", entity.Recprice);
            dyn.Add("@recsaleprice", entity.RecSaleprice);
            dyn.Add("@refercostprice", entity.ReferCostPrice);
            dyn.Add("@Uid", entity.Uid);

            _dbContext.Execute("GP_ModifyPriceInfo", dyn, _dbContext.Transaction, null, CommandType.StoredProcedure);
            // Returns 0 whenever Execute returns, whatever the procedure changed.
            return 0;
        }
    }
}
