/*
 * Writes rows of the btype assist table through the shared context's transaction. Update passes an
 * explicit predicate, BID equals the entity's BID, so the row to change is chosen by BID.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Btype
{
    public class Bas_BType_Assist_Repository : BaseRepository<TB_Bas_BType_Assist_Entity>
    {
        public Bas_BType_Assist_Repository(IDbContext dbcontext) : base(dbcontext)
        {
           
        }

        public override int Insert(TB_Bas_BType_Assist_Entity entity)
        {
            return dbContext.Insert<TB_Bas_BType_Assist_Entity>(entity, dbContext.Transaction);
        }

        public override bool Update(TB_Bas_BType_Assist_Entity entity)
        {
            // The predicate is built from entity.BID at call time, so BID must be set on the
            // entity before Update is called.
            var predicate = JalviTec.ORM.DapperExtensions.Predicates.Field<TB_Bas_BType_Assist_Entity>(f => f.BID, JalviTec.ORM.DapperExtensions.Operator.Eq, entity.BID);

            return dbContext.Update<TB_Bas_BType_Assist_Entity>(entity, dbContext.Transaction,predicate);
        }
    }
}
