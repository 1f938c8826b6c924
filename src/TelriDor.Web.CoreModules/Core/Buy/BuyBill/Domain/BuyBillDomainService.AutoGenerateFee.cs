/*
 * Turns the fee rows entered on a purchase receipt into expense bills and saves and approves each
 * one. Money totals, detail rows and pay-account summaries are derived from BuyBillEntity's
 * FeeAccount rows. When the receipt has them, the matching custom-field rows are copied into each
 * new ExpenseBillEntity. The same IDbContext serves both the bill-code lookup and every save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.FeeAccount;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    public partial class BuyBillDomainService : IBuyBillDomainService, ITransientDependency
    {
        #region AutoGenerateFeeCore 生成事前费用
        /// <summary>
        /// 生成事前费用
        /// </summary>
        private void AutoGenerateFeeCore()
        {
            // The bill code comes from GetBillCode on the shared IDbContext, fed with the
            // receipt's date, store, handler, maker and department and the BFullName of the first
            // fee row with this FeeBID; this service is used only for SaveAndPass at the end of
            // each pass.
            var expenseBillDomainService = _iExpenseBillDomainService;
            // Fee rows are grouped by counterparty, so each FeeBID yields exactly one expense
            // bill. A receipt with no fee rows creates none, and rows sharing a FeeBID are merged
            // into one bill.
            var source = BuyBillEntity.FeeAccount.ToLookup(a => a.FeeBID);
            // For each group, TotalMoney and ShareFee sum TotalFee, NTotalMoney sums NTotalFee,
            // and the in-money totals sum the rows' FeeMulAccountDetails; a detail's __RowIndex is
            // its zero-based place in the group, not in FeeAccount. AID follows the count of
            // distinct FeePayAID values: 0 with no account details, that ID with one, and -9999
            // with two or more, which also sets IfMulAccount. For example, details paying 30 from
            // account 5 and 20 from account 7 give AID -9999 and two MultAType rows of 30 and 20,
            // each with Total and TotalInMoney taken from TotalInMoney.
            foreach (var data in source)
            {
                // The bill starts as a draft with BillNumberID -1. FromBillNumberID and
                // FromBillType link it back to this receipt.
                var ExpenseBillEntity = new ExpenseBillEntity
                {
                    BillNumberID = -1,
                    BillDate = BuyBillEntity.BillDate,
                    BillCode = this.GetBillCode(IDbContext, BillType.EXPENSE_VCHTYPE, BuyBillEntity.BillDate, BuyBillEntity.SID, BuyBillEntity.EID, BuyBillEntity.EFullName, BuyBillEntity.MakerName, BuyBillEntity.DFullName, BuyBillEntity.FeeAccount.FirstOrDefault(a => a.FeeBID == data.Key).BFullName, ""),
                    DealBID = data.Key,
                    BID = data.Key,
                    SID = BuyBillEntity.SID,
                    AlertDay = BuyBillEntity.AlertDay,
                    BillType = BillType.EXPENSE_VCHTYPE,
                    CID = BuyBillEntity.CID,
                    Comment = string.Format("由采购入库单{0}，事前费用生成", BuyBillEntity.BillCode),
                    CreateDate = BuyBillEntity.CreateDate,
                    DID = BuyBillEntity.DID,
                    Draft = true,
                    EID = BuyBillEntity.EID,
                    TotalMoney = data.Sum(a => a.TotalFee),
                    ImportType = -786,
                    Maker = BuyBillEntity.Maker,
                    NTotalInMoney = data.SelectMany(a => a.FeeMulAccountDetails).Sum(a => a.NTotalInMoney),
                    NTotalMoney = data.Sum(a => a.NTotalFee),
                    Period = BuyBillEntity.Period,
                    Rate = BuyBillEntity.Rate,
                    TotalInMoney = data.SelectMany(a => a.FeeMulAccountDetails).Sum(a => a.TotalInMoney),
                    Explain = "",
                    ShareFee = data.Sum(a => a.TotalFee),
                    Details = data.Select(a => new ExpenseBillDetailEntity
                    {
                        AID = a.FeeAID,
                        BillType = BillType.EXPENSE_VCHTYPE,
                        DID = BuyBillEntity.DID,
                        Draft = true,
                        EID = BuyBillEntity.EID,
                        NTotal = a.NTotalFee,
                        __RowIndex = data.ToList().IndexOf(a),
                        SID = BuyBillEntity.SID,
                        Total = a.TotalFee,
                        Remarks = a.Comment ?? "",
                        TeamNo = "0",
                        ShareFee = a.TotalFee,
                    }).ToList(),
                    IfMulAccount = data.SelectMany(a => a.FeeMulAccountDetails).GroupBy(a => a.FeePayAID).Count() > 1,
                    AID = data.SelectMany(a => a.FeeMulAccountDetails).Count() == 0 ? 0 : data.SelectMany(a => a.FeeMulAccountDetails).GroupBy(a => a.FeePayAID).Count() == 1 ? (int)data.SelectMany(a => a.FeeMulAccountDetails).FirstOrDefault().FeePayAID : -9999,

                    MultAType = data.SelectMany(a => a.FeeMulAccountDetails).ToLookup(a => a.FeePayAID).Select(a => new Web.BillPublicService.MultipleAccount.ATypeDetailEntity
                    {
                        AID = (int)a.Key,
                        BillType = (int)BillType.EXPENSE_VCHTYPE,
                        NTotalInMoney = a.Sum(b => b.NTotalInMoney),
                        Total = a.Sum(b => b.TotalInMoney),
                        TotalInMoney = a.Sum(b => b.TotalInMoney),
                    }).ToList(),
                    FromBillNumberID=BuyBillEntity.BillNumberId,
                    FromBillType=BuyBillEntity.BillType
                };
                // Without a UserDefineFeeAccount list the expense bill gets no UserDefineDetail at
                // all.
                if (BuyBillEntity.UserDefineFeeAccount != null)
                {
                    // Both lists are overwritten in either branch below.
                    var uds = new List<int>();
                    var feeuserdefine = new List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineFeeAccountEntity>();
                    // If any custom-field row carries a positive FeeAccountID, rows are matched by
                    // that ID instead of by position. Rows with no ID are then left out of every
                    // bill.
                    if (BuyBillEntity.UserDefineFeeAccount.Exists(t => t.FeeAccountID > 0))
                    {
                        // uds holds this group's FeeAccountID values; custom-field rows are kept
                        // in UserDefineFeeAccount order when their FeeAccountID is one of them.
                        uds = data.Select(t => t.FeeAccountID).ToList();
                        feeuserdefine = BuyBillEntity.UserDefineFeeAccount.Where(f => uds.Contains((int)f.FeeAccountID)).ToList();
                    }
                    else
                    {
                        // Without positive FeeAccountID values, custom-field rows are paired with
                        // fee rows by list position, so UserDefineFeeAccount must stay in the same
                        // order as FeeAccount. A fee at FeeAccount index 2 takes the custom-field
                        // row at index 2.
                        uds = data.Select(t => BuyBillEntity.FeeAccount.IndexOf(t)).ToList();
                        // Here uds holds the FeeAccount positions of this group's rows, and a
                        // custom-field row is kept when its own position is among them.
                        feeuserdefine = BuyBillEntity.UserDefineFeeAccount.Where(f => uds.Contains(BuyBillEntity.UserDefineFeeAccount.IndexOf(f))).ToList();
                    }
                   
                    // Each kept custom-field row becomes an unsaved detail (BillNumberID -1, ID 0)
                    // with all 32 BillDIY_Ud values and the full names of fields 26 to 31; its
                    // __RowIndex is its place in the filtered list, so every bill numbers its rows
                    // from 0.
                    ExpenseBillEntity.UserDefineDetail = feeuserdefine.Select(a => new TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity
                    {
                        BillNumberID = -1,
                        BillType = BillType.EXPENSE_VCHTYPE,
                        ID = 0,
                        InOrOut = 0,

                        BillDIY_Ud1 = a.BillDIY_Ud1,
                        BillDIY_Ud2 = a.BillDIY_Ud2,
                        BillDIY_Ud3 = a.BillDIY_Ud3,
                        BillDIY_Ud4 = a.BillDIY_Ud4,
                        BillDIY_Ud5 = a.BillDIY_Ud5,
                        BillDIY_Ud6 = a.BillDIY_Ud6,
                        BillDIY_Ud7 = a.BillDIY_Ud7,
                        BillDIY_Ud8 = a.BillDIY_Ud8,
                        BillDIY_Ud9 = a.BillDIY_Ud9,
                        BillDIY_Ud10 = a.BillDIY_Ud10,
                        BillDIY_Ud11 = a.BillDIY_Ud11,
                        BillDIY_Ud12 = a.BillDIY_Ud12,
                        BillDIY_Ud13 = a.BillDIY_Ud13,
                        BillDIY_Ud14 = a.BillDIY_Ud14,
                        BillDIY_Ud15 = a.BillDIY_Ud15,
                        BillDIY_Ud16 = a.BillDIY_Ud16,
                        BillDIY_Ud17 = a.BillDIY_Ud17,
                        BillDIY_Ud18 = a.BillDIY_Ud18,
                        BillDIY_Ud19 = a.BillDIY_Ud19,
                        BillDIY_Ud20 = a.BillDIY_Ud20,
                        BillDIY_Ud21 = a.BillDIY_Ud21,
                        BillDIY_Ud22 = a.BillDIY_Ud22,
                        BillDIY_Ud23 = a.BillDIY_Ud23,
                        BillDIY_Ud24 = a.BillDIY_Ud24,
                        BillDIY_Ud25 = a.BillDIY_Ud25,
                        BillDIY_Ud26 = a.BillDIY_Ud26,
                        BillDIY_Ud27 = a.BillDIY_Ud27,
                        BillDIY_Ud28 = a.BillDIY_Ud28,
                        BillDIY_Ud29 = a.BillDIY_Ud29,
                        BillDIY_Ud30 = a.BillDIY_Ud30,
                        BillDIY_Ud31 = a.BillDIY_Ud31,
                        BillDIY_Ud32 = a.BillDIY_Ud32,

                        BillDIYFullName_Ud26 = a.BillDIYFullName_Ud26,
                        BillDIYFullName_Ud27 = a.BillDIYFullName_Ud27,
                        BillDIYFullName_Ud28 = a.BillDIYFullName_Ud28,
                        BillDIYFullName_Ud29 = a.BillDIYFullName_Ud29,
                        BillDIYFullName_Ud30 = a.BillDIYFullName_Ud30,
                        BillDIYFullName_Ud31 = a.BillDIYFullName_Ud31,

                        __RowIndex = feeuserdefine.IndexOf(a)
                    }).ToList();
                }
                // Each bill is saved and approved within the loop before the next one is built. If
                // a later save fails, the bills already saved stay approved unless IDbContext
                // rolls them back.
                expenseBillDomainService.SaveAndPass(IDbContext, ExpenseBillEntity);
            }
        }
        #endregion
    }
}
