/*
 * Saves subcontract QC reject bills, either one at a time inside a context and transaction that
 * the caller supplies, or as a batch in a single transaction that the class opens itself. Each
 * save goes through SaveCore in a fixed order: it validates the bill, writes the header, syncs the
 * detail rows, saves attachments and may record a code seed. It then writes back reference flags
 * and reached quantities to the source QC and QC-fail records, and marks them reject-done with raw
 * SQL. BaseUtil and buyQCRejectBillEntity are instance state that each save overwrites. On any
 * failure the transaction is rolled back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQCReject
{
    /// <summary>
    /// 质检不合格数据结果登记单据领域对象
    /// </summary>
    public class SubcontractQCRejectBillDomainService : BillBaseDominService, ISubcontractQCRejectBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Only GenerateSave uses this to open its own connection; Save works on the dbContext
        /// carried by its argument.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt on every SaveCore call around the current dbContext, so attachment and seed
        /// writes share that save's transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Set to each item in turn while GenerateSave loops, so it always holds the most recent
        /// bill of the batch.
        /// </summary>
        protected Bill_SubcontractQCRejectBillEntity buyQCRejectBillEntity { get; set; }

        /// <summary>
        /// 常用领域对象操作类
        /// </summary>
        protected CommonDomainService commonDomainService { get; }
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// The CommonDomainService created here is kept for the whole lifetime of the instance and
        /// is used for logging and IP lookup.
        /// </summary>
        public SubcontractQCRejectBillDomainService(IDbContextFactory dbContextFacotry, IDogsAppService dog) : base(dog)
        {
            DbContextFacotry = dbContextFacotry;
            commonDomainService = new CommonDomainService();
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        public BillHandleResult Save(DomainEntityContext<Bill_SubcontractQCRejectBillEntity> doMainContext)
        {
            // Save never begins or commits a transaction; the caller owns the dbContext and must
            // commit it after a successful result.
            try
            {
                SaveCore(doMainContext);
                return new BillHandleResult
                {
                    BillNumberid = doMainContext.Entity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                };
            }
            catch (BillHandleResultException e)
            {
                // A BillHandleResultException carries a ready-made result, so after the rollback
                // it is returned instead of thrown.
                doMainContext.dbContext.Rollback();
                return e.HandleResult;
            }
            catch
            {
                // Any other error is rolled back and rethrown with `throw;`, which keeps the
                // original stack trace.
                doMainContext.dbContext.Rollback();
                throw;
            }
        }


        /// <summary>
        /// eid 操作员ID
        /// </summary>
        public BillBatchHandleResult GenerateSave(IList<Bill_SubcontractQCRejectBillEntity> list, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type)
        {
            // An empty list does not hit this guard; it commits an empty transaction and returns
            // Success with empty id and code lists.
            if (list == null)
            {
                throw new NullReferenceException("list");
            }
            IList<long> bills = new List<long>();
            IList<string> billCodes = new List<string>();
            using (var db = DbContextFacotry.Create())
            {
                // One transaction spans the whole batch, so a failure in any item also undoes
                // every earlier item in the list.
                db.BeginTransaction();
                try
                {
                    foreach (var item in list)
                    {
                        this.buyQCRejectBillEntity = item;
                        SaveCore(new DomainEntityContext<Bill_SubcontractQCRejectBillEntity>(db, item, eid));
                        bills.Add(item.BillNumberId);
                        // Codes are wrapped in full-width brackets, so a bill code X is returned
                        // in MetaData as 【X】.
                        billCodes.Add(string.Format("【{0}】", item.BillCode));


                        //记录日志操作
                        commonDomainService.RecordBillOperationLog(new Galbenia.Web.Script.HashObject
                        {
                            {"billnumberid", item.BillNumberId},
                            {"billtype",item.BillType},
                            {"billcode",item.BillCode},
                            {"billdate",item.BillDate},
                            {"dealbid",item.DealBID},
                            {"eid",item.EID},
                            {"did",item.DID},
                            {"operationtype", type},
                            {"operateeid",eid},
                            {"draft",item.Draft },
                            {"ip",commonDomainService.GetIP() }
                        });
                    }
                    // The commit runs only after every item has been saved and logged.
                    db.Commit();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = bills,
                        Message = "",
                        State = BillHandleState.Success,
                        MetaData = billCodes,
                    };
                }
                catch (BillHandleResultException e)
                {
                    // Both failure paths return an Error result with an empty id list instead of
                    // throwing; they differ only in where the message comes from.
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
                    db.Rollback();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = e.Message,
                        State = BillHandleState.Error,
                    };
                }
            }
        }

        #region 保存单据的核心方法

        /// <summary>
        /// Validation comes before any write, so a rejected bill changes nothing. The header is
        /// saved before the details because a new bill gets its BillNumberId from the header
        /// insert. Write-back runs last, after the detail rows are final.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SubcontractQCRejectBillEntity> doMainContext)
        {

            BaseUtil = new BaseDomainService(doMainContext.dbContext);

            var buyQCRejectBillValidator = new SubcontractQCRejectBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);
            buyQCRejectBillValidator.ProcessValidation(true, false);

            BillIndexSave(doMainContext);
            BillDetailDTSave(doMainContext);

            //单据附件表
            BaseUtil.SaveAnnex(doMainContext.Entity.BillType, doMainContext.Entity.FileIDList,
                doMainContext.Entity.BillNumberId);

            //保存种子单据信息
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // A seed is recorded only when BillCodeCreateTime is the string "0"; any other
                // setting skips this step.
                BaseUtil.SaveSeed(doMainContext.Entity.BillNumberId, doMainContext.Entity.BillDate,
                    doMainContext.Entity.BillType, doMainContext.Entity.BillCode);
            }


            WriteBackData(doMainContext);
        }

        /// <summary>
        /// 保存单据表头信息
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillIndexSave(DomainEntityContext<Bill_SubcontractQCRejectBillEntity> doMainContext)
        {
            var EntityData = doMainContext.Entity;
            // Draft, CreateDate and BillTime only reach the database on insert, because the update
            // branch below writes a fixed column list that leaves them out.
            EntityData.Draft = true;
            EntityData.CreateDate = DateTime.Now;
            EntityData.BillTime = EntityData.BillDate.ToDayAppendNowTime();

            // A BillNumberId of zero or less marks a new bill. The insert returns the new id,
            // which is stored back on the entity for the detail save and the write-back.
            if (EntityData.BillNumberId <= 0)
            {

                doMainContext.Entity.BillNumberId = doMainContext.dbContext
                    .Insertable(EntityData, doMainContext.dbContext.Transaction).Execute();
            }
            else
            {
                // Only the columns listed below are changed on an existing bill, matched by
                // BillNumberId together with BillType; any other edited field is ignored.
                EntityData.Reviser = doMainContext.EID;
                EntityData.LastUpdateTime = DateTime.Now;
                doMainContext.dbContext.Updateable(EntityData, doMainContext.dbContext.Transaction)

                    .UpdateColumns(a =>
                        new
                        {
                            BillCode = a.BillCode,
                            EID = a.EID,
                            DID = a.DID,
                            Reviser = a.Reviser,
                            LastUpdateTime = a.LastUpdateTime,
                            Explain = a.Explain,
                            Comment = a.Comment
                        })
                    .WhereColumns(a => new { a.BillNumberId, a.BillType })
                    .Execute();
            }

        }

        /// <summary>
        /// 保存单据明细
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillDetailDTSave(DomainEntityContext<Bill_SubcontractQCRejectBillEntity> doMainContext)
        {
            // Details must not be null, because ForEach and Select are called on it directly.
            List<Bill_SubcontractQCRejectBillDetailEntity> CurrentDTs =
                doMainContext.Entity.Details;

            CurrentDTs.ForEach(a =>
            {
                // BillNumberId is a long but is narrowed to int here to fit the detail column.
                a.BillNumberID = (int)doMainContext.Entity.BillNumberId;
                a.BillType = (int)doMainContext.Entity.BillType;
            });
            // Stored rows of this bill whose ID is absent from the incoming list are deleted. For
            // example, stored 5, 6, 7 and incoming 5, 7, 0 delete 6, update 5 and 7, and insert 0.
            // The delete must run before the insert, or the newly inserted rows, whose IDs are not
            // in this list, would be deleted too.
            var ids = doMainContext.Entity.Details.Select(b => b.ID).ToList();
            doMainContext.dbContext
                .Deleteable<Bill_SubcontractQCRejectBillDetailEntity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberID == doMainContext.Entity.BillNumberId &&
                            a.BillType == (int)doMainContext.Entity.BillType && !ids.Contains(a.ID))
                .Execute();





            if (CurrentDTs.Any(a => a.ID > 0))
            {
                var needUpDate = CurrentDTs.Where(a => a.ID > 0).ToList();

                // Only Remarks is written for existing detail rows; changes to their other fields
                // are not saved.
                doMainContext.dbContext
                    .UpdateableRange(
                        needUpDate,
                        doMainContext.dbContext.Transaction)
                    .UpdateColumns(a => new
                    {
                        a.Remarks,
                    })
                    .WhereColumns(a => new
                    {
                        a.BillNumberID,
                        a.BillType,
                        a.ID,
                    })
                    .Execute();
            }

            if (CurrentDTs.Any(a => a.ID <= 0))
            {
                var needInsert = CurrentDTs.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext
                    .InsertableRange(needInsert, doMainContext.dbContext.Transaction)
                    .Execute();
            }
        }

        /// <summary>
        /// Marks the source QC records that this reject bill refers to and copies the detail
        /// quantities onto the QC-fail rows. Then the SQL flags whatever no longer has an open fail
        /// row as reject-done.
        /// </summary>
        private void WriteBackData(DomainEntityContext<Bill_SubcontractQCRejectBillEntity> doMainContext)
        {
            var beSetRecList = new List<Bill_SubcontractQCRejectBillEntity>();
            var qccdict = new List<Bill_SubcontractQCBillEntity>();
            var QcFaillist = new List<Bill_SubcontractQCFailBillEntity>();
            // Details are grouped by source bill number, type and row ID, so each source QC row is
            // updated only once even if several details point to it.
            foreach (var item in doMainContext.Entity.Details.GroupBy(s => new { s.FromBillNumberID, s.FromBillType, s.FromBillID }))
            {
                qccdict.Add(new Bill_SubcontractQCBillEntity()
                {
                    BillNumberId = item.Key.FromBillNumberID.ToString().ParseToInt(),
                    BillType = item.Key.FromBillType,
                    ID = item.Key.FromBillID.ToString().ParseToInt(),
                    IsRejectBillRefer = true,
                });

                // The per-header list is de-duplicated on bill number and type, so two QC rows of
                // one source bill produce a single header entry.
                if (!beSetRecList.Any(s => s.BillNumberId == item.Key.FromBillNumberID && (int)s.BillType == item.Key.FromBillType))
                {
                    beSetRecList.Add(new Bill_SubcontractQCRejectBillEntity
                    {
                        BillNumberId = (long)item.Key.FromBillNumberID,
                        BillType = (BillType)item.Key.FromBillType,
                        IsRejectBillRefer = true,
                    });
                }
            }

            // Unlike the lists above, this one is not grouped: each detail gives its own fail-row
            // entry. ReachQty and ReachFloatQty are set to that detail's quantities rather than
            // added to any value already stored.
            foreach (var data in doMainContext.Entity.Details)
            {
                QcFaillist.Add(new Bill_SubcontractQCFailBillEntity
                {
                    BillNumberId = data.FromBillNumberID.ToString().ParseToInt(),
                    BillType = data.FromBillType,
                    ID = data.FromFailBillID.ToString().ParseToInt(),
                    ReachQty = data.Qty,
                    ReachFloatQty = data.FloatQty,
                    IsBillRefer = true,
                });
            }

            doMainContext.dbContext.UpdateableRange(beSetRecList, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new
                {
                    a.IsRejectBillRefer,
                })
                .WhereColumns(a => new { a.BillNumberId, a.BillType })
                .Execute();

            doMainContext.dbContext.UpdateableRange(qccdict, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new
                {
                    a.IsRejectBillRefer,
                })
                .WhereColumns(a => new { a.BillNumberId, a.BillType, a.ID })
                .Execute();

            doMainContext.dbContext.UpdateableRange(QcFaillist, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new
                {
                    a.ReachQty,
                    a.ReachFloatQty,
                    a.IsBillRefer,
                })
                .WhereColumns(a => new { a.BillNumberId, a.BillType, a.ID })
                .Execute();

            // This runs after the fail rows have IsBillRefer set, so they no longer count as open.
            // The first statement marks each linked QC row done when it has no fail row with
            // FailType 0 and IsBillRefer 0. The second marks the PQ index header done only when no
            // such open fail row remains anywhere in that source bill, so one open row on any QC
            // line keeps the header undone.
            doMainContext.dbContext.Execute(@"update b set IsRejectDone=1 from Bill_SubcontractQCBill b 
INNER JOIN Bill_SubcontractQCRejectBill br on br.FromBillNumberID = b.BillNumberId and br.FromBillType = b.BillType and br.FromBillID = b.ID
where br.BillNumberID = @BillNumberID and not exists(
    select 1 from Bill_SubcontractQCFailBill r
    where r.BillNumberId = b.BillNumberId and r.BillType = b.BillType and r.Billid = b.ID and r.FailType = 0 and r.IsBillRefer = 0
);
update b set IsRejectDone=1 from Bill_SubcontractPQIndex b
INNER JOIN Bill_SubcontractQCBill bc on bc.BillNumberId=b.BillNumberId and bc.BillType=b.BillType
INNER JOIN Bill_SubcontractQCRejectBill br on br.FromBillNumberID=bc.BillNumberId and br.FromBillType=bc.BillType and br.FromBillID=bc.ID
where br.BillNumberID=@BillNumberID and not exists(
	select 1 from Bill_SubcontractQCFailBill r
	where r.BillNumberId=b.BillNumberId and r.BillType=b.BillType and r.FailType=0 and r.IsBillRefer=0
);
", new
            {
                BillNumberID = doMainContext.Entity.BillNumberId,
            }, doMainContext.dbContext.Transaction);
        }

        #endregion
    }
}
