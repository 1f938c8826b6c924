/*
 * Declares the domain operations for BuyPQSendBillEntity: save through a DomainEntityContext,
 * reverse audit by number ID, and batch generate-save of an entity list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Domain
{
    public interface IBuyPQSendBillDomainService
    {

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
         BillHandleResult Save(DomainEntityContext<BuyPQSendBillEntity> doMainContext);
        /// <summary>
        /// Takes the caller's IDbContext together with the bill's number ID, type, code and EID.
        /// The reversal therefore runs through a context the caller owns.
        /// </summary>
        ResultOutput ReverseAudit(IDbContext dbContext, long billnumberid, BillType billType, string billCode, int EID);


         /// <summary>
         /// Takes the whole entity list with an eid, a BillOperationType and the caller's
         /// IDbContext, and returns one BillBatchHandleResult.
         /// </summary>
         BillBatchHandleResult GenerateSave(List<BuyPQSendBillEntity> list, int eid, BillOperationType type, IDbContext dbContext);




    }
}
