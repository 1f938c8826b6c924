/*
 * Saves a self-made stock check bill, made of a header, detail rows and their serial rows, within
 * the transaction carried by the context. Save first checks the account and runs CheckBillIndex,
 * which covers the dog, token and account checks and bill-code uniqueness. It then calls SaveCore,
 * which inserts a new header or updates an existing one, and then calls BillDetailSave.
 * BillDetailSave rewrites the serial rows, saves the details through a stored procedure with a
 * table-valued parameter, and relinks the serial rows to the real detail IDs. It finally rebuilds
 * the stock serial rows through UpdateStockSerial. Every statement passes db.Transaction, so
 * commit or rollback stays with the caller.
 */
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
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using Galbenia.Dependency;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeStockCheckIndex
{
    /// <summary>
    /// 自制盘点单保存领域服务
    /// </summary>
    public class SelfMadeStockCheckDomainService : BillBaseDominService, ISelfMadeStockCheckDomainService, ISaveBillDomainProvider<Bill_SelfMadeStockCheckIndex_Entity>, ITransientDependency
    {
        public SelfMadeStockCheckDomainService(IDogsAppService dog)
            : base(dog)
        { }

        /// <summary>
        /// Throws if either the context's database or its entity is null; on success the returned
        /// BillNumberid is the ID newly assigned by the insert for new bills, or the existing one
        /// for edits.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeStockCheckIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            if (db == null || entity == null)
                throw new NullReferenceException(nameof(Save));
            //检查账套是否禁用
            new CommonDomainValidator(context.dbContext).CheckAccountActived(entity.TenantId);

            // All validation runs before SaveCore, so a failed check throws before anything is
            // written.
            CheckBillIndex(context);
            CheckBillDetails(context);
            SaveCore(context);
            string msg = string.Format("编号为：{0}的单据保存成功！", entity.BillCode);
            return new BillHandleResult()
            {
                BillNumberid = entity.BillNumberID,
                Type = TelriDor.Web.Core.Billings.MsgType.WithOk,
                Message = msg
            };
        }

        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeStockCheckIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;

            //检查锁是否能通过
            var validateResult = this.dog.ValidateDogInfo(db);
            // Any result code other than "SUCCESS" aborts the save and uses the validator's
            // message as the error text.
            BillHandleResultException.ThrowError(validateResult.Code != "SUCCESS", validateResult.Msg);

            //检查锁的Token是否被改
            validateResult = this.dog.ValidateToken(db);
            BillHandleResultException.ThrowError(validateResult.Code != "SUCCESS", validateResult.Msg);

            // The account check is run against the master database name from ConnectionUtils
            // rather than the bill's own database.
            validateResult = this.dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(validateResult.Code != "SUCCESS", validateResult.Msg);

            CommonDomainValidator commonValidator = new CommonDomainValidator(context.dbContext);
            commonValidator.CheckAccountActived(entity.TenantId);
            // UserConfigSetting.IfBillCode picks between the plain bill-code check and its confirm
            // variant; both receive the bill's type, code and ID.
            if (!UserConfigSetting.IfBillCode)
                commonValidator.CheckBillCode((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            else
                commonValidator.CheckBillCodeWithConfirm((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
        }

        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeStockCheckIndex_Entity> context) { }

        private void SaveCore(DomainEntityContext<Bill_SelfMadeStockCheckIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            var entity = context.Entity;
            // A BillNumberID of zero or less marks a new bill, which is stored as a draft and
            // flagged for a full stock serial rebuild. Its new ID is written back to the entity,
            // and BillDetailSave depends on that ID.
            if (entity.BillNumberID <= 0)
            {
                entity.Draft = true;
                entity.IfRefreshStockSerial = true;
                entity.BillNumberID = this.BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }
            BillDetailSave(context);

        }

        /// <summary>
        /// CreateDate is set only here, so later edits keep the original creation time.
        /// </summary>
        private long BillIndexSave(DomainEntityContext<Bill_SelfMadeStockCheckIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            var entity = context.Entity as Bill_SelfMadeStockCheckIndex_Entity;
            entity.CreateDate = DateTime.Now;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();

            return db.Insert<Bill_SelfMadeStockCheckIndex_Entity>(entity, db.Transaction);
        }

        private void BillIndexUpdate(DomainEntityContext<Bill_SelfMadeStockCheckIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            var entity = context.Entity;

            //关于编辑部分，只能修改该表部分字段。其余不做修改。
            var sql = new StringBuilder();
            // Only the columns listed below are rewritten; other stored columns such as CreateDate
            // and Draft keep their values. The row must match both the ID and the bill type.
            sql.AppendLine(@"UPDATE dbo.Bill_SelfMadeStockCheckIndex SET ");
            // BillTime is rebuilt in SQL from @BillDate's date part (style 23) joined with the
            // server's current time of day (style 14), mirroring the insert path.
            sql.AppendLine(@"[BillDate] =@BillDate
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
                            ,[WID] =@WID
                            ,[IfSerialCheck]=@IfSerialCheck
                            ,[StockQtyEndDate]=@StockQtyEndDate
                            ");
            sql.AppendLine("WHERE BillnumberID=@billnumberid AND billtype=@billtype");

            var parms = new SqlDbParameters();
            parms.Add("@billnumberid", entity.BillNumberID);
            parms.Add("@billtype", entity.BillType);
            parms.Add("@BillDate", entity.BillDate);
            parms.Add("@BillCode", entity.BillCode);
            parms.Add("@SID", entity.SID);
            parms.Add("@EID", entity.EID);
            parms.AddInt("@IfAudit", entity.IfAudit);
            parms.AddString("@Explain", entity.Explain);
            parms.AddString("@Comment", entity.Comment);
            parms.Add("@Maker", entity.Maker);
            // Reviser is taken from CurrentEID, the user saving now, while Maker is rewritten from
            // the entity as sent.
            parms.Add("@Reviser", entity.CurrentEID);
            parms.Add("@LastUpdateTime", DateTime.Now);
            parms.Add("@WID", entity.WID);
            parms.Add("@IfSerialCheck", entity.IfSerialCheck);
            parms.Add("@StockQtyEndDate", entity.StockQtyEndDate);
            db.Execute(sql.ToString(), parms, db.Transaction);
        }

        internal void BillDetailSave(DomainEntityContext<Bill_SelfMadeStockCheckIndex_Entity> context)
        {
            SerialService serialService = new SerialService();

            IDbContext db = context.dbContext;
            var entity = context.Entity;
            var details = entity.Details;

            var deleteDetaillsParms = new SqlDbParameters();
            deleteDetaillsParms.Add("@billNumberID", entity.BillNumberID);
            // All serial rows of the bill are deleted and then re-inserted from the entity, so a
            // save replaces the serial set rather than merging it.
            db.Execute($"Delete from Bill_SelfMadeStockCheckBill_Serial Where BillNumberID = @BillNumberID ", deleteDetaillsParms, db.Transaction);
            foreach (var item in details)
            {
                // The flag is true when the detail's MUID equals its UID.
                item.IsBaseUnitID = item.MUID == item.UID;
                // FloatUID is kept only when double units are enabled and it is non-zero;
                // otherwise it is stored as -1.
                item.FloatUID = UserConfigSetting.DoubleUnit && item.FloatUID != 0 ? item.FloatUID : -1;
                item.BillType = entity.BillType;
                foreach (var serialDetail in item.Serials)
                {
                    // Serial ShowOrder is the one-based position within the detail's serial list.
                    serialDetail.ShowOrder = item.Serials.IndexOf(serialDetail) + 1;
                    // The detail rows have no database IDs yet, so this temporarily holds the
                    // detail's zero-based list index. The update after the procedure swaps it for
                    // the real ID.
                    serialDetail.BillDetailID = details.IndexOf(item);
                    serialDetail.BillNumberID = entity.BillNumberID;
                }
                db.Insert(item.Serials, db.Transaction);
            }

            // The details are packed into a table-valued parameter of type
            // dbo.TB_Bill_SelfMadeStockCheckBill_Detail, which
            // GP_Save_SelfMadeStockCheckBill_Detail reads along with the bill ID and type.
            var detailsUDT = db.ToTbTable<Bill_SelfMadeStockCheckBill_Entity>("TB_Bill_SelfMadeStockCheckBill_Detail", details);

            var parms = new SqlDbParameters();
            parms.Add("@billNumberID", entity.BillNumberID);
            parms.Add("@billType", entity.BillType);
            parms.Add("@details", detailsUDT, "dbo.TB_Bill_SelfMadeStockCheckBill_Detail");
            db.Execute("GP_Save_SelfMadeStockCheckBill_Detail", parms, db.Transaction, null, CommandType.StoredProcedure);

            // Joins on BillDetailID = ShowOrder, so it relies on each saved detail's ShowOrder
            // equaling the index stored above. For example, serials holding 2 take the ID of the
            // detail row whose ShowOrder is 2.
            db.Execute($"Update A set A.BillDetailID = B.ID from Bill_SelfMadeStockCheckBill_Serial A inner join Bill_SelfMadeStockCheckBill B on A.BillNumberID = B.BillNumberID and A.BillDetailID = B.ShowOrder Where A.BillNumberID = @BillNumberID ", deleteDetaillsParms, db.Transaction);

            // Without serial checking, every stock serial row of the bill is removed; the refresh
            // below may still insert new ones.
            if (!entity.IfSerialCheck)
            {
                db.Execute($"Delete from Bill_SelfMadeStockCheckBill_StockSerial Where BillNumberID = @BillNumberID ", deleteDetaillsParms, db.Transaction);
            }

            //插入库存序列号
            if (entity.IfRefreshStockSerial)
            {
                // A full rebuild for new bills, set in SaveCore.
                this.UpdateStockSerial(entity, db);
            }
            else if (details.Exists(t => t.ID <= 0))
            {
                // For an existing bill, only details that were unsaved in memory (ID zero or less)
                // get stock serial rows added; rows of older details are kept.
                this.UpdateStockSerial(entity, db, true);
            }
        }

        /// <summary>
        /// 根据盘点详情的物料和批号信息来更新库存序列号信息
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        /// <param name="updateNewRows">是否只更新新增的明细的库存序列号</param>
        /// <returns></returns>
        public int UpdateStockSerial(Bill_SelfMadeStockCheckIndex_Entity entity, TelriDor.DbConnection.IDbContext db, bool updateNewRows = false)
        {
            var deleteDetaillsParms = new SqlDbParameters();
            deleteDetaillsParms.Add("@billNumberID", entity.BillNumberID);
            deleteDetaillsParms.Add("@WID", entity.WID);

            // A full rebuild clears the bill's stock serial rows first, while a partial update
            // keeps them and only adds rows.
            if (!updateNewRows)
                db.Execute($"Delete from Bill_SelfMadeStockCheckBill_StockSerial Where BillNumberID = @BillNumberID ", deleteDetaillsParms, db.Transaction);

            // Current serials are matched to detail rows on pid, goods number, produce date and
            // valid date, and also on item ID when IfSerialCheck is set. Only serials in the
            // bill's warehouse with State 50 are used. rank() numbers the serials of each detail
            // from 1 in Serial order, and the GROUP BY merges duplicate matches.
            var sql = @"INSERT INTO Bill_SelfMadeStockCheckBill_StockSerial(BillNumberID,BillDetailID,ItemID,GoodsNumber,ProduceDate,ValidDate,Serial,Remarks1,Remarks2,showOrder)
                                select b.BillNumberID,b.ID,m.ItemID,m.GoodsNumber,m.ProduceDate,m.ValidDate,m.Serial,m.Remarks1,m.Remarks2,rank() over(partition by b.BillNumberID,b.ID order by serial) showOrder
                               from Main_CruPtypeSerial m INNER JOIN Bill_SelfMadeStockCheckBill b on b.pid = m.pid and b.goodsnumber = m.goodsnumber and b.ProduceDate = m.ProduceDate and b.ValidDate = m.ValidDate " + (entity.IfSerialCheck ? " and b.itemid = m.itemid " : "") +
                        "where b.billnumberid=@billnumberid and m.wid=@WID and m.State = 50 ";
            if (updateNewRows)
            {
                // Restricts the insert to the ShowOrder values of details that are new in memory;
                // the values are integers joined straight into the SQL text.
                var excludedIDs = entity.Details.Where(t => t.ID <= 0).Select(t => t.ShowOrder).ToList();
                if (excludedIDs != null && excludedIDs.Count > 0)
                    sql += " and b.showorder in (" + string.Join(",", excludedIDs) + ") ";
            }
            sql += " GROUP BY b.BillNumberID,b.ID,m.ItemID,m.GoodsNumber,m.ProduceDate,m.ValidDate,m.Serial,m.Remarks1,m.Remarks2 ";

            // Returns the result of Execute, which neither call in this class uses.
            return db.Execute(sql, deleteDetaillsParms, db.Transaction);
        }
    }
}
