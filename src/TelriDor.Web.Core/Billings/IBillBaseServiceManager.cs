/*
 * Shared setup step: the implementer receives the database context it will use.
 */
using TelriDor.DbConnection;

namespace TelriDor.Web.Core.Billings
{
    public interface IBillBaseServiceManager
    {
        void Initialize(IDbContext dbContext);
    }
}
