/*
 * Validates and saves `Bill_SelfMadePQSendBillEntity` bills (a header plus detail rows), and also
 * supports reverse audit and batch generation. `Save` and `GenerateSave` both go through
 * `SaveCore`, which runs these steps in order: validate the bill, run a back-reference SQL for
 * bills already stored, write the header, rewrite the detail rows, then run a quantity SQL. The
 * header must be written before the details, because a new header gets its `BillNumberId` from the
 * insert and every detail row is stamped with it. `ReverseAudit` runs the same quantity SQL in
 * deduction mode and then clears the audit columns. `Save` and `ReverseAudit` work inside the
 * caller's transaction, while `GenerateSave` creates and owns one transaction for the whole batch.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadePQSend
{
    /// <summary>
    /// 自制品发料单
    /// </summary>
    internal class SelfMadePQSendDomainService : BillBaseDominService, ISelfMadePQSendDomainService, ISaveBillDomainProvider<Bill_SelfMadePQSendBillEntity>, ITransientDependency
    {
        private readonly ICacheDefineManager defineManager;
        private readonly ITelriDorSession session;

        /// <summary>
        /// Used only by `GenerateSave`, which creates its own context; the other paths work on the
        /// context the caller passes in.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// BaseUtil
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        protected Bill_SelfMadePQSendBillEntity PQSendBillEntity { get; set; }

        /// <summary>
        /// Created in the constructor rather than injected; `GenerateSave` uses it to copy
        /// user-defined fields from source bills, read the client IP and write the operation log.
        /// </summary>
        protected CommonDomainService commonDomainService { get; }

        public SelfMadePQSendDomainService(ICacheDefineManager defineManager, ITelriDorSession session, IDbContextFactory dbContextFacotry, IDogsAppService dog)
            : base(dog)
        {
            this.session = session;
            this.defineManager = defineManager;
            this.DbContextFacotry = dbContextFacotry;
            commonDomainService = new CommonDomainService();
        }

        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadePQSendBillEntity> context)
        {
            var doMainContext = context.dbContext;
            var billEntity = context.Entity;
            // Every later step needs both the database context and the bill, so if either is
            // missing the save stops before anything is written.
            if (doMainContext == null || billEntity == null)
            {
#pragma warning disable S112 // General exceptions should never be thrown
                throw new NullReferenceException(nameof(Save));
#pragma warning restore S112 // General exceptions should never be thrown
            }
            SaveCore(context);
            // `BillNumberId` is read after `SaveCore`, so a new bill reports the id produced by
            // its insert.
            var message = string.Format("编号为：{0}的单据保存成功！", billEntity.BillCode);
            return new BillHandleResult
            {
                BillNumberid = billEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = message
            };
        }

        /// <summary>
        /// Works on an entity that carries only the key and the audit fields, so no header or
        /// detail rows are loaded; `EID` serves as both the reviser and the context user.
        /// </summary>
        public ResultOutput ReverseAudit(IDbContext dbContext, long billnumberid, TelriDor.Web.Models.BillType billType,
            string billCode, int EID)
        {
            var billEntitiy = new Bill_SelfMadePQSendBillEntity
            {
                BillNumberId = billnumberid,
                BillType = billType.ToInt(),
                IfAudit = 0,
                CheckTime = null,
                Reviser = EID.ParseToInt(),
                LastUpdateTime = DateTime.Now,
                Auditor = 0
            };


            var doMainContext = new DomainEntityContext<Bill_SelfMadePQSendBillEntity>(dbContext, billEntitiy, EID);
            // Runs the quantity SQL with `isDeduction` true, before the audit columns change and
            // inside the same transaction as the update below.
            WriteOrderPQQty(doMainContext, true);

            // Only the five audit columns are written; the affected row count is returned as
            // `ResultData`.
            var count = dbContext.Updateable(billEntitiy, dbContext.Transaction)
               .UpdateColumns(a => new
               {
                   a.IfAudit,
                   a.CheckTime,
                   a.Reviser,
                   a.LastUpdateTime,
                   a.Auditor
               }).Execute();
            string message = "";
            // `IfAudit` was set to 0 when the entity was built, so this method returns the
            // reverse-audit success message.
            if (billEntitiy.IfAudit == 1)
            {
                message = $"编号为：{billCode}的单据审核成功！";
            }
            else
            {
                message = $"编号为：{billCode}的单据反审核成功！";
            }
            return new ResultOutput
            {
                Code = "SUCCESS",
                Msg = string.Format(message, billCode),
                ResultData = count
            };
        }

        /// <summary>
        /// The order matters: validation can throw before any write, the back-reference step must
        /// run before the rows are rewritten, and the header insert supplies the `BillNumberId`
        /// that the detail rows and the final quantity SQL use.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SelfMadePQSendBillEntity> context)
        {
            // A new validator is built for each save; it throws `BillHandleResultException` on the
            // first failed check, and `GenerateSave` turns that into an error result.
            var validator = new SelfMadePQSendDomainValidator(session, dog);
            validator.CheckBill(context);

            //前置处理
            Before_SaveCore(context);

            //基表保存
            BillIndexSave(context);

            //子项保存
            BillDetailDTSave(context);

            //后置处理
            After_SaveCore(context);
        }

        private void BillIndexSave(DomainEntityContext<Bill_SelfMadePQSendBillEntity> doMainContext)
        {
            var billEntity = doMainContext.Entity;
            // Every save stores the bill as a draft, and the detail rows copy this flag.
            billEntity.Draft = true;
            billEntity.CreateDate = DateTime.Now;
            // `BillTime` keeps the bill's date with the current time of day appended.
            billEntity.BillTime = billEntity.BillDate.ToDayAppendNowTime();
            // A `BillNumberId` of zero or less means the bill has never been stored.
            if (billEntity.BillNumberId <= 0)
            {
                // The value returned by the insert becomes the bill's `BillNumberId`, which the
                // detail rows then take.
                doMainContext.Entity.BillNumberId = doMainContext.dbContext.Insertable(billEntity, doMainContext.dbContext.Transaction)
                   .Execute();
            }
            else
            {
                // `CreateDate` is set above but is not in the update column list, so an existing
                // bill keeps its stored creation date.
                billEntity.Reviser = doMainContext.EID;
                billEntity.LastUpdateTime = DateTime.Now;
                // The row is matched on `BillNumberId` and `BillType` together.
                doMainContext.dbContext.Updateable(billEntity, doMainContext.dbContext.Transaction)
                                   .UpdateColumns(a => new
                                   {
                                       a.BillDate,
                                       a.BillTime,
                                       a.BillCode,
                                       a.WID,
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
                                       a.Draft
                                   })
                                   .WhereColumns(a => new { a.BillNumberId, a.BillType })
                                   .Execute();
            }
        }

        private void BillDetailDTSave(DomainEntityContext<Bill_SelfMadePQSendBillEntity> doMainContext)
        {
            var detailEntitys = doMainContext.Entity.Details;
            // Each row is tied to the header here, so the header must already be saved.
            detailEntitys.ForEach(a =>
            {
                a.BillNumberId = doMainContext.Entity.BillNumberId;
                a.BillType = doMainContext.Entity.BillType;
                a.Draft = doMainContext.Entity.Draft;
            });
            var ids = detailEntitys.Select(b => { return b.ID; }).ToList();
            // Stored rows of this bill whose ID is not in the incoming list are deleted first. For
            // example, with stored rows 5, 6 and 7 and incoming rows 5, 7 and a new row with ID 0,
            // row 6 is deleted, rows 5 and 7 are updated and the new row is inserted.
            doMainContext.dbContext.Deleteable<Bill_SelfMadePQSendBillDetailEntity>(doMainContext.dbContext.Transaction)
               .Where(a => a.BillNumberId == doMainContext.Entity.BillNumberId && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();
            // Rows with a positive ID already exist and are updated, matched on `BillNumberId`,
            // `BillType` and ID.
            if (detailEntitys.Any(a => a.ID > 0))
            {
                var updatelist = detailEntitys.Where(a => a.ID > 0).ToList();
                doMainContext.dbContext.UpdateableRange(updatelist, doMainContext.dbContext.Transaction)
                                 .UpdateColumns(a => new
                                 {
                                     a.Qty,
                                     a.PID,
                                     a.GoodsNumber,
                                     a.ValidDate,
                                     a.ProduceDate,
                                     a.ItemID,
                                     a.PQRatio,
                                     a.PQType,
                                     a.FloatUID,
                                     a.FloatUnitRate,
                                     a.FloatUnitMsg,
                                     a.Remarks,
                                     a.ShowOrder,
                                     a.FloatQty,
                                     a.FromBillNumberID,
                                     a.FromBillID,
                                     a.FromBillType
                                 })
                                  .WhereColumns(a => new { a.BillNumberId, a.BillType, a.ID })
                                  .Execute();
            }

            // Rows with an ID of zero or less are new and are inserted in a single range call.
            if (detailEntitys.Any(a => a.ID <= 0))
            {
                var insertdetails = detailEntitys.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext.InsertableRange(insertdetails, doMainContext.dbContext.Transaction)
                                 .Execute();
            }
        }

        private void Before_SaveCore(DomainEntityContext<Bill_SelfMadePQSendBillEntity> doMainContext)
        {
            // A new bill has nothing stored yet, so the back-reference SQL runs only for bills
            // that already have an id.
            if (doMainContext.Entity.BillNumberId > 0)
            {
                BackPQSendBillRefer(doMainContext);
            }
        }

        private void BackPQSendBillRefer(DomainEntityContext<Bill_SelfMadePQSendBillEntity> doMainContext)
        {
            var selectsb = new BillDeleteService().GetSelfMadePQSENDBILLBackRefer(
                doMainContext.Entity.BillType.ToBillType());
            // Runs SQL built by `BillDeleteService` for this bill type, in the same transaction.
            // It passes the bill's id, its type as `SourceBillType`, and the detail IDs joined
            // with commas (rows 5, 7 and a new row give "5,7,0").
            doMainContext.dbContext.Execute(selectsb.ToString(),
                new
                {
                    BillNumberId = doMainContext.Entity.BillNumberId,
                    SourceBillType = doMainContext.Entity.BillType,
                    DetailID = string.Join(",", doMainContext.Entity.Details.Select(a => a.ID))
                }, doMainContext.dbContext.Transaction);
        }

        /// <summary>
        /// 保存后事件
        /// </summary>
        /// <param name="doMainContext"></param>
        private void After_SaveCore(DomainEntityContext<Bill_SelfMadePQSendBillEntity> doMainContext)
        {
            WriteOrderPQQty(doMainContext);
        }

        /// <summary>
        /// Runs the quantity SQL built by `BillDeleteService` for this bill type. `Save` reaches it
        /// with `isDeduction` false after the rows are written, and `ReverseAudit` with true. The
        /// third builder argument is always false here.
        /// </summary>
        private void WriteOrderPQQty(DomainEntityContext<Bill_SelfMadePQSendBillEntity> doMainContext, bool isDeduction = false)
        {
            var deleteGiveBackSQL = new BillDeleteService()
                .GetSelfMadePQSENDBILLBackQty(doMainContext.Entity.BillType.ToBillType(), isDeduction, false);
            doMainContext.dbContext.Execute(deleteGiveBackSQL.ToString(), new
            {
                BillNumberID = doMainContext.Entity.BillNumberId,
                BillType = doMainContext.Entity.BillType
            }, doMainContext.dbContext.Transaction);
        }

        /// <summary>
        /// Saves every bill in the list inside one transaction. Either all of them are committed,
        /// or any exception rolls back the whole batch and the result carries no ids.
        /// </summary>
        public BillBatchHandleResult GenerateSave(IList<Bill_SelfMadePQSendBillEntity> list, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type)
        {
            if (list is null)
            {
#pragma warning disable S112 // General exceptions should never be thrown
                throw new NullReferenceException(nameof(list));
#pragma warning restore S112 // General exceptions should never be thrown
            }

            IList<long> result = new List<long>();
            IList<string> billCodes = new List<string>();
            // Unlike `Save`, this method creates, owns and disposes its own context.
            using (var dbcontext = DbContextFacotry.Create())
            {
                dbcontext.BeginTransaction();
                try
                {
                    foreach (var bill in list)
                    {
                        PQSendBillEntity = bill;
                        SaveCore(new DomainEntityContext<Bill_SelfMadePQSendBillEntity>(dbcontext, bill, eid));
                        // Copies user-defined fields from the source bills named in the detail
                        // rows; the first row supplies the single source id and type. A bill with
                        // no detail rows makes `FirstOrDefault` return null, and the resulting
                        // exception is caught below, which rolls back the batch.
                        commonDomainService.BatchGenerateCopyUserDefine(dbcontext, new AutoGenBillUserDefineDto()
                        {
                            BillNumberID = bill.BillNumberId,
                            BillType = bill.BillType.ToBillType(),
                            FromBillnumberID = bill.Details.FirstOrDefault().FromBillNumberID,
                            FromBillType = bill.Details.FirstOrDefault().FromBillType.ToBillType(),
                            FromBillnumberIDs = bill.Details.Select(a => a.FromBillNumberID).ToList(),
                            FromBillTypes = bill.Details.Select(a => a.FromBillType).ToList(),
                            FromBillIDs = bill.Details.Select(a => a.FromBillID).ToList()
                        }, false, true);

                        // Ids and codes are collected in bill order, and each code is wrapped in
                        // 【】 for the result's `MetaData`.
                        result.Add(bill.BillNumberId);
                        billCodes.Add(string.Format("【{0}】", bill.BillCode));

                        // Writes one operation log entry per bill, holding both the bill's own
                        // `EID` and the operating `eid`.
                        var logParam = new HashObject
                        {
                            {"billnumberid",bill.BillNumberId},
                            {"billtype",bill.BillType },
                            {"billcode",bill.BillCode},
                            {"billdate",bill.BillDate},
                            {"wid",bill.WID},
                            {"eid",bill.EID},
                            {"did",bill.DID},
                            {"operationtype",type},
                            {"operateeid",eid},
                            {"draft",bill.Draft},
                            {"ip",commonDomainService.GetIP()},
                        };
                        commonDomainService.RecordBillOperationLog(logParam);
                    }
                    // The commit happens only after every bill has been saved and logged.
                    dbcontext.Commit();
                    return new BillBatchHandleResult()
                    {
                        BillNumberid = result,
                        Message = "",
                        State = BillHandleState.Success,
                        MetaData = billCodes
                    };
                }
                catch (BillHandleResultException ex)
                {
                    // A validation failure carries its own message in `HandleResult`, and that
                    // message is returned.
                    dbcontext.Rollback();
                    return new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = ex.HandleResult.Message,
                        State = BillHandleState.Error
                    };
                }
                catch (Exception ex)
                {
                    dbcontext.Rollback();
                    return new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = ex.Message,
                        State = BillHandleState.Error
                    };
                }
            }
        }
    }
}
