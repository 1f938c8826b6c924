using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeHandOverIndex
{

    /// <summary>
    /// 转单单接口
    /// </summary>
    public interface ISelfMadeHandOverDomainService : ISaveBillDomainProvider<Bill_SelfMadeHandOverIndex_Entity>
    {
        /// <summary>
        /// 检查自制件相关
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity);

        /// <summary>
        /// 装载发料通知单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        SelfMadeHandOverBillIndex_LoadBillDto LoadDispatchBill(DomainEntityContext context, long billnumberid, BillType billType, int handovertype,string procedureFlowIds);
    }
}
