using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using System.Collections.Generic;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadePQSend
{
    /// <summary>
    /// Domain service for in-house process send bills; besides normal saving it offers reverse
    /// audit within a caller-supplied database context and batch generate-and-save.
    /// </summary>
    public interface ISelfMadePQSendDomainService : ISaveBillDomainProvider<Bill_SelfMadePQSendBillEntity>
    {
        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="billCode"></param>
        /// <param name="EID"></param>
        /// <returns></returns>
        ResultOutput ReverseAudit(IDbContext dbContext, long billnumberid, BillType billType, string billCode, int EID);
        /// <summary>
        /// 生成并保存
        /// </summary>
        /// <param name="list"></param>
        /// <param name="eid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        BillBatchHandleResult GenerateSave(IList<Bill_SelfMadePQSendBillEntity> list, int eid, BillOperationType type);
    }
}
