using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using System.Collections.Generic;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractPQSend
{
    /// <summary>
    /// Domain service for subcontract process send bills; its saved entity is a DTO type, and it
    /// offers reverse audit and batch generate-and-save as in the in-house version.
    /// </summary>
    public interface ISubcontractPQSendDomainService : ISaveBillDomainProvider<Bill_SubcontractPQSendBillEntityDto>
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
        BillBatchHandleResult GenerateSave(IList<Bill_SubcontractPQSendBillEntityDto> list, int eid, BillOperationType type);
    }
}
