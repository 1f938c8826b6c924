/*
 * Saves a subcontract stock-check bill within the caller's database context, and every write uses
 * db.Transaction. Save runs the dog, token and account checks and a bill-code check. It then
 * writes the header, then the detail lines and their serial rows. A header with no positive
 * BillNumberID is inserted and gets its new key back; any other header is updated in place. The
 * detail step keys every row by that ID, so the order of steps matters. Stock serial rows are then
 * rebuilt from Main_CruPtypeSerial, either for the whole bill or only for new lines.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Entitys;
using System;
using System.Data;
using System.Linq;
using System.Text;
using JalviTec.ORM;
using Galbenia.Dependency;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractStockCheckIndex
{
    public class SubcontractStockCheckDomainService : BillBaseDominService,
        ISubcontractStockCheckDomainService, ITransientDependency
    {
        public SubcontractStockCheckDomainService(IDogsAppService dog) : base(dog)
        {
        }

        public BillHandleResult Save(
            DomainEntityContext<Bill_SubcontractStockCheckIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;

            // 服务器端检查数据
            if (db == null || entity == null)
            {
                // Both the context and its entity are required, and either being null stops the
                // save before any check or write.
                throw new NullReferenceException("Save");
            }
            new CommonDomainValidator(context.dbContext).CheckAccountActived(entity.TenantId);

            // The checks run before SaveCore, so a failing check throws before anything is
            // written.
            CheckBillIndex(context);
            CheckBillDetails(context);
            SaveCore(context);
            var msg = string.Format("编号为：{0}的单据保存成功！", entity.BillCode);
            // BillNumberID is read after SaveCore, so for a new bill the result carries the key
            // the insert just assigned.
            return new BillHandleResult
            {
                BillNumberid = entity.BillNumberID,
                Type = MsgType.WithOk,
                Message = msg,
            };
        }

        private void CheckBillIndex(DomainEntityContext<Bill_SubcontractStockCheckIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;

            // Each dog check returns a ResultInfo, and any Code other than "SUCCESS" makes
            // ThrowError raise with that result's Msg. Later checks therefore run only if the
            // earlier ones passed.
            ResultInfo result = dog.ValidateDogInfo(db);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            result = dog.ValidateToken(db);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            result = dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            CommonDomainValidator c = new CommonDomainValidator(context.dbContext);
            c.CheckAccountActived(entity.TenantId);
            // With the IfBillCode setting off, the code is checked plainly; with it on, the
            // confirm variant is used. Both receive the bill type, code and ID.
            if (!UserConfigSetting.IfBillCode)
                c.CheckBillCode((Models.BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            else
                c.CheckBillCodeWithConfirm((Models.BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
        }

        private void CheckBillDetails(DomainEntityContext<Bill_SubcontractStockCheckIndex_Entity> context)
        {
        }

        private void SaveCore(DomainEntityContext<Bill_SubcontractStockCheckIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;

            // A BillNumberID of zero or less marks a bill that was never stored. It is inserted as
            // a draft and flagged for a full stock-serial rebuild. The returned key is written
            // back because BillDetailSave keys every child row by it.
            if (entity.BillNumberID <= 0)
            {
                entity.Draft = true;
                entity.IfRefreshStockSerial = true;
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }

            BillDetailSave(context);
        }

        private long BillIndexSave(DomainEntityContext<Bill_SubcontractStockCheckIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;

            // BillTime keeps the bill's date but takes its time of day from now, via
            // ToDayAppendNowTime.
            entity.CreateDate = System.DateTime.Now;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();

            return db.Insert(entity, db.Transaction);
        }

        private void BillIndexUpdate(DomainEntityContext<Bill_SubcontractStockCheckIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            //更新非结构性数据
            StringBuilder sb = new StringBuilder();
            // Only the listed columns change, so CreateDate, Draft and other columns keep their
            // stored values. Matching on both BillNumberID and bill type limits the update to this
            // kind of bill.
            sb.AppendLine("UPDATE dbo.Bill_SubcontractStockCheckIndex SET ");
            // BillTime is rebuilt in SQL the same way as on insert: the date part of @BillDate
            // (style 23, yyyy-mm-dd) is joined to the server's current time (style 14).
            sb.AppendLine(@"[BillDate] =@BillDate
                            ,[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[EID] =@EID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[IfAudit]=@IfAudit
                            ,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)
                            ,[Maker] =@Maker 
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[BID] =@BID
                            ,[DealBID] =@DealBID
                            ,[IfSerialCheck]=@IfSerialCheck
                            ,[StockQtyEndDate]=@StockQtyEndDate
                            ");
            sb.AppendLine("WHERE BillnumberID=@billnumberid AND billtype=@billtype");
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@billnumberid", entity.BillNumberID);
            p.Add("@billtype", entity.BillType);
            p.Add("@BillDate", entity.BillDate);
            p.Add("@BillCode", entity.BillCode);
            p.Add("@SID", entity.SID);
            p.Add("@EID", entity.EID);
            p.AddInt("@IfAudit", entity.IfAudit);
            p.AddString("@Explain", entity.Explain);
            p.AddString("@Comment", entity.Comment);
            p.Add("@Maker", entity.Maker);
            // The reviser is the current user's EID taken from the entity, not the stored Maker.
            p.Add("@Reviser", entity.CurrentEID);
            p.Add("@LastUpdateTime", System.DateTime.Now);
            p.Add("@BID", entity.BID);
            p.Add("@DealBID", entity.DealBID);
            p.Add("@IfSerialCheck", entity.IfSerialCheck);
            p.Add("@StockQtyEndDate", entity.StockQtyEndDate);
            db.Execute(sb.ToString(), p, db.Transaction);

        }
        internal void BillDetailSave(DomainEntityContext<Bill_SubcontractStockCheckIndex_Entity> context)
        {
            SerialService s = new SerialService();
            var db = context.dbContext;
            var entity = context.Entity;
            var details = entity.Details;
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@billNumberID", entity.BillNumberID);
            // All serial rows of the bill are removed and re-inserted from the entity, so serials
            // dropped from the entity disappear.
            db.Execute("Delete from Bill_SubcontractStockCheckBill_Serial Where BillNumberID = @BillNumberID ", p, db.Transaction);

            foreach (var d in details)
            {
                d.IsBaseUnitID = d.MUID == d.UID;
                // FloatUID becomes -1 when the DoubleUnit setting is off, and a zero FloatUID is
                // also stored as -1. Any other value is kept.
                d.FloatUID = !UserConfigSetting.DoubleUnit ? -1 :
                                (d.FloatUID == 0 ? -1 : d.FloatUID);
                d.BillType = entity.BillType;
                foreach (var v in d.Serials)
                {
                    // ShowOrder is the 1-based position in the line's serial list. BillDetailID
                    // temporarily holds the line's 0-based index because line IDs don't exist yet;
                    // the update after the stored procedure replaces it.
                    v.ShowOrder = d.Serials.IndexOf(v) + 1;
                    v.BillDetailID = details.IndexOf(d);
                    v.BillNumberID = entity.BillNumberID;
                }
                db.Insert(d.Serials, db.Transaction);
            }

            // The lines go to GP_Save_SubcontractStockCheckBill_Detail as one table-valued
            // parameter of type dbo.TB_Bill_SubcontractStockCheckBill_Detail.
            var dt = db.ToTbTable("TB_Bill_SubcontractStockCheckBill_Detail", details);
            var dbp = new SqlDbParameters();
            dbp.Add("@billNumberID", entity.BillNumberID);
            dbp.Add("@billType", entity.BillType);
            dbp.Add("@details", dt, "dbo.TB_Bill_SubcontractStockCheckBill_Detail");
            db.Execute("GP_Save_SubcontractStockCheckBill_Detail"
                , dbp, db.Transaction, commandType: CommandType.StoredProcedure);

            // Serial rows are re-pointed from the stored index to the real line ID by matching
            // BillDetailID against each line's ShowOrder. For example, a serial holding 2 gets the
            // ID of the line whose ShowOrder is 2. A serial is updated only if some line's
            // ShowOrder equals the index stored above.
            db.Execute(@"Update A set A.BillDetailID = B.ID from Bill_SubcontractStockCheckBill_Serial A inner join Bill_SubcontractStockCheckBill B on A.BillNumberID = B.BillNumberID and A.BillDetailID = B.ShowOrder Where A.BillNumberID = @BillNumberID ", p, db.Transaction);

            // When serial checking is off, stock serial rows are cleared here, though a following
            // rebuild can still insert new ones.
            if (!entity.IfSerialCheck)
            {
                db.Execute("Delete from Bill_SubcontractStockCheckBill_StockSerial Where BillNumberID = @BillNumberID ", p, db.Transaction);
            }
            // New bills, and any entity already flagged, get a full rebuild. Otherwise only lines
            // with an ID of zero or less get stock serials added, and rows already stored are left
            // as they are.
            if (entity.IfRefreshStockSerial)
            {
                UpdateStockSerial(entity, db);
            }
            else if (details.Exists(t => t.ID <= 0))
            {
                UpdateStockSerial(entity, db, true);
            }
        }
        /// <summary>
        /// Returns the number of rows inserted. Without updateNewRows, all stock serial rows of the
        /// bill are deleted first and rebuilt for every line. With it, nothing is deleted and only
        /// lines whose in-memory ID is zero or less are filled.
        /// </summary>
        public int UpdateStockSerial(Bill_SubcontractStockCheckIndex_Entity entity, IDbContext db, bool updateNewRows = false)
        {
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@billNumberID", entity.BillNumberID);
            p.Add("@DealID", entity.DealBID);
            if (!updateNewRows)
            {
                db.Execute("Delete from Bill_SubcontractStockCheckBill_StockSerial Where BillNumberID = @BillNumberID ", p, db.Transaction);
            }
            // Candidate serials are Main_CruPtypeSerial rows with State 40 for the bill's DealBID
            // that match a line on pid, goods number, produce date and valid date. With
            // IfSerialCheck on, the item ID must match too. rank() numbers each line's serials by
            // serial value starting at 1, and GROUP BY collapses repeated matches.
            string sql = @"INSERT INTO Bill_SubcontractStockCheckBill_StockSerial(BillNumberID,BillDetailID,ItemID,GoodsNumber,ProduceDate,ValidDate,Serial,Remarks1,Remarks2,showOrder)
                                select b.BillNumberID,b.ID,m.ItemID,m.GoodsNumber,m.ProduceDate,m.ValidDate,m.Serial,m.Remarks1,m.Remarks2,rank() over(partition by b.BillNumberID,b.ID order by serial) showOrder
                               from Main_CruPtypeSerial m INNER JOIN Bill_SubcontractStockCheckBill b on b.pid = m.pid and b.goodsnumber = m.goodsnumber and b.ProduceDate = m.ProduceDate and b.ValidDate = m.ValidDate " +
                            (entity.IfSerialCheck ? " and b.itemid = m.itemid " : "") +
                            "where b.billnumberid=@billnumberid and m.SubcontractBID=@DealID and m.State = 40 ";
            if (updateNewRows)
            {
                var newRowIndex = entity.Details.Where(t => t.ID <= 0).Select(t => t.ShowOrder).ToList();
                // New lines are picked by their ShowOrder values, which are joined into an IN list
                // such as (3,4). If no line is new, no filter is added and every line of the bill
                // is matched.
                if (newRowIndex != null && newRowIndex.Count > 0)
                {
                    sql += " and b.showorder in (" + string.Join(",", newRowIndex) + ") ";
                }
            }
            sql += " GROUP BY b.BillNumberID,b.ID,m.ItemID,m.GoodsNumber,m.ProduceDate,m.ValidDate,m.Serial,m.Remarks1,m.Remarks2 ";
            return db.Execute(sql, p, db.Transaction);
        }
    }
}
