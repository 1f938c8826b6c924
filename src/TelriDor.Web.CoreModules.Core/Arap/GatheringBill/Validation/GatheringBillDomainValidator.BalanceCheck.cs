/*
 * Checks the settlement part of a gathering bill against two system settings, the bill's own rows
 * and the source bills stored in the database. It first limits which SettleStyle is allowed (0
 * normal, 1 by bill, 2 by goods, as the messages name them) and stops at once for style 0. It then
 * totals the bill's Details plus NPreferenceMoney. For style 1 it walks BillDetails, and for style
 * 2 it walks GoodsDetails, checking each row's currency, amount or quantity, and the source bill's
 * state. Those source tables are looked up in SYS_BILLNAME, and every query runs on
 * DbContext.Transaction. Last, it compares the two totals and may ask the user to confirm.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation
{
    public partial class GatheringBillDomainValidator : IGatheringBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// Each check passes its failing condition to BillHandleResultException.ThrowError, so the
        /// first failing row ends validation with that row's message. Rows are reported as
        /// __RowIndex + 1, which is one-based for the user.
        /// </summary>
        public void CheckGatheringBillBalance()
        {
            #region 判断 参数设置
            // Reused as the text of each dynamic query below, because the source table name is
            // only known per row.
            string detailtable = string.Empty;
            // With both settings on, settle-by-bill and settle-by-goods are both allowed, but the
            // normal mode (0) is rejected.
            if (UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0, string.Format("系统启用【收付款环节按单结算】和【收付款环节按商品结算】配置，不能切换到普通收款模式！ "));
            }
            // Only the by-bill setting is on, so 0 and 2 are rejected and only style 1 passes.
            if (UserConfigSetting.paymenforbill && !UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0 || this.GatheringBillEntity.SettleStyle == 2, string.Format("系统启用【收付款环节按单结算】配置，不能切换到非【按单结算】模式！"));
            }
            // Only the by-goods setting is on, so 0 and 1 are rejected and only style 2 passes.
            // With neither setting on, any style gets through these three checks.
            if (!UserConfigSetting.paymenforbill && UserConfigSetting.paymentforptype)
            {
                BillHandleResultException.ThrowError(this.GatheringBillEntity.SettleStyle == 0 || this.GatheringBillEntity.SettleStyle == 1, string.Format("系统启用【收付款环节按商品结算】配置，不能切换到非【按商品结算】模式！"));
            }
            // Normal mode has no settlement rows to check, so none of the totals or database
            // queries below run.
            if (this.GatheringBillEntity.SettleStyle == 0)
            {
                return;
            }
            #endregion

            // allbillmoney is what this bill collects, and allsettlemoney is what its rows claim
            // to settle. Only the final comparison uses them.
            decimal allbillmoney = 0;
            decimal allsettlemoney = 0;
            foreach(var item in this.GatheringBillEntity.Details)
            {
                allbillmoney += item.NTotal;
            }
            // The preference amount counts toward the collected side. For example, Details of 100
            // and 50 with NPreferenceMoney 10 give 160.
            allbillmoney += this.GatheringBillEntity.NPreferenceMoney;
            if (this.GatheringBillEntity.SettleStyle == 1)
            {
                // By-bill settlement: each row settles an amount against a whole source bill
                // identified by GoodsBillNumberID.
                foreach (var item in this.GatheringBillEntity.BillDetails)
                {
                    //检测表头和结算单据币种是否一致
                    BillHandleResultException.ThrowError(item.BillType != 181 && item.BillType != 312 && !(this.GatheringBillEntity.CID  ==  item.CID), string.Format("表头币种与结算单据币种不一致!"));
                
                    allsettlemoney += item.NCompleteTotal;
                    // Gets the name of the source bill's header table for this BillType. The
                    // queries below format that name into their SQL.
                    var indextable = DbContext.QueryFirstOrDefault("SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, DbContext.Transaction);
                    // A zero amount is rejected here first, so the sign checks below only see
                    // nonzero amounts.
                    if (item.NCompleteTotal == 0)
                    {
                        BillHandleResultException.ThrowError(true
                                , string.Format("单据结算明细第【{0}】行结算金额为0，不能按单结算!"
                                    , item.__RowIndex + 1
                                    , string.Empty));
                    }

                    // The amount must have the same sign as the unsettled amount and must not
                    // exceed it in size. With unsettled 100, the value 120 fails here and -5 fails
                    // at the next branch. With unsettled -100, the value 10 fails, -120 fails, and
                    // -50 passes.
                    if (item.NUnCompletetotal >= 0 && item.NCompleteTotal > item.NUnCompletetotal)
                    {
                        BillHandleResultException.ThrowError(true
                                , string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!"
                                    , item.__RowIndex + 1, string.Empty));
                    }
                    else if (item.NUnCompletetotal >= 0 && item.NCompleteTotal <= 0)
                    {
                        BillHandleResultException.ThrowError(true
                                , string.Format("单据结算明细第【{0}】行未结算金额大于0，本次结算金额不能小于等于0!"
                                    , item.__RowIndex + 1, string.Empty));
                    }
                    else if (item.NUnCompletetotal < 0 && item.NCompleteTotal >= 0)
                    {
                        BillHandleResultException.ThrowError(true
                                , string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!"
                                    , item.__RowIndex + 1, string.Empty));
                    }
                    else if (item.NUnCompletetotal < 0 && item.NCompleteTotal < 0 && Math.Abs(item.NCompleteTotal) > Math.Abs(item.NUnCompletetotal))
                    {
                        BillHandleResultException.ThrowError(true
                                , string.Format("单据结算明细第【{0}】行结算金额不能小于未结算金额!"
                                    , item.__RowIndex + 1, string.Empty));
                    }
                    //分支机构应一致
                    detailtable = string.Format("SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID", indextable.Indextable);
                    var man_groupService = DbContext.QueryFirstOrDefault(detailtable, new { billnumberid = item.GoodsBillNumberID, SID = this.GatheringBillEntity.SID }, DbContext.Transaction);
                    if(man_groupService != null)
                    {
                        BillHandleResultException.ThrowError(true
                                                             , string.Format("单据结算明细第【{0}】行分支机构不一致，不能结算!"
                                                                 , item.__RowIndex + 1
                                                                 , string.Empty));

                    }
                    // A settlestyle of 2 on the source bill means it already went through by-goods
                    // settlement, and the two modes are not mixed on one bill.
                    detailtable = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    where a.billnumberid=@billnumberid  and settlestyle=2  "
                                                                            , indextable.Indextable);
                    var ordersettlestyle = DbContext.QueryFirstOrDefault(detailtable, new { billnumberid = item.GoodsBillNumberID}, DbContext.Transaction);
                    //检查该单据是否已经按商品结算
                    if (ordersettlestyle != null)
                    {
                            BillHandleResultException.ThrowError(true
                                    , string.Format("单据结算明细第【{0}】行存在按商品结算过程，不能按单结算!"
                                        , item.__RowIndex + 1
                                        , string.Empty));
                      
                    }

                    // A settlestate of 2 marks the source bill as fully settled.
                    detailtable = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    where a.billnumberid=@billnumberid  and settlestate=2 "
                                                                            , indextable.Indextable);

                    var orderstlementdisarray= DbContext.QueryFirstOrDefault(detailtable, new { billnumberid = item.GoodsBillNumberID}, DbContext.Transaction);
                    if (orderstlementdisarray != null)
                    {
                            BillHandleResultException.ThrowError(true
                                    , string.Format("单据结算明细第【{0}】行已经结算完成，不能按单结算!"
                                        , item.__RowIndex + 1
                                        , string.Empty));
                    }

                    //检查该单据是否红冲
                    detailtable = string.Format(@"SELECT TOP 1 billnumberid
                                          FROM {0} a
                                          where a.billnumberid=@billnumberid  and RedWord!=0"
                                          , indextable.Indextable);

                    var orderredword = DbContext.QueryFirstOrDefault(detailtable, new { billnumberid = item.GoodsBillNumberID }, DbContext.Transaction);
                    if (orderredword != null)
                    {
                            BillHandleResultException.ThrowError(true
                                    , string.Format("单据结算明细第【{0}】行单据已经被红冲，无法进行结算!", item.__RowIndex + 1, string.Empty));
                    }
                }
            }
            if (this.GatheringBillEntity.SettleStyle == 2)
            {
                // By-goods settlement: each row settles a quantity of one goods line, GoodsBillID,
                // of a source bill.
                foreach (var item in this.GatheringBillEntity.GoodsDetails)
                {
                    //检测表头和结算单据币种是否一致
                    BillHandleResultException.ThrowError(item.BillType != 181 && item.BillType != 312 && !(this.GatheringBillEntity.CID == item.CID), string.Format("表头币种与结算单据币种不一致!"));
                    
                    // Amounts are still summed for the final comparison, even though the checks
                    // here are on quantities.
                    allsettlemoney += item.NCompleteTotal;
                    var indextable = DbContext.QueryFirstOrDefault("SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, DbContext.Transaction);
                    // Source detail table for the goods line. Bill types 12 and 46 use fixed
                    // combined tables, and all others use the DetailTable column.
                    var detailtable1 = DbContext.QueryFirstOrDefault(@"SELECT TOP 1 CASE BillType
                                                                                                                                    WHEN 12 THEN 'Bill_Combin_SaleBill'
                                                                                                                                     WHEN 46 THEN 'Bill_Combin_SaleBackBill'
                                                                                                                                    ELSE  DetailTable  END as    detailtable
                                                                                                            FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = item.BillType }, DbContext.Transaction);

                    // A zero settlement quantity is rejected before the quantity bounds below are
                    // checked.
                    if (item.CompleteQTY == 0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量为0，不能按商品结算!"
                                                                        , item.__RowIndex + 1, string.Empty));
                    }
                    //检查商品单价为0时
                    if (item.NTaxPrice == 0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行商品单价为0，不需要进行结算!",item.__RowIndex + 1,string.Empty));
                    }
                    else if(item.UnCompleteQTY>0 && item.CompleteQTY>item.UnCompleteQTY || item.UnCompleteQTY<0 && item.CompleteQTY>0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", item.__RowIndex + 1, string.Empty));
                    }
                    else if(item.UnCompleteQTY > 0 && item.CompleteQTY<0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能大于未结算数量", item.__RowIndex + 1, string.Empty));
                    }
                    else if(item.UnCompleteQTY<0 && Math.Abs(item.CompleteQTY)>Math.Abs(item.UnCompleteQTY))
                    {
                        BillHandleResultException.ThrowError(true, string.Format("商品结算明细第【{0}】行结算数量不能小于未结算数量", item.__RowIndex + 1, string.Empty));
                    }
                    
                    
                    // Same branch check as in by-bill mode: any row with a different SID fails.
                    detailtable = string.Format("SELECT TOP 1 billnumberid FROM {0} where billnumberid=@billnumberid and SID <>@SID", indextable.Indextable);
                    var man_groupService = DbContext.QueryFirstOrDefault(detailtable, new { billnumberid = item.GoodsBillNumberID, SID = this.GatheringBillEntity.SID }, DbContext.Transaction);
                    if(man_groupService != null)
                    {
                        BillHandleResultException.ThrowError(true
                                                             , string.Format("商品结算明细第【{0}】行分支机构不一致，不能结算!"
                                                                 , item.__RowIndex + 1
                                                                 , string.Empty));
                    }

                    //检查该单据是否已经按商品结算--本次结算前
                    if (new List<int> { 115, 116, 128, 129, 450 }.Contains(item.BillType))
                    {
                        detailtable = string.Format(@"SELECT case when  npreferenceMoney <>0 then 1 when nchargeofftotal<>0 then  2 end  as billnumberid FROM {0} where billnumberid=@billnumberid and  (npreferenceMoney<>0 or nchargeofftotal<>0) "
                                                                                , indextable.Indextable);
                        man_groupService = DbContext.QueryFirstOrDefault(detailtable, new { billnumberid = item.GoodsBillNumberID }, DbContext.Transaction);
                    }
                    else if (new List<int> { 404, 405 }.Contains(item.BillType))
                    {
                        detailtable = string.Format(@"SELECT 2  as billnumberid  FROM {0} where billnumberid=@billnumberid and   nchargeofftotal<>0 "
                                                                                , indextable.Indextable);
                        man_groupService = DbContext.QueryFirstOrDefault(detailtable, new { billnumberid = item.GoodsBillNumberID }, DbContext.Transaction);
                    }
                    else
                    {
                        detailtable = string.Format(@"SELECT case when   npreferenceMoney <>0 then 1  when nchargeofftotal<>0 then  2  when ntotalinmoney<>0 then 3 end  as billnumberid  FROM {0} where billnumberid=@billnumberid and    (npreferenceMoney<>0 or nchargeofftotal<>0 or ntotalinmoney<>0) "
                                                                                , indextable.Indextable);
                        man_groupService = DbContext.QueryFirstOrDefault(detailtable, new { billnumberid = item.GoodsBillNumberID }, DbContext.Transaction);
                    }
                    //优惠
                    if (man_groupService != null && Convert.ToString(man_groupService.billnumberid) == "1")
                    {
                        BillHandleResultException.ThrowError(true
                                                             , string.Format("商品结算明细第【{0}】行有抹零金额，不能按商品结算！"
                                                                 , item.__RowIndex + 1
                                                                 , string.Empty));
                    }
                    //核销
                    if (man_groupService != null && Convert.ToString(man_groupService.billnumberid) == "2")
                    {
                        BillHandleResultException.ThrowError(true
                                                             , string.Format("商品结算明细第【{0}】行有核销金额，不能按商品结算！"
                                                                 , item.__RowIndex + 1
                                                                 , string.Empty));
                    }
                    //收款
                    if (man_groupService != null && Convert.ToString(man_groupService.billnumberid) == "3")
                    {
                        BillHandleResultException.ThrowError(true
                                                             , string.Format("商品结算明细第【{0}】行有收款金额，不能按商品结算！"
                                                                 , item.__RowIndex + 1
                                                                 , string.Empty));
                    }

                    // A settlestyle of 1 on the source bill means by-bill settlement has already
                    // been used on it.
                    detailtable = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    where a.billnumberid=@billnumberid  and settlestyle=1  "
                                                                            , indextable.Indextable);

                    var ordersettlestyle = DbContext.QueryFirstOrDefault(detailtable, new { billnumberid = item.GoodsBillNumberID }, DbContext.Transaction);
                    if (ordersettlestyle != null)
                    {
                            BillHandleResultException.ThrowError(true
                                    , string.Format("商品结算明细第【{0}】行存在按单结算过程，不能按商品结算!"
                                        , item.__RowIndex + 1
                                        , string.Empty));
                    }

                    // A NULL completeqty is treated as 0. A row matches when its existing plus
                    // requested settled quantity would exceed its qty. With qty 10, completeqty 7
                    // and a request of 4, the check is 10 < 11, so the row matches and fails.
                    detailtable = string.Format(@"SELECT TOP 1 billnumberid
                                                                                    FROM {0} a
                                                                                    where a.billnumberid=@billnumberid  and a.id=@goodsbillid and (qty<isnull(completeqty,0)+@completeqty)  "
                                                                            , detailtable1.detailtable);



                    // This runs against the detail table from detailtable1, not the header table,
                    // and is scoped to one goods line by GoodsBillID.
                    var listorderinfo = DbContext.QueryFirstOrDefault(detailtable, new { billnumberid = item.GoodsBillNumberID, goodsbillid = item.GoodsBillID, completeqty= item.CompleteQTY }, DbContext.Transaction);
                    if (listorderinfo != null)
                    {
                        BillHandleResultException.ThrowError(true
                                , string.Format("商品结算明细第【{0}】行未结算数量小于本次结算数量，不能按商品结算!"
                                    , item.__RowIndex + 1
                                    , string.Empty));
                    }
                }
            }
            // With 160 collected and 170 claimed by the rows, this triggers. Equal totals do not.
            if (allbillmoney < allsettlemoney)
            {
                // Unlike ThrowError, this asks a Question-type confirmation that the user can
                // skip, so settlement may continue past it.
                BillHandleResultException.ThrowConfirmWithSkip(true, string.Format("收款总金额大于结算的总金额，您确认要继续结算吗？"), TelriDor.Web.Core.Billings.MsgType.Question);
            }

            return;             

         }
    }
}
