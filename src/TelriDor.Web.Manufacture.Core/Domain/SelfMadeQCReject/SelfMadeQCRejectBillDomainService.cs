/*
 * Saves self-made QC reject bills and then marks the QC records they were raised from. SaveCore
 * runs the steps in a fixed order: validation, header row, detail rows, attachments, optional code
 * seed, then write-back. The header insert supplies the BillNumberId that the detail rows and the
 * write-back SQL rely on. Save runs on a context and transaction the caller supplies, rolls back
 * on failure and never commits. GenerateSave opens its own context and saves a whole list in one
 * transaction. Both entry points share the BaseUtil and buyQCRejectBillEntity properties, which
 * each call overwrites.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC;
using TelriDor.Web.Models;
using TelriDor.Web.Logger;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.CommonDomain;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using Galbenia.Dependency;
using JalviTec.ORM;
using Bill_SelfMadeQCFailBillEntity = TelriDor.Repository.Entitys.SelfMade.Bill_SelfMadeQCFailBillEntity;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCReject
{
    /// <summary>
    /// Both entry points funnel into SaveCore, so validation and write-back behave the same for
    /// single and batch saves.
    /// </summary>
    public class SelfMadeQCRejectBillDomainService : BillBaseDominService, ISelfMadeQCRejectBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Used only by GenerateSave, which creates and disposes its own context per call.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Replaced at the start of every SaveCore so that attachment and seed calls go through the
        /// same context and transaction as the bill being saved.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// GenerateSave sets this to the bill currently being saved in its loop.
        /// </summary>
        protected Bill_SelfMadeQCRejectBillEntity buyQCRejectBillEntity { get; set; }
        /// <summary>
        /// Created once per service instance; GenerateSave uses it for operation logs and for the
        /// client IP.
        /// </summary>
        protected CommonDomainService commonDomainService { get; }
        public ILogger Logger { get; set; } = IocInstance.Log;
        public SelfMadeQCRejectBillDomainService(IDbContextFactory dbContextFacotry, IDogsAppService dog) : base(dog)
        {
            this.DbContextFacotry = dbContextFacotry;
            commonDomainService = new CommonDomainService();
        }

        /// <summary>
        /// Returns an OK result carrying the new or existing BillNumberId. There is no commit here,
        /// so the caller that owns doMainContext must commit.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeQCRejectBillEntity> doMainContext)
        {
            try
            {
                SaveCore(doMainContext);
                return new BillHandleResult
                {
                    BillNumberid = doMainContext.Entity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{doMainContext.Entity.BillCode}的单据保存成功！"
                };
            }
            catch (BillHandleResultException ex)
            {
                // Rolls back the caller's transaction so that header and detail rows already
                // written for this bill do not persist, then returns the failure result the
                // exception carries.
                doMainContext.dbContext.Rollback();
                return ex.HandleResult;
            }
            catch
            {
                // Any other exception also rolls back but is rethrown rather than turned into a
                // result.
                doMainContext.dbContext.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Saves every bill in one transaction, so it is all or nothing: if the third of five bills
        /// fails validation, the first two are rolled back too. eid is the operator recorded in
        /// each log entry.
        /// </summary>
        public BillBatchHandleResult GenerateSave(IList<Bill_SelfMadeQCRejectBillEntity> list, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type)
        {
            if (list == null)
            {
                // A null list fails before any context is opened; the message is just "list".
                throw new NullReferenceException("list");
            }

            // Both lists follow the input order and are returned only on success.
            IList<long> billIds = new List<long>();
            IList<string> billCodeList = new List<string>();

            using (IDbContext db = DbContextFacotry.Create())
            {
                db.BeginTransaction();
                try
                {
                    foreach (Bill_SelfMadeQCRejectBillEntity singleOwnProductBill in list)
                    {
                        buyQCRejectBillEntity = singleOwnProductBill;
                        // Each bill gets its own context wrapper over the same db, so every bill
                        // joins the single transaction begun above.
                        SaveCore(new DomainEntityContext<Bill_SelfMadeQCRejectBillEntity>(db, singleOwnProductBill, eid));
                        billIds.Add(singleOwnProductBill.BillNumberId);
                        // Codes are wrapped in brackets, so a BillCode of QC001 yields 【QC001】 in
                        // MetaData.
                        billCodeList.Add($"【{singleOwnProductBill.BillCode}】");

                        // The log row is written inside the loop, before the commit. operateeid is
                        // the caller's eid, while eid is the bill's own EID.
                        commonDomainService.RecordBillOperationLog(new HashObject
                        {
                            { "billnumberid", singleOwnProductBill.BillNumberId },
                            { "billtype", singleOwnProductBill.BillType },
                            { "billcode", singleOwnProductBill.BillCode },
                            { "billdate", singleOwnProductBill.BillDate },
                            { "wid", singleOwnProductBill.WID },
                            { "eid", singleOwnProductBill.EID },
                            { "did", singleOwnProductBill.DID },
                            { "operationtype", type },
                            { "operateeid", eid },
                            { "draft", singleOwnProductBill.Draft },
                            { "ip", commonDomainService.GetIP() }
                        });
                    }
                    // The commit runs only after every bill and log entry has succeeded.
                    db.Commit();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = billIds,
                        Message = "",
                        State = BillHandleState.Success,
                        MetaData = billCodeList
                    };
                }
                catch (BillHandleResultException e)
                {
                    // On a handled failure the result has an empty id list, the handled message
                    // and no MetaData, even for bills saved earlier in the loop.
                    db.Rollback();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = e.HandleResult.Message,
                        State = BillHandleState.Error
                    };
                }
                catch (Exception e)
                {
                    // Unlike Save, unexpected exceptions are not rethrown; their message becomes
                    // an error result.
                    db.Rollback();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = e.Message,
                        State = BillHandleState.Error
                    };
                }
            }
        }

        /// <summary>
        /// 当直接使用Save方法时需调用该方法保存，将单据传入单据保存上下文DomainEntityContext
        /// </summary>
        /// <param name="doMainContext">单据保存上下文</param>
        private void SaveCore(DomainEntityContext<Bill_SelfMadeQCRejectBillEntity> doMainContext)
        {
            //单据基础功能类
            BaseUtil = new BaseDomainService(doMainContext.dbContext);
            //单据当前类型验证器
            SelfMadeQCRejectBillDomainValidator domainCurrentValidation = new SelfMadeQCRejectBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);
            // Validation runs before any write, so a rejected bill leaves nothing behind.
            domainCurrentValidation.ProcessValidation(true, false);
            //单据主表数据 Bill_SelfMadeQCRejectBill
            BillIndexSave(doMainContext);
            //单据子表数据 Bill_SelfMadeQCRejectBillDetail
            BillDetailDTSave(doMainContext);
            //附件管理
            BaseUtil.SaveAnnex(doMainContext.Entity.BillType, doMainContext.Entity.FileIDList, doMainContext.Entity.BillNumberId);
            //编号种子更新
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The code seed is advanced only when the BillCodeCreateTime setting is exactly
                // "0".
                BaseUtil.SaveSeed(doMainContext.Entity.BillNumberId, doMainContext.Entity.BillDate, doMainContext.Entity.BillType, doMainContext.Entity.BillCode);
            }
            //回写单据信息
            WriteBackData(doMainContext);
        }

        /// <summary>
        /// 单据主表数据 Bill_SelfMadeQCRejectBill
        /// </summary>
        /// <param name="doMainContext">单据保存上下文</param>
        private void BillIndexSave(DomainEntityContext<Bill_SelfMadeQCRejectBillEntity> doMainContext)
        {
            #region 公共信息整理
            // This local is the same object as doMainContext.Entity, so changes made to it are
            // visible to later steps.
            Bill_SelfMadeQCRejectBillEntity Bill_SelfMadeQCRejectBillEntity = doMainContext.Entity;
            //当插入单据的时候 单据为草稿单 当审核的时候再取消草稿
            Bill_SelfMadeQCRejectBillEntity.Draft = true;
            //添加内容
            Bill_SelfMadeQCRejectBillEntity.CreateDate = DateTime.Now;
            Bill_SelfMadeQCRejectBillEntity.BillTime = Bill_SelfMadeQCRejectBillEntity.BillDate.ToDayAppendNowTime();
            #endregion

            #region 根据业务信息保存/修改指定项
            // A BillNumberId of zero or below means a new bill, and the value returned by the
            // insert becomes its id.
            if (Bill_SelfMadeQCRejectBillEntity.BillNumberId <= 0)
            {
                //新增操作只增加一个单据到单据记录表
                doMainContext.Entity.BillNumberId =
                    doMainContext.dbContext
                    .Insertable(Bill_SelfMadeQCRejectBillEntity, doMainContext.dbContext.Transaction)
                    .Execute();
            }
            else
            {
                //修改操作按要的字段更新
                Bill_SelfMadeQCRejectBillEntity.Reviser = doMainContext.EID;
                // On update, only the listed columns reach the database. Draft, CreateDate,
                // BillTime and BillDate are set on the entity but are not written for an existing
                // bill.
                Bill_SelfMadeQCRejectBillEntity.LastUpdateTime = DateTime.Now;
                doMainContext.dbContext
                    .Updateable(Bill_SelfMadeQCRejectBillEntity, doMainContext.dbContext.Transaction)
                    .UpdateColumns(a => new { a.BillCode, a.EID, a.DID, a.Reviser, a.LastUpdateTime, a.Explain, a.Comment })
                    .WhereColumns(a => new { a.BillNumberId , a.BillType })
                    .Execute();
            }
            #endregion
        }

        /// <summary>
        /// 单据子表数据 Bill_SelfMadeQCRejectBillDetail
        /// </summary>
        /// <param name="doMainContext">单据保存上下文</param>
        private void BillDetailDTSave(DomainEntityContext<Bill_SelfMadeQCRejectBillEntity> doMainContext)
        {
            #region 根据业务信息保存/修改指定项
            // Details is dereferenced without a null check, so a bill with a null Details list
            // throws here.
            List<Bill_SelfMadeQCRejectBillDetailEntity> details = doMainContext.Entity.Details;
            //先设置好单据编码，添加时间亦设为当前时间等一些共用项
            details.ForEach(a =>
            {
                // Every row is stamped with the header's id and type, which are narrowed to int; a
                // header inserted moments ago gets its fresh id here.
                a.BillNumberID = (int)doMainContext.Entity.BillNumberId;
                a.BillType = (int)doMainContext.Entity.BillType;
            });

            // Removes stored detail rows of this bill whose ID is not in the incoming list. For
            // example, with stored rows 5, 6, 7 and incoming rows 5 and 0, rows 6 and 7 are
            // deleted, row 5 is updated and row 0 is inserted.
            List<int> ids = doMainContext.Entity.Details.Select(b => b.ID).ToList();
            doMainContext.dbContext.Deleteable<Bill_SelfMadeQCRejectBillDetailEntity>(doMainContext.dbContext.Transaction)
               .Where(a => a.BillNumberID == doMainContext.Entity.BillNumberId && a.BillType == ((int)doMainContext.Entity.BillType) && !ids.Contains(a.ID)).Execute();
            //修改更新
            if (details.Any(a => a.ID > 0))
            {
                // Existing detail rows change only their Remarks; quantities and source links on
                // those rows stay as first saved.
                List<Bill_SelfMadeQCRejectBillDetailEntity> modifys = details.Where(a => a.ID > 0).ToList();
                doMainContext.dbContext
                    .UpdateableRange(modifys, doMainContext.dbContext.Transaction)
                    .UpdateColumns(a => new { a.Remarks })
                    .WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID })
                    .Execute();
            }

            //新增操作：多个信息需要批量插入
            if (details.Any(a => a.ID <= 0))
            {
                // Rows with ID zero or below are inserted as new rows.
                List<Bill_SelfMadeQCRejectBillDetailEntity> newitems = details.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext
                    .InsertableRange(newitems, doMainContext.dbContext.Transaction)
                    .Execute();
            }
            #endregion
        }

        /// <summary>
        /// 回写单据信息  修改被引用次数
        /// </summary>
        /// <param name="doMainContext"></param>
        private void WriteBackData(DomainEntityContext<Bill_SelfMadeQCRejectBillEntity> doMainContext)
        {
            // Builds three update batches from the detail rows, writes them, then runs SQL that
            // sets completion flags based on the updated fail records.
            List<Bill_SelfMadeQCRejectBillEntity> rejects = new List<Bill_SelfMadeQCRejectBillEntity>();
            List<Bill_SelfMadeQCBillDetailEntity> details = new List<Bill_SelfMadeQCBillDetailEntity>();
            List<Bill_SelfMadeQCFailBillEntity> fails = new List<Bill_SelfMadeQCFailBillEntity>();

            // Groups by source bill and row, so several reject lines taken from one QC detail row
            // produce a single update for that row.
            foreach (var item in doMainContext.Entity.Details.GroupBy(s => new { s.FromBillNumberID, s.FromBillType, s.FromBillID }))
            {
                #region 质检单
                details.Add(new Bill_SelfMadeQCBillDetailEntity
                {
                    BillNumberId = item.Key.FromBillNumberID.ParseToInt(),
                    BillType = item.Key.FromBillType,
                    ID = item.Key.FromBillID.ParseToInt(),
                    IsRejectBillRefer = true
                });
                #endregion

                #region 记录原单
                // Adds one entry per distinct source bill number and type; the entity's id and
                // type hold the source bill's values, not this bill's.
                if (!rejects.Any(s => s.BillNumberId == item.Key.FromBillNumberID && (int)s.BillType == item.Key.FromBillType))
                    rejects.Add(new Bill_SelfMadeQCRejectBillEntity
                    {
                        BillNumberId = item.Key.FromBillNumberID,
                        BillType = (BillType)item.Key.FromBillType,
                        IsRejectBillRefer = true
                    });
                #endregion
            }

            #region 不合格单
            // Not grouped: each detail line yields its own fail record update, keyed by
            // FromFailBillID.
            foreach (var item in doMainContext.Entity.Details)
            {
                // ReachQty and ReachFloatQty are replaced with this line's quantities, not added
                // to existing ones.
                fails.Add(new Bill_SelfMadeQCFailBillEntity
                {
                    BillNumberId = item.FromBillNumberID.ParseToInt(),
                    BillType = item.FromBillType,
                    ID = item.FromFailBillID.ParseToInt(),
                    ReachQty = item.Qty,
                    ReachFloatQty = item.FloatQty,
                    IsBillRefer = true
                });
            }
            #endregion

            #region 回写被引用标识
            // Sets the reference flag only. Rows match on number and type alone, so every row
            // sharing that pair is flagged.
            doMainContext.dbContext.UpdateableRange(rejects, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new { a.IsRejectBillRefer })
                .WhereColumns(a => new { a.BillNumberId, a.BillType })
                .Execute();

            // Matching on BillNumberId, BillType and ID limits each flag to the exact source row.
            doMainContext.dbContext.UpdateableRange(details, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new { a.IsRejectBillRefer })
                .WhereColumns(a => new { a.BillNumberId, a.BillType, a.ID })
                .Execute();

            // This must run before the SQL below, because that SQL treats a fail record as still
            // open while its IsBillRefer is 0.
            doMainContext.dbContext.UpdateableRange(fails, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new { a.ReachQty, a.ReachFloatQty, a.IsBillRefer })
                .WhereColumns(a => new { a.BillNumberId, a.BillType, a.ID })
                .Execute();

            // The first statement marks each QC row linked to this reject bill as done once that
            // row has no fail record left with FailType 0 and IsBillRefer 0. The second statement
            // applies the same rule to the PQIndex header, but checks fail records across the
            // whole source bill rather than a single row. The id is passed as a parameter and both
            // statements run in the save transaction.
            doMainContext.dbContext.Execute(@"update b set IsRejectDone=1 from Bill_SelfMadeQCBill b 
INNER JOIN Bill_SelfMadeQCRejectBill br on br.FromBillNumberID = b.BillNumberId and br.FromBillType = b.BillType and br.FromBillID = b.ID
where br.BillNumberID = @BillNumberID and not exists(
    select 1 from Bill_SelfMadeQCFailBill r
    where r.BillNumberId = b.BillNumberId and r.BillType = b.BillType and r.Billid = b.ID and r.FailType = 0 and r.IsBillRefer = 0
);
update b set IsRejectDone=1 from Bill_SelfMadePQIndex b
INNER JOIN Bill_SelfMadeQCBill bc on bc.BillNumberId=b.BillNumberId and bc.BillType=b.BillType
INNER JOIN Bill_SelfMadeQCRejectBill br on br.FromBillNumberID=bc.BillNumberId and br.FromBillType=bc.BillType and br.FromBillID=bc.ID
where br.BillNumberID=@BillNumberID and not exists(
	select 1 from Bill_SelfMadeQCFailBill r
	where r.BillNumberId=b.BillNumberId and r.BillType=b.BillType and r.FailType=0 and r.IsBillRefer=0
);
", new { BillNumberID = doMainContext.Entity.BillNumberId }, doMainContext.dbContext.Transaction);

            #endregion
        }
    }
}
