/*
 * Loads a saved sale bill draft with its detail lines, fees, fee accounts, per-account detail rows
 * and user-defined fee-account data. From that bill's fee accounts it creates and passes a receipt
 * bill and a payment bill. When money is recorded it also creates a payment bill that settles the
 * payment bill, and it rewrites the settlement totals and states of the receipt bill and the sale
 * bill in SQL. It also notifies the price-response domain service. Every step works on the shared
 * SaleBillEntity and on IDbContext with its current Transaction. The later steps read BillNumberId
 * from entities saved earlier, so the save calls must keep their order.
 */
using Galbenia;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Finance;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using JalviTec.ORM;
using JalviTec.Standard;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    /// <summary>
    /// 销售出库单 领域服务
    /// </summary>
    public partial class SaleBillDomainService : ISaleBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 加载批发销售单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        private SaleBillEntity LoadBacthBill(long billNumberID)
        {
            // This empty entity is replaced by the draft row when one is found, and the method
            // throws when none is found.
            SaleBillEntity resp = new SaleBillEntity();

            SqlDbParameters dbp = new SqlDbParameters();
            dbp.Add("@billNumberID", billNumberID);
            dbp.Add("@BillType", TelriDor.Web.Models.BillType.SALE_VCHTYPE);

            // Reads the draft header through a stored procedure inside the caller's transaction,
            // so rows written earlier in the same transaction are visible. FirstOrDefault returns
            // null when no row comes back.
            var draft = IDbContext.Query<SaleBillEntity>("[Web_Stat_SaleBillIndexDraftQuery]", new { BillNumberId = billNumberID }, IDbContext.Transaction, commandType: CommandType.StoredProcedure).FirstOrDefault();
            if (draft == null)
            {
                // A missing draft stops the load with a MessageException instead of returning an
                // empty bill.
                throw new MessageException("单据不存在");
            }
            else
            {
                resp = draft;

                //单据明细
                List<SaleBillDetailEntity> details = IDbContext.Query<SaleBillDetailEntity>("[Web_Stat_SaleBillDetailDraftQuery]", new { BillNumberId = billNumberID }, IDbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();
                // Detail lines are attached as returned by the procedure, and an empty result
                // gives an empty list.
                resp.Details = details;

                //单据费用
                List<FeeDetailEntity> fees = IDbContext.Query<FeeDetailEntity>("[Web_QueryBillFeeDetails]", new { BillNumberId = billNumberID, BillType = (int)resp.BillType }, IDbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();
                // The fee and fee-account queries filter by the BillType read from the draft row,
                // cast to int, not by the caller's argument.
                resp.FeeDetails = fees;

                //单据科目
                List<FeeAccountEntity> accounts = IDbContext.Query<FeeAccountEntity>("[Web_QueryBillFeeAccount]", new { BillNumberId = billNumberID, BillType = (int)resp.BillType }, IDbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();
                // The fee-account list filled here drives the user-defined step below, and it is
                // later the source for the generated receipt, payment and payment-settlement
                // bills.
                resp.FeeAccount = accounts;

                //单据科目明细
                foreach (var item in resp.FeeAccount)
                {
                    // Runs one stored-procedure call per fee account. AutoGenerateGatherAndPayCore
                    // later flattens these detail rows into the payment bill lines, so each
                    // account needs its own list.
                    var accountDetail = IDbContext.Query<FeeMulAccountDetailEntity>("[Web_QueryBillFeeMulAccountDetail]", new { FeeAccountID = item.FeeAccountID }, IDbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();
                    // Each account keeps its own detail list.
                    item.FeeMulAccountDetails = accountDetail;
                }
                // User-defined data is queried only when at least one fee account exists. With no
                // accounts, UserDefineFeeAccount keeps whatever value the draft row gave it.
                if (resp.FeeAccount != null && resp.FeeAccount.Count > 0)
                {
                    QueryBillUserDefineDetailsDto queryBillUserDefineDetailsDto = new QueryBillUserDefineDetailsDto()
                    {
                        BillNumberId = resp.BillNumberId,
                        BillType = resp.BillType
                    };
                    var provider = new QueryBillUserDefineDataProvider();
                    // The user-defined fee-account data for the whole bill is fetched once and
                    // then bound to each account below, which avoids a query per account.
                    var getFeeAccounts = provider.GetFeeAccountsData(queryBillUserDefineDetailsDto);
                    resp.FeeAccount.ForEach(item =>
                    {
                        // The binder is given the shared result set and the account, so every
                        // account is matched against the same data.
                        provider.SetUserDefineFeeAccountsDataBinder(getFeeAccounts, item);
                    });
                    // The bound data is stored as a list on the bill.
                    resp.UserDefineFeeAccount = getFeeAccounts.ToList();
                }
            }

            return resp;
        }


        /// <summary>
        /// 生成收付款单
        /// </summary>
        /// <param name="isAllModify"></param>
        private void AutoGenerateGatherAndPayCore(bool isAllModify = false)
        {
            // Without fee accounts nothing is generated: no receipt, payment or payment-settlement
            // bill, and no settlement-total update.
            if (SaleBillEntity.FeeAccount.Count == 0) return;

            // The receipt bill copies the sale bill's date, department, employee, customer, rate,
            // shop and maker. BillNumberId -1 marks it as new. FromBillNumberId and FromBillType
            // link it back to the sale bill, and its total is the sale bill's TotalFee and
            // NTotalFee.
            GatherAddBillEntity gatherAddBillEntity = new GatherAddBillEntity()
            {
                BillNumberId = -1,
                BillDate = SaleBillEntity.BillDate,
                BillCode = GetBillCode(IDbContext, BillType.GETMONEY_ADD_VCHTYPE, this.SaleBillEntity.BillDate, SaleBillEntity.SID, this.SaleBillEntity.EID, this.SaleBillEntity.EFullName, this.SaleBillEntity.MakerName, this.SaleBillEntity.DFullName, "", ""),
                BillType = BillType.GETMONEY_ADD_VCHTYPE,
                DID = SaleBillEntity.DID,
                EID = SaleBillEntity.EID,
                CID = SaleBillEntity.CID,
                Rate = SaleBillEntity.Rate,
                Comment = $"由销售出库单{SaleBillEntity.BillCode}，事前费用生成",
                ImportType = (int)ImportTypeEnum.GenerateBill,
                SID = SaleBillEntity.SID,
                Maker = SaleBillEntity.Maker,
                Explain = "",
                FromBillNumberId = SaleBillEntity.BillNumberId,
                FromBillType = SaleBillEntity.BillType,
                Details = new List<GatherAddBillDetailEntity>() {
                    new GatherAddBillDetailEntity ()
                    {
                        // There is a single detail line for the sale bill's BID that carries the
                        // whole fee amount.
                        AlertDay= SaleBillEntity.AlertDay,
                        BID=SaleBillEntity.BID,
                        BillType=BillType.GETMONEY_ADD_VCHTYPE,
                        Draft=true,
                        Total=SaleBillEntity.TotalFee,
                        NTotal=SaleBillEntity.NTotalFee,
                        SID=SaleBillEntity.SID,
                        Remarks="",
                        TeamNo=0
                    }
                },
                TotalMoney = SaleBillEntity.TotalFee,
                NTotalMoney = SaleBillEntity.NTotalFee,
            };
            // Saves and passes the receipt bill in the same context and transaction. Its
            // BillNumberId is read later by the settlement update.
            _iGatherAddBillDomainService.SaveAndPass(this.IDbContext, gatherAddBillEntity);

            // The counter goes up each time the Select below builds an item, and ToList runs the
            // Select at once. With three fee accounts the lines get ShowOrder 0, 1 and 2 in
            // FeeAccount order.
            int ShowOrder = 0;
            // The payment bill has one detail line per fee account, keyed by the account's FeeBID
            // and BFullName, while its header total is TotalFee and NTotalFee.
            PayAddBillEntity payAddBillEntity = new PayAddBillEntity()
            {
                BillNumberId = -1,
                BillDate = SaleBillEntity.BillDate,
                BillCode = GetBillCode(IDbContext, BillType.PUTMONEY_ADD_VCHTYPE, this.SaleBillEntity.BillDate, SaleBillEntity.SID, this.SaleBillEntity.EID, this.SaleBillEntity.EFullName, this.SaleBillEntity.MakerName, this.SaleBillEntity.DFullName, "", ""),
                BillType = BillType.PUTMONEY_ADD_VCHTYPE,
                DID = SaleBillEntity.DID,
                EID = SaleBillEntity.EID,
                CID = SaleBillEntity.CID,
                Rate = SaleBillEntity.Rate,
                Comment = $"由销售出库单{SaleBillEntity.BillCode}，事前费用生成",
                ImportType = (int)ImportTypeEnum.GenerateBill,
                SID = SaleBillEntity.SID,
                Maker = SaleBillEntity.Maker,
                Explain = "",
                FromBillNumberId = SaleBillEntity.BillNumberId,
                FromBillType = SaleBillEntity.BillType,
                Details = SaleBillEntity.FeeAccount
                ?.Select(a => new PayAddBillDetailEntity()
                {
                    AlertDay = SaleBillEntity.AlertDay,
                    BID = a.FeeBID,
                    FullName = a.BFullName,
                    BillType = BillType.PUTMONEY_ADD_VCHTYPE,
                    Draft = true,
                    Total = SaleBillEntity.TotalFee,
                    NTotal = SaleBillEntity.NTotalFee,
                    SID = SaleBillEntity.SID,
                    ShowOrder = ShowOrder++,
                    Remarks = "",
                    TeamNo = 0
                }).ToList(),
                TotalMoney = SaleBillEntity.TotalFee,
                NTotalMoney = SaleBillEntity.NTotalFee,
            };
            // Saved before the payment bill is built, because that bill looks up this bill's
            // BillNumberId and its Bill_AddebtBill row.
            _iPayAddBillDomainService.SaveAndPass(this.IDbContext, payAddBillEntity);


            #region 合计付款
            // The payment bill is generated only when the sale bill has a nonzero fee total paid
            // in money.
            if (SaleBillEntity.FeeTotalInMoney != 0)
            {
                // Finds the Bill_AddebtBill row ID for the saved payment bill.
                // QueryFirstOrDefault<int> gives 0 when no row matches.
                int sourceBillNumberId = IDbContext.QueryFirstOrDefault<int>("SELECT top 1 ID FROM Bill_AddebtBill WHERE BillNumberID=@BillNumberID and billtype=@BillType", new { BillNumberID = payAddBillEntity.BillNumberId, BillType = (int)BillType.PUTMONEY_ADD_VCHTYPE }, IDbContext.Transaction);
                // Both counters number rows from 0 as the initializers below run.
                int postIndex = 0;
                int TeamNo = 0;
                // The payment bill's counterparty (BID and DealBID) is the first payment detail's
                // BID. Its lines flatten every fee account's FeeMulAccountDetails, with each row's
                // FeePayAID and its amounts, numbered 0, 1, 2 and so on through postIndex. It
                // carries one completion row that settles the payment bill for FeeTotalInMoney.
                PaymentBillEntity paymentBillEntity = new PaymentBillEntity()
                {
                    BillNumberId = -1,
                    BillDate = SaleBillEntity.BillDate,
                    BillCode = GetBillCode(IDbContext, BillType.PAYMENT_VCHTYPE, this.SaleBillEntity.BillDate, SaleBillEntity.SID, this.SaleBillEntity.EID, this.SaleBillEntity.EFullName, this.SaleBillEntity.MakerName, this.SaleBillEntity.DFullName, payAddBillEntity.Details.FirstOrDefault().FullName, ""),
                    DealBID = payAddBillEntity.Details.FirstOrDefault().BID,
                    BID = payAddBillEntity.Details.FirstOrDefault().BID,
                    EID = SaleBillEntity.EID,
                    DID = SaleBillEntity.DID,
                    CID = SaleBillEntity.CID,
                    Rate = SaleBillEntity.Rate,
                    SID = SaleBillEntity.SID,
                    Maker = SaleBillEntity.Maker,
                    BillType = BillType.PAYMENT_VCHTYPE,
                    SettleStyle = (int)BillXSettleStyle.MoneySettle,
                    ImportType = (int)ImportTypeEnum.GenerateBill,
                    Explain = "",
                    Comment = $"由销售出库单{SaleBillEntity.BillCode}，事前费用生成",
                    FromBillNumberId = SaleBillEntity.BillNumberId,
                    FromBillType = SaleBillEntity.BillType,
                    TotalMoney = SaleBillEntity.FeeTotalInMoney,
                    NTotalMoney = SaleBillEntity.NFeeTotalInMoney,
                    Details = SaleBillEntity.FeeAccount?.SelectMany(a => a.FeeMulAccountDetails)?.Select(a => new PaymentBillDetailEntity()
                    {
                        AID = (int)a.FeePayAID,
                        Total = a.TotalInMoney,
                        NTotal = a.NTotalInMoney,
                        SID = SaleBillEntity.SID,
                        TeamNo = 0,
                        __RowIndex = postIndex++,
                        Remarks = ""
                    }).ToList(),
                    BillDetails = new List<CompleteTotalByBillEntity>()
                    {
                        new CompleteTotalByBillEntity()
                        {
                            // The completion row points GoodsBillNumberID at the payment bill and
                            // GoodsBillID at its Bill_AddebtBill row ID. NUnCompletetotal is given
                            // the same amount as NCompleteTotal.
                            CID = SaleBillEntity.CID,
                            BillType =(int)payAddBillEntity.BillType,
                            DealBID = payAddBillEntity.Details.FirstOrDefault().BID,
                            EID =SaleBillEntity.EID ,
                            CompleteTotal = SaleBillEntity.FeeTotalInMoney,
                            NCompleteTotal=SaleBillEntity.NFeeTotalInMoney,
                            Rate = SaleBillEntity.Rate,
                            NUnCompletetotal = SaleBillEntity.NFeeTotalInMoney,
                            GoodsBillNumberID = (int)payAddBillEntity.BillNumberId,
                            GoodsBillID = sourceBillNumberId,
                            __RowIndex = TeamNo++
                        }
                    }
                };

                // Saves and passes the payment bill in the shared transaction.
                _ipaymentBillDomainService.SaveAndPass(this.IDbContext, paymentBillEntity);
            }
            #endregion

            #region 合计收款

            // The settlement update runs only when NTotalInMoney is nonzero, although the amounts
            // below also read TotalInMoney.
            if (SaleBillEntity.NTotalInMoney != 0)
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@BillNumberId", gatherAddBillEntity.BillNumberId);
                dbParameters.Add("@BillType", (int)gatherAddBillEntity.BillType);
                dbParameters.Add("@saleBillNumberId", this.SaleBillEntity.BillNumberId);
                dbParameters.Add("@saleBillType", (int)this.SaleBillEntity.BillType);
                // The receipt bill's completed amount is the smaller of the money received and the
                // receipt total, and 0 when nothing positive was received. For example,
                // TotalInMoney 80 against TotalMoney 100 gives 80, and 150 against 100 gives 100.
                dbParameters.Add("@CompleteTotal", SaleBillEntity.TotalInMoney > 0 ? (SaleBillEntity.TotalInMoney < gatherAddBillEntity.TotalMoney ? SaleBillEntity.TotalInMoney : gatherAddBillEntity.TotalMoney) : 0);
                dbParameters.Add("@NCompleteTotal", SaleBillEntity.NTotalInMoney > 0 ? (SaleBillEntity.NTotalInMoney < gatherAddBillEntity.NTotalMoney ? SaleBillEntity.NTotalInMoney : gatherAddBillEntity.NTotalMoney) : 0);
                // The sale side records the same capped amount as a negative value. For example,
                // 80 received against 100 gives -80. Equal values also take the received amount.
                dbParameters.Add("@saleCompleteTotal", SaleBillEntity.TotalInMoney > 0 ? (SaleBillEntity.TotalInMoney <= gatherAddBillEntity.TotalMoney ? -SaleBillEntity.TotalInMoney : -gatherAddBillEntity.TotalMoney) : 0);
                dbParameters.Add("@saleNCompleteTotal", SaleBillEntity.NTotalInMoney > 0 ? SaleBillEntity.NTotalInMoney <= gatherAddBillEntity.NTotalMoney ? -SaleBillEntity.NTotalInMoney : -gatherAddBillEntity.NTotalMoney : 0);
                // Inside this block NTotalInMoney is nonzero, so SettleStyle becomes MoneySettle.
                dbParameters.Add("@SettleStyle", SaleBillEntity.NTotalInMoney == 0 ? (int)BillXSettleStyle.NoSettle : (int)BillXSettleStyle.MoneySettle);
                // A positive amount below the receipt total is PartSettle, for example 50 against
                // 100. An amount equal to or above the total is Settled. A negative amount gives
                // NoSettled.
                dbParameters.Add("@SettleState", SaleBillEntity.NTotalInMoney > 0 ? (SaleBillEntity.NTotalInMoney < gatherAddBillEntity.NTotalMoney ? (int)BillXSettleState.PartSettle : (int)BillXSettleState.Settled) : (int)BillXSettleState.NoSettled);
                // With isAllModify, the sale index CompleteTotal becomes the negative amount plus
                // the sum of all Bill_CompleteTotal rows recorded against this sale bill.
                // SettleStyle and SettleState are then recomputed from NCompleteTotal and
                // NChargeOffTotal. Otherwise CompleteTotal is overwritten with the negative amount
                // alone, and the states are recomputed from NTotalFee. In both cases SettleState
                // 2, 1 and 0 follow the code's CASE order.
                var sql = isAllModify ? @"update dbo.Bill_ARAPIndex set CompleteTotal=@CompleteTotal,NCompleteTotal=@NCompleteTotal,SettleStyle=@SettleStyle,SettleState=@SettleState where BillNumberId=@BillNumberId and BillType=@BillType;
                update dbo.Bill_AddebtBill set CompleteTotal=@CompleteTotal,NCompleteTotal=@NCompleteTotal where BillNumberId=@BillNumberId and BillType=@BillType;
                update dbo.Bill_SaleIndex set CompleteTotal=@saleCompleteTotal+ISNULL(a.CompleteTotal,0),
                NCompleteTotal=@saleNCompleteTotal+ISNULL(a.NCompleteTotal,0)
                FROM dbo.Bill_SaleIndex si
                Left JOIN(SELECT GoodsBillNumberID BillNumberID, BillType, SUM(CompleteTotal) CompleteTotal, SUM(NCompleteTotal) NCompleteTotal FROM dbo.Bill_CompleteTotal GROUP BY GoodsBillNumberID, BillType) a
                   ON si.BillNumberId = a.BillNumberId AND si.BillType = a.BillType
                where si.BillNumberId = @saleBillNumberId and si.BillType = @saleBillType;                 
                update dbo.Bill_SaleIndex set
                SettleStyle = CASE WHEN (nTotalInMoney - NTotalFee > 0) or (nTotalInMoney - NTotalFee<=0 and nTotalInMoney + NCompleteTotal > 0)  OR nPreferenceMoney<>0 THEN 1 ELSE 0 END, SettleState =
                CASE WHEN(nTotalMoney >= 0 AND nTotalMoney - nTotalInMoney - nPreferenceMoney - NChargeOffTotal - NCompleteTotal <= 0) OR(nTotalMoney < 0 AND nTotalMoney - nTotalInMoney - nPreferenceMoney - NChargeOffTotal - NCompleteTotal >= 0)
                THEN 2
                ELSE
                    CASE
                        WHEN nTotalInMoney + NCompleteTotal + nPreferenceMoney + NChargeOffTotal < nTotalMoney and nTotalInMoney + NCompleteTotal + nPreferenceMoney + NChargeOffTotal <>0
                        THEN 1
                        ELSE 0
                    END
                END
                where BillNumberId=@saleBillNumberId and BillType=@saleBillType;" :
                    @"update dbo.Bill_ARAPIndex set CompleteTotal=@CompleteTotal,NCompleteTotal=@NCompleteTotal,SettleStyle=@SettleStyle,SettleState=@SettleState where BillNumberId=@BillNumberId and BillType=@BillType;
                update dbo.Bill_AddebtBill set CompleteTotal=@CompleteTotal,NCompleteTotal=@NCompleteTotal where BillNumberId=@BillNumberId and BillType=@BillType;
                update dbo.Bill_SaleIndex set CompleteTotal=@saleCompleteTotal,NCompleteTotal=@saleNCompleteTotal where BillNumberId=@saleBillNumberId and BillType=@saleBillType;
                UPDATE Bill_SaleIndex SET SettleStyle = CASE WHEN nTotalInMoney - NTotalFee > 0  OR nPreferenceMoney<>0 THEN 1 ELSE 0 END, SettleState =
                CASE WHEN(nTotalMoney >= 0 AND nTotalMoney - nTotalInMoney - nPreferenceMoney + NTotalFee <= 0) OR(nTotalMoney < 0 AND nTotalMoney - nTotalInMoney - nPreferenceMoney + NTotalFee >= 0)
                THEN 2
                ELSE
                    CASE
                        WHEN nTotalInMoney  - NTotalFee > 0 OR (nTotalInMoney  - NTotalFee <= 0 AND  NPreferenceMoney<>0)
                        THEN 1
                        ELSE 0
                    END
                END
                WHERE BillNumberId = @saleBillNumberId
                AND BillType = @saleBillType";
                // All statements run in one Execute inside the transaction and in order, so the
                // SettleState updates read the CompleteTotal values written just before them.
                this.IDbContext.Execute(sql, dbParameters, IDbContext.Transaction);
            }
            #endregion
        }

        /// <summary>
        /// 订货会标记收货和品名订货使用
        /// </summary>
        private void WritePriceResponseData()
        {
            // The price-response service is called only when at least one detail line has the
            // price-response type as its source or as its order bill type.
            if (SaleBillEntity.Details.Any(a => a.FromBillType == (int)BillType.PRICERESPONSE_VCHTYPE || a.OrderBillType == (int)BillType.PRICERESPONSE_VCHTYPE))
            {
                // Passes the shared context so the price-response write joins the sale bill's
                // transaction.
                _ipriceResponseBillDomainService.WriteSaleData(IDbContext, SaleBillEntity.BillNumberId, SaleBillEntity.BillType);
            }
        }
    }
}
