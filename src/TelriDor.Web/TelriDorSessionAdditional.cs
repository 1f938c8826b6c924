/*
 * Reads the signed-in user's employee fields joined with their login row, using the session's own
 * connection string, and returns them as a hash object.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using JalviTec.ORM;

namespace TelriDor.Web
{
    public class TelriDorSessionAdditional : ITelriDorSessionAdditional
    {
        private readonly IDbContextFactory dbFactory;

        public TelriDorSessionAdditional(IDbContextFactory dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        public IHashObject Query(ITelriDorSession session)
        {
            // A missing session, factory or connection string, or a user id of zero or below,
            // returns an empty HashObject without touching the database.
            if (session == null || dbFactory == null || session.GetSessionConnectionString().IsNullOrWhiteSpace() || session.UserId <= 0) return new HashObject();


            using (var db = dbFactory.CreateDbContext(session.GetSessionConnectionString()))
            {
                string sql = "SELECT  e.fullname,e.usercode,e.did,e.[sid],l.* FROM bas_Employee e INNER JOIN  sys_loginuser l ON e.eid=l.eid WHERE e.eid=@eid";
                var sp = new SqlDbParameters();
                sp.Add("@eid", session.UserId);

                // When no employee matches, an empty HashObject is returned too, so no path
                // returns null.
                return db.SelectFirstRow(sql, sp, db.Transaction) ?? new HashObject();
            }
        }
    }
}
