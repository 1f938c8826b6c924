/*
 * Domain contract for gathering bills. Save, Pass, AllModifyPass, PassReBalance and DeleteProcess
 * take the entity and return a BillHandleResult. ImportBill and QueryGatheringSourceBill instead
 * take a caller-supplied IDbContext, and ImportBill returns a ResultInfo.
 */
using TelriDor.Web.Core.Billings;
using System.Collections.Generic;
using TelriDor.Web.CoreModules.Application.Entitys.GatheringBill;

using TelriDor.DbConnection;
using TelriDor.Web.Models.Bill;
using TelriDor;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    public interface IGatheringBillDomainService
    {
        BillHandleResult Save(GatheringBillEntity entity);
        BillHandleResult Pass(GatheringBillEntity entity);
        /// <summary>
        /// Takes an IsCruxDataModify flag, the same flag name that the IDomainValidator checks
        /// receive.
        /// </summary>
        BillHandleResult AllModifyPass(GatheringBillEntity entity, bool IsCruxDataModify);
        GatheringBillOutputEntity LoadBill(long billNumberID);
        BillHandleResult PassReBalance(GatheringBillEntity entity);
        BillHandleResult DeleteProcess(GatheringBillEntity entity);
        ResultInfo ImportBill(IDbContext dbContext, GatheringBillEntity entity);
        /// <summary>
        /// Maps a list of BillIDEntity to a list of GatheringToSourceBillEntity through the given
        /// IDbContext.
        /// </summary>
        IList<GatheringToSourceBillEntity> QueryGatheringSourceBill(IDbContext dbContext, IList<BillIDEntity> sourceBill);
    }
}
