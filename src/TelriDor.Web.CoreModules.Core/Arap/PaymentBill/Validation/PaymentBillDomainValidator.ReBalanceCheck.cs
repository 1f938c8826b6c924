/*
 * Checks a payment bill against the system settlement settings and, for bill-level or goods-level
 * settlement, against each referenced source bill before it is saved. The settings first restrict
 * which SettleStyle is allowed. Style 0 then exits with no further checks. Style 1 walks
 * BillDetails and style 2 walks GoodsDetails, checking each row's amounts or quantities in memory
 * and then querying the source bill's tables for branch, prior settlement and adjustment state.
 * Both paths add to completeTotal, which is finally compared with the payment side's total.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation
{
    public partial class PaymentBillDomainValidator : IPaymentBillDomainValidator
    {
        /// <summary>
        /// 增加自定义逻辑验证
        /// </summary>
        public void CheckGatheringBillReBalance()
        {
            // One SQL string is reused and rebuilt for each query, because every source table name
            // is only known after the SYS_BILLNAME lookup for that row's BillType.
            string sql = String.Empty;

            // The three setting checks pass a rejection condition to ThrowError. With both flags
            // on, only style 0 is rejected. With paymenforbill alone, only style 1 is accepted.
            // With paymentforptype alone, only style 2 is accepted. With neither flag, any style
            // passes.
            if (UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.PaymentBillEntity.SettleStyle == 0, String.Format("系统启用【收付款环节按单结算】和【收付款环节按商品结算】配置，不能切换到普通付款模式！"));
            }
            if (UserConfigSetting.paymenforbill && !UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.PaymentBillEntity.SettleStyle == 0 || this.PaymentBillEntity.SettleStyle == 2, String.Format("系统启用【收付款环节按单结算】配置，不能切换到非【按单结算】模式！"));
            }
            if (!UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.PaymentBillEntity.SettleStyle == 0 || this.PaymentBillEntity.SettleStyle == 1, String.Format("系统启用【收付款环节按商品结算】配置，不能切换到非【按商品结算】模式！"));
            }

            // Style 0 leaves the method here, so neither detail list is checked and the closing
            // total comparison is skipped.
            if (this.PaymentBillEntity.SettleStyle == 0)
            {
                return;
            }

            // completeTotal is taken only from the detail list that matches the style, so the
            // other list never counts toward it.
            decimal paymentTotal = 0;
            decimal completeTotal = 0;
            foreach (PaymentBillDetailEntity item in this.PaymentBillEntity.Details)
            {
                // Example: detail NTotal values of 300 and 200 with NPreferenceMoney 20 give a
                // paymentTotal of 520.
                paymentTotal += item.NTotal;
            }

            //帐单优惠金额
            paymentTotal += this.PaymentBillEntity.NPreferenceMoney;

            #region 收款按单结算
            // Bill-level settlement. Each BillDetails row must use the header currency and a
            // non-zero amount, and must stay within its unsettled amount with the same sign.
            if (this.PaymentBillEntity.SettleStyle == 1)
            {
                foreach (CompleteTotalByBillEntity item in this.PaymentBillEntity.BillDetails)
                {
                    BillHandleResultException.ThrowError(this.PaymentBillEntity.CID != item.CID, "表头币种与结算单据币种不一致!");
                    completeTotal += item.NCompleteTotal;

                    //获取单据表名
                    dynamic billName = DbContext.QueryFirstOrDefault("SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, DbContext.Transaction);
                    // A zero amount is rejected before the sign checks, so those checks only see
                    // non-zero amounts.
                    if (item.NCompleteTotal == 0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额为0，不能按单结算!", item.__RowIndex + 1, string.Empty));
                    }
                    //按单结算时，结算金额不能大于未结算金额，正数大于正数，负数小于负数退出
                    //按单结算时，结算金额绝对值不能大于未结算金额
                    if (item.NUnCompletetotal >= 0 && item.NCompleteTotal > item.NUnCompletetotal)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", item.__RowIndex + 1, string.Empty));
                    }
                    else if (item.NUnCompletetotal >= 0 && item.NCompleteTotal <= 0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行未结算金额大于0，本次结算金额不能小于等于0!", item.__RowIndex + 1, string.Empty));
                    }
                    else if (item.NUnCompletetotal < 0 && item.NCompleteTotal >= 0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", item.__RowIndex + 1, string.Empty));
                    }
                    else if (item.NUnCompletetotal < 0 && item.NCompleteTotal < 0 && Math.Abs(item.NCompleteTotal) > Math.Abs(item.NUnCompletetotal))
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能小于未结算金额!", item.__RowIndex + 1, string.Empty));
                    }

                    // Any row of the source bill whose SID differs from the payment bill's SID
                    // means the source bill belongs to another branch.
                    sql = string.Format("SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID", billName.Indextable);
                    dynamic dt = DbContext.QueryFirstOrDefault(sql, new { billnumberid = item.GoodsBillNumberID, SID = this.PaymentBillEntity.SID }, DbContext.Transaction);
                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行分支机构不一致，不能结算!", item.__RowIndex + 1, string.Empty));
                    }

                    // This matches a source bill marked settlestyle=2 that already has a positive
                    // amount in bill_completetotal for this payment bill, where that amount
                    // differs from the absolute value of the bill's own ncompletetotal. Such a
                    // bill is partway through goods settlement.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    left  join bill_completetotal  bil on bil.goodsbillnumberid=a.billnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestyle=2 and isnull(bil.ncompletetotal,0) >0 and abs(a.ncompletetotal)-isnull(bil.ncompletetotal,0) <>0)  ", billName.Indextable);
                    dt = DbContext.QueryFirstOrDefault(sql, new { billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.PaymentBillEntity.BillNumberId }, DbContext.Transaction);
                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行存在按商品结算过程，不能按单结算!", item.__RowIndex + 1, string.Empty));
                    }

                    // This matches a source bill whose settlestate is 2 and that has no settled
                    // amount linked to this payment bill. Such a bill is already settled, so it
                    // cannot be settled again here.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    left  join bill_completetotal  bil on a.billnumberid=bil.goodsbillnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestate=2 and isnull(bil.ncompletetotal,0) =0)  ", billName.Indextable);
                    dt = DbContext.QueryFirstOrDefault(sql, new { billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.PaymentBillEntity.BillNumberId }, DbContext.Transaction);
                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行已经结算完成，不能按单结算!", item.__RowIndex + 1, string.Empty));
                    }
                }
            }
            #endregion

            #region 收款按商品结算
            // Goods-level settlement mirrors the bill-level path. It checks quantities instead of
            // amounts and adds checks on the source bill's adjustment amounts.
            if (this.PaymentBillEntity.SettleStyle == 2)
            {
                foreach (CompleteTotalByGoodsEntity item in this.PaymentBillEntity.GoodsDetails)
                {
                    BillHandleResultException.ThrowError(this.PaymentBillEntity.CID != item.CID, "表头币种与结算单据币种不一致!");
                    completeTotal += item.NCompleteTotal;

                    dynamic billName = DbContext.QueryFirstOrDefault("SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, DbContext.Transaction);
                    // The detail table normally comes from SYS_BILLNAME.DetailTable. Bill types 12
                    // and 46 are mapped to fixed combined tables instead.
                    dynamic detailtable = DbContext.QueryFirstOrDefault(@"SELECT TOP 1 CASE BillType
                                                                                  WHEN 12 THEN 'Bill_Combin_SaleBill'
                                                                                  WHEN 46 THEN 'Bill_Combin_SaleBackBill'
                                                                                  ELSE  DetailTable  END as    detailtable
                                                                        FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, DbContext.Transaction);
                    //商品结算明细结算数量判断，校验（数量为0，则不允许按商品结算）
                    if (item.CompleteQTY == 0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format(@"商品结算明细第【{0}】行结算数量为0，不能按商品结算!", item.__RowIndex + 1, string.Empty));
                    }

                    if (item.NTaxPrice == 0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format(@"商品结算明细第【{0}】行商品单价为0，不需要进行结算!", item.__RowIndex + 1, string.Empty));
                    }
                    //商品结算明细按商品结算时，结算数量不能大于未结算数量，正数大于正数，负数小于负数退出
                    //结算数量绝对值必须小于等于未结算数量绝对值
                    else if ((item.UnCompleteQTY > 0 && item.CompleteQTY > item.UnCompleteQTY) || (item.UnCompleteQTY < 0 && item.CompleteQTY > 0))
                    {
                        BillHandleResultException.ThrowError(true, string.Format(@"商品结算明细第【{0}】行结算数量不能大于未结算数量", item.__RowIndex + 1, string.Empty));
                    }
                    else if (item.UnCompleteQTY > 0 && item.CompleteQTY < 0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format(@"商品结算明细第【{0}】行结算数量不能大于未结算数量", item.__RowIndex + 1, string.Empty));
                    }
                    else if (item.UnCompleteQTY < 0 && Math.Abs(item.CompleteQTY) > Math.Abs(item.UnCompleteQTY))
                    {
                        BillHandleResultException.ThrowError(true, string.Format(@"商品结算明细第【{0}】行结算数量不能小于未结算数量", item.__RowIndex + 1, string.Empty));
                    }

                    sql = string.Format("SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID ", billName.Indextable);
                    dynamic dt = DbContext.QueryFirstOrDefault(sql, new { billnumberid = item.GoodsBillNumberID, SID = this.PaymentBillEntity.SID }, DbContext.Transaction);
                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format(@"商品结算明细第【{0}】行分支机构不一致，不能结算!", item.__RowIndex + 1, string.Empty));
                    }
                    // The bill types in this list skip the ntotalinmoney check. Types 404 and 405
                    // check only nchargeofftotal. All other types check all three columns.
                    List<int> billTypes = new List<int>() { 115, 116, 128, 129, 450 };
                    //不管金额正负大于0则判定为有抹零，核销、优惠、结算金额都为正负
                    if (billTypes.Contains(item.BillType))
                    {
                        // The CASE returns a code rather than a bill number, and the code is read
                        // back as billnumberid. The code is 1 for npreferenceMoney, 2 for
                        // nchargeofftotal and 3 for ntotalinmoney. The first non-zero column in
                        // that order wins, so a bill with both preference and charge-off amounts
                        // reports 1.
                        sql = string.Format(@"SELECT case when  npreferenceMoney <>0 then 1 when nchargeofftotal<>0 then  2 end  as billnumberid FROM {0} where billnumberid=@billnumberid and  (npreferenceMoney<>0 or nchargeofftotal<>0)  ", billName.Indextable);
                        dt = DbContext.QueryFirstOrDefault(sql, new { billnumberid = item.GoodsBillNumberID }, DbContext.Transaction);
                    }
                    //红冲单
                    else if (new List<int>() { 404, 405 }.Contains(item.BillType))
                    {
                        sql = string.Format(@"SELECT 2  as billnumberid  FROM {0} where billnumberid=@billnumberid and   nchargeofftotal<>0  ", billName.Indextable);
                        dt = DbContext.QueryFirstOrDefault(sql, new { billnumberid = item.GoodsBillNumberID }, DbContext.Transaction);
                    }
                    else
                    {
                        sql = string.Format(@"SELECT case when   npreferenceMoney <>0 then 1  when nchargeofftotal<>0 then  2 when ntotalinmoney<>0 then 3 end as billnumberid  FROM {0} where billnumberid=@billnumberid and    (npreferenceMoney<>0 or nchargeofftotal<>0 or ntotalinmoney<>0) ", billName.Indextable);
                        dt = DbContext.QueryFirstOrDefault(sql, new { billnumberid = item.GoodsBillNumberID }, DbContext.Transaction);
                    }

                    #region 抹零、核销、优惠、预收
                    // Each code maps to its own message. When the query returns no row, dt is null
                    // and all three checks are skipped.
                    if (dt != null && dt.billnumberid == 1)
                    {
                        BillHandleResultException.ThrowError(true, string.Format(@"商品结算明细第【{0}】行有抹零金额，不能按商品结算！", item.__RowIndex + 1, string.Empty));
                    }
                    if (dt != null && dt.billnumberid == 2)
                    {
                        BillHandleResultException.ThrowError(true, string.Format(@"商品结算明细第【{0}】行有核销金额，不能按商品结算！", item.__RowIndex + 1, string.Empty));
                    }
                    if (dt != null && dt.billnumberid == 3)
                    {
                        BillHandleResultException.ThrowError(true, string.Format(@"商品结算明细第【{0}】行有收款金额，不能按商品结算！", item.__RowIndex + 1, string.Empty));
                    }
                    #endregion

                    // This mirrors the earlier partial-settlement query with the styles swapped. A
                    // source bill marked settlestyle=1 with a positive amount for this payment
                    // bill that differs from its full ncompletetotal is partway through bill-level
                    // settlement.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    left  join bill_completetotal  bil on a.billnumberid=bil.goodsbillnumberid and a.billtype =bil.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestyle=1 and isnull(bil.ncompletetotal,0) >0 and abs(a.ncompletetotal)-isnull(bil.ncompletetotal,0) <>0)  ", billName.Indextable);
                    dt = DbContext.QueryFirstOrDefault(sql, new { billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.PaymentBillEntity.BillNumberId }, DbContext.Transaction);
                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format(@"商品结算明细第【{0}】行存在按单结算过程，不能按商品结算!", item.__RowIndex + 1, string.Empty));
                    }
                    // This query runs against the detail table and joins bill_completegoodstotal
                    // on the detail row id. It matches a detail line whose completed quantity
                    // already reaches the absolute value of its qty and that has no
                    // goods-settlement amount linked to this payment bill.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    left  join bill_completegoodstotal  bil on a.billnumberid=bil.goodsbillnumberid and a.billtype= bil.billtype and a.id=bil.goodsbillid and bil.moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (isnull(a.completeqty,0) <> 0 and abs(a.qty)<=abs(isnull(a.completeqty,0)) and isnull(bil.ncompletetotal,0)=0)  ", detailtable.detailtable);
                    dt = DbContext.QueryFirstOrDefault(sql, new { detailtable = detailtable, billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.PaymentBillEntity.BillNumberId }, DbContext.Transaction);
                    if (dt != null)
                    {
                        BillHandleResultException.ThrowError(true, string.Format(@"商品结算明细第【{0}】行已经结算完成，不能按商品结算!", item.__RowIndex + 1, string.Empty));
                    }
                }
            }
            #endregion

            // Example: a paymentTotal of 520 against a completeTotal of 600 reaches this branch.
            // It goes through ThrowConfirmWithSkip rather than ThrowError, unlike every other
            // check in this method.
            if (paymentTotal < completeTotal)
            {
                BillHandleResultException.ThrowConfirmWithSkip(true, String.Format("付款总金额大于结算的总金额，您确认要继续结算吗？"));
            }

        }
    }
}
