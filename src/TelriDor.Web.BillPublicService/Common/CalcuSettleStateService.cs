/*
 * Recomputes how far stock and settlement bills are settled and writes the result back inside the
 * caller's transaction. CalcuSettleState is the entry point. It loads the non-draft headers for
 * one bill type and id, then loads each header's detail rows. It spreads the header's received and
 * preference amounts over those details, may reset the header's settle style, works out detail and
 * header settle states, and updates the header and detail tables. The two in/out exchange types in
 * FirstInBillTypes and FirstOutBillTypes take a separate path that decides settlement from header
 * totals alone. Every query reuses db.Transaction, so the caller owns the transaction and its
 * commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    /// 计算单据结算标志服务
    /// </summary>
    public class CalcuSettleStateService
    {
        /// <summary>
        /// 下游单据
        /// </summary>
        List<BillType> SubcontractBillType = new List<BillType>() { BillType.SubcontractArap, BillType.ChangeBill };


        /// <summary>
        /// 需要计算的单据
        /// </summary>
        List<BillType> NeedCaluBillTypes = new List<BillType>() { BillType.InBill, BillType.OutBill, BillType.GoodsExchangeBill, BillType.ArapSmallBill, BillType.FlowBill, BillType.GoodsGoodsMinRequireBill, BillType.SubcontractArap, BillType.ChangeBill };
        /// <summary>
        /// 货品变价的单据类型
        /// </summary>
        List<BillType> GoodsExchangeBillTypes = new List<BillType>() { BillType.GoodsExchangeBill, BillType.GoodsGoodsMinRequireBill };
        /// <summary>
        /// 倒扣汇总中以入库单为前提的单据类型
        /// </summary>
        List<BillType> FirstInBillTypes = new List<BillType>() { BillType.GoodsExchangeBill };
        /// <summary>
        /// 倒扣汇总中以出库单为前提的单据类型
        /// </summary>
        List<BillType> FirstOutBillTypes = new List<BillType>() { BillType.GoodsGoodsMinRequireBill };
        /// <summary>
        /// 计算单据来源统计资金的结算完成情况
        /// </summary>
        public void CalcuSettleState(BillType billType, long billnumberId, CalcuSettleStateEnum settleStateEnum, IDbContext db)
        {
            // Bill types outside NeedCaluBillTypes are left untouched; nothing is read or written
            // for them.
            if (!NeedCaluBillTypes.Contains(billType))
                return;
            //1.获取单据表头index结算信息
            List<BillIndex> List_Index = GetBillIndexs(billType, billnumberId, settleStateEnum, db);

            // GetBillIndexs may return null or an empty list when no non-draft header matches, and
            // then nothing is updated.
            if (List_Index != null && List_Index.Any())
                foreach (BillIndex billIndex in List_Index)
                {
                    //2.获取单据明细数据
                    var query_Details = db.Query<BillDetails>(GetBillDetailsSql(billIndex.BillType), new { billnumberid = billIndex.BillnumberID, billtype = billIndex.BillType }, db.Transaction);
                    // Details are loaded with the header's own bill type, which picks the detail
                    // table, the fee-inclusive totals for subcontract types and the row order used
                    // when spreading amounts.
                    List<BillDetails> billDetails = query_Details?.ToList();
                    // A header without detail rows is skipped entirely, so its stored settle state
                    // is not refreshed. The steps below must run in this order: spreading the
                    // amounts fills each detail's cash and preference values that the state check
                    // reads, and the settle style must be final before CalculationSettleState,
                    // whose header rule depends on it.
                    if (billDetails != null && billDetails.Any())
                    {
                        //先计算分摊过账回写
                        PassCalculation(billIndex, billDetails, settleStateEnum);
                        //全部重算时，先调整一次单据表头结算方式
                        if (settleStateEnum == CalcuSettleStateEnum.All)
                        {
                            // Only a full recalculation may move a header from split settlement
                            // (1) to whole settlement (0); UpdateBillIndexSettleStyle holds the
                            // conditions.
                            UpdateBillIndexSettleStyle(db, billIndex);
                        }
                        //计算单据结算标记
                        CalculationSettleState(billIndex, billDetails, billIndex.BillType);
                        //更新单据表头结算标记
                        UpdateBillIndex(db, billIndex, billIndex.BillType);
                        //更新单据明细结算标记
                        UpdateBillDetails(db, billDetails, billIndex.BillType);
                    }
                }
        }
        /// <summary>
        /// 计算分摊回写
        /// </summary>
        /// <param name="billIndex"></param>
        /// <param name="billDetails"></param>
        /// <param name="settleStateEnum"></param>
        private void PassCalculation(BillIndex billIndex, List<BillDetails> billDetails, CalcuSettleStateEnum settleStateEnum)
        {
            // The two in/out exchange types are settled from header totals only, and their details
            // keep the amounts already stored; every other type spreads the header's amounts over
            // its details.
            if (FirstInBillTypes.Contains(billIndex.BillType) || FirstOutBillTypes.Contains(billIndex.BillType))
            {    
                GoodsExchangePassCalculation(billIndex, billDetails,settleStateEnum);
            }
            else
            {
                // The header amounts are copied into locals so CalculationDetails can use them up
                // through ref without changing the header values that CalculationSettleState
                // compares later.
                decimal totalInMoney = billIndex.TotalInMoney;
                decimal ntotalInMoney = billIndex.NTotalInMoney;
                decimal preferenceMoney = billIndex.PreferenceMoney;
                decimal npreferenceMoney = billIndex.NPreferenceMoney;
                CalculationDetails(billDetails, ref totalInMoney, ref ntotalInMoney, ref preferenceMoney, ref npreferenceMoney);
            }
        }
        /// <summary>
        /// 货品变价的分摊回写
        /// </summary>
        /// <param name="billIndex"></param>
        /// <param name="billDetails"></param>
        private void GoodsExchangePassCalculation(BillIndex billIndex, List<BillDetails> billDetails, CalcuSettleStateEnum settleStateEnum)
        {
            // Any received or preference amount on the header marks the bill as split-settled and
            // at least partly settled (style 1, state 1).
            if (billIndex.NTotalInMoney != 0 || billIndex.NPreferenceMoney != 0)
            {
                billIndex.SettleStyle = 1;
                billIndex.SettleState = 1;
                // The settled test follows the sign of the bill: for a positive bill the open
                // amount must fall to zero or below, for a negative bill it must rise to zero or
                // above. Example: NTotalMoney 100, NTotalInMoney 60, NPreferenceMoney 40 and the
                // others 0 leave 0, so state 2.
                if (billIndex.NTotalMoney >= 0)
                {
                    if (billIndex.NTotalMoney - billIndex.NTotalInMoney - billIndex.NCompleteTotal - billIndex.NPreferenceMoney - billIndex.NChargeOffTotal <= 0)
                    {
                        billIndex.SettleState = 2;
                    }
                }
                else
                { 
                    if (billIndex.NTotalMoney - billIndex.NTotalInMoney - billIndex.NCompleteTotal - billIndex.NPreferenceMoney - billIndex.NChargeOffTotal >= 0)
                    {
                        billIndex.SettleState = 2;
                    }
                }
            }
            else
            {
                // With no received or preference money, the bill counts as settled in one go only
                // when the charge-off alone matches the total exactly; NCompleteTotal is not part
                // of this test. Otherwise the header keeps the style and state it was loaded with.
                if (billIndex.NTotalMoney - (billIndex.NTotalInMoney + billIndex.NPreferenceMoney + billIndex.NChargeOffTotal) == 0)
                {
                    billIndex.SettleStyle = 0;
                    billIndex.SettleState = 2;
                }
            }
        }
        /// <summary>
        /// 计算分摊回写明细
        /// </summary>
        /// <param name="billDetails"></param>
        /// <param name="totalInMoney"></param>
        /// <param name="preferenceMoney"></param>
        private void CalculationDetails(List<BillDetails> billDetails, ref decimal totalInMoney, ref decimal ntotalInMoney, ref decimal preferenceMoney, ref decimal npreferenceMoney)
        {
            // Walks the details in query order, handing out the remaining cash first and then the
            // remaining preference amount. Only the N-prefixed values drive the decisions, and the
            // plain values are moved by the same steps alongside them. Example: cash 150,
            // preference 10, open balances 100, 80, 50: the first detail gets cash 100, the second
            // gets cash 50 and preference 10, and the third gets nothing.
            for (int i = 0; i < billDetails.Count; i++)
            {
                BillDetails billDetail = billDetails[i];
                // Each detail is reset before any amount is assigned, so rows reached after the
                // amounts run out end with zeros instead of earlier values.
                billDetail.CashTotal = 0;
                billDetail.NCashTotal = 0;
                billDetail.PreferenceMoney = 0;
                billDetail.NPreferenceMoney = 0;
                //金额没有时，跳过循环
                if (ntotalInMoney == 0 && npreferenceMoney == 0) continue;
                //如果是最后一条明细直接赋明细金额
                if (i == billDetails.Count() - 1)
                {
                    // The last detail takes whatever remains, even beyond its own open balance, so
                    // any cash or preference still left at this point is placed on it.
                    billDetail.CashTotal = totalInMoney;
                    billDetail.NCashTotal = ntotalInMoney;
                    billDetail.PreferenceMoney = preferenceMoney;
                    billDetail.NPreferenceMoney = npreferenceMoney;
                    continue;
                }
                //明细含税价余额
                decimal taxTotal = billDetail.TaxTotal - billDetail.CompleteTotal;
                // The open balance is the detail total minus what earlier settlements already
                // completed on it.
                decimal ntaxTotal = billDetail.NTaxTotal - billDetail.NCompleteTotal;
                //明细需分摊到的剩余金额大于等于等于明细剩余含款项金额时，将明细剩余金额全额结算，扣减当前聚合剩余金额
                if (ntotalInMoney >= 0 ? ntaxTotal >= ntotalInMoney : ntaxTotal <= ntotalInMoney)
                {
                    // The open balance covers all remaining cash, compared in the direction of the
                    // cash sign, so this detail takes the whole remainder and its balance shrinks
                    // by that amount before the preference step.
                    billDetail.CashTotal = totalInMoney;
                    billDetail.NCashTotal = ntotalInMoney;
                    // 扣减当前聚合剩余金余额  上一步写明细结算的金额不能在这步扣减了，应该恒定值  不然单据金额不对
                    taxTotal -= totalInMoney;
                    ntaxTotal -= ntotalInMoney;
                    totalInMoney = 0;
                    ntotalInMoney = 0;
                }
                else
                {
                    // A detail with no open balance takes no cash and also skips the preference
                    // step.
                    if (ntaxTotal == 0)
                    {
                        billDetail.CashTotal = 0;
                        billDetail.NCashTotal = 0;

                        continue;
                    }
                    //明细需分摊到的剩余金额小于明细剩余含款项金额时
                    totalInMoney -= taxTotal;
                    // Otherwise the detail is settled in full: it takes its entire open balance,
                    // and the rest of the cash carries on to the next detail.
                    ntotalInMoney -= ntaxTotal;
                    billDetail.CashTotal = taxTotal;
                    billDetail.NCashTotal = ntaxTotal;
                    taxTotal = 0;
                    ntaxTotal = 0;
                }
                //明细未结清含税金额为0则直接计算下一条明细
                if (ntaxTotal == 0)
                {
                    // A detail whose balance was used up by cash receives no preference money.
                    continue;
                }
                // Preference follows the same rule as cash, but the direction test uses the sign
                // of the detail's remaining balance, not the sign of the preference amount.
                if (ntaxTotal > 0 ? ntaxTotal >= npreferenceMoney : ntaxTotal <= npreferenceMoney)
                {
                    billDetail.PreferenceMoney = preferenceMoney;
                    billDetail.NPreferenceMoney = npreferenceMoney;
                    taxTotal -= preferenceMoney;
                    ntaxTotal -= npreferenceMoney;
                    preferenceMoney = 0;
                    npreferenceMoney = 0;
                }
                else
                {
                    if (ntaxTotal == 0)
                    {
                        billDetail.PreferenceMoney = 0;
                        billDetail.NPreferenceMoney = 0;
                    }
                    else
                    {
                        // The preference exceeds what is left on this detail, so the detail takes
                        // its remaining balance and the rest moves on.
                        preferenceMoney -= taxTotal;
                        npreferenceMoney -= ntaxTotal;
                        billDetail.PreferenceMoney = taxTotal;
                        billDetail.NPreferenceMoney = ntaxTotal;
                        taxTotal = 0;
                        ntaxTotal = 0;
                    }
                }
            }
        }
        /// <summary>
        /// 计算明细结算标记
        /// </summary>
        /// <param name="billIndex"></param>
        /// <param name="billDetails"></param>
        /// <param name="billType"></param>
        private void CalculationSettleState(BillIndex billIndex, List<BillDetails> billDetails, BillType billType)
        {
            //货品变价单的结算标记特殊 依据表头的
            if (GoodsExchangeBillTypes.Contains(billType) && (billIndex.NTotalInMoney != 0 || billIndex.NPreferenceMoney != 0 || (billIndex.NTotalMoney - (billIndex.NTotalInMoney + billIndex.NPreferenceMoney + billIndex.NChargeOffTotal) == 0)))
                return;
            //1.计算明细结算状态
            foreach (var item in billDetails)
            {
                // For the two exchange types, the early return above keeps the header state set by
                // GoodsExchangePassCalculation whenever one of its two branches applied. Otherwise
                // each detail gets 0 when it has an amount but nothing completed, cashed or
                // preferred, 1 while a balance stays open in the direction of its own sign, and 2
                // in every other case. A detail with NTaxTotal 0 and nothing applied therefore
                // counts as 2.
                if (item.NTaxTotal != 0 && item.NCompleteTotal == 0 && item.NCashTotal == 0 && item.NPreferenceMoney == 0)
                {
                    item.SettleState = 0;
                }
                else if (item.NTaxTotal >= 0 ? item.NTaxTotal - item.NCompleteTotal - item.NCashTotal - item.NPreferenceMoney > 0 : item.NTaxTotal - item.NCompleteTotal - item.NCashTotal - item.NPreferenceMoney < 0)
                {
                    item.SettleState = 1;
                }
                else
                {
                    item.SettleState = 2;
                }
            }
            //2.计算单据表头结算状态
            //分次结算
            if (billIndex.SettleStyle == 1)
            {
                // Split-settled headers are judged on header totals: 0 when nothing has been
                // completed, received, preferred or charged off, 1 while the open amount is above
                // zero, otherwise 2. Example: total 100, completed 30 and received 20 leave 50, so
                // state 1.
                if (billIndex.NCompleteTotal == 0 && billIndex.NTotalInMoney == 0 && billIndex.NPreferenceMoney == 0 && billIndex.NChargeOffTotal == 0)
                {
                    billIndex.SettleState = 0;
                }
                else if (billIndex.NTotalMoney - billIndex.NCompleteTotal - billIndex.NTotalInMoney - billIndex.NPreferenceMoney - billIndex.NChargeOffTotal > 0)
                {
                    billIndex.SettleState = 1;
                }
                else
                {
                    billIndex.SettleState = 2;
                }
            }
            else
            {
                // Whole-settled headers follow their details: all 0 gives 0, all 2 gives 2, and
                // any mix gives 1. The caller reaches this only with at least one detail.
                if (billDetails.All(a => a.SettleState == 0))
                {
                    billIndex.SettleState = 0;
                }
                else if (billDetails.All(a => a.SettleState == 2))
                {
                    billIndex.SettleState = 2;
                }
                else
                {
                    billIndex.SettleState = 1;
                }
            }
        }

        /// <summary>
        /// 更新单据总金额结算方式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billIndex"></param>
        private void UpdateBillIndexSettleStyle(IDbContext db, BillIndex billIndex)
        {
            // Switches split settlement to whole settlement only when the header has received or
            // preference money, no initial completed amount, no Bill_CompleteTotal row and no
            // charge-off. The conditions short-circuit, so the database lookup runs only after the
            // first three checks pass.
            if (billIndex.SettleStyle == 1 && (billIndex.NTotalInMoney != 0 || billIndex.NPreferenceMoney != 0) && billIndex.IniNCompleteTotal == 0 && !IfExistsGatheringPayBill(db, billIndex) && billIndex.NChargeOffTotal == 0)
            {
                billIndex.SettleStyle = 0;
            }
        }

        /// <summary>
        /// 是否存在收付款单 /红冲后冲销
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billIndex"></param>
        /// <returns></returns>
        private bool IfExistsGatheringPayBill(IDbContext db, BillIndex billIndex)
        {
            var p = new SqlDbParameters();
            p.Add("@billnumberid", billIndex.BillnumberID);
            p.Add("@billtype", billIndex.BillType);
            var sql = $"select top 1 1 from Bill_CompleteTotal a where a.BillType = @billtype and GoodsBillNumberID = @billnumberid ";
            // Any row in Bill_CompleteTotal for this bill type and source bill id makes the result
            // true; the query returns at most one row.
            object exist = db.QueryFirstOrDefault(sql, p, db.Transaction);
            if (exist != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否存在冲销单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billIndex"></param>
        /// <returns></returns>
        private bool IfExistsChargeOffBill(IDbContext db, BillIndex billIndex)
        {
            var p = new SqlDbParameters();
            p.Add("@billnumberid", billIndex.BillnumberID);
            p.Add("@billtype", billIndex.BillType);
            // Looks for a charge-off record that names this bill as its source and whose linked
            // header in Bill_ARAPIndex has RedWord 0.
            var sql = $"select top 1 1 from Bill_ChargeOffBill a inner join Bill_ARAPIndex b on a.BillNumberId = b.BillNumberId where a.formbilltype = @billtype and a.formbillnumberid = @billnumberid and b.RedWord = 0";
            object exist = db.QueryFirstOrDefault(sql, p, db.Transaction);
            if (exist != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 更改单据index表头是否结算标记
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billIndex"></param>
        /// <param name="billType"></param>
        private void UpdateBillIndex(IDbContext db, BillIndex billIndex, BillType billType)
        {
            // Only SettleState and SettleStyle are written, limited to the non-draft row, which
            // matches the filter the header was read with.
            var sqlIndex = $@"UPDATE  {BillTypeOfTable.GetIndexTable(billType)} SET SettleState=@settlestate,SettleStyle=@settlestyle
                    WHERE BillnumberId=@billnumberid and BillType=@billtype and draft=0";

            db.Execute(sqlIndex, new
            {
                settlestate = billIndex.SettleState,
                settlestyle = billIndex.SettleStyle,
                billnumberid = billIndex.BillnumberID,
                billtype = billIndex.BillType
            }, db.Transaction);

        }

        /// <summary>
        /// 更改单据明细表是否结算标记
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billDetails"></param>
        /// <param name="billType"></param>
        private void UpdateBillDetails(IDbContext db, List<BillDetails> billDetails, BillType billType)
        {
            var sqlDetails = @"UPDATE " + GetDetailTableName(billType) + @" SET SettleState=@settlestate,CashTotal=@cashtotal,NCashTotal=@ncashtotal
                        ,PreferenceMoney=@preferencemoney,NPreferenceMoney=@npreferencemoney";
            // Subcontract types write back cash and preference but not their completed totals.
            // Other types also write CompleteTotal and NCompleteTotal, which this class carries
            // through unchanged from the read.
            if (!SubcontractBillType.Contains(billType))
            {
                sqlDetails += ",CompleteTotal=@completetotal,NCompleteTotal=@ncompletetotal";
            }
            sqlDetails += @"  WHERE BillnumberId=@billnumberid and BillType=@billtype and ID=@id ";
            // One parameter object is built per detail, keyed by bill id, bill type and row ID,
            // all within the caller's transaction.
            db.Execute(sqlDetails, billDetails.Select(a => new
            {
                settlestate = a.SettleState,
                cashtotal = a.CashTotal,
                ncashtotal = a.NCashTotal,
                preferencemoney = a.PreferenceMoney,
                npreferencemoney = a.NPreferenceMoney,
                completetotal = a.CompleteTotal,
                ncompletetotal = a.NCompleteTotal,
                billnumberid = a.BillnumberID,
                billtype = a.BillType,
                id = a.ID,
            }), db.Transaction);
        }
        /// <summary>
        /// 获取单据表头的结算标记
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billnumberId"></param>
        /// <param name="settleStateEnum"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        private List<BillIndex> GetBillIndexs(BillType billType, long billnumberId, CalcuSettleStateEnum settleStateEnum, IDbContext db)
        {
            var p = new JalviTec.ORM.SqlParameters();
            p.Add("@billnumberid", billnumberId);
            p.Add("@billType", billType);

            var query = db.Query<BillIndex>(GetBillIndexSql(billType), p, db.Transaction);
            // This is null only if the query object itself is null; the caller checks for both
            // null and empty.
            var resultList = query?.ToList();
            return resultList;
        }
        /// <summary>
        /// 单据来源表头sql
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        private string GetBillIndexSql(BillType billType, bool needBillnumberId = true)
        {
            string selectFields = "BillnumberID,BillType,SettleStyle,SettleState,TotalMoney,NTotalMoney,TotalInMoney,NTotalInMoney,PreferenceMoney,NPreferenceMoney,ChargeOffTotal,NChargeOffTotal,CompleteTotal,NCompleteTotal,IniCompleteTotal,IniNCompleteTotal";

            // The id is passed through dbo.f_split on commas, so the filter is an IN list. With
            // needBillnumberId false the query covers every non-draft header of the type, though
            // the shown caller always uses the default.
            var sqlIndex = $@"SELECT {selectFields} FROM {BillTypeOfTable.GetIndexTable(billType)} WHERE {(needBillnumberId ? "BillnumberId in (select a from dbo.f_split(@billnumberid,',')) and " : "")} BillType=@billtype and draft=0";

            return sqlIndex;
        }
        /// <summary>
        /// 单据明细sql
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        private string GetBillDetailsSql(BillType billType)
        {
            string selectFields = "ID,BillnumberID,BillType,SettleState,CashTotal,NCashTotal,PreferenceMoney,NPreferenceMoney,CompleteTotal,NCompleteTotal,IniCompleteTotal,IniNCompleteTotal";
            if (!SubcontractBillType.Contains(billType))
            {
                selectFields += ",TaxTotal,NTaxTotal";
            }
            else
            {
                // Subcontract types fold OtherFee into the totals under the same column names, so
                // spreading amounts and settle states both treat fees as part of the amount owed.
                selectFields += ",TaxTotal+OtherFee TaxTotal,NTaxTotal+NOtherFee NTaxTotal";
            }
            string orderby = string.Empty;
            //出入库单据按出入库字段分摊，先入再出，或者先出再入
            if (FirstInBillTypes.Contains(billType) || FirstOutBillTypes.Contains(billType))
            {
                selectFields += ",inorout";
                // GoodsExchangeBill sorts inorout descending and GoodsGoodsMinRequireBill
                // ascending, ahead of ShowOrder and ID. For every other type, ShowOrder then ID
                // alone sets the order in which CalculationDetails hands out amounts and which
                // detail is last.
                if (FirstInBillTypes.Contains(billType))
                {
                    orderby = " inorout desc,";
                }
                else if (FirstOutBillTypes.Contains(billType))
                {
                    orderby = " inorout asc,";
                }
            }
            // With an empty orderby the clause reads Order By ShowOrder,ID.
            return $"SELECT {selectFields} FROM {GetDetailTableName(billType)} WHERE BillnumberId=@billnumberid and BillType=@billtype Order By {orderby} ShowOrder,ID";
        }
        /// <summary>
        /// 获取单据明细表名
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        private string GetDetailTableName(BillType billType)
        {
            var detailName = BillTypeOfTable.GetDetailTable(billType);
            //下游单据（包括下游出库和下游采购）
            if (SubcontractBillType.Contains(billType))
            {
                // Subcontract types keep their details in a second detail table, which both the
                // read and the update use.
                detailName = BillTypeOfTable.GetDetailTable2(billType);
            }
            return detailName;
        }
    }
    /// <summary>
    /// Columns are bound by name from the SELECT lists built above.
    /// </summary>
    internal class BillBase
    {
        public long BillnumberID { get; set; }
        public BillType BillType { get; set; }
    }
    /// <summary>
    /// Header totals come in plain and N-prefixed pairs; the settlement rules compare only the
    /// N-prefixed values.
    /// </summary>
    internal class BillIndex : BillBase
    {
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal TotalInMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
    }
    /// <summary>
    /// CashTotal and the preference pair are rewritten by CalculationDetails; TaxTotal includes
    /// OtherFee for subcontract types.
    /// </summary>
    internal class BillDetails : BillBase
    {
        public long ID { get; set; }
        public int SettleState { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal NTaxTotal { get; set; }
        public decimal CashTotal { get; set; }
        public decimal NCashTotal { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// Filled only for the two in/out exchange types, whose query selects inorout; for other
        /// types it stays 0.
        /// </summary>
        public int InOrOut { get; set; }
    }
}
