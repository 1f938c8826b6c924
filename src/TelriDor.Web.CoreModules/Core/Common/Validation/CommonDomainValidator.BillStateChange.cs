/*
 * Rejects stale bill data by re-reading a bill's stored reference flags within the current
 * database transaction and comparing them with the values the caller passes in. The order check
 * covers many flags from Bill_OrderIndex, and the allot-request check covers a single flag from
 * Bill_AllotRequestIndex. Any mismatch throws a bill-handling error asking the user to reload the
 * bill. If the bill row does not exist, neither method raises an error.
 */
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Repository;
using JalviTec.ORM;
using TelriDor.DbConnection;
using JalviTec;
using JalviTec.Standard;
using TelriDor.Web.Languages;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    /// <summary>
    /// 订单单据状态验证（订单关联性时）
    /// </summary>
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// 检查订单单据关联状态是否发生改变
        /// </summary>
        public void CheckOrderBillStateChange(long billnumberid,int billtype, bool isgoodsbillrefer, bool ismoneybillrefer, bool isBuyOrderRefer, bool isallotRefer, bool IsMRPRefer, bool IsSelfMadeTaskRefer, bool IsSubcontractTaskRefer, bool IsBuyBillRefer, long IsRequest, int IsPQDone, int IsPQBillRefer)
        {

            string sql = "SELECT IsMoneyBillRefer, IsGoodsBillRefer,IsBuyOrderRefer,IsAllotBillRefer,IsMRPRefer,IsSelfMadeTaskRefer,IsSubcontractTaskRefer,IsBuyBillRefer,IsRequest,IsPQDone,IsPQBillRefer "
                        + " FROM dbo.Bill_OrderIndex WHERE billnumberid=@billnumberid";
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@billnumberid", billnumberid);
            // Passing IDbContext.Transaction keeps this read inside the caller's transaction, so
            // it also sees changes made earlier in the same unit of work.
            var order = IDbContext.QueryFirstOrDefault(sql, dbParameters, IDbContext.Transaction);

            // A missing order row is not treated as a change; the method simply returns.
            if (order != null)
            {
                bool orderGoodsBillRefer = order.IsGoodsBillRefer;
                bool orderMoneyBillRefer = order.IsMoneyBillRefer;
                bool orderBuyOrderRefer = order.IsBuyOrderRefer;
                bool orderAllotBillRefer = order.IsAllotBillRefer;
                bool orderMRPRefer = order.IsMRPRefer;
                bool orderSelfMadeTaskRefer = order.IsSelfMadeTaskRefer;
                bool orderSubcontractTaskRefer = order.IsSubcontractTaskRefer;
                bool orderBuyBillRefer = order.IsBuyBillRefer;
                // IsRequest is a long and the PQ fields are ints, so they are compared by exact
                // value rather than as true/false flags.
                long orderRequest = order.IsRequest;
                int orderPQDone = order.IsPQDone;
                int orderPQBillRefer = order.IsPQBillRefer;

                // The buy-bill flag only counts for sales orders. For example, if the stored value
                // is true and false is passed, a sales order throws, while any other bill type
                // passes this term.
                if (orderGoodsBillRefer != isgoodsbillrefer || orderMoneyBillRefer != ismoneybillrefer
                    || orderBuyOrderRefer != isBuyOrderRefer || orderAllotBillRefer != isallotRefer
                    || orderMRPRefer != IsMRPRefer || orderSelfMadeTaskRefer != IsSelfMadeTaskRefer
                    || orderSubcontractTaskRefer != IsSubcontractTaskRefer
                    || (billtype == (int)TelriDor.Web.Models.BillType.SALEORDER_VCHTYPE && orderBuyBillRefer != IsBuyBillRefer)
                    || orderRequest != IsRequest
                    || orderPQDone != IsPQDone
                    || orderPQBillRefer != IsPQBillRefer)
                {
                    //订单状态发生改变
                    BillHandleResultException.ThrowError(true, "该订单状态已发生改变，请重新调入订单处理");
                }
            }
        }
        /// <summary>
        /// 检查调拨申请单关联状态是否发生改变
        /// </summary>
        public void CheckAllotBillStateChange(long BillNumberID, bool isbillrefer)
        {

            string sql = "SELECT IsBillRefer FROM Bill_AllotRequestIndex WHERE BillNumberID=@BillNumberID";
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@BillNumberID", BillNumberID);
            // As with orders, a missing allot-request row skips the check without an error.
            var allot = IDbContext.QueryFirstOrDefault(sql, dbParameters, IDbContext.Transaction);

            if (allot != null)
            {
                bool allotBillRefer = allot.IsBillRefer;
                if (allotBillRefer != isbillrefer)
                {
                    //状态发生改变
                    BillHandleResultException.ThrowError(true, "该调拨申请单状态已发生改变，请重新调入调拨申请单处理");
                }
            }
        }
    }
}
