/*
 * Validates a payment bill before it is saved, checking that its settlement mode matches the two
 * payment settings and that each settlement row can legally be settled. SettleStyle 0 skips the
 * row checks. SettleStyle 1 checks whole source bills in BillDetails, and SettleStyle 2 checks
 * goods lines in GoodsDetails. Each row is checked against the source bill's tables, which are
 * found through SYS_BILLNAME inside the current transaction. The first failing check raises
 * BillHandleResultException. A final comparison of the bill's money total with the settled sum may
 * instead raise a confirmation the user can skip.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation
{
    public partial class PaymentBillDomainValidator : IPaymentBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// 检查收付款总金额，结算的总金额
        /// 必须平衡
        /// </summary>
        public void CheckGatheringBillReBalance()
        {
            // Reused as the SQL text buffer for every per-row query below. Each assignment
            // overwrites the previous statement.
            string cttable = string.Empty;

            // With both settings on, the code accepts SettleStyle 1 or 2. With only paymenforbill
            // on, it accepts only 1. With only paymentforptype on, it accepts only 2. With neither
            // on, any value passes. Each ThrowError call here is given the forbidden condition.
            if (UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            { BillHandleResultException.ThrowError(this.PaymentBillEntity.SettleStyle == 0, string.Format("系统启用【收付款环节按单结算】和【收付款环节按商品结算】配置，不能切换到普通付款模式！")); }

            if (UserConfigSetting.paymenforbill && !UserConfigSetting.paymentforptype)
            { BillHandleResultException.ThrowError((this.PaymentBillEntity.SettleStyle == 0 || this.PaymentBillEntity.SettleStyle == 2), string.Format("系统启用【收付款环节按单结算】配置，不能切换到非【按单结算】模式！")); }

            if (!UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            { BillHandleResultException.ThrowError((this.PaymentBillEntity.SettleStyle == 0 || this.PaymentBillEntity.SettleStyle == 1), string.Format("系统启用【收付款环节按商品结算】配置，不能切换到非【按商品结算】模式！")); }

            // Plain payments have no settlement rows to balance, so the config checks above are
            // the only validation for SettleStyle 0.
            if (this.PaymentBillEntity.SettleStyle == 0) { return; }
            decimal total;
            // The money side of the balance. It is the sum of the payment detail amounts plus the
            // preference money.
            total = default(decimal);

            decimal complete;
            // The settled side of the balance. It is accumulated from whichever settlement rows
            // the chosen mode uses. For a SettleStyle other than 1 or 2 it stays 0.
            complete = default(decimal);
            foreach (var t in this.PaymentBillEntity.Details)
            {
                // Each amount passes through ToTotal before summing, as the settled amounts do
                // below, so both sides are compared in the same form.
                total += t.NTotal.ToTotal();
            }
            // Example: detail amounts 100 and 50 with preference money 5 give a total of 155.
            total += this.PaymentBillEntity.NPreferenceMoney;


            if (this.PaymentBillEntity.SettleStyle == 1)
            {
                // Bill-based settlement. Every row must match the header currency and pass all of
                // the checks below. Its amount is added to complete before those checks run.
                foreach (var comtotal in this.PaymentBillEntity.BillDetails)
                {
                    BillHandleResultException.ThrowError((this.PaymentBillEntity.CID != comtotal.CID), string.Format("表头币种与结算单据币种不一致!"));
                    complete += comtotal.NCompleteTotal.ToTotal();

                    // The returned Indextable names the source bill's header table. It is inserted
                    // into the SQL text of the later queries, so each row may query a different
                    // table.
                    var index = this.IDbContext.QueryFirstOrDefault("SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = comtotal.BillType }, this.IDbContext.Transaction);

                    // This check is not part of the else chain below, so a zero amount fails here
                    // first.
                    if (comtotal.NCompleteTotal == 0)
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额为0，不能按单结算!", (comtotal.__RowIndex + 1), string.Empty));
                    // The amount must keep the sign of the uncompleted amount and not exceed it in
                    // size. With uncompleted 80, an amount of 100 or -5 fails. With uncompleted
                    // -80, an amount of 10 fails, -100 fails because |-100| > |-80|, and -50
                    // passes.
                    if (comtotal.NUnCompletetotal >= 0 && comtotal.NCompleteTotal.ToTotal() > comtotal.NUnCompletetotal.ToTotal())
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", (comtotal.__RowIndex + 1), string.Empty));
                    else if (comtotal.NUnCompletetotal >= 0 && comtotal.NCompleteTotal <= 0)
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行未结算金额大于0，本次结算金额不能小于等于0!", (comtotal.__RowIndex + 1), string.Empty));
                    else if (comtotal.NUnCompletetotal < 0 && comtotal.NCompleteTotal >= 0)
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", (comtotal.__RowIndex + 1), string.Empty));
                    else if (comtotal.NUnCompletetotal < 0 && comtotal.NCompleteTotal < 0 && Math.Abs(comtotal.NCompleteTotal.ToTotal()) > Math.Abs(comtotal.NUnCompletetotal.ToTotal()))
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能小于未结算金额!", (comtotal.__RowIndex + 1), string.Empty));

                    // Any row in the source index table for this bill with an SID different from
                    // the payment's SID rejects the row as belonging to another branch.
                    cttable = string.Format("SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID", index.Indextable);
                    var objcomplete = this.IDbContext.QueryFirstOrDefault(cttable, new { billnumberid = comtotal.GoodsBillNumberID, SID = this.PaymentBillEntity.SID }, this.IDbContext.Transaction);
                    if (objcomplete != null)
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行分支机构不一致，不能结算!", (comtotal.__RowIndex + 1), string.Empty));

                    // Looks for a settlestyle=2 record whose positive completed amount in
                    // bill_completetotal differs from the absolute header completed total. A hit
                    // is reported as a goods-based settlement in progress on that bill.
                    cttable = string.Format("SELECT TOP 1 billnumberid\r\n                                                                                    FROM {0} a\r\n                                                                                    left  join bill_completetotal  bil on bil.goodsbillnumberid=a.billnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid\r\n                                                                                    where a.billnumberid=@billnumberid  and (settlestyle=2 and isnull(bil.ncompletetotal,0) >0 and abs(a.ncompletetotal)-isnull(bil.ncompletetotal,0) <>0)  ", index.Indextable);
                    objcomplete = IDbContext.QueryFirstOrDefault(cttable, new { moneybillnumberid = comtotal.GoodsBillNumberID, billnumberid = this.PaymentBillEntity.BillNumberId }, IDbContext.Transaction);
                    if (objcomplete != null)
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行存在按商品结算过程，不能按单结算!", (comtotal.__RowIndex + 1), string.Empty));

                    // These four index tables count NTotalInMoney in the settled portion.
                    // Bill_ARAPIndex leaves it out. For either kind, a settlestate=2 bill is
                    // treated as fully settled when its remaining amount equals the amount
                    // recorded in Bill_CompleteTotal.
                    if (index.Indextable == "Bill_BuyIndex" || index.Indextable == "Bill_FundIndex" || index.Indextable == "Bill_SubcontractIndex" || index.Indextable == "Bill_SubcontractShareFeeIndex")
                    {
                        cttable = string.Format("SELECT TOP 1 billcode\r\n                                      FROM {0} a\r\n                                      left join Bill_CompleteTotal bil on a.billnumberid=bil.goodsbillnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid\r\n                                      where a.billnumberid=@billnumberid  and settlestate=2 and \r\n                                      ABS(a.Ntotalmoney-(a.NCompleteTotal+a.NTotalInMoney+a.Npreferencemoney+a.NChargeOffTotal))=ABS(ISNULL(bil.NCompleteTotal,0))", index.Indextable);
                    }
                    else if (index.Indextable == "Bill_ARAPIndex")
                    {
                        cttable = string.Format("SELECT TOP 1 billcode\r\n                                      FROM {0} a\r\n                                      left join Bill_CompleteTotal bil on a.billnumberid=bil.goodsbillnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid\r\n                                      where a.billnumberid=@billnumberid  and settlestate=2 and ABS(a.Ntotalmoney-(a.NCompleteTotal+a.Npreferencemoney+a.NChargeOffTotal))=ABS(ISNULL(bil.NCompleteTotal,0))", index.Indextable);
                    }
                    else
                    {
                        // For all other index tables, a settlestate=2 bill with no completion
                        // amount recorded counts as already settled.
                        cttable = string.Format("SELECT TOP 1 billcode\r\n                                              FROM {0} a\r\n                                              left  join bill_completetotal  bil on a.billnumberid=bil.goodsbillnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid\r\n                                              where a.billnumberid=@billnumberid  and (settlestate=2 and isnull(bil.ncompletetotal,0) =0)  ", index.Indextable);
                    }
                    // The first row found supplies billcode, which is used only to name the bill
                    // in the error.
                    var objbillcode = IDbContext.SelectFirstRow(cttable, new { moneybillnumberid = comtotal.GoodsBillNumberID, billnumberid = this.PaymentBillEntity.BillNumberId }, IDbContext.Transaction, null, CommandType.Text, true);
                    var wfcode = string.Empty;
                    if (objbillcode != null)
                    {
                        wfcode = objbillcode.GetValue<string>("billcode", "");
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行【{1}】已经结算完成，不能按单结算!", (comtotal.__RowIndex + 1), wfcode, string.Empty));
                    }
                }
            }

            // Goods-based settlement. It uses the same currency check and accumulation as mode 1,
            // but checks quantities and the bill's detail table.
            if (this.PaymentBillEntity.SettleStyle == 2)
            {
                foreach (var goodstotal in this.PaymentBillEntity.GoodsDetails)
                {
                    BillHandleResultException.ThrowError((this.PaymentBillEntity.CID != goodstotal.CID), string.Format("表头币种与结算单据币种不一致!"));
                    complete += goodstotal.NCompleteTotal.ToTotal();
                    var index = this.IDbContext.QueryFirstOrDefault("SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = goodstotal.BillType }, this.IDbContext.Transaction);
                    // DetailTable is aliased in lower case because the query at the end of the
                    // loop reads it as cfg.detailtable.
                    var cfg = this.IDbContext.QueryFirstOrDefault(@"SELECT TOP 1   DetailTable  as    detailtable
                                                                        FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = goodstotal.BillType }, this.IDbContext.Transaction);
                    // As in mode 1, this stands alone, so a zero quantity fails before the chain
                    // below.
                    if (goodstotal.CompleteQTY == 0)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量为0，不能按商品结算!", (goodstotal.__RowIndex + 1), string.Empty));
                    // A zero tax price stops the chain. Otherwise the quantity must share the sign
                    // of the uncompleted quantity and not exceed it in size. With uncompleted 10,
                    // 12 or -1 fails. With uncompleted -10, 3 fails and -12 fails. When
                    // UnCompleteQTY is 0, only the zero checks apply.
                    if (goodstotal.NTaxPrice == 0)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行商品单价为0，不需要进行结算!", (goodstotal.__RowIndex + 1), string.Empty));
                    else if (goodstotal.UnCompleteQTY > 0 && goodstotal.CompleteQTY > goodstotal.UnCompleteQTY)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", (goodstotal.__RowIndex + 1), string.Empty));
                    else if (goodstotal.UnCompleteQTY > 0 && goodstotal.CompleteQTY < 0)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", (goodstotal.__RowIndex + 1), string.Empty));
                    else if (goodstotal.UnCompleteQTY < 0 && goodstotal.CompleteQTY > 0)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", (goodstotal.__RowIndex + 1), string.Empty));
                    else if (goodstotal.UnCompleteQTY < 0 && Math.Abs(goodstotal.CompleteQTY) > Math.Abs(goodstotal.UnCompleteQTY))
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能小于未结算数量", (goodstotal.__RowIndex + 1), string.Empty));

                    cttable = string.Format("SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID ", index.Indextable);
                    var objcomplete = this.IDbContext.QueryFirstOrDefault(cttable, new { billnumberid = goodstotal.GoodsBillNumberID, SID = this.PaymentBillEntity.SID }, this.IDbContext.Transaction);
                    if (objcomplete != null)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行分支机构不一致，不能结算!", (goodstotal.__RowIndex + 1), string.Empty));
                    // The bill type picks which header amounts block goods settlement. The column
                    // aliased billnumberid holds a code rather than an id: 1 means preference
                    // money, 2 charge-off, 3 received money. A row is returned only when at least
                    // one listed amount is nonzero.
                    if (new List<int>() { 115, 116, 128, 129, 450 }.Contains(goodstotal.BillType))
                    {
                        cttable = string.Format("SELECT case when  npreferenceMoney <>0 then 1 when nchargeofftotal<>0 then  2 end  as billnumberid FROM {0} where billnumberid=@billnumberid and  (npreferenceMoney<>0 or nchargeofftotal<>0)  ", index.Indextable);
                        objcomplete = this.IDbContext.QueryFirstOrDefault(cttable, new { billnumberid = goodstotal.GoodsBillNumberID }, this.IDbContext.Transaction);
                    }
                    else if (new List<int>() { 404, 405 }.Contains(goodstotal.BillType))
                    {
                        // For these two types only the charge-off total is checked, so the code
                        // can only be 2.
                        cttable = string.Format("SELECT 2  as billnumberid  FROM {0} where billnumberid=@billnumberid and   nchargeofftotal<>0  ", index.Indextable);
                        objcomplete = this.IDbContext.QueryFirstOrDefault(cttable, new { billnumberid = goodstotal.GoodsBillNumberID }, this.IDbContext.Transaction);
                    }
                    else
                    {
                        // The CASE order sets the priority. A bill with both preference money and
                        // charge-off reports code 1.
                        cttable = string.Format("SELECT case when   npreferenceMoney <>0 then 1  when nchargeofftotal<>0 then  2 when ntotalinmoney<>0 then 3 end as billnumberid  FROM {0} where billnumberid=@billnumberid and    (npreferenceMoney<>0 or nchargeofftotal<>0 or ntotalinmoney<>0) ", index.Indextable);
                        objcomplete = this.IDbContext.QueryFirstOrDefault(cttable, new { billnumberid = goodstotal.GoodsBillNumberID }, this.IDbContext.Transaction);
                    }
                    // A null result means none of the checked amounts is nonzero, so the row
                    // passes all three tests.
                    if (objcomplete != null && objcomplete.billnumberid == 1)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行有抹零金额，不能按商品结算！", (goodstotal.__RowIndex + 1), string.Empty));
                    if (objcomplete != null && objcomplete.billnumberid == 2)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行有核销金额，不能按商品结算！", (goodstotal.__RowIndex + 1), string.Empty));
                    if (objcomplete != null && objcomplete.billnumberid == 3)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行有收款金额，不能按商品结算！", (goodstotal.__RowIndex + 1), string.Empty));

                    // Mirrors the mode 1 check, but looks for a settlestyle=1 record with a
                    // differing positive completed amount. A hit is reported as a bill-based
                    // settlement in progress.
                    cttable = string.Format("SELECT TOP 1 billnumberid\r\n                                                                                    FROM {0} a\r\n                                                                                    left  join bill_completetotal  bil on a.billnumberid=bil.goodsbillnumberid and a.billtype =bil.billtype and moneybillnumberid=@moneybillnumberid\r\n                                                                                    where a.billnumberid=@billnumberid  and (settlestyle=1 and isnull(bil.ncompletetotal,0) >0 and abs(a.ncompletetotal)-isnull(bil.ncompletetotal,0) <>0)  ", index.Indextable);
                    objcomplete = IDbContext.QueryFirstOrDefault(cttable, new { moneybillnumberid = goodstotal.GoodsBillNumberID, billnumberid = this.PaymentBillEntity.BillNumberId }, IDbContext.Transaction);
                    if (objcomplete != null)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行存在按单结算过程，不能按商品结算!", (goodstotal.__RowIndex + 1), string.Empty));
                    // Runs against the detail table, joined per line on a.id = goodsbillid. A line
                    // counts as fully settled when its completed quantity is nonzero, at least the
                    // line quantity in absolute value, and has no completion amount recorded in
                    // bill_completetotal.
                    cttable = string.Format("SELECT TOP 1 billnumberid\r\n                                                                                    FROM {0} a\r\n                                                                                    left  join bill_completegoodstotal  bil on a.billnumberid=bil.goodsbillnumberid and a.billtype= bil.billtype and a.id=bil.goodsbillid and bil.moneybillnumberid=@moneybillnumberid\r\n                                                                                    where a.billnumberid=@billnumberid  and (isnull(a.completeqty,0) <> 0 and abs(a.qty)<=abs(isnull(a.completeqty,0)) and isnull(bil.ncompletetotal,0)=0)  ", cfg.detailtable);
                    objcomplete = IDbContext.QueryFirstOrDefault(cttable, new { detailtable = cfg, moneybillnumberid = goodstotal.GoodsBillNumberID, billnumberid = this.PaymentBillEntity.BillNumberId }, IDbContext.Transaction);
                    if (objcomplete != null)
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行已经结算完成，不能按商品结算!", (goodstotal.__RowIndex + 1), string.Empty));
                }
            }

            // This fires only when the settled sum exceeds the money total. Example: total 100
            // with complete 120 raises the confirmation, while total 155 with complete 150 passes.
            // When CheckIndex is -1 the prompt is skipped.
            if (total.ToTotal() < complete.ToTotal() && PaymentBillEntity.CheckIndex != -1)
                BillHandleResultException.ThrowConfirmWithSkip(true, string.Format("付款总金额大于结算的总金额，您确认要继续结算吗？"), MsgType.WithBillConfirm, -1);
        }
    }
}
