using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.LoadBill;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterialBack
{

    /// <summary>
    /// 委外退料接口
    /// </summary>
    public interface ISubcontractMaterialBackDomainService : ISaveBillDomainProvider<SubcontractMaterialBackBillIndex_Entity>
    {
        /// <summary>
        /// 装载生产任务单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID">生产任务单billnumberid组</param>
        /// <returns></returns>
        SubcontractMaterialBackBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, int BillType, string DetailIDs);

        /// <summary>
        /// 保存前检查委外相关
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        void Post_Before_Check(IDbContext db, PassBillIndexEntity entity);
    }
}
