/*
 * Before a payment bill is saved, checks every detail line that links to an order bill against
 * that order's row in dbo.Bill_OrderIndex. The save is rejected with a BillHandleResultException
 * if the order is missing or stopped, or if its CID, SID or BID differs from the payment bill's.
 */
#region Using

using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Utils;

#endregion

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation
{
    public partial class PaymentBillDomainValidator : IPaymentBillDomainValidator, IDomainValidator
    {
        private void CheckRelevanceBill()
        {
            foreach (var detail in this.PaymentBillEntity.Details)
            {
                // Details with an OrderBillNumberID of zero or less have no linked order and are
                // skipped.
                if (detail.OrderBillNumberID > 0)
                {
                    string queryString =
                        string.Format("SELECT IsStop,Deposit,TotalinMoney,CID,AID,SID,BID,DealBID FROM dbo.Bill_OrderIndex WHERE billNumberId=@BillID");
                    // The query is passed DbContext's open transaction, so the read takes part in
                    // that transaction.
                    dynamic relevanceOrderBill = DapperExtensions.QueryFirstOrDefault(this.DbContext, queryString,
                        new {BillID=detail.OrderBillNumberID}, this.DbContext.Transaction);

                    // This null check must come first, because the lines below read members of the
                    // dynamic row.
                    BillHandleResultException.ThrowError((relevanceOrderBill == null),
                        "付款单与关联订单不存在或者已被删除，不能保存");

                    BillHandleResultException.ThrowError((bool)(relevanceOrderBill.IsStop), "付款单关联的订单已被中止，不能保存");

                    // The first failing check throws, so this order decides the message shown. For
                    // example, a stopped order whose CID also differs reports only the stop.
                    BillHandleResultException.ThrowError(((int)relevanceOrderBill.CID != this.PaymentBillEntity.CID),
                        "付款单与关联订单的币种不一致，不能保存");
                    BillHandleResultException.ThrowError(((int)relevanceOrderBill.SID != this.PaymentBillEntity.SID),
                        "付款单与关联订单的分支机构不一致，不能保存");
                    BillHandleResultException.ThrowError(((int)relevanceOrderBill.BID != this.PaymentBillEntity.BID),
                        "付款单与关联订单的结算单位不一致，不能保存");
                }
            }
        }
    }
}
