using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractTask
{

    /// <summary>
    /// 委外任务单接口
    /// </summary>
    public interface ISubcontractTaskDoMainService : ISaveBillDomainProvider<Bill_SubcontractTaskOrderIndex_Entity>
    {
        /// <summary>
        /// 加载计划任务单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <param name="IfGetLastMatr"></param>
        /// <returns></returns>
        SubcontractTaskOrderIndex_LoadBillDto LoadPlanBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr);


        /// <summary>
        /// 加载委外任务单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        SubcontractTaskOrderIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, long BillNumberID, string DetailID, bool IfGetLastMatr);

        /// <summary>
        /// 加载销售订单单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <param name="IfGetLastMatr"></param>
        /// <returns></returns>
        SubcontractTaskOrderIndex_LoadBillDto LoadOrderBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr);

        /// <summary>
        /// 保存之后的验证
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        bool SaveAfterValidator(BillIndexEntity entity, IDbContext dbContext);


        /// <summary>
        /// Records the price track of a subcontract task bill from its domain context, which holds
        /// the typed task entity being saved.
        /// </summary>
        void SavePriceTrack(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context);
    }
}
