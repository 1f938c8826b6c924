using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractFee
{
    /// <summary>
    /// 委外加工费单服务接口
    /// </summary>
    public interface ISubcontractFeeDoMainService : ISaveBillDomainProvider<Bill_SubcontractFeeBillIndex_Entity>
    {
        /// <summary>
        /// 回写自制品分摊单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        void UpdateAllShared(IDbContext db, PassBillIndexEntity entity);

        /// <summary>
        /// 过账后续操作
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        void Post(IDbContext db, Bill_SubcontractFeeBillIndex_Entity entity);
    }
}
