using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTicketIndex
{
    /// <summary>
    /// 产成品领料转单单接口
    /// </summary>
    public interface ISelfMadeTicketDomainService : ISaveBillDomainProvider<Bill_SelfMadeTicketIndex_Entity>
    {
        /// <summary>
        /// 检查自制件相关
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity);

        /// <summary>
        /// 装载生任务单
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <param name="billnumberIDs"></param>
        /// <returns></returns>
        SelfMadeTicketBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext doMainContext, string billnumberIDs, string productdetailids);

        /// <summary>
        /// 装载发料通知单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        SelfMadeTicketBillIndex_LoadBillDto LoadDispatchBill(DomainEntityContext context, long billnumberid, BillType billType, string procedureFlowIds);

        /// <summary>
        /// 装载自制转单单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        SelfMadeTicketBillIndex_LoadBillDto LoadHandOverBill(DomainEntityContext context, long billnumberid, BillType billType,string Ids,int introducemode);


        /// <summary>
        /// 回写工序流报工数
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="db"></param>
        void WriteBackReportQty(long billnumberid,int billType,IDbContext db);

        /// <summary>
        /// 更新工令单领料是否存在审核中的领退单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="db"></param>
        void UpdateIfExistAuditProcess(long billnumberid,int billType, int value, IDbContext db);
    }
}
