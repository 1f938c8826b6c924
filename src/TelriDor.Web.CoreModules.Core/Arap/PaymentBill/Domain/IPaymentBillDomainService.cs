/*
 * Declares the payment-bill domain contract. It saves, passes, rebalances and deletes a
 * PaymentBillEntity, and each of these returns a BillHandleResult. LoadBill returns a
 * PaymentBillOutputEntity for a long bill number.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain
{
    public interface IPaymentBillDomainService
    {
        BillHandleResult Save(PaymentBillEntity entity);

        BillHandleResult Pass(PaymentBillEntity entity);

        PaymentBillOutputEntity LoadBill(long billNumberID);

        /// <summary>
        /// 付款重平功能
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        BillHandleResult PassReBalance(PaymentBillEntity entity);

        /// <summary>
        /// 单据删除
        /// </summary>
        /// <param name="entuty"></param>
        /// <returns></returns>
        BillHandleResult DeleteProcess(PaymentBillEntity entuty);
    }
}
