/*
 * Contract that checks a bill by ID and type inside a caller-supplied IDbContext.
 */
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck
{
    public interface ICheckBasInfoAppProvider
    {
        AuditResult CheckBacthAduit(long BillNumberID,int billtype, IDbContext db);
    }
}
