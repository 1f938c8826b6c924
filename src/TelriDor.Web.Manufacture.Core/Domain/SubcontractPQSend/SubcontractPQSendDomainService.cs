/*
 * Saves subcontract material-issue bills, each a header row plus detail rows, and reverses their
 * audit. Save and GenerateSave both go through SaveCore, which validates, reverses the bill's
 * stored upstream references, writes the header, syncs the detail rows against what is stored,
 * then runs the quantity write-back script. GenerateSave creates its own context and puts a whole
 * list in one transaction. Save and ReverseAudit use whatever transaction the passed context
 * already holds. ReverseAudit runs the same write-back script in deduction mode and then clears
 * the audit columns.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Repository.Entitys;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Models;
using JalviTec.ORM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.BillPublicService;
using Galbenia.Dependency;
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractPQSend
{
    /// <summary>
    /// 加工-委外领料单：具体单据操作服务
    /// </summary>
    class SubcontractPQSendDomainService : BillBaseDominService, ISubcontractPQSendDomainService, ISaveBillDomainProvider<Bill_SubcontractPQSendBillEntityDto>, ITransientDependency
    {
        private readonly ICacheDefineManager defineManager;
        private readonly ITelriDorSession session;
        /// <summary>
        /// Used only by GenerateSave, which creates and disposes its own context; Save and
        /// ReverseAudit take their context from the caller.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        protected BaseDomainService BaseUtil { get; set; }
        protected Bill_SubcontractPQSendBillEntityDto PQSendBillEntity { get; set; }
        protected CommonDomainService commonDomainService { get; }
        public SubcontractPQSendDomainService(ICacheDefineManager defineManager, ITelriDorSession session,
        IDbContextFactory dbContextFacotry, IDogsAppService dog)
            : base(dog)
        {
            this.session = session;
            this.defineManager = defineManager;
            DbContextFacotry = dbContextFacotry;
            // A separate CommonDomainService per service instance, which GenerateSave uses to copy
            // user-defined fields, record operation logs and read the client IP.
            commonDomainService = new CommonDomainService();
        }

        #region 添加/修改

        /// <summary>
        /// The caller owns the transaction on context.dbContext: nothing here begins, commits or
        /// rolls it back. Validation failures from SaveCore propagate as exceptions, so a result is
        /// returned only on success, and it carries the BillNumberId that a new bill receives
        /// during the header insert.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SubcontractPQSendBillEntityDto> context)
        {
            var dbcontext = context.dbContext;
            var doMainEntity = context.Entity;
            if (dbcontext == null || doMainEntity == null)
            {
                throw new NullReferenceException("Save");
            }
            SaveCore(context);
            var msg = string.Format("编号为：{0}的单据保存成功！", doMainEntity.BillCode);
            return new BillHandleResult
            {
                BillNumberid = doMainEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = msg
            };
        }
        #endregion


        #region OA调用
        /// <summary>
        /// 反审核工具调用
        /// </summary>
        public ResultOutput ReverseAudit(IDbContext dbContext, long billnumberid, BillType billType, string billCode, int EID)
        {
            //执行审核/反审核操作
            var dto = new Bill_SubcontractPQSendBillEntityDto
            {
                BillNumberId = billnumberid,
                BillType = billType.ToInt(),
                //恢复未审
                IfAudit = 0,
                CheckTime = null,
                //修改人
                Reviser = EID.ParseToInt(),
                LastUpdateTime = DateTime.Now,
                //审核人
                Auditor = 0
            };
            // The context carries only the keys and audit fields of dto and no details; the
            // write-back script is given only BillNumberID and BillType, so that is enough for it.
            var batchContext = new DomainEntityContext<Bill_SubcontractPQSendBillEntityDto>(dbContext, dto, EID);
            // Passes isDeduction true, the opposite of the post-save call, and runs before the
            // audit columns are cleared within the same transaction.
            WriteOrderPQQty(batchContext, true);
            // Only the five listed audit columns are written; every other stored column of the
            // bill keeps its value.
            var result = dbContext.Updateable(dto, dbContext.Transaction)
                   .UpdateColumns(a => new
                   {
                       IfAudit = a.IfAudit,
                       CheckTime = a.CheckTime,
                       Reviser = a.Reviser,
                       LastUpdateTime = a.LastUpdateTime,
                       Auditor = a.Auditor
                   }).Execute();
            // Since dto.IfAudit was set to 0 above, the reverse-audit message is the one that gets
            // produced.
            var msg = "";
            if (dto.IfAudit == 1)
            {
                msg = string.Format("编号为：{0}的单据审核成功！", billCode);
            }
            else
            {
                msg = string.Format("编号为：{0}的单据反审核成功！", billCode);
            }
            return new ResultOutput
            {
                Code = "SUCCESS",
                Msg = string.Format(msg, billCode),
                ResultData = result,
            };
        }
        #endregion

        #region 计算保存

        /// <summary>
        /// The order matters: validation throws before anything is written. Back-referencing needs
        /// the previously stored rows. The header must be written first so a new bill has a
        /// BillNumberId for its details. The write-back must see the details just saved.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SubcontractPQSendBillEntityDto> context)
        {
            var validator = new SubcontractPQSendDomainValidator(session, dog);
            validator.CheckBill(context);
            Before_SaveCore(context);
            BillIndexSave(context);
            BillDetailDTSave(context);
            After_SaveCore(context);
        }

        /// <summary>
        /// 单据主档保存
        /// </summary>
        private void BillIndexSave(DomainEntityContext<Bill_SubcontractPQSendBillEntityDto> doMainContext)
        {
            var indexEntity = doMainContext.Entity;
            // Every save stores the bill as a draft, and the details copy this flag in
            // BillDetailDTSave.
            indexEntity.Draft = true;
            indexEntity.CreateDate = DateTime.Now;
            // BillTime is derived from BillDate through ToDayAppendNowTime.
            indexEntity.BillTime = indexEntity.BillDate.ToDayAppendNowTime();
            // An id of zero or less marks a new bill. The value returned by Execute becomes
            // BillNumberId, which BillDetailDTSave then stamps onto every detail.
            if (indexEntity.BillNumberId <= 0)
            {
                doMainContext.Entity.BillNumberId = doMainContext.dbContext.Insertable(indexEntity, doMainContext.dbContext.Transaction).Execute();
            }
            else
            {
                // On the update path, CreateDate was set above but is not in the column list, so
                // the stored creation date is left unchanged. Rows are matched on BillNumberId
                // plus BillType.
                indexEntity.Reviser = doMainContext.EID;
                indexEntity.LastUpdateTime = DateTime.Now;
                doMainContext.dbContext.Updateable(indexEntity, doMainContext.dbContext.Transaction)
                    .UpdateColumns(a => new
                    {
                        BillDate = a.BillDate,
                        BillTime = a.BillTime,
                        BillCode = a.BillCode,
                        DealBID = a.DealBID,
                        EID = a.EID,
                        DID = a.DID,
                        SID = a.SID,
                        Reviser = a.Reviser,
                        Explain = a.Explain,
                        Comment = a.Comment,
                        Auditor = a.Auditor,
                        IfAudit = a.IfAudit,
                        CheckTime = a.CheckTime,
                        ImportType = a.ImportType,
                        LastUpdateTime = a.LastUpdateTime,
                        TotalQty = a.TotalQty,
                        Draft = a.Draft
                    }).WhereColumns(a => new { a.BillNumberId, a.BillType })
                    .Execute();
            }
        }

        /// <summary>
        /// 删除并更新或保存单据详情
        /// </summary>

        private void BillDetailDTSave(DomainEntityContext<Bill_SubcontractPQSendBillEntityDto> doMainContext)
        {
            // Syncs the stored details to the incoming list. For example, with stored IDs 5, 6 and
            // 7 and incoming IDs 5 and 0, rows 6 and 7 are deleted, row 5 is updated and the ID-0
            // detail is inserted.
            var details = doMainContext.Entity.Details;
            details.ForEach(a =>
            {
                // Header keys are copied onto each detail first, because details of a freshly
                // inserted bill cannot yet carry the BillNumberId it was just given.
                a.BillNumberId = doMainContext.Entity.BillNumberId;
                a.BillType = doMainContext.Entity.BillType;
                a.Draft = doMainContext.Entity.Draft;
            });
            // An empty detail list gives an empty ids list, so the delete then removes every
            // stored detail of this bill.
            var ids = details.Select(b => b.ID).ToList();
            doMainContext.dbContext.Deleteable<Bill_SubcontractPQSendBillEntity>(doMainContext.dbContext.Transaction)
            .Where(a => a.BillNumberId == doMainContext.Entity.BillNumberId && a.BillType == doMainContext.Entity.BillType
            && !ids.Contains(a.ID)).Execute();


            // Existing rows are matched on BillNumberId, BillType and ID, and only the listed
            // columns are rewritten.
            if (details.Any(a => a.ID > 0))
            {
                var updateItems = details.Where(a => a.ID > 0).ToList();
                doMainContext.dbContext.UpdateableRange(updateItems, doMainContext.dbContext.Transaction)
                .UpdateColumns(a => new
                {
                    Qty = a.Qty,
                    PID = a.PID,
                    GoodsNumber = a.GoodsNumber,
                    ValidDate = a.ValidDate,
                    ProduceDate = a.ProduceDate,
                    ItemID = a.ItemID,
                    PQRatio = a.PQRatio,
                    PQType = a.PQType,
                    FloatUID = a.FloatUID,
                    FloatUnitRate = a.FloatUnitRate,
                    FloatUnitMsg = a.FloatUnitMsg,
                    Remarks = a.Remarks,
                    ShowOrder = a.ShowOrder,
                    FloatQty = a.FloatQty,
                    FromBillNumberID = a.FromBillNumberID,
                    FromBillID = a.FromBillID,
                    FromBillType = a.FromBillType

                }).WhereColumns(a => new { a.BillNumberId, a.BillType, a.ID })
                .Execute();
            }
            // Details with ID zero or less are treated as new and inserted in one range call.
            if (details.Any(a => a.ID <= 0))
            {
                var insertItems = details.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext.InsertableRange(insertItems, doMainContext.dbContext.Transaction)
                    .Execute();
            }
        }
        /// <summary>
        /// 保存单据之前
        /// 返回上游引用
        /// </summary>
        private void Before_SaveCore(DomainEntityContext<Bill_SubcontractPQSendBillEntityDto> doMainContext)
        {
            // Only an already-saved bill can have stored references to undo. This runs before the
            // header and details are rewritten, so the script executes against the rows as
            // previously stored.
            if (doMainContext.Entity.BillNumberId > 0)
            {
                //返源
                BackPQSendBillRefer(doMainContext);
            }
        }
        private void BackPQSendBillRefer(DomainEntityContext<Bill_SubcontractPQSendBillEntityDto> doMainContext)
        {
            //获得返源语句
            var script = (new BillDeleteService()).GetSelfMadePQSENDBILLBackRefer(doMainContext.Entity.BillType.ToBillType());

            //返冲来源单据中的生产数量
            doMainContext.dbContext.Execute(script.ToString(), new
            {
                BillNumberID = doMainContext.Entity.BillNumberId,
                BillType = doMainContext.Entity.BillType,
                UPDIDS = string.Join(",", doMainContext.Entity.Details.Select(a => a.ID))
            }, doMainContext.dbContext.Transaction);
        }
        /// <summary>
        /// 保存单据之后
        /// </summary>
        private void After_SaveCore(DomainEntityContext<Bill_SubcontractPQSendBillEntityDto> doMainContext)
        {
            //回写生产订单
            WriteOrderPQQty(doMainContext, false);
        }

        /// <summary>
        /// 回写原始单据的PQQty数量
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <param name="isDeduction"></param>
        private void WriteOrderPQQty(DomainEntityContext<Bill_SubcontractPQSendBillEntityDto> doMainContext, bool isDeduction = false)
        {
            //获得较订语句
            var script = (new BillDeleteService()).GetSelfMadePQSENDBILLBackQty(
                doMainContext.Entity.BillType.ToBillType(),
                isDeduction, false);

            //返冲来源单据中的生产数量
            doMainContext.dbContext.Execute(script.ToString(), new
            {
                BillNumberID = doMainContext.Entity.BillNumberId,
                BillType = doMainContext.Entity.BillType,
            }, doMainContext.dbContext.Transaction);
        }
        #endregion

        /// <summary>
        /// All bills in the list share one context and one transaction. The result reports either
        /// every bill as saved or none of them.
        /// </summary>
        public BillBatchHandleResult GenerateSave(IList<Bill_SubcontractPQSendBillEntityDto> list, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type)
        {
            if (list == null)
            {
                throw new NullReferenceException("list");
            }

            IList<long> newbillnumberids = new List<long>();
            IList<string> listbillcodes = new List<string>();
            using (var dbContext = DbContextFacotry.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    foreach (var m in list)
                    {
                        // PQSendBillEntity is overwritten with each bill in turn, so after the
                        // loop it holds the last bill processed.
                        this.PQSendBillEntity = m;
                        this.SaveCore(new DomainEntityContext<Bill_SubcontractPQSendBillEntityDto>(dbContext, m, eid));
                        // This runs after SaveCore, so m.BillNumberId is the id just assigned. The
                        // first detail supplies the single-source fields, and the lists carry
                        // every detail's source for bills drawn from several sources.
                        this.commonDomainService.BatchGenerateCopyUserDefine(dbContext, new AutoGenBillUserDefineDto
                        {
                            BillNumberID = m.BillNumberId,
                            BillType = m.BillType.ToBillType(),
                            //可能会存在多源
                            FromBillnumberID = m.Details.FirstOrDefault().FromBillNumberID,
                            FromBillType = m.Details.FirstOrDefault().FromBillType.ToBillType(),
                            FromBillnumberIDs = m.Details.Select(a => a.FromBillNumberID).ToList(),
                            FromBillTypes = m.Details.Select(a => a.FromBillType).ToList(),
                            FromBillIDs = m.Details.Select(a => a.FromBillID).ToList(),

                        }, false, true);

                        newbillnumberids.Add(m.BillNumberId);
                        // Each code is wrapped in 【】 and returned as MetaData in the same order as
                        // the ids.
                        listbillcodes.Add(string.Format("【{0}】", m.BillCode));
                        commonDomainService.RecordBillOperationLog(
                                 new HashObject
                                 {
                                     { "billnumberid", m.BillNumberId },
                                     { "billtype", m.BillType },
                                     { "billcode", m.BillCode },
                                     { "billdate", m.BillDate },
                                     { "dealbid", m.DealBID },
                                     { "eid", m.EID },
                                     { "did", m.DID },
                                     { "operationtype", type },
                                     { "operateeid", eid },
                                     { "draft", m.Draft },
                                     { "ip", this.commonDomainService.GetIP() }
                                 });
                    }
                    // The transaction is committed once, after the whole list. An empty list
                    // commits nothing and still reports success with empty lists.
                    dbContext.Commit();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = newbillnumberids,
                        Message = "",
                        State = TelriDor.Web.Core.Billings.BillHandleState.Success,
                        MetaData = listbillcodes
                    };
                }
                catch (BillHandleResultException ex)
                {
                    // A failure on any bill rolls back every bill saved earlier in the loop, so
                    // the result carries no ids. Validation failures arrive as
                    // BillHandleResultException and supply their own HandleResult message.
                    dbContext.Rollback();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = ex.HandleResult.Message,
                        State = TelriDor.Web.Core.Billings.BillHandleState.Error
                    };
                }
                catch (Exception ex)
                {
                    // Any other exception gets the same rollback, reporting the exception's own
                    // message instead.
                    dbContext.Rollback();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = ex.Message,
                        State = TelriDor.Web.Core.Billings.BillHandleState.Error
                    };
                }
            }
        }

    }
}
