/*
 * Save-bill provider contract for Bill_SelfMadeStockIndex_Entity that adds one pre-check hook.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeStockIndex
{

    /// <summary>
    /// 自制品入库单接口
    /// </summary>
    public interface ISelfMadeStockDomainService : ISaveBillDomainProvider<Bill_SelfMadeStockIndex_Entity>
    {

        /// <summary>
        /// Works on the caller's IDbContext with the posting entity, the same signature as the
        /// other self-made pre-checks.
        /// </summary>
        void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity);
    }
}
