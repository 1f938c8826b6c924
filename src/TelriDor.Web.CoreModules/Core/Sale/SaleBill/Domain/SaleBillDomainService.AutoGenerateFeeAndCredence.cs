/*
 * Turns the fee rows on the sale bill held in SaleBillEntity into follow-on documents.
 * AutoGenerateFeeCore builds one draft expense bill per distinct FeeBID, and
 * AutoGenerateCredenceCore builds one draft account credence bill that covers every fee row. Each
 * method gets a new code from GetBillCode, sets ImportType -785, and points FromBillNumberID and
 * FromBillType back to the sale bill. Each then passes its result to the matching domain service's
 * SaveAndPass on IDbContext. Neither method writes SaleBillEntity, and neither needs the other to
 * run first.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    public partial class SaleBillDomainService : ISaleBillDomainService, Galbenia.Dependency.ITransientDependency
    {
        #region 自动生成费用

        /// <summary>
        /// SaveAndPass runs once per group inside the loop, so if a later group fails, the earlier
        /// groups have already been handed over on the same IDbContext.
        /// </summary>
        private void AutoGenerateFeeCore()
        {
            // ToLookup keeps groups in order of first appearance and rows in their original order.
            // For FeeAccount [A(FeeBID 5), B(7), C(5)], the loop handles 5 with [A, C] and then 7
            // with [B]. An empty FeeAccount produces no expense bill.
            var groups = SaleBillEntity.FeeAccount.ToLookup(a => a.FeeBID).ToList();
            foreach (var data in groups)
            {
                // The header AID comes from the pay-account detail rows of the group. It is 0 when
                // there are none, that FeePayAID when all rows share one, and -9999 when there are
                // several. In the last case IfMulAccount is true and MultAType holds one entry per
                // FeePayAID with summed amounts, so accounts 3, 3 and 8 give AID -9999 and two
                // entries. BFullName for GetBillCode comes from the first fee row with this
                // FeeBID, which always exists because the key was taken from those rows. Detail
                // __RowIndex counts from 0 within the group.
                var model = new ExpenseBillEntity()
                {
                    BillNumberID = -1,
                    BillDate = SaleBillEntity.BillDate,
                    BillCode = GetBillCode(IDbContext, BillType.EXPENSE_CASH_VCHTYPE, SaleBillEntity.BillDate, SaleBillEntity.SID, SaleBillEntity.EID, SaleBillEntity.EFullName, SaleBillEntity.MakerName, SaleBillEntity.DFullName, SaleBillEntity.FeeAccount.FirstOrDefault(a => a.FeeBID == data.Key).BFullName, ""),
                    DealBID = data.Key,
                    BID = data.Key,
                    SID = SaleBillEntity.SID,
                    AlertDay = SaleBillEntity.AlertDay,
                    AID = data.SelectMany(a => a.FeeMulAccountDetails).Count() == 0 ? 0 : data.SelectMany(a => a.FeeMulAccountDetails).GroupBy(a => a.FeePayAID).Count() == 1 ? (int)data.SelectMany(a => a.FeeMulAccountDetails).FirstOrDefault().FeePayAID : -9999,
                    BillType = BillType.EXPENSE_CASH_VCHTYPE,
                    CID = SaleBillEntity.CID,
                    Comment = $"由销售出库单{SaleBillEntity.BillCode}，事前费用生成",
                    CreateDate = SaleBillEntity.CreateDate,
                    DID = SaleBillEntity.DID,
                    Draft = true,
                    EID = SaleBillEntity.EID,
                    TotalMoney = data.Sum(a => a.TotalFee),
                    ImportType = -785,
                    Maker = SaleBillEntity.Maker,
                    NTotalInMoney = data.SelectMany(a => a.FeeMulAccountDetails).Sum(a => a.NTotalInMoney),
                    NTotalMoney = data.Sum(a => a.NTotalFee),
                    Period = SaleBillEntity.Period,
                    Rate = SaleBillEntity.Rate,
                    TotalInMoney = data.SelectMany(a => a.FeeMulAccountDetails).Sum(a => a.TotalInMoney),
                    Explain = "",
                    ShareFee = data.Sum(a => a.TotalFee),
                    Details = data.Select(a => new ExpenseBillDetailEntity
                    {
                        AID = a.FeeAID,
                        BillType = BillType.EXPENSE_CASH_VCHTYPE,
                        DID = SaleBillEntity.DID,
                        Draft = true,
                        EID = SaleBillEntity.EID,
                        NTotal = a.NTotalFee,
                        __RowIndex = data.ToList().IndexOf(a),
                        SID = SaleBillEntity.SID,
                        Total = a.TotalFee,
                        Remarks = a.Comment == null ? "" : a.Comment,
                        TeamNo = "0",
                        ShareFee = a.TotalFee
                    }).ToList(),
                    IfMulAccount = data.SelectMany(a => a.FeeMulAccountDetails).GroupBy(a => a.FeePayAID).Count() > 1 ? true : false,
                    MultAType = data.SelectMany(a => a.FeeMulAccountDetails).ToLookup(a => a.FeePayAID).Select(a => new TelriDor.Web.BillPublicService.MultipleAccount.ATypeDetailEntity
                    {
                        AID = (int)a.Key,
                        BillType = (int)BillType.EXPENSE_CASH_VCHTYPE,
                        NTotalInMoney = a.Sum(b => b.NTotalInMoney),
                        Total = a.Sum(b => b.TotalInMoney),
                        TotalInMoney = a.Sum(b => b.TotalInMoney)
                    }).ToList(),
                    FromBillNumberID = SaleBillEntity.BillNumberId,
                    FromBillType = SaleBillEntity.BillType
                };

                // Custom field rows are copied only when the sale bill has a UserDefineFeeAccount
                // list; without it, UserDefineDetail is not assigned here.
                if (SaleBillEntity.UserDefineFeeAccount != null)
                {
                    var uds = new List<int>(); //自定义表体行位置
                    var feeuserdefine = new List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineFeeAccountEntity>();
                    // Custom rows are matched in one of two ways. If any of them carries a
                    // positive FeeAccountID, they are matched by the FeeAccountID values of this
                    // group's fee rows. If none does, they are matched to FeeAccount by position.
                    if (SaleBillEntity.UserDefineFeeAccount.Exists(t => t.FeeAccountID > 0))
                    {
                        // In this branch uds holds FeeAccountID values, not positions.
                        uds = data.Select(t => t.FeeAccountID).ToList();
                        feeuserdefine = SaleBillEntity.UserDefineFeeAccount.Where(f => uds.Contains((int)f.FeeAccountID)).ToList();
                    }
                    else
                    {
                        // Example: with FeeAccount [A(FeeBID 5), B(7), C(5)], the group for 5
                        // yields positions [0, 2], so the custom rows at positions 0 and 2 of
                        // UserDefineFeeAccount are taken.
                        uds = data.Select(t => SaleBillEntity.FeeAccount.IndexOf(t)).ToList();
                        feeuserdefine = SaleBillEntity.UserDefineFeeAccount.Where(f => uds.Contains(SaleBillEntity.UserDefineFeeAccount.IndexOf(f))).ToList();
                    }

                    // Each matched custom row becomes a new detail with ID 0 and BillNumberID -1
                    // and carries over every Ud field. Its __RowIndex is its position in the
                    // filtered list, starting at 0.
                    model.UserDefineDetail = feeuserdefine.Select(a => new TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity
                    {
                        BillNumberID = -1,
                        BillType = BillType.EXPENSE_CASH_VCHTYPE,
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
                        __RowIndex = feeuserdefine.IndexOf(a),
                    }).ToList();

                }

                // One save per FeeBID group, on the same IDbContext the sale bill uses.
                _iExpenseBillDomainService.SaveAndPass(IDbContext, model);
            }
        }

        #endregion

        #region 自动生成凭证

        /// <summary>
        /// Produces one voucher: a balancing row against the item whose UserCode is '1241',
        /// followed by one row per fee on the opposite side. Example: fees 100 and -30 sum to 70,
        /// so row 0 gets J_Total 70. The 100 fee gets D_Total 100 and the -30 fee gets J_Total 30,
        /// leaving 100 on each side.
        /// </summary>
        private void AutoGenerateCredenceCore()
        {
            // With no fee rows, no voucher is built and no bill code is requested.
            if (SaleBillEntity.FeeAccount.Count == 0) return;
            // The lookup runs on the transaction of IDbContext, and the first matching Aid becomes
            // the balancing row's account.
            var cid = IDbContext.QueryFirstOrDefault<int>(@"SELECT top 1 Aid FROM Ac_Items WHERE UserCode = '1241'", null, ((IORMContext)IDbContext).Transaction);
            var cmodel = new AccountCredenceBillEntity()
            {
                BillNumberId = -1,
                BillDate = SaleBillEntity.BillDate,
                BillCode = GetBillCode(IDbContext, BillType.ACCOUNT_CREDENCE_VCHTYPE, SaleBillEntity.BillDate, SaleBillEntity.SID, SaleBillEntity.EID, SaleBillEntity.EFullName, SaleBillEntity.MakerName, SaleBillEntity.DFullName, "", ""),
                SID = SaleBillEntity.SID,
                BillType = BillType.ACCOUNT_CREDENCE_VCHTYPE,
                CID = SaleBillEntity.CID,
                Comment = $"由销售出库单{SaleBillEntity.BillCode}，事前费用生成",
                CreateDate = SaleBillEntity.CreateDate,
                DID = SaleBillEntity.DID,
                Draft = true,
                EID = SaleBillEntity.EID,
                ImportType = -785,
                Maker = SaleBillEntity.Maker,
                Period = SaleBillEntity.Period,
                Rate = SaleBillEntity.Rate,
                Explain = "",
                FromBillNumberID = (int)SaleBillEntity.BillNumberId,
                FromBillType = (int)SaleBillEntity.BillType,
                Details = new List<AccountCredenceBillEntityDetail>
                        {
                            new AccountCredenceBillEntityDetail
                            {
                                // The balancing row uses the sum of TotalFee. A non-negative sum
                                // goes to J_Total and NJ_Total, while a negative sum is negated
                                // into D_Total and ND_Total, so the row never holds a negative
                                // amount. Both N columns here come from TotalFee, not NTotalFee.
                                AID = cid,
                                J_Total = SaleBillEntity.FeeAccount.Sum(a => a.TotalFee)<0?0: SaleBillEntity.FeeAccount.Sum(a => a.TotalFee),
                                NJ_Total = SaleBillEntity.FeeAccount.Sum(a => a.TotalFee)<0?0:SaleBillEntity.FeeAccount.Sum(a => a.TotalFee),
                                D_Total = SaleBillEntity.FeeAccount.Sum(a => a.TotalFee)<0?-SaleBillEntity.FeeAccount.Sum(a => a.TotalFee):0,
                                ND_Total =  SaleBillEntity.FeeAccount.Sum(a => a.TotalFee)<0?-SaleBillEntity.FeeAccount.Sum(a => a.TotalFee):0,
                                CID = SaleBillEntity.CID,
                                SID = SaleBillEntity.SID,
                                Rate = SaleBillEntity.Rate,
                                Draft = true,
                                __RowIndex = 0,
                                Remarks = ""
                            }
                        }
            };
            // Row 0 is the balancing row, so fee rows are numbered from 1 in FeeAccount order.
            // AddRange enumerates the Select once, so the counter advances exactly once per row.
            int _rowIndex = 1;
            // A positive TotalFee goes to D_Total, and a negative one is negated into J_Total.
            // ND_Total is tested on the sign of NTotalFee, while NJ_Total follows the sign of
            // TotalFee.
            cmodel.Details.AddRange(SaleBillEntity.FeeAccount.Select(a => new AccountCredenceBillEntityDetail
            {
                AID = a.FeeAID,
                D_Total = a.TotalFee < 0 ? 0 : a.TotalFee,
                ND_Total = a.NTotalFee < 0 ? 0 : a.NTotalFee,
                J_Total = a.TotalFee < 0 ? -a.TotalFee : 0,
                NJ_Total = a.TotalFee < 0 ? -a.NTotalFee : 0,
                CID = SaleBillEntity.CID,
                SID = SaleBillEntity.SID,
                Rate = SaleBillEntity.Rate,
                Draft = true,
                __RowIndex = _rowIndex++,
                Remarks = ""
            }));
            // The balancing row and all fee rows are saved together in one call on the sale bill's
            // IDbContext.
            _iaccountCredenceBillDomainService.SaveAndPass(IDbContext, cmodel);
        }

        #endregion
    }
}
