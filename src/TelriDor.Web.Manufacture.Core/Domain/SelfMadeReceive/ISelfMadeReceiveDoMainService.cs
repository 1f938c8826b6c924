using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Models;
using System.Collections.Generic;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive
{

    /// <summary>
    /// 生产领料接口
    /// </summary>
    public interface ISelfMadeReceiveDoMainService : ISaveBillDomainProvider<Bill_SelfMadeIndex_Entity>
    {
        /// <summary>
        /// 装载生任务单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        SelfMadeReceiveBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, string DetailID, string ProductDetailID);
        /// <summary>
        /// 装载发料通知单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        SelfMadeReceiveBillIndex_LoadBillDto LoadDispatchBill(DomainEntityContext context, string BillNumberID, string ProductDetailID);


        /// <summary>
        /// 装载自制转单单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        SelfMadeReceiveBillIndex_LoadBillDto LoadQCBill(DomainEntityContext context, string BillNumberID, string DetailID);


        /// <summary>
        /// 填充产品信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="products"></param>
        void FillInfo(IDbContext db, List<SelfMadeReceiveBill_Product_LoadBillDto> products);


        /// <summary>
        /// 检查自制件相关
        /// </summary>
        /// <param name="db"></param>
        void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity);

        /// <summary>
        /// 回写任务单已领量
        /// </summary>
        /// <param name="input"></param>
        void WriteMainTaskHandle(IDbContext db, PassBillIndexEntity input);

        /// <summary>
        /// 回写发料通知已领量
        /// </summary>
        /// <param name="input"></param>
        void Post_Write_DispatchBillDataHandle(IDbContext db, PassBillIndexEntity input);

        /// <summary>
        /// 回写转单单已领量
        /// </summary>
        /// <param name="input"></param>
        void Post_Write_QCBillDataHandle(IDbContext db, PassBillIndexEntity input);
    }
}
