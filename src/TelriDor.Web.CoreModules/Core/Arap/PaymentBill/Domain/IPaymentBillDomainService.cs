/*
 * Domain contract for payment bills. It has a counterpart to each gathering bill service member,
 * typed to PaymentBillEntity, and adds SaveAndPass, which, like ImportBill and
 * QueryPaymentSourceBill, works through a caller-supplied IDbContext.
 */
using TelriDor.Web.Core.Billings;
using System.Collections.Generic;
using TelriDor.Web.CoreModules.Application.Entitys.PaymentBill;
using TelriDor.DbConnection;
using TelriDor.Web.Models.Bill;
using TelriDor;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain
{
    public interface IPaymentBillDomainService
    {
        BillHandleResult Save(PaymentBillEntity entity);
        BillHandleResult Pass(PaymentBillEntity entity);
        BillHandleResult SaveAndPass(IDbContext dbContext, PaymentBillEntity entity);
        BillHandleResult AllModifyPass(PaymentBillEntity entity, bool IsCruxDataModify);
        PaymentBillOutputEntity LoadBill(long billNumberID);
        BillHandleResult PassReBalance(PaymentBillEntity entity);
        BillHandleResult DeleteProcess(PaymentBillEntity entuty);
        ResultInfo ImportBill(IDbContext dbContext, PaymentBillEntity entity);
        /// <summary>
        /// Maps a list of BillIDEntity to a list of PaymentToSourceBillEntity through the given
        /// IDbContext.
        /// </summary>
        IList<PaymentToSourceBillEntity> QueryPaymentSourceBill(IDbContext dbContext, IList<BillIDEntity> sourceBill);
    }
}
