/*
 * Validates how a gathering bill settles its source bills. First the bill's SettleStyle is checked
 * against the two UserConfigSetting flags. Then, for style 1, each BillDetails row is checked
 * against its source bill's index table, and for style 2, each GoodsDetails row is checked against
 * the source bill's index and detail tables. Table names come from SYS_BILLNAME by the row's bill
 * type, and every query runs on the IDbContext's current transaction. While looping, the settled
 * amounts are summed and compared at the end with the bill's own total, which may raise a
 * skippable confirmation.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation
{
    public partial class GatheringBillDomainValidator : IGatheringBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// Runs the settle-style checks and, for SettleStyle 1 or 2, the per-row source bill checks
        /// and the final total comparison; it returns nothing and reports every problem through
        /// BillHandleResultException, so the first failing check ends the run.
        /// </summary>
        public void CheckGatheringBillBalance()
        {
            string sql = string.Empty;

            // With both flags on, style 0 is rejected and styles 1 and 2 are allowed; with only
            // paymenforbill on, only style 1 passes; with only paymentforptype on, only style 2
            // passes; with neither flag on, any style goes on.
            if (UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0,
                    string.Format("系统启用【收付款环节按单结算】和【收付款环节按商品结算】配置，不能切换到普通收款模式！ "));
            }
            if (UserConfigSetting.paymenforbill && !UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0 || this.GatheringBillEntity.SettleStyle == 2, string.Format("系统启用【收付款环节按单结算】配置，不能切换到非【按单结算】模式！"));
            }
            if (!UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0 || this.GatheringBillEntity.SettleStyle == 1, string.Format("系统启用【收付款环节按商品结算】配置，不能切换到非【按商品结算】模式！"));
            }

            // Style 0 needs no settlement rows, so no totals are built and no confirmation can be
            // raised.
            if (this.GatheringBillEntity.SettleStyle == 0)
                return;
            // PrevTotal is the bill's own amount (every Details NTotal plus NPreferenceMoney, each
            // rounded by ToTotal); nowTotal collects the NCompleteTotal of the settlement rows of
            // the chosen style.
            decimal PrevTotal = 0;
            decimal nowTotal = 0;
            foreach (var item in this.GatheringBillEntity.Details)
            {
                PrevTotal += item.NTotal.ToTotal();

            }

            PrevTotal = PrevTotal + GatheringBillEntity.NPreferenceMoney.ToTotal();
            // Style 1 settles whole source bills: each BillDetails row points at a source bill
            // through GoodsBillNumberID and BillType.
            if (this.GatheringBillEntity.SettleStyle == 1)
            {
                foreach (var billDetailItem in this.GatheringBillEntity.BillDetails)
                {
                    // The row's CID must match the header's CID unless the row's bill type is 181
                    // or 312, which are exempt from this check.
                    BillHandleResultException.ThrowError(billDetailItem.BillType != 181 && billDetailItem.BillType != 312 && !(GatheringBillEntity.CID == billDetailItem.CID),
                        string.Format("表头币种与结算单据币种不一致!"));

                    // The amount is added before the row checks; a rejected row ends the method,
                    // so the sum only matters when every row passes.
                    nowTotal += billDetailItem.NCompleteTotal.ToTotal();
                    // Indextable names the source bill's index table; each later query in this
                    // loop is built on it, so this lookup must come first.
                    var cfg = this.IDbContext.QueryFirstOrDefault(@"SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE",
                      new { BILLTYPE = (int)(billDetailItem.BillType) }, ((IORMContext)this.IDbContext).Transaction);

                    // A zero settled amount is rejected before the sign checks; this test uses the
                    // unrounded value, while the later checks mostly compare ToTotal values.
                    if (billDetailItem.NCompleteTotal == 0)
                        BillHandleResultException.ThrowError(true,
                            string.Format("单据结算明细第【{0}】行结算金额为0，不能按单结算!", billDetailItem.__RowIndex + 1, string.Empty));

                    // The settled amount must have the same sign as the unsettled amount and no
                    // larger magnitude: unsettled 100 with settled 120 fails the first branch,
                    // unsettled -50 with settled 10 fails the third, unsettled -50 with settled
                    // -60 fails the last, while unsettled -50 with settled -30 passes.
                    if (
                        billDetailItem.NUnCompletetotal >= 0 && billDetailItem.NCompleteTotal.ToTotal() >
                        billDetailItem.NUnCompletetotal.ToTotal())
                        BillHandleResultException.ThrowError(true,
                            string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", billDetailItem.__RowIndex + 1, string.Empty));
                    else if (billDetailItem.NUnCompletetotal >= 0 && billDetailItem.NCompleteTotal <= 0)
                        BillHandleResultException.ThrowError(true,
                            string.Format("单据结算明细第【{0}】行未结算金额大于0，本次结算金额不能小于等于0!", billDetailItem.__RowIndex + 1, string.Empty));
                    else if (billDetailItem.NUnCompletetotal < 0 && billDetailItem.NCompleteTotal >= 0)
                        BillHandleResultException.ThrowError(true,
                            string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", billDetailItem.__RowIndex + 1, string.Empty));
                    else if (billDetailItem.NUnCompletetotal < 0 && billDetailItem.NCompleteTotal.ToTotal() < 0 && (Math.Abs(billDetailItem.NCompleteTotal.ToTotal()) > Math.Abs(billDetailItem.NUnCompletetotal.ToTotal())))
                        BillHandleResultException.ThrowError(true,
                            string.Format("单据结算明细第【{0}】行结算金额不能小于未结算金额!", billDetailItem.__RowIndex + 1, string.Empty));

                    // A source index row with the same billnumberid but a different SID means the
                    // source bill belongs to another branch than this bill.
                    sql = string.Format(@"SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID", cfg.Indextable);

                  var cTalBranchID =  this.IDbContext.QueryFirstOrDefault(sql, new { billnumberid = billDetailItem.GoodsBillNumberID,SID= GatheringBillEntity.SID}, ((IORMContext)this.IDbContext).Transaction);

                    if (cTalBranchID != null)
                        BillHandleResultException.ThrowError(true,
                            string.Format("单据结算明细第【{0}】行分支机构不一致，不能结算!", billDetailItem.__RowIndex + 1, string.Empty));

                   
                    // A source bill already marked settlestyle 2 has been settled by goods, and
                    // settling it by bill as well is refused.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    where a.billnumberid=@billnumberid  and settlestyle=2  ", cfg.Indextable);
                    var cTalSettleStyle = this.IDbContext.QueryFirstOrDefault(sql,
                 new { billnumberid = billDetailItem.GoodsBillNumberID }, ((IORMContext)this.IDbContext).Transaction);

                    if (cTalSettleStyle != null)
                        BillHandleResultException.ThrowError(true,
                            string.Format("单据结算明细第【{0}】行存在按商品结算过程，不能按单结算!", billDetailItem.__RowIndex + 1, string.Empty));


                    // Skipped when IsAllModify is set. Otherwise the query looks for the source
                    // bill with settlestate 2; for the sale, fund, ARAP and VIP charge index
                    // tables it also requires the listed amount columns to add up to the total,
                    // because those tables keep different columns. For any other table,
                    // settlestate 2 alone counts as fully settled.
                    if (!this.GatheringBillEntity.IsAllModify)
                    {
                        if (cfg.Indextable == "Bill_SaleIndex" || cfg.Indextable == "Bill_FundIndex")
                        {
                            sql = string.Format(@"SELECT TOP 1 billcode
                                      FROM {0} a
                                      where a.billnumberid=@billnumberid  and settlestate=2 and 
                                      NPreferenceMoney+NTotalInMoney+NCompleteTotal+nchargeofftotal=NTotalMoney",
                                cfg.Indextable);
                        }
                        else if (cfg.Indextable == "Bill_ARAPIndex")
                        {

                            sql = string.Format(@"SELECT TOP 1 billcode
                                      FROM {0} a
                                      where a.billnumberid=@billnumberid  and settlestate=2 and NPreferenceMoney+NCompleteTotal+nchargeofftotal=NTotalMoney",
                                cfg.Indextable);
                        }
                        else if (cfg.Indextable == "Bill_VIPChargeIndex")
                        {
                            sql = string.Format(@"SELECT TOP 1 billcode
                                      FROM {0} a
                                      where a.billnumberid=@billnumberid  and settlestate=2 and 
                                      PreferenceMoney+TotalInMoney+CompleteTotal+chargeofftotal=TotalMoney",
                               cfg.Indextable);
                        }
                        else
                        {
                            sql = string.Format(@"SELECT TOP 1 billcode
                                                  FROM {0} a
                                                  where a.billnumberid=@billnumberid  and settlestate=2",
                               cfg.Indextable);
                        }

                        // SelectFirstRow returns the whole row so the source billcode can be shown
                        // in the message; an empty string is used when the column has no value.
                        var cTalCompleteTotal =  this.IDbContext.SelectFirstRow(sql,
                      new { billnumberid = billDetailItem.GoodsBillNumberID }, ((IORMContext)this.IDbContext).Transaction);

                        var cCompletecode = string.Empty;
                        if (cTalCompleteTotal != null)
                        {
                            cCompletecode = cTalCompleteTotal.GetValue<string>("billcode", "");
                            BillHandleResultException.ThrowError(true,
                                string.Format("单据结算明细第【{0}】行【{1}】已经结算完成，不能按单结算!", billDetailItem.__RowIndex + 1, cCompletecode, string.Empty));
                        }
                    }

                    // A nonzero RedWord on the source bill means it has been reversed, which
                    // blocks settling it.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                          FROM {0} a
                                          where a.billnumberid=@billnumberid  and RedWord!=0", cfg.Indextable);

                    var cRedWord = this.IDbContext.QueryFirstOrDefault(sql,
                      new { billnumberid = billDetailItem.GoodsBillNumberID }, ((IORMContext)this.IDbContext).Transaction);
                    if (cRedWord != null)
                        BillHandleResultException.ThrowError(true,
                            string.Format("单据结算明细第【{0}】行单据已经被红冲，无法进行结算!", billDetailItem.__RowIndex + 1, string.Empty));
                }
            }

            // Style 2 settles per goods line: each GoodsDetails row refers to a source line by
            // GoodsBillNumberID and GoodsBillID.
            if (this.GatheringBillEntity.SettleStyle == 2)
            {
                foreach (var BillGoodsItem in this.GatheringBillEntity.GoodsDetails)
                {
                    BillHandleResultException.ThrowError(
                        BillGoodsItem.BillType != 181 && BillGoodsItem.BillType != 312 &&
                        !(GatheringBillEntity.CID == BillGoodsItem.CID),
                        string.Format("表头币种与结算单据币种不一致!"));

                    // Style 2 amounts go into the same nowTotal that the final check compares with
                    // PrevTotal.
                    nowTotal += BillGoodsItem.NCompleteTotal.ToTotal();
                    // Two SYS_BILLNAME lookups give the index table (cfgrow) and the detail table
                    // (cfgrowID) for the row's bill type; the detail table is used only by the
                    // quantity check at the end of the loop.
                    var cfgrow = this.IDbContext.QueryFirstOrDefault(
                       @"SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE",
                       new { BILLTYPE = (int)(BillGoodsItem.BillType) }, ((IORMContext)this.IDbContext).Transaction);


                    var  cfgrowID =  IDbContext.QueryFirstOrDefault(
                   @"SELECT TOP 1  DetailTable   as    detailtable
                                                                                            FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE",
                   new { BILLTYPE = (int)(BillGoodsItem.BillType) }, ((IORMContext)this.IDbContext).Transaction);


                    if (Convert.ToDecimal(BillGoodsItem.CompleteQTY) == 0)
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行结算数量为0，不能按商品结算!", BillGoodsItem.__RowIndex + 1, string.Empty));
                    // The quantity branches follow the amount checks of style 1, but they compare
                    // raw values and test UnCompleteQTY > 0, so none of them apply when
                    // UnCompleteQTY is 0. For example, unsettled 5 with settled 7 fails the first
                    // branch, and unsettled -5 with settled -7 fails the last. They sit in the
                    // else chain of the price test, so they run only when NTaxPrice is nonzero.
                    if (BillGoodsItem.NTaxPrice == 0)
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行商品单价为0，不需要进行结算!", BillGoodsItem.__RowIndex + 1, string.Empty));
                    else if (BillGoodsItem.UnCompleteQTY > 0 && BillGoodsItem.CompleteQTY > BillGoodsItem.UnCompleteQTY)
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", BillGoodsItem.__RowIndex + 1, string.Empty));
                    else if (BillGoodsItem.UnCompleteQTY > 0 && BillGoodsItem.CompleteQTY < 0)
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", BillGoodsItem.__RowIndex + 1, string.Empty));
                    else if (BillGoodsItem.UnCompleteQTY < 0 && BillGoodsItem.CompleteQTY > 0)
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", BillGoodsItem.__RowIndex + 1, string.Empty));
                    else if (BillGoodsItem.UnCompleteQTY < 0 && BillGoodsItem.CompleteQTY < 0 && (Math.Abs(BillGoodsItem.CompleteQTY) > Math.Abs(BillGoodsItem.UnCompleteQTY)))
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行结算数量不能小于未结算数量", BillGoodsItem.__RowIndex + 1, string.Empty));

                    // Same branch check as for style 1, run against the source index table.
                    sql = string.Format(@"SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID", cfgrow.Indextable);

                    var cTalBranchID =  IDbContext.QueryFirstOrDefault(sql,
                new { billnumberid = BillGoodsItem.GoodsBillNumberID, SID = GatheringBillEntity.SID }, ((IORMContext)this.IDbContext).Transaction);


                    if (cTalBranchID != null)
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行分支机构不一致，不能结算!", BillGoodsItem.__RowIndex + 1, string.Empty));
                    // The bill type decides which amounts may block settling by goods: types 115,
                    // 116, 128, 129 and 450 check preference and write-off, 404 and 405 check only
                    // write-off, and any other type also checks received money. cTalBranchID is
                    // reused to hold the resulting code; its branch result was already handled
                    // above.
                    if (new List<int> { 115, 116, 128, 129, 450 }.Contains(BillGoodsItem.BillType))
                    {
                        sql = string.Format(@"SELECT case when  npreferenceMoney <>0 then 1 when nchargeofftotal<>0 then  2 end  as billnumberid FROM {0} where billnumberid=@billnumberid and  (npreferenceMoney<>0 or nchargeofftotal<>0) ", cfgrow.Indextable);

                        cTalBranchID =  this.IDbContext.QueryFirstOrDefault(sql,
                           new { billnumberid = BillGoodsItem.GoodsBillNumberID }, ((IORMContext)this.IDbContext).Transaction);
                    }
                    else if (new List<int> { 404, 405 }.Contains(BillGoodsItem.BillType))
                    {
                        // Bill types 404 and 405 are only checked for write-off.
                        sql = string.Format(@"SELECT 2  as billnumberid  FROM {0} where billnumberid=@billnumberid and   nchargeofftotal<>0 ", cfgrow.Indextable);

                        cTalBranchID = this.IDbContext.QueryFirstOrDefault(sql,
                         new { billnumberid = BillGoodsItem.GoodsBillNumberID }, ((IORMContext)this.IDbContext).Transaction);

                    }
                    else
                    {
                        // When more than one amount is nonzero, the CASE order picks the code; for
                        // example, preference and received money both nonzero yield 1, so only the
                        // first matching message is raised.
                        sql = string.Format(@"SELECT case when   npreferenceMoney <>0 then 1  when nchargeofftotal<>0 then  2  when ntotalinmoney<>0 then 3 end  as billnumberid  FROM {0} where billnumberid=@billnumberid and    (npreferenceMoney<>0 or nchargeofftotal<>0 or ntotalinmoney<>0) ", cfgrow.Indextable);

                        cTalBranchID = this.IDbContext.QueryFirstOrDefault(sql,
                     new { billnumberid = BillGoodsItem.GoodsBillNumberID }, ((IORMContext)this.IDbContext).Transaction);
                    }

                    // The CASE gives an int code, compared here as text "1", "2" or "3".
                    if (cTalBranchID != null && Convert.ToString(cTalBranchID.billnumberid) == "1")
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行有抹零金额，不能按商品结算！", BillGoodsItem.__RowIndex + 1, string.Empty));
                    if (cTalBranchID != null && Convert.ToString(cTalBranchID.billnumberid) == "2")
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行有核销金额，不能按商品结算！", BillGoodsItem.__RowIndex + 1, string.Empty));
                    if (cTalBranchID != null && Convert.ToString(cTalBranchID.billnumberid) == "3")
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行有收款金额，不能按商品结算！", BillGoodsItem.__RowIndex + 1, string.Empty));




                    // A source bill marked settlestyle 1 has already been settled by bill, so it
                    // cannot also be settled by goods.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    where a.billnumberid=@billnumberid  and settlestyle=1  ", cfgrow.Indextable);

                    var cTalBranchID2 = IDbContext.QueryFirstOrDefault(sql,
                   new { billnumberid = BillGoodsItem.GoodsBillNumberID }, ((IORMContext)this.IDbContext).Transaction);

                    if (cTalBranchID2 != null)
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行存在按单结算过程，不能按商品结算!", BillGoodsItem.__RowIndex + 1, string.Empty));

                    // Checks the source detail line itself: the row fails when the line's qty is
                    // less than its already settled completeqty (null read as 0) plus this row's
                    // CompleteQTY. For example, qty 10, completeqty 6 and this row 5 give 10 < 11,
                    // so the row is rejected; with this row at 4 the sum is exactly 10 and passes.
                    sql = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    where a.billnumberid=@billnumberid  and a.id=@goodsbillid and (qty<isnull(completeqty,0)+@completeqty)  ", cfgrowID.detailtable);

                    var cTalUnCompleteQty = IDbContext.QueryFirstOrDefault(sql,
                  new { billnumberid = BillGoodsItem.GoodsBillNumberID, goodsbillid = BillGoodsItem.GoodsBillID, completeqty = BillGoodsItem.CompleteQTY }, ((IORMContext)this.IDbContext).Transaction);
                    if (cTalUnCompleteQty != null)
                        BillHandleResultException.ThrowError(true,
                            string.Format("商品结算明细第【{0}】行未结算数量小于本次结算数量，不能按商品结算!", BillGoodsItem.__RowIndex + 1, string.Empty));
                }
            }

            // Runs for both styles after every row has passed. For example, detail totals of 100
            // and 50 with preference 10 give a PrevTotal of 160, and settled rows summing to 170
            // raise the confirmation. It goes through ThrowConfirmWithSkip as a question to
            // confirm, and it is skipped when CheckIndex is -1.
            if (PrevTotal.ToTotal() < nowTotal.ToTotal())
            {
                if (this.GatheringBillEntity.CheckIndex != -1)
                    BillHandleResultException.ThrowConfirmWithSkip(true, string.Format("收款总金额大于结算的总金额，您确认要继续结算吗？"), TelriDor.Web.Core.Billings.MsgType.WithBillConfirm, -1);
            }
        }
    }
}
