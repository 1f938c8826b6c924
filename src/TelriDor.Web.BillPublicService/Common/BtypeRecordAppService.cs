/*
 * Keeps running totals per PID, DealBID and record type in Bas_PType_Record, with one
 * Bas_PType_Record_Log row per bill line, so totals can be added when a bill is recorded and
 * subtracted when it is reversed. BtypeRecordByPid adds quantities and discount money and widens
 * the max/min price range. BtypeRecordByPidDeduction deletes a bill's log rows and subtracts its
 * quantities. Both can load a bill's lines through GetDatas and tag rows with the code from
 * GetRecordTypeByBillType. Each method uses the caller's IDbContext and its transaction when one
 * is given; otherwise it creates its own context and disposes it before returning.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Common
{
    public class BtypeRecordAppService
    {
        /// <summary>
        /// 引用到其他单据
        /// </summary>
        public void BtypeRecordByPid(long billnumberId, BillType billType, string billDate, List<BtypeRemenberByPidDto> datas, bool isUpdate = false, IDbContext db = null)
        {
            // Recording is switched off unless the user setting RecordDealBidByPid equals 1; the
            // deduction method has no such check.
            if (TelriDor.Web.Config.UserConfigSetting.RecordDealBidByPid != 1)
            { return; }
            string tableName = "Bas_PType_Record";
            bool dbnew = false;
            // A context created here is owned by this call and is disposed on each exit below. A
            // context passed in is left open so the caller's transaction can continue.
            if (db == null)
            {
                db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create();
                dbnew = true;
            }
            string append = "";
            // Lines are loaded only when a bill id is given and the caller supplied none. A null
            // result means the bill header was not found or the bill type has no loader, so
            // nothing is written.
            if (billnumberId > 0 && datas == null)
            {
                datas = GetDatas(billnumberId, billType, db, ref billDate);
                if (datas == null)
                {
                    if (dbnew)
                        db.Dispose();
                    return;
                }

            }
            string sql = "";
            SqlDbParameters SqlParameters = new SqlDbParameters();
            SqlParameters.Add("@billnumberId", billnumberId);
            SqlParameters.Add("@billType", billType);
            SqlParameters.Add("@billDate", billDate);
            SqlParameters.Add("@recordtype", GetRecordTypeByBillType(billType));
            // Price range and BillDate change only when isUpdate is false; with isUpdate set, only
            // the quantity and discount totals accumulate. For example, a stored MaxPrice of 10
            // and MinPrice of 8 with @price 12 become MaxPrice 12 and MinPrice 8.
            if (!isUpdate)
            {
                append = ", MaxPrice=case when MaxPrice>@price then MaxPrice else @price end, MinPrice=case when MinPrice>@price then @price else MinPrice end,BillDate=@billDate";
            }
            // Upsert keyed by dealbid, pid and recordtype. The first line for a key inserts a row
            // with MaxPrice and MinPrice both set to its price; later lines add to TotalQty and
            // TotalDiscountMoney.
            sql += string.Format(@"if not exists (select 1 from dbo.{0} where dealbid = @deabid and pid =@pid and recordtype=@recordtype)
                                INSERT INTO dbo.{1} (PID,DealBID,TotalQty,TotalDiscountMoney,MaxPrice,MinPrice,RecordType,BillDate) VALUES (@pid,@deabid,@qty,@discountmoney,@price,@price,@recordtype,@billdate);
                              else
                                UPDATE dbo.{2} SET TotalQty=TotalQty+@qty, TotalDiscountMoney=TotalDiscountMoney+@discountmoney{3} where dealbid = @deabid and pid =@pid and recordtype=@recordtype;",
                                tableName, tableName, tableName, append);
            // Each recorded line also gets a log row carrying the bill number and bill type, which
            // the deduction method later looks up to reverse this bill.
            sql += @"INSERT INTO Bas_PType_Record_Log (PID,DealBID,Qty,DiscountMoney,RecordType,BillDate,BillNumberID,BillType,BillID,DiscountPrice) values (@pid,@deabid,@qty,@discountmoney,@recordtype,@billdate,@billnumberId,@billType,@billid,@price);";
            if (!string.IsNullOrEmpty(sql))
                db.Execute(sql, datas.Select(a => new { billnumberId, billType, billDate, recordtype = GetRecordTypeByBillType(billType), a.DealBID, a.PID, a.Qty, a.DiscountMoney, a.Price, a.BillID }), db.Transaction);
            if (dbnew)
                db.Dispose();
        }

        /// <summary>
        /// Reverses a bill's earlier recording by subtracting its line quantities and discount
        /// money from the totals and deleting its log rows. With isIni the totals table becomes
        /// Ini_Bas_PType_Record, while the log table stays Bas_PType_Record_Log. MaxPrice and
        /// MinPrice are left as they are.
        /// </summary>
        public void BtypeRecordByPidDeduction(long billnumberId, BillType billType, string billDate, List<BtypeRemenberByPidDto> datas, bool isIni = false, IDbContext db = null)
        {
            string recordtype = GetRecordTypeByBillType(billType);
            // A bill type with no record type code has nothing to reverse.
            if (string.IsNullOrEmpty(recordtype))
                return;
            string tableName = "Bas_PType_Record";
            if (isIni)
            {
                tableName = "Ini_" + tableName;
            }
            bool dbnew = false;
            if (db == null)
            {
                db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create();
                dbnew = true;
            }
            // Unlike the recording method, any datas passed in are replaced whenever a bill id is
            // given, so the subtraction uses the bill's lines as they are now read.
            if (billnumberId > 0)
            {
                datas = GetDatas(billnumberId, billType, db, ref billDate);
                if (datas == null)
                {
                    if (dbnew)
                        db.Dispose();
                    return;
                }
            }
            string sql = "";
            // If no log row exists for this bill number, bill type and record type, there is
            // nothing recorded to reverse. Returning here stops the totals from being subtracted a
            // second time after the log rows are deleted.
            var d = db.QueryFirstOrDefault("select top 1 1 from dbo.Bas_PType_Record_Log where billnumberid=@billnumberId and billType=@billType and recordtype=@recordtype",
                    new { billnumberId, billType, recordtype }, db.Transaction); //临时取数，按billnumberid做唯一
            if (d == null)
            {
                if (dbnew)
                    db.Dispose();
                return;
            }
            sql += string.Format(@"Delete from dbo.Bas_PType_Record_Log where billnumberid=@billnumberId and billType=@billType and recordtype=@recordtype;
                      --delete from dbo.{0} where not exists (select pid,dealbid from Bas_PType_Record_Log b where {1}.pid=b.pid and {2}.dealbid=b.dealbid and {3}.recordtype=b.recordtype);"
                                , tableName, tableName, tableName, tableName);
            // A line is subtracted only where a totals row exists for its key; a missing row is
            // skipped rather than created with negative values.
            sql += string.Format(@"if exists (select 1 from dbo.{0} where dealbid = @deabid and pid =@pid and recordtype=@recordtype)
                                UPDATE dbo.{1} SET TotalQty=TotalQty-@qty, TotalDiscountMoney=TotalDiscountMoney-@discountmoney where dealbid = @deabid and pid =@pid and recordtype=@recordtype;"
                     , tableName, tableName);
            db.Execute(sql, datas.Select(a => new { billnumberId, billType, billDate, recordtype, a.DealBID, a.PID, a.Qty, a.DiscountMoney, a.Price }), db.Transaction);
            if (dbnew)
                db.Dispose();
        }

        /// <summary>
        /// Reads billdate and dealbid from the bill type's index table. It then calls a stored
        /// procedure chosen by bill type and maps each row, giving every line the header's dealbid.
        /// Returns null when the header is missing or the bill type matches no branch.
        /// </summary>
        private List<BtypeRemenberByPidDto> GetDatas(long billnumberId, BillType billType, IDbContext db, ref string billdate)
        {
            int dealbid = 0;
            var entity = db.QueryFirstOrDefault(string.Format("select billdate,dealbid from dbo.{0} where billnumberid=@billnumberId", BillTypeOfTable.GetIndexTable(billType)), new { billnumberId }, db.Transaction);

            // billdate is filled from the header only when the caller passed it blank, as 24-hour
            // "yyyy-MM-dd HH:mm:ss" text. A date the caller supplied is kept.
            if (string.IsNullOrWhiteSpace(billdate) && entity != null)
            {
                billdate = entity.billdate.ToString("yyyy-MM-dd HH:mm:ss");
            }
            if (entity == null)
                return null;
            dealbid = entity.dealbid;
            if (billType == BillType.GoodsReturndraft || billType == BillType.BuyGodslotteryOrder)
            {
                return db.Query("Web_GetOrderbill", new { billnumberId, billType }, db.Transaction, true, null, CommandType.StoredProcedure).Select(a => new BtypeRemenberByPidDto
                {
                    BillID = a.ID,
                    DealBID = dealbid,
                    DiscountMoney = a.DiscountTotal,
                    PID = a.PID,
                    Price = a.DiscountPrice,
                    Qty = a.Qty
                }).ToList();
            }
            else if (billType == BillType.RETAILSALE_VCHTYPE)//零售提单
            {
                return db.Query("[Web_Stat_RetailBillDetailDraftQuery]", new { billnumberId }, db.Transaction, true, null, CommandType.StoredProcedure).Select(a => new BtypeRemenberByPidDto
                {
                    BillID = a.ID,
                    DealBID = dealbid,
                    DiscountMoney = a.DiscountTotal,
                    PID = a.PID,
                    Price = a.DiscountPrice,
                    Qty = a.Qty
                }).ToList();
            }
            else if (billType == BillType.GoodsSelloutdraft)
            {
                return db.Query("[Web_Stat_SaleBillDetailDraftQuery]", new { billnumberId }, db.Transaction, true, null, CommandType.StoredProcedure).Select(a => new BtypeRemenberByPidDto
                {
                    BillID = a.ID,
                    DealBID = dealbid,
                    DiscountMoney = a.DiscountTotal,
                    PID = a.PID,
                    Price = a.DiscountPrice,
                    Qty = a.Qty
                }).ToList();
            }
            else if ((int)billType == (int)BillType.Salegoodsexchange)//销售换货
            {
                // For a sales exchange only rows with InOrOut 1 are kept; the purchase exchange
                // branch below keeps InOrOut 0 instead.
                return db.Query("[Web_Stat_SaleGoodsExchangeBillDetailDraftQuery]", new { billnumberId }, db.Transaction, true, null, CommandType.StoredProcedure).Where(k => k.InOrOut.Equals(1)).Select(a => new BtypeRemenberByPidDto
                {
                    BillID = a.ID,
                    DealBID = dealbid,
                    DiscountMoney = a.DiscountTotal,
                    PID = a.PID,
                    Price = a.DiscountPrice,
                    Qty = a.Qty
                }).ToList();
            }
            else if (billType == BillType.ProcurementGoodsordersDraft)
            {
                // This procedure receives the bill number as a string, unlike the other branches.
                return db.Query("[Web_Stat_BuyBillDetailDraftQuery]", new { billnumberId = billnumberId.ToString() }, db.Transaction, true, null, CommandType.StoredProcedure).Select(a => new BtypeRemenberByPidDto
                {
                    BillID = a.ID,
                    DealBID = dealbid,
                    DiscountMoney = a.DiscountTotal,
                    PID = a.PID,
                    Price = a.DiscountPrice,
                    Qty = a.Qty
                }).ToList();
            }
            else if (billType == BillType.BUYGOODS_EXCHANGE_VCHTYPE)//采购换货
            {
                return db.Query("[Web_Stat_BuyGoodsExchangeBillDetailDraftQuery]", new { billnumberId }, db.Transaction, true, null, CommandType.StoredProcedure).Where(k => k.InOrOut.Equals(0)).Select(a => new BtypeRemenberByPidDto
                {
                    BillID = a.ID,
                    DealBID = dealbid,
                    DiscountMoney = a.DiscountTotal,
                    PID = a.PID,
                    Price = a.DiscountPrice,
                    Qty = a.Qty
                }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Maps bill types to the RecordType codes written to both tables. BuyGodslotteryOrder
        /// gives "1"; ProcurementGoodsordersDraft and BuyGoodsExchangeDraft give "2";
        /// GoodsReturndraft gives "3"; GoodsSelloutdraft, Salegoodsexchange and RetailDraft give
        /// "4". Any other type yields an empty string, which makes the deduction method return
        /// early.
        /// </summary>
        private string GetRecordTypeByBillType(BillType billType)
        {
            string type = "";
            switch (billType)
            {
                case BillType.BuyGodslotteryOrder:
                    type = "1";
                    break;
                case BillType.ProcurementGoodsordersDraft:
                case BillType.BuyGoodsExchangeDraft:
                    type = "2";
                    break;
                case BillType.GoodsReturndraft:
                    type = "3";
                    break;
                case BillType.GoodsSelloutdraft:
                case BillType.Salegoodsexchange:
                case BillType.RetailDraft:
                    type = "4";
                    break;
                default:
                    type = "";
                    break;
            }
            return type;
        }
    }
}
