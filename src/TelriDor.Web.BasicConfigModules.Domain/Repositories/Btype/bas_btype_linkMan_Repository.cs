/*
 * Stores contact rows for a btype through the shared context's transaction. It supports single and
 * batch inserts, and updates the row whose ID matches the entity's ID.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using JalviTec.ORM.DapperExtensions;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Btype
{
    public class bas_btype_linkMan_Repository : BaseRepository<TB_Bas_BType_LinkMan_Entity>
    {

        public bas_btype_linkMan_Repository(IDbContext db) : base(db)
        {

        }

        public override int Insert(TB_Bas_BType_LinkMan_Entity entity)
        {
            return dbContext.Insert<TB_Bas_BType_LinkMan_Entity>(entity, this.dbContext.Transaction);
        }

        /// <summary>
        /// The whole list is passed to the library insert in one call, inside the current
        /// transaction.
        /// </summary>
        public override int BatchInsert(List<TB_Bas_BType_LinkMan_Entity> entity)
        {
            var ee = entity.AsEnumerable();
            dbContext.Insert<TB_Bas_BType_LinkMan_Entity>(ee, this.dbContext.Transaction);
            // Returns 0 whatever the insert did, so the result does not carry a row count.
            return 0;
        }


        public override bool Update(TB_Bas_BType_LinkMan_Entity entity)
        {
            // The row is chosen by entity.ID, so ID must be set before Update is called.
            var predicate = JalviTec.ORM.DapperExtensions.Predicates.Field<TB_Bas_BType_LinkMan_Entity>(f => f.ID, JalviTec.ORM.DapperExtensions.Operator.Eq, entity.ID);

            return dbContext.Update<TB_Bas_BType_LinkMan_Entity>(entity, this.dbContext.Transaction, predicate);
        }



    }

}
