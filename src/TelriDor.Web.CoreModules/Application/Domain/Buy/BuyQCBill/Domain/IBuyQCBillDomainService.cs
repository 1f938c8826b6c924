/*
 * Declares the domain operations for BuyQCBillEntity: save through a DomainEntityContext, reverse
 * audit by number ID, and batch generate-save.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Domain
{
    public interface IBuyQCBillDomainService
    {

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
         BillHandleResult Save(DomainEntityContext<BuyQCBillEntity> doMainContext);
        /// <summary>
        /// Runs through the IDbContext passed in and identifies the bill by number ID, type, code
        /// and EID.
        /// </summary>
        ResultOutput ReverseAudit(IDbContext dbContext, long billnumberid, BillType billType, string billCode, int EID);
        /// <summary>
        /// Takes a List, an eid and a BillOperationType along with the caller's IDbContext, and
        /// returns one BillBatchHandleResult.
        /// </summary>
        BillBatchHandleResult GenerateSave(List<BuyQCBillEntity> list, int eid, BillOperationType type, IDbContext dbContext);

    }
}
