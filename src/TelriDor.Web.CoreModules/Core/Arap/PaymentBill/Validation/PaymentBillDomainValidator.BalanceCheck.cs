/*
 * Validates a payment or receipt bill's settlement section against the system settlement
 * configuration and the source bills it settles, throwing a BillHandleResultException on the first
 * rule it breaks. The configuration flags first decide which settle styles are allowed; style 0
 * then skips the rest. Style 1 walks PaymentBillEntity.BillDetails and style 2 walks
 * PaymentBillEntity.GoodsDetails. Each row is checked against the source bill's index table (and,
 * for goods, its detail table), which is looked up in SYS_BILLNAME by bill type and queried inside
 * IDbContext.Transaction. A final comparison of the detail total against the settled total can
 * raise a skippable confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using JalviTec.ORM;
using TelriDor.DbConnection;
namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation
{
    public partial class PaymentBillDomainValidator : IPaymentBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// 收付款单按结算方式校验
        /// </summary>
        public void CheckGatheringBillBalance()
        {
            // Reused as the SQL text buffer for every source-bill query below; it holds no bill id
            // itself.
            string bID = string.Empty;

            // ThrowError throws when its condition is true, so with both settlement flags on, any
            // style other than 0 passes here.
            if (UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(PaymentBillEntity.SettleStyle == 0, $"系统启用【收付款环节按单结算】和【收付款环节按商品结算】配置，不能切换到普通付款模式！");
            }

            // With only the per-bill flag on, only style 1 is allowed; styles 0 and 2 throw.
            if (UserConfigSetting.paymenforbill && !UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(PaymentBillEntity.SettleStyle == 0 || PaymentBillEntity.SettleStyle == 2, $"系统启用【收付款环节按单结算】配置，不能切换到非【按单结算】模式！");
            }

            // With only the per-goods flag on, only style 2 is allowed; styles 0 and 1 throw.
            if (!UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(PaymentBillEntity.SettleStyle == 0 || PaymentBillEntity.SettleStyle == 1, $"系统启用【收付款环节按商品结算】配置，不能切换到非【按商品结算】模式！");
            }

            // Style 0 passes the checks above only when neither flag is set, so this early return
            // is reached only in that case.
            if (PaymentBillEntity.SettleStyle == 0) return;

            // nTotal collects the amount being paid and nCompleteTotal the amount being settled;
            // both start at zero and are compared at the end.
            decimal nTotal = new decimal(), nCompleteTotal = new decimal();

            //获取商品结算的总金额
            foreach (PaymentBillDetailEntity item in PaymentBillEntity.Details)
            {
                // With no detail rows nTotal stays at the preference amount alone, which makes the
                // final confirmation more likely to fire.
                nTotal += item.NTotal.ToTotal();
            }

            //加上优惠金额
            nTotal += PaymentBillEntity.NPreferenceMoney.ToTotal();

            // Style 1 settles whole source bills; each row names a bill through BillType and
            // GoodsBillNumberID.
            if (PaymentBillEntity.SettleStyle == 1)
            {
                foreach (CompleteTotalByBillEntity item in PaymentBillEntity.BillDetails)
                {
                    // A row in a different currency from the header aborts before anything is
                    // added for it.
                    BillHandleResultException.ThrowError(PaymentBillEntity.CID != item.CID, $"表头币种与结算单据币种不一致!");
                    nCompleteTotal += item.NCompleteTotal.ToTotal();
                    // Resolves which index table holds this bill type; the table name is spliced
                    // into the later queries, so every check for the row depends on this lookup.
                    var bd = IDbContext.QueryFirstOrDefault(
                        "SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, IDbContext.Transaction);
                    // A zero amount is rejected first, so the sign rules below never see zero.
                    if (item.NCompleteTotal == 0)
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额为0，不能按单结算!", item.__RowIndex + 1, string.Empty));
                    // Sign rules: with uncompleted 100, an amount of 120 fails and 80 passes. With
                    // uncompleted -50, an amount of -30 passes, -60 fails, and any amount of zero
                    // or more fails.
                    if (item.NUnCompletetotal >= 0 && item.NCompleteTotal.ToTotal() > item.NUnCompletetotal.ToTotal())
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", item.__RowIndex + 1, string.Empty));
                    else if (item.NUnCompletetotal >= 0 && item.NCompleteTotal <= 0) BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行未结算金额大于0，本次结算金额不能小于等于0!", item.__RowIndex + 1, string.Empty));
                    else if (item.NUnCompletetotal < 0 && item.NCompleteTotal >= 0) BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", item.__RowIndex + 1, string.Empty));
                    else if (item.NUnCompletetotal < 0 && item.NCompleteTotal.ToTotal() < 0 && Math.Abs(item.NCompleteTotal.ToTotal()) > Math.Abs(item.NUnCompletetotal.ToTotal()))
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能小于未结算金额!", item.__RowIndex + 1, string.Empty));
                    // Any index row with the same bill number but a different SID means the source
                    // bill belongs to another branch.
                    bID = $"SELECT TOP 1 billnumberid FROM {bd.Indextable} where billnumberid=@billnumberid and SID <>@SID";
                    var purch = IDbContext.QueryFirstOrDefault(bID, new { billnumberid = item.GoodsBillNumberID, SID = PaymentBillEntity.SID }, IDbContext.Transaction);
                    if (purch != null)
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行分支机构不一致，不能结算!", item.__RowIndex + 1, string.Empty));
                    // A source bill already carrying settlestyle 2 is in goods settlement and
                    // cannot also be settled by bill.
                    bID = $@"SELECT TOP 1 billnumberid
                                          FROM {bd.Indextable} a
                                          where a.billnumberid=@billnumberid  and settlestyle=2  ";
                    purch = IDbContext.QueryFirstOrDefault(bID, new { billnumberid = item.GoodsBillNumberID }, IDbContext.Transaction);
                    if (purch != null)
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行存在按商品结算过程，不能按单结算!", item.__RowIndex + 1, string.Empty));
                    // When the bill is not in all-modify mode, a source bill that is already fully
                    // settled is rejected. The completeness test depends on the index table: it
                    // also requires the amount columns to add up to NTotalMoney, including
                    // NTotalInMoney only for the first group of tables.
                    if (!PaymentBillEntity.IsAllModify)
                    {
                        if (bd.Indextable == "Bill_BuyIndex" || bd.Indextable == "Bill_FundIndex" || bd.Indextable == "Bill_SubcontractIndex" || bd.Indextable == "Bill_SubcontractShareFeeIndex")
                            bID = $@"SELECT TOP 1 billcode
                                      FROM {bd.Indextable} a
                                      where a.billnumberid=@billnumberid  and settlestate=2 and 
                                      NPreferenceMoney+NTotalInMoney+NCompleteTotal+nchargeofftotal=NTotalMoney";
                        else if (bd.Indextable == "Bill_ARAPIndex")
                            bID = $@"SELECT TOP 1 billcode
                                      FROM {bd.Indextable} a
                                      where a.billnumberid=@billnumberid  and settlestate=2 and NPreferenceMoney+NCompleteTotal+nchargeofftotal=NTotalMoney";
                        else
                            bID = $@"SELECT TOP 1 billcode
                                      FROM {bd.Indextable} a
                                      where a.billnumberid=@billnumberid  and settlestate=2";
                        // SelectFirstRow gives null when no fully settled record matches, so only
                        // a match raises the error.
                        var det = IDbContext.SelectFirstRow(bID, new { billnumberid = item.GoodsBillNumberID }, IDbContext.Transaction);
                        var billcode = string.Empty;
                        if (det != null)
                        {
                            // Reads the source bill code so the message can name the settled bill,
                            // with an empty string when the column is null.
                            billcode = det.GetValue<string>("billcode", "");
                            BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行【{1}】已经结算完成，不能按单结算!", item.__RowIndex + 1, billcode, string.Empty));
                        }
                    }
                    //判断该单据是否已被红冲
                    bID = $@"SELECT TOP 1 billnumberid
                                          FROM {bd.Indextable} a
                                          where a.billnumberid=@billnumberid  and RedWord!=0";
                    // A nonzero RedWord on the source index row marks it as red-reversed, and such
                    // a bill cannot be settled.
                    var iswordID = IDbContext.QueryFirstOrDefault(bID, new { billnumberid = item.GoodsBillNumberID }, IDbContext.Transaction);
                    if (iswordID != null)
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行单据已经被红冲，无法进行结算!", item.__RowIndex + 1, string.Empty));
                }
            }

            //按照商品结算
            if (PaymentBillEntity.SettleStyle == 2)
            {
                // Style 2 settles individual goods lines, so quantity is checked as well as the
                // source bill.
                foreach (CompleteTotalByGoodsEntity item in PaymentBillEntity.GoodsDetails)
                {
                    BillHandleResultException.ThrowError(PaymentBillEntity.CID != item.CID, $"表头币种与结算单据币种不一致!");
                    nCompleteTotal += item.NCompleteTotal.ToTotal();
                    // Both the index table and the detail table for the bill type are read from
                    // SYS_BILLNAME; the detail table is used only by the last quantity check.
                    var bd = IDbContext.QueryFirstOrDefault(
                        "SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, IDbContext.Transaction);
                    var detailtable = IDbContext.QueryFirstOrDefault(
                        @"SELECT TOP 1  DetailTable   as    detailtable
                                                                     FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, IDbContext.Transaction);
                    // A zero quantity is rejected before the sign rules, so those rules never see
                    // zero.
                    if (item.CompleteQTY == 0)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量为0，不能按商品结算!", item.__RowIndex + 1, string.Empty));

                    // A zero tax price means the line has nothing to settle. The chain is else-if,
                    // so only the first failing rule reports.
                    if (item.NTaxPrice == 0)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行商品单价为0，不需要进行结算!", item.__RowIndex + 1, string.Empty));
                    else if ((item.UnCompleteQTY > 0 && item.CompleteQTY > item.UnCompleteQTY) || (item.UnCompleteQTY < 0 && item.CompleteQTY > 0))
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", item.__RowIndex + 1, string.Empty));
                    else if (item.UnCompleteQTY > 0 && item.CompleteQTY < 0)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", item.__RowIndex + 1, string.Empty));
                    else if (item.UnCompleteQTY < 0 && Math.Abs(item.CompleteQTY) > Math.Abs(item.UnCompleteQTY))
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能小于未结算数量", item.__RowIndex + 1, string.Empty));
                    // Same branch check as in per-bill settlement: a matching bill number under
                    // another SID is rejected.
                    bID = $"SELECT TOP 1 billnumberid FROM {bd.Indextable} where billnumberid=@billnumberid and SID <>@SID";
                    var purch = IDbContext.QueryFirstOrDefault(bID, new { billnumberid = item.GoodsBillNumberID, SID = PaymentBillEntity.SID }, IDbContext.Transaction);
                    if (purch != null)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行分支机构不一致，不能结算!", item.__RowIndex + 1, string.Empty));
                    //增加损益单
                    if (new List<int>() { 115, 116, 128, 129, 450 }.Contains(item.BillType))
                    {
                        // The query returns a code only when a blocking amount exists: 1 for
                        // preference money and 2 for charge-off total, with preference winning
                        // when both are set. No row means no block.
                        bID = $@"SELECT case when  npreferenceMoney <>0 then 1 when nchargeofftotal<>0 then  2 end  as billnumberid FROM {bd.Indextable} where billnumberid=@billnumberid and  (npreferenceMoney<>0 or nchargeofftotal<>0) ";
                        purch = IDbContext.QueryFirstOrDefault(bID, new { billnumberid = item.GoodsBillNumberID }, IDbContext.Transaction);
                    }
                    else if (new List<int>() { 404, 405 }.Contains(item.BillType))
                    {
                        //增加付款单和收款单
                        bID = $@"SELECT 2  as billnumberid  FROM {bd.Indextable} where billnumberid=@billnumberid and   nchargeofftotal<>0 ";
                        // For these two bill types only the charge-off total is checked, so the
                        // code can only be 2.
                        purch = IDbContext.QueryFirstOrDefault(bID, new { billnumberid = item.GoodsBillNumberID }, IDbContext.Transaction);
                    }
                    else
                    {
                        //控制各种金额不能相加
                        bID = $@"SELECT case when   npreferenceMoney <>0 then 1  when nchargeofftotal<>0 then  2  when ntotalinmoney<>0 then 3 end  as billnumberid  FROM {bd.Indextable} where billnumberid=@billnumberid and    (npreferenceMoney<>0 or nchargeofftotal<>0 or ntotalinmoney<>0) ";
                        // Other bill types also block on ntotalinmoney, returned as code 3 after
                        // the preference and charge-off checks.
                        purch = IDbContext.QueryFirstOrDefault(bID, new { billnumberid = item.GoodsBillNumberID }, IDbContext.Transaction);
                    }

                    // The code is compared as text because it comes back from a dynamic query row.
                    if (purch != null && Convert.ToString(purch.billnumberid) == "1")
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行有抹零金额，不能按商品结算！", item.__RowIndex + 1, string.Empty));

                    if (purch != null && Convert.ToString(purch.billnumberid) == "2")
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行有核销金额，不能按商品结算！", item.__RowIndex + 1, string.Empty));

                    if (purch != null && Convert.ToString(purch.billnumberid) == "3")
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行有收款金额，不能按商品结算！", item.__RowIndex + 1, string.Empty));

                    // A source bill already marked settlestyle 1 is being settled by bill and
                    // cannot switch to goods settlement.
                    bID = $@"SELECT TOP 1 billnumberid
                                                                                    FROM {bd.Indextable} a
                                                                                    where a.billnumberid=@billnumberid  and settlestyle=1  ";
                    purch = IDbContext.QueryFirstOrDefault(bID, new { billnumberid = item.GoodsBillNumberID }, IDbContext.Transaction);
                    if (purch != null)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行存在按单结算过程，不能按商品结算!", item.__RowIndex + 1, string.Empty));
                    // Checks the stored detail line: with qty 10, completeqty 7 and 4 requested,
                    // 10 < 11 matches and the row is rejected. isnull treats a missing completeqty
                    // as 0.
                    bID = $@"SELECT TOP 1 billnumberid
                                                                                    FROM {detailtable.detailtable} a
                                                                                    where a.billnumberid=@billnumberid  and a.id=@goodsbillid and (qty<isnull(completeqty,0)+@completeqty)  ";
                    purch = IDbContext.QueryFirstOrDefault(bID, new { billnumberid = item.GoodsBillNumberID, goodsbillid = item.GoodsBillID, completeqty = item.CompleteQTY }, IDbContext.Transaction);
                    if (purch != null)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行未结算数量小于本次结算数量，不能按商品结算!", item.__RowIndex + 1, string.Empty));
                }
            }

            //提醒付款总金额大于结算的总金额
            if (nTotal.ToTotal() < nCompleteTotal.ToTotal() && PaymentBillEntity.CheckIndex != -1)
                BillHandleResultException.ThrowConfirmWithSkip(true, $"付款总金额大于结算的总金额，您确认要继续结算吗？", MsgType.WithBillConfirm, -1);
        }
    }
}
