/*
 * Checks a receipt's split settlement before it is accepted, going by the settlement style in
 * GatheringBillEntity.SettleStyle. Style 0 is the plain receipt mode, which the two settlement
 * settings in UserConfigSetting can forbid; style 1 settles against whole source bills in
 * BillDetails, and style 2 settles against goods lines in GoodsDetails. Each row is checked first
 * against its own amounts or quantities and then against the database, reading the source bill's
 * index or detail table named in SYS_BILLNAME for its BillType. Every query runs in the
 * IDbContext's current transaction. A failed rule raises BillHandleResultException, and the
 * header-versus-settled total check can end in a confirmation instead.
 */
using Galbenia.Web.Script;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Logger;
using System;
using System.Data;
using JalviTec.ORM;
using JalviTec.Standard;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation
{
    public partial class GatheringBillDomainValidator : IGatheringBillDomainValidator, IDomainValidator
    {
        /// <summary>
        ///  校验分单结算是否存在
        /// </summary>
        public void CheckGatheringBillReBalance()
        {
            // Holds SQL text rather than an id: each database check below overwrites it with its
            // own query before running it.
            var billnumberid = String.Empty;
            #region 判断按单或者按商品结算，如果启用收付款环节按单或按商品结算配置，按单不能切换到按商品和非单据模式，按商品不能均切换到按单和非单据模式
            // Both settings on: only style 0 is rejected, so 1 and 2 are allowed. With only one
            // setting on, only its matching style passes. With neither on, no style is restricted
            // here.
            if (UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0,
                string.Format(@"系统启用【收付款环节按单结算】和【收付款环节按商品结算】配置，不能切换到普通收款模式！"));
            }
            if (UserConfigSetting.paymenforbill && !UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0 || this.GatheringBillEntity.SettleStyle == 2,
                string.Format(@"系统启用【收付款环节按单结算】配置，不能切换到非【按单结算】模式！"));
            }
            if (!UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0 || this.GatheringBillEntity.SettleStyle == 1,
                string.Format(@"系统启用【收付款环节按商品结算】配置，不能切换到非【按商品结算】模式！"));
            }
            #endregion
            // Plain receipts need no row checks or total comparison, so they leave before any
            // database work.
            if (this.GatheringBillEntity.SettleStyle == 0)
                return;
            // Header side of the final comparison: each detail's NTotal passed through ToTotal,
            // plus NPreferenceMoney added as it stands.
            decimal NTotal = 0;//表头收付款总金额
            decimal NCompleteTotal = 0;//明细结算总金额
            foreach (GatheringBillDetailEntity item in this.GatheringBillEntity.Details)
            {
                NTotal += item.NTotal.ToTotal();
            }
            NTotal += this.GatheringBillEntity.NPreferenceMoney;
            //按单
            if (this.GatheringBillEntity.SettleStyle == 1)
            {
                // By-bill settlement: every row is one source bill, and all the checks below run
                // for it in order.
                foreach (CompleteTotalByBillEntity item in this.GatheringBillEntity.BillDetails)
                {
                    // Bill types 181 and 312 skip the currency check. Every other source bill must
                    // carry the same CID as the receipt header.
                    BillHandleResultException.ThrowError((item.BillType != 181 && item.BillType != 312) && item.CID != this.GatheringBillEntity.CID, string.Format(@"表头币种与结算单据币种不一致!"));
                    NCompleteTotal += item.NCompleteTotal.ToTotal();
                    //判断单据是否存在
                    dynamic TableName = IDbContext.QueryFirstOrDefault("SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, ((IORMContext)IDbContext).Transaction);
                    #region 判断结单栏位是否填写
                    // A zero amount is rejected first, so the checks that follow only see non-zero
                    // amounts.
                    if (item.NCompleteTotal == 0)
                        BillHandleResultException.ThrowError(true, $"单据结算明细第【{item.__RowIndex + 1}】行结算金额为0，不能按单结算!");
                    // The amount settled now must have the same sign as the unsettled amount and
                    // be no larger in size. For example, unsettled 100 with 120 fails here, and
                    // unsettled 100 with -5 fails on the next branch. Unsettled -100 fails with
                    // 10, and also with -120 on the last branch, but -80 passes.
                    if (item.NUnCompletetotal >= 0 && item.NCompleteTotal.ToTotal() > item.NUnCompletetotal.ToTotal())//防止非正常情况下保存错误信息
                        BillHandleResultException.ThrowError(true, $"单据结算明细第【{item.__RowIndex + 1}】行结算金额不能大于未结算金额!");
                    else if (item.NUnCompletetotal >= 0 && item.NCompleteTotal <= 0)//防止非正常情况下保存错误信息
                        BillHandleResultException.ThrowError(true, $"单据结算明细第【{item.__RowIndex + 1}】行未结算金额大于0，本次结算金额不能小于等于0!");
                    else if (item.NUnCompletetotal < 0 && item.NCompleteTotal >= 0)//防止非正常情况下保存错误信息
                        BillHandleResultException.ThrowError(true, $"单据结算明细第【{item.__RowIndex + 1}】行结算金额不能大于未结算金额!");
                    else if (item.NUnCompletetotal < 0 && item.NCompleteTotal < 0 && Math.Abs(item.NCompleteTotal.ToTotal()) > Math.Abs(item.NUnCompletetotal.ToTotal()))//防止非正常情况下保存错误信息
                        BillHandleResultException.ThrowError(true, $"单据结算明细第【{item.__RowIndex + 1}】行结算金额不能小于未结算金额!");
                    #endregion
                    // A row with this bill number but another SID means the source bill belongs to
                    // a different branch from the receipt.
                    billnumberid = $"SELECT TOP 1 billnumberid FROM {TableName.Indextable} where billnumberid=@billnumberid and SID <>@SID";
                    dynamic branch = IDbContext.QueryFirstOrDefault(billnumberid, new { billnumberid = item.GoodsBillNumberID, SID = this.GatheringBillEntity.SID }, ((IORMContext)IDbContext).Transaction);
                    if (branch != null)
                        BillHandleResultException.ThrowError(true, $"单据结算明细第【{item.__RowIndex + 1}】行分支机构不一致，不能结算!");
                    #region 判断当前单据是否存在不按单结算过程
                    // Rejects the row when the source bill has settlestyle 2, this receipt has a
                    // positive amount recorded for it in bill_completetotal, and that amount
                    // differs from the bill's absolute settled total. Bill types 181 and 312
                    // compare the completetotal columns; all others use ncompletetotal.
                    if (item.BillType == 181 || item.BillType == 312)//预存酬金单，预存款单
                    {
                        billnumberid = $@"SELECT TOP 1 billnumberid
                                                                                    FROM {TableName.Indextable} a
                                                                                    left  join bill_completetotal  bil on bil.goodsbillnumberid=a.billnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestyle=2 and isnull(bil.completetotal,0) >0 and abs(a.completetotal)-isnull(bil.completetotal,0) <>0)  ";
                    }
                    else
                    {
                        billnumberid = $@"SELECT TOP 1 billnumberid
                                                                                    FROM {TableName.Indextable} a
                                                                                    left  join bill_completetotal  bil on bil.goodsbillnumberid=a.billnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestyle=2 and isnull(bil.ncompletetotal,0) >0 and abs(a.ncompletetotal)-isnull(bil.ncompletetotal,0) <>0)  ";
                    }
                    dynamic huokuan = IDbContext.QueryFirstOrDefault(billnumberid, new { billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.GatheringBillEntity.BillNumberId }, ((IORMContext)IDbContext).Transaction);
                    if (huokuan != null)
                        BillHandleResultException.ThrowError(true, $"单据结算明细第【{item.__RowIndex + 1}】行存在按商品结算过程，不能按单结算!");
                    #endregion
                    #region 判断当前单据是否已经完成结算
                    // The finished-bill test depends on the index table. Sale and fund bills match
                    // when the absolute remaining balance (Ntotalmoney minus NCompleteTotal,
                    // NTotalInMoney, Npreferencemoney and NChargeOffTotal) equals the absolute
                    // amount this receipt has recorded. For example, 1000 - (600 + 0 + 0 + 0) =
                    // 400 matches a recorded 400.
                    if (TableName.Indextable == "Bill_SaleIndex" || TableName.Indextable == "Bill_FundIndex")
                    {
                        billnumberid = $@"SELECT TOP 1 billcode
                                      FROM {TableName.Indextable} a
                                      left join Bill_CompleteTotal bil on a.billnumberid=bil.goodsbillnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                      where a.billnumberid=@billnumberid  and settlestate=2 and 
                                      ABS(a.Ntotalmoney-(a.NCompleteTotal+a.NTotalInMoney+a.Npreferencemoney+a.NChargeOffTotal))=ABS(ISNULL(bil.NCompleteTotal,0))";
                    }
                    else if (TableName.Indextable == "Bill_ARAPIndex")
                    {
                        // Same test as sale and fund bills, but without NTotalInMoney in the
                        // subtracted sum.
                        billnumberid = $@"SELECT TOP 1 billcode
                                      FROM {TableName.Indextable} a
                                      left join Bill_CompleteTotal bil on a.billnumberid=bil.goodsbillnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                      where a.billnumberid=@billnumberid  and settlestate=2 and ABS(a.Ntotalmoney-(a.NCompleteTotal+a.Npreferencemoney+a.NChargeOffTotal))=ABS(ISNULL(bil.NCompleteTotal,0))";
                    }
                    else if (TableName.Indextable == "Bill_VIPChargeIndex")
                    {
                        // Uses the columns without the N prefix and compares signed values, with
                        // no ABS.
                        billnumberid = $@"SELECT TOP 1 billcode
                                      FROM {TableName.Indextable} a
                                      left join Bill_CompleteTotal bil on a.billnumberid=bil.goodsbillnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                      where a.billnumberid=@billnumberid  and settlestate=2 and 
                                      a.totalmoney-(a.CompleteTotal+a.TotalInMoney+a.preferencemoney+a.ChargeOffTotal)=ISNULL(bil.NCompleteTotal,0)";
                    }
                    else
                    {
                        // Any other table counts as finished when settlestate is 2 and this
                        // receipt has recorded nothing, or zero, for the bill.
                        billnumberid = $@"SELECT TOP 1 billcode
                                                                                    FROM {TableName.Indextable} a
                                                                                    left  join bill_completetotal  bil on a.billnumberid=bil.goodsbillnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestate=2 and isnull(bil.ncompletetotal,0) =0)  ";
                    }
                    // Unlike the dynamic queries above, this read returns an IHashObject, so
                    // billcode can be taken out by name for the message.
                    IHashObject message = IDbContext.SelectFirstRow(billnumberid, new
                    {
                        billnumberid = item.GoodsBillNumberID,
                        moneybillnumberid = this.GatheringBillEntity.BillNumberId
                    }
                    , ((IORMContext)IDbContext).Transaction, null, CommandType.Text, true);
                    var billcode = String.Empty;
                    if (message != null)
                    {
                        billcode = message.GetValue<string>("billcode", "");
                        BillHandleResultException.ThrowError(true, $"单据结算明细第【{item.__RowIndex + 1}】行【{billcode}】已经结算完成，不能按单结算!");
                    }
                    #endregion

                }
            }
            //按商品
            if (this.GatheringBillEntity.SettleStyle == 2)
            {
                // By-goods settlement: every row is one goods line of a source bill, checked by
                // quantity and price instead of amount.
                foreach (CompleteTotalByGoodsEntity item in this.GatheringBillEntity.GoodsDetails)
                {
                    BillHandleResultException.ThrowError((item.BillType != 181 && item.BillType != 312) && item.CID != this.GatheringBillEntity.CID, string.Format(@"表头币种与结算单据币种不一致!"));
                    NCompleteTotal += item.NCompleteTotal.ToTotal();
                    //判断单据是否存在
                    dynamic TableName = IDbContext.QueryFirstOrDefault("SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, ((IORMContext)IDbContext).Transaction);
                    // Reads the same SYS_BILLNAME row again, this time for the detail table that
                    // the finished-line query below selects from.
                    dynamic DetailName = IDbContext.QueryFirstOrDefault(@"SELECT TOP 1 
                                                                                                                                     DetailTable   as    detailtable
                                                                                                            FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, ((IORMContext)IDbContext).Transaction);
                    #region 判断当前单据商品结算
                    // A zero quantity is rejected before the sign checks, in the same way as a
                    // zero amount in by-bill mode.
                    if (item.CompleteQTY == 0)
                        BillHandleResultException.ThrowError(true, $"商品结算明细第【{item.__RowIndex + 1}】行结算数量为0，不能按商品结算!");
                    // The checks form one else-if chain, so a zero-price row reports only the
                    // price error. A row whose UnCompleteQTY is 0 passes every quantity branch.
                    // For example, unsettled 5 fails with 7 or with -1, and unsettled -5 fails
                    // with 2 or with -7.
                    if (item.NTaxPrice == 0)
                        BillHandleResultException.ThrowError(true, $"商品结算明细第【{item.__RowIndex + 1}】行商品单价为0，不需要进行结算!");
                    else if (
                        (item.UnCompleteQTY > 0 && item.CompleteQTY > item.UnCompleteQTY)
                        || (item.UnCompleteQTY < 0 && item.CompleteQTY > 0)
                        )
                        BillHandleResultException.ThrowError(true, $"商品结算明细第【{item.__RowIndex + 1}】行结算数量不能大于未结算数量");
                    else if ((item.UnCompleteQTY > 0 && item.CompleteQTY < 0))
                        BillHandleResultException.ThrowError(true, $"商品结算明细第【{item.__RowIndex + 1}】行结算数量不能大于未结算数量");
                    else if (item.UnCompleteQTY < 0 && Math.Abs(item.CompleteQTY) > Math.Abs(item.UnCompleteQTY))
                        BillHandleResultException.ThrowError(true, $"商品结算明细第【{item.__RowIndex + 1}】行结算数量不能小于未结算数量");
                    #endregion

                    // Same branch check as in by-bill mode, applied to the goods line's source
                    // bill.
                    billnumberid = $"SELECT TOP 1 billnumberid FROM {TableName.Indextable} where billnumberid=@billnumberid and SID <>@SID ";
                    dynamic branch = IDbContext.QueryFirstOrDefault(billnumberid, new { billnumberid = item.GoodsBillNumberID, SID = this.GatheringBillEntity.SID }, ((IORMContext)IDbContext).Transaction);
                    if (branch != null)
                        BillHandleResultException.ThrowError(true, $"商品结算明细第【{item.__RowIndex + 1}】行分支机构不一致，不能结算!");
                    #region 判断当前单据是否存在按单结算中的预存款冲抵
                    // These bill types are checked only for rounding-off (npreferenceMoney) and
                    // write-off (nchargeofftotal). Receipt money (ntotalinmoney) is not tested for
                    // them.
                    if (item.BillType == 115 || item.BillType == 116 || item.BillType == 128 || item.BillType == 129 || item.BillType == 450)//销售单，档案销售，零售单，档案零售，进加工单金额
                    {
                        billnumberid = $@"SELECT case when  npreferenceMoney <>0 then 1 when nchargeofftotal<>0 then  2 end  as billnumberid FROM {TableName.Indextable} where billnumberid=@billnumberid and  (npreferenceMoney<>0 or nchargeofftotal<>0)  ";
                        branch = IDbContext.QueryFirstOrDefault(billnumberid, new { billnumberid = item.GoodsBillNumberID }, ((IORMContext)IDbContext).Transaction);
                    }
                    else if (item.BillType == 404 || item.BillType == 405)//采购调价单，库存调价单
                    {
                        // Bill types 404 and 405 are checked only for write-off, so a match always
                        // returns code 2.
                        billnumberid = $"SELECT 2  as billnumberid  FROM {TableName.Indextable} where billnumberid=@billnumberid and   nchargeofftotal<>0  ";
                        branch = IDbContext.QueryFirstOrDefault(billnumberid, new { billnumberid = item.GoodsBillNumberID }, ((IORMContext)IDbContext).Transaction);
                    }
                    else {
                        // The CASE order sets priority: a bill with both rounding-off and
                        // write-off amounts returns 1, so only the rounding-off error is reported.
                        billnumberid = $@"SELECT case when   npreferenceMoney <>0 then 1  when nchargeofftotal<>0 then  2 when ntotalinmoney<>0 then 3 end as billnumberid  FROM {TableName.Indextable} where billnumberid=@billnumberid and    (npreferenceMoney<>0 or nchargeofftotal<>0 or ntotalinmoney<>0) ";
                        branch = IDbContext.QueryFirstOrDefault(billnumberid, new { billnumberid = item.GoodsBillNumberID }, ((IORMContext)IDbContext).Transaction);
                    }
                    // branch is null when no adjustment was found; otherwise it carries the CASE
                    // code chosen above.
                    if (branch != null && branch.billnumberid == 1)
                        BillHandleResultException.ThrowError(true, $"商品结算明细第【{item.__RowIndex + 1}】行有抹零金额，不能按商品结算！");
                    if (branch != null && branch.billnumberid == 2)
                        BillHandleResultException.ThrowError(true, $"商品结算明细第【{item.__RowIndex + 1}】行有核销金额，不能按商品结算！");
                    if (branch != null && branch.billnumberid == 3)
                        BillHandleResultException.ThrowError(true, $"商品结算明细第【{item.__RowIndex + 1}】行有收款金额，不能按商品结算！");
                    #endregion
                    #region 判断当前单据是否存在按单结算过程
                    // The mirror of the by-bill check: rejects the row when the source bill has
                    // settlestyle 1, this receipt has a positive amount recorded for it, and that
                    // amount differs from the bill's absolute settled total.
                    billnumberid = $@"SELECT TOP 1 billnumberid
                                                                                    FROM {TableName.Indextable} a
                                                                                    left  join bill_completetotal  bil on a.billnumberid=bil.goodsbillnumberid and a.billtype =bil.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestyle=1 and isnull(bil.ncompletetotal,0) >0 and abs(a.ncompletetotal)-isnull(bil.ncompletetotal,0) <>0)  ";
                    branch = IDbContext.QueryFirstOrDefault(billnumberid, new { billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.GatheringBillEntity.BillNumberId }, ((IORMContext)IDbContext).Transaction);
                    if (branch != null)
                        BillHandleResultException.ThrowError(true, $"商品结算明细第【{item.__RowIndex + 1}】行存在按单结算过程，不能按商品结算!");
                    #endregion
                    #region 判断当前单据是否已经完成结算
                    // A detail row counts as finished when its completed quantity is non-zero and
                    // at least qty in size, and this receipt has no matching record for that row in
                    // bill_completegoodstotal.
                    billnumberid = $@"SELECT TOP 1 billnumberid
                                                                                    FROM {DetailName.detailtable} a
                                                                                    left  join bill_completegoodstotal  bil on a.billnumberid=bil.goodsbillnumberid and a.billtype= bil.billtype and a.id=bil.goodsbillid and bil.moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (isnull(a.completeqty,0) <> 0 and abs(a.qty)<=abs(isnull(a.completeqty,0)) and isnull(bil.ncompletetotal,0)=0)  ";
                    branch = IDbContext.QueryFirstOrDefault(billnumberid, new { cfg = DetailName, billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.GatheringBillEntity.BillNumberId }, ((IORMContext)IDbContext).Transaction);
                    if (branch != null)
                        BillHandleResultException.ThrowError(true, $"商品结算明细第【{item.__RowIndex + 1}】行已经结算完成，不能按商品结算!");
                    #endregion
                }
            }
            // Runs after either loop, with both totals compared through ToTotal. For example,
            // details of 500 with no preference money against 600 settled meets the condition. A
            // CheckIndex of -1 means no confirmation is raised. Otherwise the user is asked to
            // confirm instead of being given a hard error.
            if (NTotal.ToTotal() < NCompleteTotal.ToTotal())
                if (GatheringBillEntity.CheckIndex != -1)
                    BillHandleResultException.ThrowConfirmWithSkip(true, string.Format(@"收款总金额大于结算的总金额，您确认要继续结算吗？"), MsgType.WithBillConfirm, -1);
        }
    }
}
