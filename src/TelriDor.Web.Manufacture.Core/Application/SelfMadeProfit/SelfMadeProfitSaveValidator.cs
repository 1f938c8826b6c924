/*
 * Before an existing self-made cost bill is saved again, rereads its stored header and raises a
 * state error when the bill is gone, already audited, or its IsPriceResponseRefer or
 * IsSaleOrderRefer flag differs from the value sent. Callers build it with an open context and the
 * DTO, then call Execute.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit
{
    /// <summary>
    /// 自制件成本核算单保存验证类
    /// </summary>
    public class SelfMadeProfitSaveValidator
    {
        private IDbContext db;
        private SelfMadeProfitBillIndex_SaveDto args;
        /// <summary>
        /// The read runs on db.Transaction, so the context passed in should be the one carrying the
        /// save transaction.
        /// </summary>
        public SelfMadeProfitSaveValidator(IDbContext db, SelfMadeProfitBillIndex_SaveDto input)
        {
            this.db = db;
            this.args = input;
        }

        public void Execute()
        {
            // A null input raises a state error before any database access.
            if (this.args == null)
            {
                BillHandleResultException.ThrowStateError("检查单据状态时，参数异常！");
            }

            CheckStatus();
        }



        /// <summary>
        /// 检查审核状态
        /// </summary>
        void CheckStatus()
        {
            // A BillNumberID of 0 or below marks a bill that has not been stored yet, so there is
            // nothing to compare against.
            if (this.args.BillNumberID <= 0)
            {
                return;
            }

            var sql = @"SELECT IsPriceResponseRefer,IsSaleOrderRefer,ifaudit FROM dbo.Bill_SelfMadeProfitIndex WHERE BillNumberID=@billnumberID AND billtype=@billtype";
            var parameters = new SqlDbParameters();
            parameters.Add("@billnumberID", this.args.BillNumberID);
            parameters.Add("@billtype", this.args.BillType);

            // Reads within the caller's transaction, so the check sees the row as that transaction
            // sees it.
            IHashObject buy = db.SelectFirstRow(sql, parameters, db.Transaction);
            if (buy == null)
            {
                BillHandleResultException.ThrowStateError("检查单据状态时，该单据不存在！");
            }

            if (buy.GetValue<bool>("ifaudit"))
            {
                BillHandleResultException.ThrowStateError("该单据已审核，请重新调入单据处理！");
            }

            // A missing column value counts as false, so if the stored value is absent while the
            // client sends true, a state error is raised.
            var isPriceResponseRefer = buy.GetValue<bool>("ispriceresponserefer", false);
            if (args.IsPriceResponseRefer != isPriceResponseRefer)
            {
                BillHandleResultException.ThrowStateError("该单据状态已发生改变，请重新调入单据处理！");
            }

            var isSaleOrderRefer = buy.GetValue<bool>("issaleorderrefer", false);
            if (args.IsSaleOrderRefer != isSaleOrderRefer)
            {
                BillHandleResultException.ThrowStateError("该单据状态已发生改变，请重新调入单据处理！");
            }
        }

    }
}
