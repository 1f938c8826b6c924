/*
 * Saves an entity wrapped in a DomainEntityContext and returns a BillHandleResult.
 */
using TelriDor.DbConnection;

namespace TelriDor.Web.Core.Billings
{
    public interface ISaveBillDomainProvider<TEntity> where TEntity:IEntity
    {
        BillHandleResult Save(DomainEntityContext<TEntity> context);
    }
}
