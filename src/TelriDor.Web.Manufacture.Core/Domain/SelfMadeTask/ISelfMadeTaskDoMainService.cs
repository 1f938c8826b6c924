using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask
{
    /// <summary>
    /// 生产任务单接口
    /// </summary>
    public interface ISelfMadeTaskDoMainService : ISaveBillDomainProvider<Bill_SelfMadeTaskOrderIndex_Entity>
    {
        /// <summary>
        /// 加载计划任务单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <param name="IfGetLastMatr"></param>
        /// <returns></returns>
        SelfMadeTaskOrderIndex_LoadBillDto LoadPlanBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr);


        /// <summary>
        /// 加载生产任务单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        SelfMadeTaskOrderIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, long BillNumberID, string DetailID, bool IfGetLastMatr);

        /// <summary>
        /// 加载销售订单单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <param name="IfGetLastMatr"></param>
        /// <returns></returns>
        SelfMadeTaskOrderIndex_LoadBillDto LoadOrderBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr);

        /// <summary>
        /// 保存之后的验证
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        bool SaveAfterValidator(BillIndexEntity entity, IDbContext dbContext);
    }
}
