/*
 * One handler method takes a bill number id, its BillType and the caller's IDbContext, and returns
 * a BillHandleResult.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public interface IBillAuditDataHandler
    {
        BillHandleResult ExecuteAuditDataHandle(long billnumberid, BillType billType, IDbContext db);
    }
}
