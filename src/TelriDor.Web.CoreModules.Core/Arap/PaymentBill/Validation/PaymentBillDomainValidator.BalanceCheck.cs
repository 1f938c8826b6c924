/*
 * Checks a payment bill's settlement mode and its settlement rows, and raises a
 * BillHandleResultException message for any rule the bill breaks. It first matches the bill's
 * SettleStyle against two user configuration flags. For per-bill settlement (1) or per-goods
 * settlement (2), it then walks the matching row collection. Each row's amounts or quantities are
 * checked in memory, then against the source bill's index and detail tables, whose names come from
 * SYS_BILLNAME by bill type and are queried inside the current DbContext transaction. Meanwhile it
 * totals payment and settlement amounts and ends with a skippable confirmation when settlement
 * exceeds payment.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Models;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation
{
    public partial class PaymentBillDomainValidator : IPaymentBillDomainValidator, IDomainValidator
    {
        public void CheckGatheringBillBalance()
        {
            // Reused for every dynamic query below; each query is rebuilt with string.Format
            // because table names are identifiers and cannot be passed as parameters.
            string sql = string.Empty;

            // Each ThrowError call is passed the failing case. With both flags set, only styles 1
            // and 2 pass; with only paymenforbill set, only style 1; with only paymentforptype
            // set, only style 2.
            if (UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(PaymentBillEntity.SettleStyle == 0, string.Format("系统启用【收付款环节按单结算】和【收付款环节按商品结算】配置，不能切换到普通付款模式！"));
            }
            if (UserConfigSetting.paymenforbill && !UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(PaymentBillEntity.SettleStyle == 0 || PaymentBillEntity.SettleStyle == 2, string.Format("系统启用【收付款环节按单结算】配置，不能切换到非【按单结算】模式！"));
            }
            if (!UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(PaymentBillEntity.SettleStyle == 0 || PaymentBillEntity.SettleStyle == 1, string.Format("系统启用【收付款环节按商品结算】配置，不能切换到非【按商品结算】模式！"));
            }

            // Style 0 is reachable here only when neither flag is set, and it needs no row checks
            // or totals.
            if (PaymentBillEntity.SettleStyle == 0)
                return;

            //查看表头金额是不是小于总明细结算金额
            decimal PaymentBillTotal = 0;
            // PaymentBillTotal is what the header pays and DetailTotal is what the rows settle;
            // they are compared only at the end, after every row has passed its checks.
            decimal DetailTotal = 0;

            foreach (PaymentBillDetailEntity de in PaymentBillEntity.Details)
            {
                PaymentBillTotal += de.NTotal;
            }
            // The preference (discount) money counts toward the payment side, e.g. details 100 +
            // 50 with preference 10 give 160.
            PaymentBillTotal += this.PaymentBillEntity.NPreferenceMoney;
            if (PaymentBillEntity.SettleStyle == 1)
            {
                // Per-bill settlement uses BillDetails; GoodsDetails is ignored in this mode.
                foreach (var db in PaymentBillEntity.BillDetails)
                {
                    BillHandleResultException.ThrowError(PaymentBillEntity.CID != db.CID, string.Format("表头币种与结算单据币种不一致!"));
                    DetailTotal += db.NCompleteTotal;
                    // The returned Indextable column names the source bill's index table for this
                    // bill type, and the queries below use it.
                    var Indextable = this.DbContext.QueryFirstOrDefault(@"SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = db.BillType }, this.DbContext.Transaction);
                    // A zero amount is rejected before the sign checks, so those checks only ever
                    // see a non-zero NCompleteTotal.
                    if (db.NCompleteTotal==0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额为0，不能按单结算!", (db.__RowIndex + 1), string.Empty));
                    }
                    // The amount must share the sign of the unsettled amount and not exceed it in
                    // magnitude, e.g. unsettled 100 rejects 120 or -5, and unsettled -100 rejects
                    // 10 or -120 but accepts -80. An unsettled amount of 0 rejects any non-zero
                    // amount, through the first or second branch.
                    if(db.NUnCompletetotal>=0&&db.NCompleteTotal>db.NUnCompletetotal)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", (db.__RowIndex + 1), string.Empty));
                    }
                    else if (db.NUnCompletetotal >= 0 && db.NCompleteTotal <= 0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行未结算金额大于0，本次结算金额不能小于等于0!", (db.__RowIndex + 1), string.Empty));
                    }
                    else if (db.NUnCompletetotal <0 && db.NCompleteTotal>=0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", (db.__RowIndex + 1), string.Empty));
                    }
                    else if(db.NUnCompletetotal<0&&db.NCompleteTotal<0&& Math.Abs(db.NCompleteTotal) > Math.Abs( db.NUnCompletetotal))
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能小于未结算金额!", (db.__RowIndex + 1), string.Empty));
                    }



                    // Any index row for this bill number under a different SID means the source
                    // bill belongs to another branch.
                    sql = string.Format(@"SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID", Indextable.Indextable);
                    var dt = this.DbContext.QueryFirstOrDefault(sql, new { billnumberid = db.GoodsBillNumberID, SID = PaymentBillEntity.SID }, this.DbContext.Transaction);

                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行分支机构不一致，不能结算!", (db.__RowIndex + 1), string.Empty));
                    }

                    // Style 2 on the source bill means it is already being settled per goods, and
                    // the two modes cannot be mixed on one bill.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                          FROM {0} a
                                          where a.billnumberid=@billnumberid  and settlestyle=2  ", Indextable.Indextable);
                   dt = this.DbContext.QueryFirstOrDefault(sql, new { billnumberid = db.GoodsBillNumberID}, this.DbContext.Transaction);

                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行存在按商品结算过程，不能按单结算!", (db.__RowIndex + 1), string.Empty));
                    }

                    // settlestate 2 marks a source bill that is already fully settled.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                          FROM {0} a
                                          where a.billnumberid=@billnumberid  and settlestate=2 ", Indextable.Indextable);
                    dt = this.DbContext.QueryFirstOrDefault(sql, new { billnumberid = db.GoodsBillNumberID }, this.DbContext.Transaction);

                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行已经结算完成，不能按单结算!", (db.__RowIndex + 1), string.Empty));
                    }
                    // A non-zero RedWord marks a source bill that has been red-reversed.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                          FROM {0} a
                                          where a.billnumberid=@billnumberid  and RedWord!=0", Indextable.Indextable);
                    dt = this.DbContext.QueryFirstOrDefault(sql, new { billnumberid = db.GoodsBillNumberID }, this.DbContext.Transaction);

                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行单据已经被红冲，无法进行结算!", (db.__RowIndex + 1), string.Empty));
                    }



                }
            }

            if (PaymentBillEntity.SettleStyle == 2)
            {
                // Per-goods settlement uses GoodsDetails and checks quantities rather than
                // amounts, though NCompleteTotal still feeds DetailTotal.
                foreach (var db in PaymentBillEntity.GoodsDetails)
                {
                    BillHandleResultException.ThrowError(PaymentBillEntity.CID != db.CID, string.Format("表头币种与结算单据币种不一致!"));

                    DetailTotal += db.NCompleteTotal;
                    var Indextable = this.DbContext.QueryFirstOrDefault(@"SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = db.BillType }, this.DbContext.Transaction);
                    // Bill types 12 and 46 map to fixed combined detail tables; every other type
                    // uses the DetailTable column of SYS_BILLNAME. The result feeds the quantity
                    // query near the end of the loop.
                    var detailTable = this.DbContext.QueryFirstOrDefault(@"SELECT TOP 1 CASE BillType
                                                                                    WHEN 12 THEN 'Bill_Combin_SaleBill'
                                                                                    WHEN 46 THEN 'Bill_Combin_SaleBackBill'
                                                                                    ELSE  DetailTable  END as    detailtable
                                                                     FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = db.BillType }, this.DbContext.Transaction);

                    if (db.CompleteQTY==0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量为0，不能按商品结算!", (db.__RowIndex + 1), string.Empty));
                    }

                    // Rows with a zero tax price are rejected before the quantity comparisons run.
                    if (db.NTaxPrice==0)//单位单价为0
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行商品单价为0，不需要进行结算!", (db.__RowIndex + 1), string.Empty));
                    }
                    else if (db.UnCompleteQTY>0&&db.CompleteQTY>db.UnCompleteQTY||db.UnCompleteQTY<0&&db.CompleteQTY>0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", (db.__RowIndex + 1), string.Empty));
                    }
                    else if(db.UnCompleteQTY>0 && db.CompleteQTY<0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", (db.__RowIndex + 1), string.Empty));
                    }
                     else if(db.UnCompleteQTY < 0 && Math.Abs(db.CompleteQTY)>Math.Abs(db.UnCompleteQTY))
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能小于未结算数量", (db.__RowIndex + 1), string.Empty));
                    }



                    sql = string.Format(@"SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID", Indextable.Indextable);
                    var dt = this.DbContext.QueryFirstOrDefault(sql, new { billnumberid = db.GoodsBillNumberID, SID = PaymentBillEntity.SID }, this.DbContext.Transaction);

                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行分支机构不一致，不能结算!", (db.__RowIndex + 1), string.Empty));
                    }
                    // Each branch returns the code 1, 2 or 3 in a column aliased billnumberid, or
                    // no row. The CASE order decides which code wins when several amounts are
                    // non-zero, e.g. preference and charge-off both set give 1. Only the last
                    // branch checks ntotalinmoney, and the 404/405 branch checks only charge-off.
                    if (new List<int>() { 115, 116, 128, 129, 450 }.Contains(db.BillType))
                    {
                        sql = string.Format(@"SELECT case when  npreferenceMoney <>0 then 1 when nchargeofftotal<>0 then  2 end  as billnumberid FROM {0} where billnumberid=@billnumberid and  (npreferenceMoney<>0 or nchargeofftotal<>0) ", Indextable.Indextable);
                        dt = this.DbContext.QueryFirstOrDefault(sql, new { billnumberid = db.GoodsBillNumberID }, this.DbContext.Transaction);
                    }
                    else if (new List<int>() { 404, 405 }.Contains(db.BillType))
                    {
                        sql = string.Format(@"SELECT 2  as billnumberid  FROM {0} where billnumberid=@billnumberid and   nchargeofftotal<>0 ", Indextable.Indextable);
                        dt = this.DbContext.QueryFirstOrDefault(sql, new { billnumberid = db.GoodsBillNumberID }, this.DbContext.Transaction);
                    }
                    else
                    {
                        sql = string.Format(@"SELECT case when   npreferenceMoney <>0 then 1  when nchargeofftotal<>0 then  2  when ntotalinmoney<>0 then 3 end  as billnumberid  FROM {0} where billnumberid=@billnumberid and    (npreferenceMoney<>0 or nchargeofftotal<>0 or ntotalinmoney<>0) ", Indextable.Indextable);
                        dt = this.DbContext.QueryFirstOrDefault(sql, new { billnumberid = db.GoodsBillNumberID }, this.DbContext.Transaction);
                    }
                    // Code 1 is a rounding-off (preference) amount, 2 a write-off amount and 3 a
                    // received amount on the source bill; any of them blocks per-goods settlement.
                    // The value is compared as a string because the query result is dynamic.
                    if (dt != null && Convert.ToString(dt.billnumberid) == "1")
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行有抹零金额，不能按商品结算！",  (db.__RowIndex + 1),string.Empty));

                    }

                    if (dt != null && Convert.ToString(dt.billnumberid) == "2")
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行有核销金额，不能按商品结算！", (db.__RowIndex + 1), string.Empty));

                    }
                    if (dt != null && Convert.ToString(dt.billnumberid) == "3")
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行有收款金额，不能按商品结算！", (db.__RowIndex + 1), string.Empty));

                    }
                    // The mirror of the per-bill check: style 1 on the source bill means it is
                    // already being settled per bill.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    where a.billnumberid=@billnumberid  and settlestyle=1  ", Indextable.Indextable);
                    dt = this.DbContext.QueryFirstOrDefault(sql, new { billnumberid = db.GoodsBillNumberID }, this.DbContext.Transaction);

                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行存在按单结算过程，不能按商品结算!", (db.__RowIndex + 1), string.Empty));
                    }

                    // A line is over-settled when its stored quantity is below what was already
                    // completed plus this row, e.g. qty 10, completeqty 6 and CompleteQTY 5 give
                    // 10 < 11 and are rejected. The isnull treats a line never settled as 0
                    // completed.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    where a.billnumberid=@billnumberid  and a.id=@goodsbillid and (qty<isnull(completeqty,0)+@completeqty)  ", detailTable.detailtable);
                    dt = this.DbContext.QueryFirstOrDefault(sql, new { billnumberid = db.GoodsBillNumberID ,goodsbillid=db.GoodsBillID, completeqty=db.CompleteQTY}, this.DbContext.Transaction);
                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行未结算数量小于本次结算数量，不能按商品结算!", (db.__RowIndex + 1), string.Empty));
                    }
                }
            }

            //收预收大于结算主单金额
            if (PaymentBillTotal < DetailTotal)
            {
                // Unlike the row checks, this is a confirmation the user can skip, so settling
                // more than the payment covers is allowed once confirmed, e.g. payment 160 against
                // settlement 170.
                BillHandleResultException.ThrowConfirmWithSkip(true, string.Format("付款总金额大于结算的总金额，您确认要继续结算吗？"), MsgType.Critical, -1);
            }
        }
    }
}
