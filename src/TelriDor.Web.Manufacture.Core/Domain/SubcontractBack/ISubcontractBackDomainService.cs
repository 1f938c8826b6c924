using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.LoadBill;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractBack
{

    /// <summary>
    /// 委外退料通知单接口
    /// </summary>
    public interface ISubcontractBackDomainService : ISaveBillDomainProvider<SubcontractBackBillIndex_Entity>
    {
        /// <summary>
        /// 装载生产领料通知单单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberIDs">生产领料单billnumberid组</param>
        /// <param name="DetailIDs">生产领料单子表id组</param>
        /// <returns></returns>
        SubcontractBackBillIndex_LoadBillDto LoadReceiveBill(DomainEntityContext context, string BillNumberIDs, string DetailIDs);

        /// <summary>
        /// 检查保存前检查委外相关
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        void Post_Before_Check(IDbContext db, PassBillIndexEntity entity);

        /// <summary>
        /// 委外退料单-批量审核-保存之后更新委外领料单
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        void Pass_UpdateSubcontractReceiveBill(IDbContext dbContext, PassBillIndexEntity entity);

        /// <summary>
        /// 委外退料单-更新委外生产任务单的委外退料数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="input"></param>
        void WriteMainTaskHandle(IDbContext db, PassBillIndexEntity input);

    }
}
