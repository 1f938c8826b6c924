/*
 * RedWord takes page parameters and an optional context, null by default.
 */
using TelriDor.DbConnection;

namespace TelriDor.Web.Core.Billings
{
    public interface IBillRedWordBaseAppService
    {
        BillResultOutput RedWord(RedWordPageParams redWordPageParams, IDbContext dbContext = null);
    }
}
