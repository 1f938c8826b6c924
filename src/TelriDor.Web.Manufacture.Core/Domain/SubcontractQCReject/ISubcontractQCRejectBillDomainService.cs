using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Entitys;
using System.Collections.Generic;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQCReject
{
    /// <summary>
    /// 委外报检不良单接口
    /// </summary>
    public interface ISubcontractQCRejectBillDomainService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        BillHandleResult Save(DomainEntityContext<Bill_SubcontractQCRejectBillEntity> doMainContext);
        /// <summary>
        /// 大批量生产报检不良单保存
        /// </summary>
        /// <param name="list"></param>
        /// <param name="eid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        BillBatchHandleResult GenerateSave(IList<Bill_SubcontractQCRejectBillEntity> list, int eid, BillOperationType type);
    }
}
