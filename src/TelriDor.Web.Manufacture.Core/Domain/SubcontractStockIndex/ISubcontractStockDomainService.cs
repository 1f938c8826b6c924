/*
 * Save-bill provider contract for Bill_SubcontractStockIndex_Entity that adds a single pre-check
 * hook.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractStockIndex
{

    /// <summary>
    /// 委外入库单接口
    /// </summary>
    public interface ISubcontractStockDomainService : ISaveBillDomainProvider<Bill_SubcontractStockIndex_Entity>
    {
        /// <summary>
        /// Works on the caller's IDbContext with the posting entity, matching the subcontract
        /// material pre-check signature.
        /// </summary>
        void Post_Before_CheckSubcontract(IDbContext db, PassBillIndexEntity entity);
    }
}
