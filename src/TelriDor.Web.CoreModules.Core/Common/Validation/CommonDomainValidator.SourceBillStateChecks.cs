/*
 * Detects stale bill data by reading the stored reference flags of an order or allot request by
 * bill number id and comparing them with the flags the caller passes in. Any mismatch is reported
 * through BillHandleResultException.ThrowError, and a missing row passes without error. Both
 * checks use the DbContext property, which must be set before either is called.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        protected DbContext DbContext { get; set; }

        public void CheckOrderBillStateChange(long billnumberid, bool isgoodsbillrefer,bool ismoneybillrefer,
            bool isBuyOrderRefer,bool isallotRefer,bool IsMRPRefer,bool IsSelfMadeTaskRefer,
            bool IsSubcontractTaskRefer,  bool IsBuyBillRefer)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@billnumberid", billnumberid);
            // The read runs on DbContext.Transaction, so it sees rows already changed in the same
            // unit of work.
            dynamic orderIndex = DbContext.QueryFirstOrDefault("SELECT IsMoneyBillRefer, IsGoodsBillRefer,IsBuyOrderRefer,IsAllotBillRefer,IsMRPRefer,IsSelfMadeTaskRefer,IsSubcontractTaskRefer,IsBuyBillRefer  FROM dbo.Bill_OrderIndex WHERE billnumberid=@billnumberid", parameters, DbContext.Transaction);

            if (orderIndex != null)
            {
                // All eight flags must match. For example, a stored IsMRPRefer of true with a
                // passed-in false triggers the error.
                if ((orderIndex.IsGoodsBillRefer != isgoodsbillrefer) || (orderIndex.IsMoneyBillRefer != ismoneybillrefer) || (orderIndex.IsBuyOrderRefer != isBuyOrderRefer) || (orderIndex.IsAllotBillRefer != isallotRefer) || (orderIndex.IsMRPRefer != IsMRPRefer) || (orderIndex.IsSelfMadeTaskRefer != IsSelfMadeTaskRefer) || (orderIndex.IsSubcontractTaskRefer != IsSubcontractTaskRefer) || (orderIndex.IsBuyBillRefer != IsBuyBillRefer))
                {
                    BillHandleResultException.ThrowError(true, "该订单状态已发生改变，请重新调入订单处理");
                }
            }

        }
        public void CheckAllotBillStateChange( long BillNumberID,  bool isbillrefer) {
            var parameters = new SqlDbParameters();
            parameters.Add("@BillNumberID", BillNumberID);
            // An allot request index carries only this one reference flag.
            dynamic index = DbContext.QueryFirstOrDefault("SELECT IsBillRefer FROM Bill_AllotRequestIndex WHERE BillNumberID=@BillNumberID", parameters, DbContext.Transaction);
            if (index != null)
            {
                if ( index.IsBillRefer != isbillrefer)
                {
                    BillHandleResultException.ThrowError(true, "该调拨申请单状态已发生改变，请重新调入调拨申请单处理");
                }
            }
        }
    }
}
