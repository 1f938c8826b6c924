using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using System.Collections.Generic;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex
{
    /// <summary>
    /// 发料通知单接口
    /// </summary>
    public interface ISelfMadeDispatchDomainService : ISaveBillDomainProvider<Bill_SelfMadeDispatchIndex_Entity>
    {
        /// <summary>
        /// 检查自制件相关
        /// </summary>
        /// <param name="db"></param>
        void Post_Before_CheckSelfMade(IDbContext db,PassBillIndexEntity entity);

        /// <summary>
        /// 装载生产指令单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="billnumberids"></param>
        /// <returns></returns>
        SelfMadeDispatchBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string billnumberids, string productdetailids, string relativeproductrowids);

        /// <summary>
        /// 获取指令关联的发料通知单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        IEnumerable<long> GetDispatchBillByTask(long billnumberid, int billType, IDbContext db);
    }
}
