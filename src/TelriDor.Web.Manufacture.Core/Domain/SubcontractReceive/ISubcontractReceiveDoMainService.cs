using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Models;
using System.Collections.Generic;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive
{

    /// <summary>
    /// 委外领料接口
    /// </summary>
    public interface ISubcontractReceiveDoMainService : ISaveBillDomainProvider<Bill_SubcontractIndex_Entity>
    {
        /// <summary>
        /// 装载生任务单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        SubcontractReceiveBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, string DetailID, string ProductDetailID);

        /// <summary>
        /// 装载委外发货单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        SubcontractReceiveBillIndex_LoadBillDto LoadQCBill(DomainEntityContext context, string BillNumberID, string DetailID);


        /// <summary>
        /// Runs before posting subcontract material issue, on the caller's database context, so a
        /// failed check can stop the posting before task or inspection quantities are written back.
        /// </summary>
        void Post_Before_Check(IDbContext db, PassBillIndexEntity entity);

        /// <summary>
        /// 填充产品信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="products"></param>
        void FillInfo(IDbContext db, List<SubcontractReceiveBill_Product_LoadBillDto> products);

        /// <summary>
        /// 回写任务单已领量
        /// </summary>
        /// <param name="input"></param>
        void WriteMainTaskHandle(IDbContext db, PassBillIndexEntity input);

        /// <summary>
        /// 回写转单单已领量
        /// </summary>
        /// <param name="input"></param>
        void Post_Write_QCBillDataHandle(IDbContext db, PassBillIndexEntity input);
    }
}
