using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using System.Collections.Generic;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC
{

    /// <summary>
    /// 自制品报检接口
    /// </summary>
    public interface ISelfMadeQCDomainService : ISaveBillDomainProvider<Bill_SelfMadeQCBillEntity>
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
        /// 大批量生产报检保存
        /// </summary>
        /// <param name="list"></param>
        /// <param name="eid"></param>
        /// <param name="type"></param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        BillBatchHandleResult GenerateSave(List<Bill_SelfMadeQCBillEntity> list, int eid, BillOperationType type, IDbContext dbContext);
    }
}
