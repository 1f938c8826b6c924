using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial
{
    /// <summary>
    /// 自制品领料通知单接口
    /// </summary>
    public interface ISelfMadeMaterialDoMainService : ISaveBillDomainProvider<Bill_SelfMadeMaterialIndex_Entity>
    {

        /// <summary>
        /// 装载生任务单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        SelfMadeMeterialBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, int BillType, string DetailID);

        /// <summary>
        /// 检查自制品相关数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity);

        /// <summary>
        /// 回写生产任务单领料累计发料数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="input"></param>
        void Post_Write_TaskMaterialQtyBillDataHandle(IDbContext db, PassBillIndexEntity input);
    }
}
