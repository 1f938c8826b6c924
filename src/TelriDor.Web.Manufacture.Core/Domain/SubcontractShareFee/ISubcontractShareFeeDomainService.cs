using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractShareFee.Entity;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractShareFee
{
    /// <summary>
    /// 委外加工分摊单领域服务接口
    /// </summary>
    public interface ISubcontractShareFeeDomainService : ISaveBillDomainProvider<SubcontractShareFeeIndexEntity>, ITransientDependency
    {
        /// <summary>
        /// 装载单据
        /// </summary>
        /// <param name="context">上下文对象</param>
        /// <param name="billNumberId">单据id</param>
        /// <returns>返回Dto</returns>
        SubcontractShareFeeIndexOutPutDto LoadBill(DomainEntityContext context, long billNumberId);

        /// <summary>
        /// 根据委外入库单引入委外相关单据
        /// </summary>
        /// <returns></returns>
        SubcontractShareFeeIndexOutPutDto IntroduceSubcontractReceive(DomainEntityContext context, string ids);

        /// <summary>
        /// 根据委外加工费引入委外相关单据
        /// </summary>
        /// <returns></returns>
        SubcontractShareFeeIndexOutPutDto IntroduceSubcontractFee(DomainEntityContext context, string ids);

        /// <summary>
        /// 保存前检查委外相关
        /// </summary>
        /// <param name="db">DB操作对象</param>
        /// <param name="entity">单据实体</param>
        void Post_Before_CheckShareFee(IDbContext db, PassBillIndexEntity entity);

        /// <summary>
        /// 保存单据回写清单表
        /// </summary>
        /// <param name="dbContext">DB操作对象</param>
        /// <param name="indexEntity">单据实体</param>
        void Post_SubContractShareFee_ListTable(IDbContext dbContext, SubcontractShareFeeIndexEntity indexEntity);

        /// <summary>
        /// 保存单据回写关联单据信息
        /// </summary>
        /// <param name="dbContext">DB操作对象</param>
        /// <param name="indexEntity">单据实体</param>
        void Post_SubContract_Writeback(IDbContext dbContext, SubcontractShareFeeIndexEntity indexEntity );

        /// <summary>
        /// Writes the subcontract allocation into the stock in and out table and takes the generic
        /// posted bill entity, unlike the list-table and write-back steps that take the typed
        /// allocation entity.
        /// </summary>
        void Post_ShareFee_InOutStockTable(IDbContext dbContext, PassBillIndexEntity entity );
    }
}
