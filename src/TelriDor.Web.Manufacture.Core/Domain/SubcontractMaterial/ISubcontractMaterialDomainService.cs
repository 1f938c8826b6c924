/*
 * Save-bill provider contract for SubcontractMaterialBillIndex_Entity. It adds a pre-check on the
 * caller's database context and loading of task bills into a load DTO.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterial
{

    /// <summary>
    /// 委外领料通知单接口
    /// </summary>
    public interface ISubcontractMaterialDomainService : ISaveBillDomainProvider<SubcontractMaterialBillIndex_Entity>
    {

        /// <summary>
        /// Takes the caller's IDbContext and a PassBillIndexEntity, the same signature as the
        /// pre-check hooks of the other bill services.
        /// </summary>
        void Post_Before_CheckSubcontract(IDbContext db, PassBillIndexEntity entity);

        /// <summary>
        /// 装载生产任务单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID">生产任务单billnumberid组</param>
        /// <returns></returns>
        SubcontractMaterialBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, int BillType, string DetailID);
    }
}
