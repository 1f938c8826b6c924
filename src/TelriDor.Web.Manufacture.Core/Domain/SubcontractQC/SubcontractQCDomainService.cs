/*
 * Saves subcontract QC bills (委外送检单) and withdraws their audit, passing the context's transaction
 * to each write. Save and GenerateSave both go through SaveCore, which validates the bill,
 * reverses references for an existing bill, writes the header row, and then syncs the detail rows,
 * the fail rows and the QC item rows by deleting, updating and inserting. It finishes by running
 * SQL that rolls quantities and completion flags up to related tables. ReverseAudit clears the
 * audit columns and runs the same rollup in deduction mode. Fail and item rows are linked to
 * details through RelativeRowID, so details must be saved and given their IDs before those child
 * rows are written.
 */
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.CommonModules.BillHelper;
using Galbenia.Dependency;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using JalviTec.ORM;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractQCItems;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQC
{
    /// <summary>
    /// 领域服务-委外送检单
    /// </summary>
    class SubcontractQCDomainService : BillBaseDominService, ISubcontractQCDomainService, ISaveBillDomainProvider<Bill_SubcontractQCBillEntityDto>, ITransientDependency
    {
        private readonly ICacheDefineManager defineManager;
        /// <summary>
        /// Passed to SubcontractQCDomainValidator on every SaveCore call.
        /// </summary>
        private readonly ITelriDorSession session;

        #region[CommonDomainService]
        /// <summary>
        /// 基础领域服务
        /// </summary>
        protected CommonDomainService commonDomainService { get; private set; }
        #endregion

        /// <summary>
        /// dog goes to the base class, which exposes it to SaveCore for the validator.
        /// CommonDomainService is created per instance here rather than injected, and GenerateSave
        /// uses it for user-defined copies and operation logs.
        /// </summary>
        public SubcontractQCDomainService(ICacheDefineManager defineManager, ITelriDorSession session,TelriDor.Web.Core.Dogs.IDogsAppService dog) : base(dog)
        {
            this.session = session;
            this.defineManager = defineManager;

            commonDomainService = new CommonDomainService();
        }



        #region[ 保存 ]
        /// <summary>
        /// 保存
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SubcontractQCBillEntityDto> context)
        {
            var dbContext = context.dbContext;
            var dto = context.Entity;
            // Both checks happen before any write, so a missing context or entity leaves the
            // database untouched.
            if (dbContext == null || dto == null)
            {
                throw new NullReferenceException("Save");
            }
            // For a new bill, SaveCore fills dto.BillNumberId, so the result below carries the id
            // that was just assigned.
            SaveCore(context);
            var msg = $"编号为：{dto.BillCode}的单据保存成功！";
            return new BillHandleResult()
            {
                BillNumberid = dto.BillNumberId,
                Type = MsgType.WithOk,
                Message = msg
            };
        }
        #endregion

        #region[ 审核与反审核 ]
        /// <summary>
        /// 审核与反审核
        /// </summary>
        public ResultOutput ReverseAudit(IDbContext dbContext, long billnumberid, Models.BillType billType, string billCode, int EID)
        {
            //审核单据
            var dto = new Bill_SubcontractQCBillEntityDto()
            {
                BillNumberId = billnumberid,
                BillType = BillTypeExtensions.ToInt(billType),
                IfAudit = 0,
                CheckTime = null,
                Reviser = EID.ParseToInt(), //委外送检单暂时没有审核人
                LastUpdateTime = DateTime.Now,
                Auditor = 0
            };

            // The context carries IfAudit = 0, so the success message below always takes the
            // withdrawal branch; the audit wording is reached only if IfAudit is changed before
            // the message is chosen.
            var context = new DomainEntityContext<Bill_SubcontractQCBillEntityDto>(dbContext, dto, EID);
            //更新待质检数量--送检右方
            WriteTaskQCQty(context, true);

            // WriteTaskQCQty has already run with isDeduction true, so only the deduction SQL from
            // BillDeleteService was executed. That branch never reads detail lists, which is why a
            // dto holding only keys and audit fields is enough. This update then writes just the
            // five listed audit columns, and their row count becomes ResultData.
            var count = dbContext.Updateable(dto, dbContext.Transaction)
                     .UpdateColumns(
                         a => new
                         {
                             a.IfAudit,
                             a.CheckTime,
                             a.Reviser,
                             a.LastUpdateTime,
                             a.Auditor,
                         }).Execute();
            var msg = "";
            if (dto.IfAudit == 1)
            {
                msg = $"编号为：{billCode}的单据审核成功！";
            }
            else
            {
                msg = $"编号为：{billCode}的单据反审核成功！";
            }

            // Code is "SUCCESS" whenever execution gets this far; failures surface only as
            // exceptions.
            return new ResultOutput
            {
                Code = "SUCCESS",
                Msg = string.Format(msg, billCode),
                ResultData = count
            };
        }
        #endregion

        #region[ SaveCore ]
        /// <summary>
        /// 保存核心
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SubcontractQCBillEntityDto> context)
        {
            #region[ 单据保存校验 ]
            // CheckBill's outcome is not inspected, so only an exception from it stops the save
            // before any write.
            var validator = new SubcontractQCDomainValidator(session, dog);
            validator.CheckBill(context);
            #endregion

            #region[ 核心保存逻辑 ]
            //插入前的处理
            Before_SaveCore(context);

            //单据主表保存
            BillIndexSave(context);

            //单据明细保存
            BillDetailDTSave(context);

            //保存后
            After_SaveCore(context);
            #endregion
        }
        /// <summary>
        /// 单据主表保存
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillIndexSave(DomainEntityContext<Bill_SubcontractQCBillEntityDto> doMainContext)
        {
            var dto = doMainContext.Entity;
            // Draft is forced true on every save and copied into each detail row in
            // BillDetailDTSave. It is not in the update column list, so only inserts write it.
            dto.Draft = true;//默认永远为草稿模式
            // CreateDate is set every time but is missing from the update column list, so an
            // existing bill keeps its original creation date.
            dto.CreateDate = DateTime.Now;
            dto.BillTime = dto.BillDate.ToDayAppendNowTime();
            // A BillNumberId of zero or less marks a new bill. The value returned by the insert's
            // Execute becomes the id that detail, fail and item rows then copy.
            if (dto.BillNumberId <= 0)
            {
                doMainContext.Entity.BillNumberId = doMainContext.dbContext.Insertable(dto, doMainContext.dbContext.Transaction)
                .Execute();
            }
            else
            {
                //修改动作
                dto.Reviser = doMainContext.EID;
                // Edits record the operator as Reviser. The update is keyed on BillNumberId plus
                // BillType, and only the listed columns change.
                dto.LastUpdateTime = DateTime.Now;
                doMainContext.dbContext.Updateable(dto, doMainContext.dbContext.Transaction)
                    .UpdateColumns(a => new
                    {
                        a.BillDate,
                        a.BillTime,
                        a.BillCode,
                        a.DealBID,
                        a.EID,
                        a.DID,
                        a.SID,
                        a.Reviser,
                        a.Explain,
                        a.Comment,
                        a.Auditor,
                        a.IfAudit,
                        a.CheckTime,
                        a.ImportType,
                        a.LastUpdateTime,
                        a.TotalQty,
                        a.QualifiedQty,
                        a.QualifiedFloatQty,
                        a.FailQty,
                        a.FailFloatQty
                    })
                    .WhereColumns(a => new { a.BillNumberId, a.BillType })
                    .Execute();
            }
        }
        /// <summary>
        /// 单据明细表保存
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillDetailDTSave(DomainEntityContext<Bill_SubcontractQCBillEntityDto> doMainContext)
        {
            var details = doMainContext.Entity.Details;
            // Every detail is stamped with the header keys and Draft; this must happen after
            // BillIndexSave so a new bill's id is available.
            details.ForEach(a =>
            {
                a.BillNumberId = doMainContext.Entity.BillNumberId;
                a.BillType = doMainContext.Entity.BillType;
                a.Draft = doMainContext.Entity.Draft;
            });

            // Stored rows of this bill whose ID is not in the incoming list are deleted. Example:
            // stored IDs 5, 6, 7 and incoming IDs 5, 7, 0 delete 6, update 5 and 7, and insert the
            // row with ID 0.
            var ids = doMainContext.Entity.Details.Select(b => b.ID).ToList();
            doMainContext.dbContext.Deleteable<Bill_SubcontractQCBillEntity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberId == doMainContext.Entity.BillNumberId && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID))
                .Execute();
            if (details.Any(a => a.ID > 0))
            {
                // Rows with a positive ID are updated in place, matched on bill keys plus ID, so a
                // row from another bill cannot be overwritten.
                var updateDetails = details.Where(a => a.ID > 0).ToList();

                //更新
                doMainContext.dbContext.UpdateableRange(updateDetails, doMainContext.dbContext.Transaction)
                    .UpdateColumns(a => new
                    {
                        a.Qty,
                        a.FloatUID,
                        a.FloatUnitRate,
                        a.FloatUnitMsg,
                        a.Remarks,
                        a.ShowOrder,
                        a.FloatQty,
                        a.Draft,
                        a.FromBillNumberID,
                        a.FromBillID,
                        a.FromBillType,
                        a.QualifiedQty,
                        a.ConcessionQty,
                        a.RejectQty,
                        a.TrashQty,
                        a.QualifiedFloatQty,
                        a.ConcessionFloatQty,
                        a.RejectFloatQty,
                        a.TrashFloatQty,
                        a.QCFloatUID,
                        a.QCFloatUnitRate,
                        a.QCFloatUnitMsg,
                        a.FailQty,
                        a.FailFloatQty,
                        a.PQType,
                        a.PQReachQty,
                        a.PQReachFloatQty,
                        a.PQReachFloatUnitRate
                    })
                    .WhereColumns(a => new { a.BillNumberId, a.BillType, a.ID })
                    .Execute();
            }

            //插入
            if (details.Any(a => a.ID <= 0))
            {
                var insertDetails = details.Where(a => a.ID <= 0).ToList();

                // The inserted IDs are not taken from this call; they are read back by ShowOrder
                // below.
                doMainContext.dbContext.InsertableRange(insertDetails, doMainContext.dbContext.Transaction)
                    .Execute();

                //获取插入的明细ID
                var inDB = doMainContext.dbContext.Queryable<Bill_SubcontractQCBillEntity>()
                    .Where(a => insertDetails.Select(b => b.ShowOrder).Contains(a.ShowOrder)
                        && a.BillNumberId == doMainContext.Entity.BillNumberId
                        && a.BillType == doMainContext.Entity.BillType)
                    .Select(a => new { a.ID, a.ShowOrder }).ToList();

                //将插入的数据的ID更新过去
                foreach (var item in insertDetails)
                {
                    // Writing the new IDs back into the detail objects is what lets the fail and
                    // item rows below point at them.
                    item.ID = inDB.SingleOrDefault(b => b.ShowOrder == item.ShowOrder).ID;
                }
            }

            // These run only after every detail has a real ID, because both copy item.ID into
            // their parent link.
            BillQCFailDetailDTSave(doMainContext);
            BillQCItemsDetailDTSave(doMainContext);
        }
        private void BillQCFailDetailDTSave(DomainEntityContext<Bill_SubcontractQCBillEntityDto> doMainContext)
        {
            // Each fail row takes its bill keys and Billid from the detail with the same
            // RelativeRowID. A fail row with no matching detail keeps whatever keys it arrived
            // with.
            doMainContext.Entity.Details.ForEach(item =>
            {
                doMainContext.Entity.QCFailDetails.Where(b => b.RelativeRowID == item.RelativeRowID).ToList().ForEach(a =>
                {
                    a.BillNumberId = item.BillNumberId;
                    a.BillType = item.BillType;
                    a.Billid = item.ID;
                });
            });

            var details = doMainContext.Entity.QCFailDetails;
            var ids = details.Select(b => b.ID).ToList();
            // This uses the same delete-missing, update-positive, insert-nonpositive sync as the
            // details, scoped to this bill's keys.
            doMainContext.dbContext.Deleteable<Bill_SubcontractQCFailBillEntity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberId == doMainContext.Entity.BillNumberId && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID))
                .Execute();
            if (details.Any(a => a.ID > 0))
            {
                // Billid is among the updated columns, so an existing fail row is moved under
                // whichever detail it now matches.
                var updateDetails = details.Where(a => a.ID > 0);

                //更新
                doMainContext.dbContext.UpdateableRange(updateDetails, doMainContext.dbContext.Transaction)
                    .UpdateColumns(a => new
                    {
                        a.Billid,
                        a.Qty,  
                        a.FloatUID ,
                        a.FloatUnitRate ,
                        a.FloatUnitMsg ,
                        a.FloatQty ,
                        a.FailType ,
                        a.Discount ,
                        a.FailResult ,
                        a.Remarks ,
                        a.ShowOrder ,
                    })
                    .WhereColumns(a => new { a.BillNumberId, a.BillType, a.ID })
                    .Execute();
            }

            //插入
            if (details.Any(a => a.ID <= 0))
            {
                var insertDetails = details.Where(a => a.ID <= 0).ToList();

                // Unlike details, inserted fail rows are not read back, so their IDs in memory
                // stay at zero or below after this save.
                doMainContext.dbContext.InsertableRange(insertDetails, doMainContext.dbContext.Transaction)
                    .Execute();
            }
        }
        private void BillQCItemsDetailDTSave(DomainEntityContext<Bill_SubcontractQCBillEntityDto> doMainContext)
        {
            doMainContext.Entity.Details.ForEach(item =>
            {
                // QC item rows are linked like fail rows, through RelativeRowID, with BillId set
                // to the matching detail's ID.
                doMainContext.Entity.QCItemsDetails.Where(b => b.RelativeRowID == item.RelativeRowID).ToList().ForEach(a =>
                {
                    a.BillNumberId = item.BillNumberId;
                    a.BillType = item.BillType;
                    a.BillId = item.ID;
                });
            });

            var details = doMainContext.Entity.QCItemsDetails;

            var ids = details.Select(b => b.ID).ToList();
            // Item rows of this bill that are absent from the incoming list are removed before
            // updates and inserts.
            doMainContext.dbContext.Deleteable<Bill_SubcontractQCItemsBillDetailEntity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberId == doMainContext.Entity.BillNumberId && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID))
                .Execute();

            if (details.Any(a => a.ID > 0))
            {
                var updateDetails = details.Where(a => a.ID > 0);

                //更新
                doMainContext.dbContext.UpdateableRange(updateDetails, doMainContext.dbContext.Transaction)
                    .UpdateColumns(a => new
                    {
                        a.BillId,
                        a.Qty,
                        a.FloatQty,
                        a.PQID,
                        a.DID,
                        a.EID,
                        a.FailResult,
                        a.QualifiedQty,
                        a.QualifiedFloatQty,
                        a.FailQty,
                        a.FailFloatQty,
                        a.FromBillNumberID,
                        a.FromBillID,
                        a.FromBillType,
                        a.Remarks,
                        a.ShowOrder,
                    })
                    .WhereColumns(a => new { a.BillNumberId, a.BillType, a.ID })
                    .Execute();
            }

            //插入
            if (details.Any(a => a.ID <= 0))
            {
                // WriteTaskQCQty later checks whether this list is non-empty to decide whether to
                // refresh IsExistsQCItems.
                var insertDetails = details.Where(a => a.ID <= 0).ToList();

                doMainContext.dbContext.InsertableRange(insertDetails, doMainContext.dbContext.Transaction)
                    .Execute();
            }
        }
        #endregion

        #region[ 生成单据批量保存 ]
        /// <summary>
        /// 生成单据批量保存
        /// </summary>
        public BillBatchHandleResult GenerateSave(List<Bill_SubcontractQCBillEntityDto> list, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type, IDbContext dbContext)
        {
            // An empty list passes this check and returns Success with empty id and code lists.
            if (list == null)
            {
                throw new NullReferenceException("list");
            }

            IList<long> billnumberIds = new List<long>();
            IList<string> billcodes = new List<string>();
            // Each bill goes through the full SaveCore path on the shared dbContext, one after
            // another, each with its own context carrying the same operator eid.
            foreach (var item in list)
            {
                //单据保存
                SaveCore(new DomainEntityContext<Bill_SubcontractQCBillEntityDto>(dbContext, item, eid));

                //批量保存自定义项
                commonDomainService.BatchGenerateCopyUserDefine(dbContext, new AutoGenBillUserDefineDto
                {
                    BillNumberID = item.BillNumberId,
                    BillType = item.BillType.ToBillType(),
                    FromBillnumberID = item.Details.FirstOrDefault().FromBillNumberID,
                    FromBillType = item.Details.FirstOrDefault().FromBillType.ToBillType(),
                    FromBillnumberIDs = item.Details.Select(a => a.FromBillNumberID).ToList(),
                    FromBillTypes = item.Details.Select(a => (int)a.FromBillType).ToList(),
                    FromBillIDs = item.Details.Select(a => a.FromBillID).ToList(),
                });

                // This is read after SaveCore, so newly inserted bills contribute their assigned
                // ids. The operation log that follows records the bill's fields, the operation
                // type, the operator and the client IP.
                billnumberIds.Add(item.BillNumberId);
                // Codes are wrapped in 【】 and returned as MetaData for display.
                billcodes.Add($"【{item.BillCode}】");

                //记录生成后的单据保存操作记录
                commonDomainService.RecordBillOperationLog(new Galbenia.Web.Script.HashObject()
                {
                    {"billnumberid",item.BillNumberId },
                    {"billtype",item.BillType },
                    {"billcode",item.BillCode },
                    {"billdate",item.BillDate },
                    {"dealbid",item.DealBID },
                    {"eid",item.EID },
                    {"did",item.DID },
                    {"operationtype",type},
                    {"operateeid",eid },
                    { "draft",item.Draft},
                    { "ip",commonDomainService.GetIP()}
                });
            }
            // Message is empty and State is Success whenever the loop finishes.
            return new BillBatchHandleResult()
            {
                BillNumberid = billnumberIds,
                Message = "",
                State = BillHandleState.Success,
                MetaData = billcodes
            };
        }
        #endregion


        #region[ 保存后 ]
        /// <summary>
        /// 保存前-我个人理解保存前只有修改动作才回缩
        /// </summary>
        private void Before_SaveCore(DomainEntityContext<Bill_SubcontractQCBillEntityDto> doMainContext)
        {
            // Only a bill that already exists has stored references to reverse; a new bill skips
            // this.
            if (doMainContext.Entity.BillNumberId > 0)
            {
                //逆推送检单
                BackQCBillRefer(doMainContext);
            }
        }
        /// <summary>
        /// 保存后
        /// </summary>
        private void After_SaveCore(DomainEntityContext<Bill_SubcontractQCBillEntityDto> doMainContext)
        {
            //更新待质检数量--送检右方
            WriteTaskQCQty(doMainContext);
        }
        /// <summary>
        /// 逆推送检单
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BackQCBillRefer(DomainEntityContext<Bill_SubcontractQCBillEntityDto> doMainContext)
        {
            // The SQL text comes from BillDeleteService and is run with this bill's BillNumberID
            // and BillType inside the context's transaction.
            StringBuilder sql = new BillDeleteService().GetSubcontractQCBILLBackQCBillRefer();
            doMainContext.dbContext.Execute(sql.ToString(), (new { BillNumberID = doMainContext.Entity.BillNumberId, BillType = doMainContext.Entity.BillType }), doMainContext.dbContext.Transaction);
        }
        /// <summary>
        /// 更新待质检数量
        /// </summary>
        private void WriteTaskQCQty(DomainEntityContext<Bill_SubcontractQCBillEntityDto> doMainContext, bool isDeduction = false)
        {
            // Every statement is appended to one batch and sent in a single Execute call at the
            // end.
            StringBuilder sql = new StringBuilder();

            // The flag updates run only in non-deduction mode, after a save. ReverseAudit passes
            // true and gets only the BillDeleteService text.
            if (isDeduction == false)
            {
                // IsDone is 1 when PQReachQty minus concession reach, reject and trash reach
                // (nulls as 0) is at most ReachQty and the concession and trash targets are met.
                // Example: 100-(5+3+0)=92, so ReachQty ≥ 92 with ConcessionQty ≤ 5 and TrashQty ≤
                // 0 gives 1. IsRejectDone starts at 1 for every row.
                sql.Append("update Bill_SubcontractQCBill set IsDone=case when PQReachQty-(ISNULL(ConcessionReachQty,0)+ISNULL(RejectQty,0)+ISNULL(TrashReachQty,0))<=ReachQty and ConcessionQty<=ISNULL(ConcessionReachQty,0) and TrashQty<=ISNULL(TrashReachQty,0) then 1 else 0 end,IsRejectDone=1 ");
                sql.Append("where BillnumberId=@billnumberid and Billtype=@billtype; ");
                sql.Append(Environment.NewLine);

                // This must follow the previous statement. A row that has FailType 0 fail rows
                // gets IsRejectDone 1 only when each of them has IsBillRefer=1 and ReachQty>0; a
                // row without such fail rows keeps the 1.
                sql.Append("update A set A.IsRejectDone=b.IsRejectDone ");
                sql.Append("from Bill_SubcontractQCBill A ");
                sql.Append("inner join (select BillNumberId,BillType,BillId,case when count(*) = sum(case when IsBillRefer=1 and ReachQty>0 then 1 else 0 end) then 1 else 0 end IsRejectDone from Bill_SubcontractQCFailBill where BillnumberId=@billnumberid and Billtype=@billtype and FailType=0 group by BillNumberId,BillType,BillId) ");
                sql.Append(" B on A.BillNumberId=B.BillNumberId and A.BillType=B.BillType and A.ID=B.BillId; ");
                sql.Append(Environment.NewLine);

                // Bill_SubcontractPQIndex rows sharing this bill's BillNumberID and BillType get
                // IsQCDone and IsRejectDone set to 1 only when every detail row carries that flag.
                // Example: three rows with two done gives 0.
                sql.Append("update A set A.IsQCDone=b.IsQCDone,A.IsRejectDone=b.IsRejectDone ");
                sql.Append("from Bill_SubcontractPQIndex A ");
                sql.Append("inner join (select BillNumberID,BillType,case when count(*) = sum(case when IsDone=1 then 1 else 0 end) then 1 else 0 end IsQCDone,case when count(*) = sum(case when IsRejectDone=1 then 1 else 0 end) then 1 else 0 end IsRejectDone from Bill_SubcontractQCBill where BillnumberId=@billnumberid and Billtype=@billtype  Group by BillNumberID,BillType) ");
                sql.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
                sql.Append(Environment.NewLine);

                // This runs only when the saved bill has QC item rows. It refreshes
                // receive-product rows whose source keys point at this bill and whose
                // IsExistsQCItems is still 0, using the database function.
                if (doMainContext.Entity.QCItemsDetails.Any())
                {
                    sql.Append("update A set A.IsExistsQCItems=dbo.f_IfExistsSubcontractQCItemsBill(a.billnumberid,a.billtype,a.id,a.FromBillNumberID,a.FromBillType,a.FromBillId) ");
                    sql.Append("from Bill_SubcontractReceiveBill_Product A ");
                    sql.Append("where a.FromBillNumberID=@billnumberid and a.FromBillType=@billtype and a.IsExistsQCItems=0; ");
                    sql.Append(Environment.NewLine);
                }
            }
            // The accumulated inspected, qualified and failed quantity update is appended in both
            // modes, with isDeduction choosing the direction.
            BillDeleteService billDeleteService = new BillDeleteService();
            //更新送检单累计检验数量、累计合格数量、累计不合格数量
            sql.Append(billDeleteService.GetSubcontractQCBILLWriteOrderQCQtyStr(isDeduction));
            // The batch runs in the context's transaction with the bill's keys as parameters; the
            // affected count is not used.
            var i = doMainContext.dbContext.Execute(sql.ToString(), (new { BillNumberID = doMainContext.Entity.BillNumberId, BillType = doMainContext.Entity.BillType }), doMainContext.dbContext.Transaction);
        }
        #endregion
    }
}
