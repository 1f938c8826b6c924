/*
 * Declares domain save and batch generate-save for BuyQCRejectBillEntity.
 */
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Domain
{
    public interface IBuyQCRejectBillDomainService
    {

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        BillHandleResult Save(DomainEntityContext<BuyQCRejectBillEntity> doMainContext);
        /// <summary>
        /// Unlike the PQSend and QC generate-saves, this one takes an IList and no IDbContext
        /// argument.
        /// </summary>
        BillBatchHandleResult GenerateSave(IList<BuyQCRejectBillEntity> list, int eid, BillOperationType type);
    }
}
