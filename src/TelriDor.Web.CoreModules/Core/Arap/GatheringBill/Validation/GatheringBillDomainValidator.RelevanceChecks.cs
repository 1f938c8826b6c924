/*
 * Checks a gathering bill's linked records before it is saved, throwing a
 * BillHandleResultException with a message as soon as one check fails. CheckRelevanceBill walks
 * the bill's Details. For each one it checks a linked order row from Bill_OrderIndex against the
 * bill's CID, SID and BID, then applies the VIP card rules. CheckDetailBillsIsExists sends all
 * settlement lines to a stored procedure in one table parameter and requires each line to appear
 * in the result. Both queries run on the context's current transaction.
 */
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.Web.CoreModules.Core.Common;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Languages;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation
{
    public partial class GatheringBillDomainValidator : IGatheringBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// 关联订单及会员卡检查
        /// </summary>
        private void CheckRelevanceBill()
        {
            foreach (var detail in GatheringBillEntity.Details)
            {
                // Only details with a positive order id are checked against an order, but the VIP
                // checks below run for every detail.
                if (detail.OrderBillNumberID > 0)
                {
                    string sql =
                        @"SELECT IsStop,Deposit,TotalinMoney,CID,AID,SID,BID,DealBID FROM dbo.Bill_OrderIndex WHERE billNumberId=@BillID";

                    var orderFirst = IDbContext.QueryFirstOrDefault(sql, new {BillID = detail.OrderBillNumberID},
                        transaction: this.IDbContext.Transaction);

                    BillHandleResultException.ThrowError(orderFirst == null,
                        "收款单与关联订单不存在或者已被删除，不能保存");
                    // The field checks come after the null check, so orderFirst is read only when
                    // a row was found.
                    BillHandleResultException.ThrowError((bool) orderFirst.IsStop, "收款单关联的订单已被中止，不能保存");
                    BillHandleResultException.ThrowError((int) orderFirst.CID != this.GatheringBillEntity.CID,
                        "收款单与关联订单的币种不一致，不能保存");
                    BillHandleResultException.ThrowError((int) orderFirst.SID != this.GatheringBillEntity.SID,
                        "收款单与关联订单的分支机构不一致，不能保存");
                    BillHandleResultException.ThrowError((int) orderFirst.BID != this.GatheringBillEntity.BID,
                        "收款单与关联订单的结算单位不一致，不能保存");
                }

                ValidatorUtil.CheckVipApplyStype(detail.VipID, this.GatheringBillEntity.SID);
                ValidatorUtil.CheckVipCardNo(detail.VipID, this.GatheringBillEntity.BillDate);
                //会员卡余额必须支付够
                if (!this.GatheringBillEntity.Draft && detail.VipID > 0 &&
                    (detail.NTotal - (detail.BalanceChargeMoney ?? 0) > 0))
                {
                    // Non-draft bills only. Example: NTotal 100 with a null BalanceChargeMoney
                    // counts the balance as 0, so 100 > 0 throws. With a balance of 100 the
                    // difference is 0 and the detail passes.
                    BillHandleResultException.ThrowError("您输入的会员卡会员充值余额不够支付，请调整支付方式");
                }
            }
        }

        /// <summary>
        /// 单据结算明细处理
        /// </summary>
        private void CheckDetailBillsIsExists()
        {
            //单据间结算明细

            var BillDetails = this.GatheringBillEntity.BillDetails;

            string[] paramArr = new string[]
            {
                "BillType",
                "BillNumberID"
            };

            // The columns are added without a type, so both values go into the @tb table as
            // strings.
            DataTable tb = new DataTable();

            foreach (var col in paramArr)
            {
                tb.Columns.Add(col);
            }

            foreach (var detail in BillDetails)
            {
                DataRow row = tb.NewRow();
                row["BillType"] = detail.BillType;
                // The line's GoodsBillNumberID fills the BillNumberID column, which is also the
                // field matched against the procedure's result.
                row["BillNumberID"] = detail.GoodsBillNumberID;
                tb.Rows.Add(row);
            }

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@tb", tb);
            //存储过程返回来的数据
            var existDetails =
                IDbContext.Query<dynamic>("Web_GetListedBill", parameters,
                    transaction: this.IDbContext.Transaction,
                    buffered: true,
                    commandTimeout: 3600,
                    commandType: CommandType.StoredProcedure);

            foreach (var detail in BillDetails)
            {
                // Each line is matched on the result's Billtype and BillNumberID, scanning every
                // returned row per line. The dynamic comparison is cast to bool for Any.
                var isExit = existDetails.Any(s => (bool) (s.Billtype == detail.BillType && s.BillNumberID == detail.GoodsBillNumberID));

                if (isExit == false)
                {
                    // The reported row is __RowIndex + 1, so index 0 shows as row 1. The first
                    // missing line stops the loop.
                    BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算单据不存在!", detail.__RowIndex + 1));
                }
            }

        }
    }
}
