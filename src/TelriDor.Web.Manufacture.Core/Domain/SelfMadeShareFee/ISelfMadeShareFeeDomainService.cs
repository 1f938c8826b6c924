/*
 * Domain contract for the self-made fee share bill, extending the generic save-bill provider for
 * SelfMadeShareFeeIndexEntity and marked as a transient dependency. Loading a bill and introducing
 * receive bills both build a SelfMadeShareFeeIndexOutputDto from a DomainEntityContext. The Post_
 * hooks take the caller's IDbContext, so they work on the database context the caller already
 * holds.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeShareFee.Entity;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeShareFee
{
    /// <summary>
    /// 自制品费用分摊单领域服务接口
    /// </summary>
    public interface ISelfMadeShareFeeDomainService : ISaveBillDomainProvider<SelfMadeShareFeeIndexEntity>, ITransientDependency
    {
        /// <summary>
        /// 装载单据
        /// </summary>
        /// <param name="context">上下文对象</param>
        /// <param name="billNumberId">单据id</param>
        /// <returns>返回Dto</returns>
        SelfMadeShareFeeIndexOutputDto LoadBill(DomainEntityContext context, long billNumberId);



        /// <summary>
        /// 根据入库单引入自制品单据
        /// </summary>
        /// <returns></returns>
        SelfMadeShareFeeIndexOutputDto IntroduceReceiveByShareFeeBill(DomainEntityContext context, string ids);

        /// <summary>
        /// 保存前检查分摊相关
        /// </summary>
        /// <param name="db">DB操作对象</param>
        /// <param name="entity">单据实体</param>
        void Post_Before_CheckShareFee(IDbContext db, PassBillIndexEntity entity);

        /// <summary>
        /// 保存单据回写关联单据信息
        /// </summary>
        /// <param name="db">DB操作对象</param>
        /// <param name="entity">单据实体</param>
        void Post_ShareFee_UpdateReceive(IDbContext db, PassBillIndexEntity entity);

        /// <summary>
        /// Unlike the neighbouring hooks, this one receives the typed fee share index entity rather
        /// than a PassBillIndexEntity.
        /// </summary>
        void Post_SelfMadeShareFee(IDbContext db, SelfMadeShareFeeIndexEntity entity);

        /// <summary>
        /// Has the same IDbContext and PassBillIndexEntity signature as the check and receive
        /// update hooks, so one posting entity can be passed to all three.
        /// </summary>
        void Post_SelfMadeShareFee_InOutStockTable(IDbContext db, PassBillIndexEntity entity);
    }
}
