/*
 * Validates a collection bill before it is balanced against other bills, according to its
 * settlement style. It first checks the style against two user configuration flags. For any style
 * other than normal, it walks either the bill-level or the goods-level settlement rows. Each row's
 * currency, amount or quantity is checked against what is still unsettled, and the source bill's
 * table is queried for a branch (SID) mismatch, an unfinished settlement of the other kind, or
 * finished settlement. All queries share DbContext's current transaction. At the end the collected
 * total is compared with the settled total.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation
{
    using global::TelriDor.DbConnection;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.Core.Billings.Queryables;
    using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
    using TelriDor.Web.CoreModules.Core.Common.Validation;
    using TelriDor.Web.CoreModules.Core.ARAP.Public.Bill.Domain;
    using TelriDor.Web.CoreModules.Core.Bill.Domain;
    using TelriDor.Web.FrameWork.DAL.Database;
    using TelriDor.Web.BaseModule.System.Departments.Domain;
    using TelriDor.Web.BaseModule.Warehourses.Domain;
    using Microsoft.Practices.ObjectBuilder2;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class GatheringBillDomainValidator : IGatheringBillDomainValidator, IDomainValidator
    {
        #region "收款单平账不能切换结算类型"

        /// <summary>
        /// 收款单平账不能切换结算类型
        /// </summary>
        public void CheckGatheringBillReBalance()
        {
            // Reused for every per-row query below; each branch reassigns it before use, so the
            // empty start value is never executed.
            string sql = string.Empty;
            // The three flag combinations exclude one another, and with both flags off no style is
            // restricted here. Both on rejects only style 0; bill flag alone rejects styles 0 and
            // 2, so style 1 passes; goods flag alone rejects 0 and 1, so style 2 passes.
            if (UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0,
                    string.Format("系统启用【收付款环节按单结算】和【收付款环节按商品结算】配置，不能切换到普通收款模式！"));
            }
            if (UserConfigSetting.paymenforbill && !UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0 || this.GatheringBillEntity.SettleStyle == 2,
                    string.Format("系统启用【收付款环节按单结算】配置，不能切换到非【按单结算】模式！"));
            }
            if (!UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0 || this.GatheringBillEntity.SettleStyle == 1,
                    string.Format("系统启用【收付款环节按商品结算】配置，不能切换到非【按商品结算】模式！"));
            }
            #region 校验

            // A normal-style bill leaves before any totals or rows are examined, so neither detail
            // set is read for it.
            if (this.GatheringBillEntity.SettleStyle == (int)SettleStyleEnum.N_NORMAL_SETTLE) return;

            // Only the detail set matching the settle style adds to this sum, because at most one
            // of the two loops below runs.
            decimal completeMoney = default(decimal); //结算总金额

            decimal totalMoney = default(decimal);//收款总金额

            foreach (var item in this.GatheringBillEntity.Details)
            {
                totalMoney += item.NTotal;
            }

            totalMoney += this.GatheringBillEntity.NPreferenceMoney;

            //按单结算
            if (this.GatheringBillEntity.SettleStyle == (int)SettleStyleEnum.C_SETTLE_BY_BILL)
            {
                // Bill-level rows are read only for the bill settle style; each row is checked in
                // full before the next, so the first failing row is the one reported.
                foreach (var item in this.GatheringBillEntity.BillDetails)
                {
                    
                    // Rows of the two ARAP completion bill types skip the currency check; every
                    // other row must carry the header's CID.
                    BillHandleResultException.ThrowError(item.BillType != (int)BillTypeEnum.ARAP_COLLECTCOMPLETE_BILLGATHER &&
                    item.BillType != (int)BillTypeEnum.ARAP_PAYCOMPLETE_BILLPAY &&
                   this.GatheringBillEntity.CID != item.CID,
                    string.Format("表头币种与结算单据币种不一致!"));
                     // Added before the row's checks, but any failing check on this row reports it
                     // through ThrowError either way.
                     completeMoney += item.NCompleteTotal;

                    // The source bill's index table is looked up by bill type and then formatted
                    // straight into the branch and settlement queries below as the table name.
                    var tableName = DbContext.QueryFirstOrDefault<string>(
                      "SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE",
                      new { BILLTYPE = item.BillType }, DbContext.Transaction);

                    // A zero amount is reported on its own, before the sign rules below are
                    // applied.
                    if (item.NCompleteTotal==0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额为0，不能按单结算!", item.__RowIndex + 1, string.Empty));

                    }
                    //结算金额大于未结算金额
                    if (item.NUnCompletetotal >= 0 && item.NCompleteTotal > item.NUnCompletetotal)
                    {
                        // The chain mirrors signs: with unsettled at or above zero the amount must
                        // lie in (0, unsettled]; with unsettled below zero it must be negative and
                        // no larger in size. Example: unsettled 100 rejects 120 and -5; unsettled
                        // -30 accepts -20 but rejects 5 and -40.
                        BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", item.__RowIndex + 1, string.Empty));
                    }
                    else if (item.NUnCompletetotal >= 0 && (item.NCompleteTotal <= 0))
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

                    //校验分支机构是否一致
                     sql = string.Format(@"SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID", tableName);
                 
                    // Any row with this bill number under a different SID comes back non-null,
                    // meaning the source bill belongs to another branch.
                    var complete = DbContext.QueryFirstOrDefault<object>(sql, new { billnumberid = item.GoodsBillNumberID, SID = this.GatheringBillEntity.SID }, DbContext.Transaction);
                    BillHandleResultException.ThrowError(complete != null, string.Format("单据结算明细第【{0}】行分支机构不一致，不能结算!", item.__RowIndex + 1, string.Empty));

                    // The two ARAP completion bill types keep their amounts in completetotal,
                    // other types in ncompletetotal; the two queries differ only in that column.
                    if (item.BillType == (int)BillTypeEnum.ARAP_COLLECTCOMPLETE_BILLGATHER
                        || item.BillType == (int)BillTypeEnum.ARAP_PAYCOMPLETE_BILLPAY)
                    {
                        // Matches a source bill with settlestyle 2 that already has a positive
                        // amount recorded against this money bill yet still differs from its own
                        // total in size. Example: source total -100 with 40 recorded gives 100 -
                        // 40 = 60, a match.
                        sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    left  join bill_completetotal  bil on bil.goodsbillnumberid=a.billnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestyle=2 and isnull(bil.completetotal,0) >0 and abs(a.completetotal)-isnull(bil.completetotal,0) <>0)  ", tableName);

                        complete = DbContext.QueryFirstOrDefault<object>(sql, new { billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.GatheringBillEntity.BillNumberId }, DbContext.Transaction);
                    }
                    else
                    {
                        sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    left  join bill_completetotal  bil on bil.goodsbillnumberid=a.billnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestyle=2 and isnull(bil.ncompletetotal,0) >0 and abs(a.ncompletetotal)-isnull(bil.ncompletetotal,0) <>0)  ", tableName);
                        complete = DbContext.QueryFirstOrDefault<object>(sql, new { billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.GatheringBillEntity.BillNumberId }, DbContext.Transaction);
                    }


                    // Both branches above leave their result in complete, so this one check covers
                    // either column.
                    BillHandleResultException.ThrowError(complete != null, string.Format("单据结算明细第【{0}】行存在按商品结算过程，不能按单结算!", item.__RowIndex + 1, string.Empty));

                    //校验是否已经按单结算完成
                    if (item.BillType == (int)BillTypeEnum.ARAP_COLLECTCOMPLETE_BILLGATHER
                        || item.BillType == (int)BillTypeEnum.ARAP_PAYCOMPLETE_BILLPAY)
                    {
                        // Matches a source bill whose settlestate is 2 while nothing is recorded
                        // for it against this money bill. The left join makes a missing
                        // bill_completetotal row count as zero.
                        sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    left  join bill_completetotal  bil on a.billnumberid=bil.goodsbillnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestate=2 and isnull(bil.completetotal,0) =0)  ", tableName);

                        complete = DbContext.QueryFirstOrDefault<object>(sql, new { billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.GatheringBillEntity.BillNumberId }, DbContext.Transaction);
                    }
                    else
                    {
                        sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    left  join bill_completetotal  bil on a.billnumberid=bil.goodsbillnumberid and  bil.billtype=a.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestate=2 and isnull(bil.ncompletetotal,0) =0)  ", tableName);
                        complete = DbContext.QueryFirstOrDefault<object>(sql, new { billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.GatheringBillEntity.BillNumberId }, DbContext.Transaction);
                    }

                    // A bill already at settlestate 2 can still be saved again by the money bill
                    // that recorded the settling amount, because that case has a nonzero recorded
                    // total and does not match.
                    BillHandleResultException.ThrowError(complete != null, string.Format("单据结算明细第【{0}】行已经结算完成，不能按单结算!", item.__RowIndex + 1, string.Empty));
                }
            }

            //按商品结算
            if (this.GatheringBillEntity.SettleStyle == (int)SettleStyleEnum.SETTLE_BY_GOODS)
            {
                // Goods-level rows are read only for the goods settle style and follow the same
                // currency rule and accumulation as the bill-level loop.
                foreach (var item in this.GatheringBillEntity.GoodsDetails)
                {
                                       
                    BillHandleResultException.ThrowError(item.BillType != (int) BillTypeEnum.ARAP_COLLECTCOMPLETE_BILLGATHER &&
                                              item.BillType != (int) BillTypeEnum.ARAP_PAYCOMPLETE_BILLPAY &&
                                              this.GatheringBillEntity.CID != item.CID,
                                              string.Format("表头币种与结算单据币种不一致!"));
                    completeMoney += item.NCompleteTotal;
                    //获取单据结算明细数据

                    var tableName = DbContext.QueryFirstOrDefault<string>(
                        "SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE",
                        new {BILLTYPE = item.BillType}, DbContext.Transaction);

                   // Picks the detail table whose lines carry quantities. For BillType 12 and 46
                   // the query substitutes fixed combined table names instead of the registered
                   // DetailTable; the result feeds the fully-settled query at the end of the loop.
                   var bigtableName = DbContext.QueryFirstOrDefault<string>(
                      @"SELECT TOP 1 CASE BillType
                                                                                                    WHEN 12 THEN 'Bill_Combin_SaleBill'
                                                                                                     WHEN 46 THEN 'Bill_Combin_SaleBackBill'
                                                                                                    ELSE  DetailTable  END as    detailtable
                                                                                            FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE",
                      new { BILLTYPE = item.BillType }, DbContext.Transaction);


                    //结算数量不能为0
                    if (item.CompleteQTY == 0)
                    {
                        // A zero quantity is reported independently of the price and range checks
                        // that follow.
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行结算数量为0，不能按商品结算!", item.__RowIndex + 1, string.Empty));
                    }
                    //商品单价=0 的不允许进行结算
                    if (item.NTaxPrice == 0)
                    {
                        // The quantity range checks are chained onto this price test with else, so
                        // they run only when the tax price is nonzero.
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行商品单价为0，不需要进行结算!", item.__RowIndex + 1, string.Empty));
                    }
                    //结算单据的已结算数量 不可以大于 已完成商品数量
                    else if ((item.UnCompleteQTY > 0 && item.CompleteQTY > item.UnCompleteQTY) ||
                             (item.UnCompleteQTY < 0 && item.CompleteQTY > 0))
                    {
                        // With unsettled 5, a quantity of 6 fails here; with unsettled -3, any
                        // positive quantity fails here.
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", item.__RowIndex + 1, string.Empty));
                    }
                    else if (item.UnCompleteQTY > 0 && item.CompleteQTY < 0)
                    {
                        // A positive unsettled quantity also rejects a negative settle quantity,
                        // e.g. unsettled 5 with -1. An unsettled quantity of exactly zero matches
                        // none of these branches.
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", item.__RowIndex + 1, string.Empty));
                    }
                    //退货金额不能大于已结算金额
                    else if (item.UnCompleteQTY < 0 && Math.Abs(item.CompleteQTY) > Math.Abs(item.UnCompleteQTY))
                    {
                        // With unsettled -3, a quantity of -4 fails while -2 passes.
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行结算数量不能小于未结算数量", item.__RowIndex + 1, string.Empty));
                    }

                    //是否跨分支机构结算
                    sql = string.Format(@"SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID ", tableName);
                    // Same branch test as the bill-level loop: a non-null result means the source
                    // bill carries another SID.
                    var complete =
                        DbContext.QueryFirstOrDefault<object>(sql, new { billnumberid = item.GoodsBillNumberID, SID = this.GatheringBillEntity.SID }, DbContext.Transaction);
                    BillHandleResultException.ThrowError(complete != null,
                        string.Format("商品结算明细第【{0}】行分支机构不一致，不能结算!", item.__RowIndex + 1, string.Empty));

                    //（单据类型为现收现付）：单据上不能有折让金额或者核销金额（多余的核销金额或者折让金额是因为单据创建时代收代付金额和折让金额并没有清0）
                    var refgoods =tableName;
                    // Stays null when the source bill has no matching row, which passes all three
                    // amount checks below.
                    int? amountState;
                    // For these five bill types only the preference and charge-off amounts are
                    // examined. The CASE tests preference first, so a bill with both nonzero
                    // yields 1.
                    if (new List<int>() {(int) BillTypeEnum.NK_SALEBILL, (int) BillTypeEnum.NK_SALEBACKBILL, (int) BillTypeEnum.SD_METEROILBILL, (int) BillTypeEnum.SD_METEROILBACKBILL, (int) BillTypeEnum.ARAP_METEROIL_FORMERLY_COMPLETE}
                        .Contains(item.BillType))
                    {
                        sql = string.Format(@"SELECT case when  npreferenceMoney <>0 then 1 when nchargeofftotal<>0 then  2 end  as billnumberid FROM {0} where billnumberid=@billnumberid and  (npreferenceMoney<>0 or nchargeofftotal<>0)  ", refgoods);
                        amountState = DbContext.QueryFirstOrDefault<int?>(sql, new { billnumberid = item.GoodsBillNumberID}, DbContext.Transaction);
                    }//ARAP_METEROIL_IMMIGRATED_COMPLETE	现收现付系统迁移欠账	404  ARAP_METEROIL_IMMIGRATED_NOTCOMPLETE	现收现付系统迁移结欠账	405 按商品结算的时候这两种类型不需要考虑抹零问题
                     else if (new List<int>() {(int) BillTypeEnum.ARAP_METEROIL_IMMIGRATED_COMPLETE, (int) BillTypeEnum.ARAP_METEROIL_IMMIGRATED_NOTCOMPLETE}.Contains(item.BillType))
                    {
                         // The two migrated bill types are checked for a charge-off amount only,
                         // which yields 2.
                         sql = string.Format(@"SELECT 2  as billnumberid  FROM {0} where billnumberid=@billnumberid and   nchargeofftotal<>0  ",refgoods);
                        amountState = DbContext.QueryFirstOrDefault<int?>(sql, new { billnumberid = item.GoodsBillNumberID}, DbContext.Transaction);
                    }
                        else
                    {
                        // All other bill types also look at ntotalinmoney, giving 3 only when
                        // preference and charge-off are both zero.
                        sql = string.Format(@"SELECT case when   npreferenceMoney <>0 then 1  when nchargeofftotal<>0 then  2 when ntotalinmoney<>0 then 3 end as billnumberid  FROM {0} where billnumberid=@billnumberid and    (npreferenceMoney<>0 or nchargeofftotal<>0 or ntotalinmoney<>0) ", refgoods);
                        amountState = DbContext.QueryFirstOrDefault<int?>(sql, new { billnumberid = item.GoodsBillNumberID}, DbContext.Transaction);
                    }
                    // Each state value maps to exactly one of the three messages: 1 preference, 2
                    // charge-off, 3 collected money.
                    BillHandleResultException.ThrowError(amountState == 1,
                        string.Format("商品结算明细第【{0}】行有抹零金额，不能按商品结算！", item.__RowIndex + 1, string.Empty));

                    //是否有核销
                    BillHandleResultException.ThrowError(amountState == 2,
                        string.Format("商品结算明细第【{0}】行有核销金额，不能按商品结算！", item.__RowIndex + 1, string.Empty));

                   //是否有收款单中含义收款金额
                    BillHandleResultException.ThrowError(amountState == 3,
                        string.Format("商品结算明细第【{0}】行有收款金额，不能按商品结算！", item.__RowIndex + 1, string.Empty));

                    //是否存在按单结算：单据结算明细里存在该单据记录，说明存在按单结算过程，则不能按商品结算
                    var totalColumn = (item.BillType == (int)BillTypeEnum.ARAP_COLLECTCOMPLETE_BILLGATHER
                        || item.BillType == (int)BillTypeEnum.ARAP_PAYCOMPLETE_BILLPAY) ? "completetotal" : "ncompletetotal";
                    // Matches a source bill with settlestyle 1 that has a positive amount recorded
                    // against this money bill, in the same column choice as above, but not yet the
                    // full amount in size. Example: total 200 with 80 recorded gives 120, a match.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    left  join bill_completetotal  bil on a.billnumberid=bil.goodsbillnumberid and a.billtype =bil.billtype and moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (settlestyle=1 and isnull(bil.{1},0) >0 and abs(a.{1})-isnull(bil.{1},0) <>0)  ", tableName, totalColumn);
                    // Reuses complete from the branch check; the branch check result has already
                    // been acted on above.
                    complete = DbContext.QueryFirstOrDefault<object>(sql, new { billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.GatheringBillEntity.BillNumberId }, DbContext.Transaction);
                    BillHandleResultException.ThrowError(complete != null,
                        string.Format("商品结算明细第【{0}】行存在按单结算过程，不能按商品结算!", item.__RowIndex + 1, string.Empty));


                    //是否存在商品结算明细：商品结算明细剩余数量等于0的记录，也算按商品结算
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    left  join bill_completegoodstotal  bil on a.billnumberid=bil.goodsbillnumberid and a.billtype= bil.billtype and a.id=bil.goodsbillid and bil.moneybillnumberid=@moneybillnumberid
                                                                                    where a.billnumberid=@billnumberid  and (isnull(a.completeqty,0) <> 0 and abs(a.qty)<=abs(isnull(a.completeqty,0)) and isnull(bil.ncompletetotal,0)=0)  ", bigtableName);
                    // The detail table name is formatted into the SQL, so the id and money bill
                    // filters are the only bound values; a detail row counts as fully settled when
                    // its completed quantity is nonzero and not below its quantity in size and this money
                    // bill has no goods settlement amount recorded against it.
                    complete = DbContext.QueryFirstOrDefault<object>(sql, new { detailtable=@bigtableName, billnumberid = item.GoodsBillNumberID, moneybillnumberid = this.GatheringBillEntity.BillNumberId }, DbContext.Transaction);
                    // Runs against the detail table chosen earlier rather than the index table, so
                    // it is judged per goods line.
                    BillHandleResultException.ThrowError(complete != null,
                        string.Format("商品结算明细第【{0}】行已经结算完成，不能按商品结算!", item.__RowIndex + 1, string.Empty));
                }
            }

            // Runs after whichever loop applied. Equal totals pass; with 160 collected against 200
            // settled, ThrowConfirmWithSkip is reached.
            if (totalMoney < completeMoney)
            {
                //收款总金额小于结算总金额
                BillHandleResultException.ThrowConfirmWithSkip(true,
                    string.Format("收款总金额大于结算的总金额，您确认要继续结算吗？"));
            }
        }
        #endregion
    }
}
            #endregion
