/*
 * Checks the payment bill held by the validator against the database, always within the
 * validator's current transaction. One check looks up the order linked from each detail line and
 * stops the save if that order is missing, stopped, or differs from the bill in currency, branch
 * or settlement unit. The other check sends every settlement detail to a stored procedure as a
 * table parameter and rejects any detail whose bill type and number pair is not returned.
 */
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation
{
    public partial class PaymentBillDomainValidator : IPaymentBillDomainValidator,IDomainValidator
    {
        #region 校验款单明细分录-相关应收付单据是否不存在
        /// <summary>
        /// 校验款单明细分录-相关应收付单据是否不存在
        /// </summary>
        private void CheckRelevanceBill()
        {
            foreach (var item in PaymentBillEntity.Details)
            {
                // An order id of zero or less means the line has no linked order, so no lookup is
                // done for it.
                if (item.OrderBillNumberID > 0)
                {
                    var sql = "SELECT IsStop,Deposit,TotalinMoney,CID,AID,SID,BID,DealBID FROM dbo.Bill_OrderIndex WHERE billNumberId=@BillID";
                    var order = IDbContext.QueryFirstOrDefault(sql,new {BillID = item.OrderBillNumberID}, IDbContext.Transaction);
                    // The checks run in this order: the order exists, the order is not stopped,
                    // then the currency, branch and settlement unit match the payment bill.
                    BillHandleResultException.ThrowError(order == null, "付款单与关联订单不存在或者已被删除，不能保存");
                    BillHandleResultException.ThrowError((bool)order.IsStop, "付款单关联的订单已被中止，不能保存");
                    BillHandleResultException.ThrowError((int)order.CID != PaymentBillEntity.CID, "付款单与关联订单的币种不一致，不能保存");
                    BillHandleResultException.ThrowError((int)order.SID != PaymentBillEntity.SID, "付款单与关联订单的分支机构不一致，不能保存");
                    BillHandleResultException.ThrowError((int)order.BID != PaymentBillEntity.BID, "付款单与关联订单的结算单位不一致，不能保存");
                }
            }
        }

        #endregion

        #region 单据结算明细.结算单据不存在，如被删除
        /// <summary>
        /// 单据结算明细.结算单据不存在，如被删除
        /// </summary>
        private void CheckDetailBillsIsExists()
        {
            var billDetails = PaymentBillEntity.BillDetails;
            var paramBillDetails = new[] { "BillType", "BillNumberID" };
            // The columns are named to match the stored procedure's table parameter.
            // GoodsBillNumberID is stored in the BillNumberID column.
            DataTable tb = new DataTable();
            foreach (var item in paramBillDetails)
            {
                tb.Columns.Add(item);
            }
            foreach (var detail in billDetails)
            {
                DataRow dr = tb.NewRow();
                dr["BillType"] = detail.BillType;
                dr["BillNumberID"] = detail.GoodsBillNumberID;
                tb.Rows.Add(dr);
            }
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@tb", tb);
            // Every detail is sent in one call, with a timeout of 3600 seconds.
            var billDb = IDbContext.Query<dynamic>("Web_GetListedBill", parameters, IDbContext.Transaction, commandTimeout: 3600, commandType: CommandType.StoredProcedure);
            foreach (var detail in billDetails)
            {
                // The row number in the message is __RowIndex plus one, so index 0 shows as row 1.
                if (!billDb.Any(
                    s => s.Billtype == detail.BillType && detail.GoodsBillNumberID == s.BillNumberID))
                    BillHandleResultException.ThrowError(true , string.Format("单据结算明细第【{0}】行结算单据不存在!", detail.__RowIndex + 1, string.Empty));
            }

        }

        #endregion
    }
}
