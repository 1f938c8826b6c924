/*
 * Saves a QC bill and its child rows inside the caller's database transaction, then recomputes
 * done and reference flags on related bills with raw SQL. Save and GenerateSave both go through
 * SaveCore, which runs in a fixed order: validate, undo earlier write-backs when the bill already
 * exists, write the header (which assigns BillNumberID), then write the detail rows. Detail rows
 * need that header id, and fail and inspection-item rows need the detail IDs. After that come the
 * write-back SQL, attachments, custom columns and, depending on configuration, the code seed.
 * ReverseAudit reuses WriteOrderQCQty in deduction mode before it clears the audit fields.
 */
using JalviTec.ORM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.CommonDomain;
using Galbenia.Web.Script;
using System.Text;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Domain
{
    public class BuyQCBillDomainService : BillBaseDominService, IBuyQCBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Factory kept from the constructor; nothing in this class reads it.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Recreated by every SaveCore call and bound to that call's dbContext, so attachment,
        /// custom-column and seed writes share the bill's transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Set only by GenerateSave to the entity currently being saved in its loop.
        /// </summary>
        protected BuyQCBillEntity BuyQCBillEntity { get; set; }

        /// <summary>
        /// One instance is created in the constructor and shared by every GenerateSave call on this
        /// service, for user-defined field copying and operation logging.
        /// </summary>
        protected CommonDomainService commonDomainService { get; }
        /// <summary>
        /// Defaults to the container's log instance, but it is public and settable.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public BuyQCBillDomainService(
            IDbContextFactory dbContextFacotry, IDogsAppService dog) : base(dog)
        {
            this.DbContextFacotry = dbContextFacotry;
            this.commonDomainService = new CommonDomainService();
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="doMainContext"></param>
        public BillHandleResult Save(DomainEntityContext<BuyQCBillEntity> doMainContext)
        {
            // A BillHandleResultException turns into the result it carries, and any other
            // exception is rethrown. In both cases the transaction is rolled back first, so
            // partial writes from SaveCore do not remain.
            try
            {
                // On success nothing is committed here; the returned result carries the id that
                // BillIndexSave assigned.
                SaveCore(doMainContext);
                return new BillHandleResult()
                {
                    BillNumberid = doMainContext.Entity.BillNumberID,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                };
            }
            catch (BillHandleResultException eb)
            {
                // Rolls back before returning the carried result, so a validation-style failure
                // leaves no half-saved header or detail rows.
                doMainContext.dbContext.Rollback();
                return eb.HandleResult;
            }
            catch
            {
                doMainContext.dbContext.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Assumes doMainContext.dbContext has an open transaction; every write below passes that
        /// transaction explicitly.
        /// </summary>
        private void SaveCore(DomainEntityContext<BuyQCBillEntity> doMainContext)
        {
            BaseUtil = new BaseDomainService(doMainContext.dbContext);
            // Validation runs before any write, so a validation failure happens before data
            // changes.
            BuyQCBillDomainValidator baseValidator = new BuyQCBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);
            baseValidator.ProcessValidation(true, false);

            //PC端修改和保持--恢复
            if (doMainContext.Entity.BillNumberID > 0)
            {
                //质检数据恢复
                BackQCBillRefer(doMainContext);
            }

            //保存索引数据
            BillIndexSave(doMainContext);
            //保存明细数据
            BillDetailDTSave(doMainContext);

            //更新引用以及相关单据完成情况
            WriteOrderQCQty(doMainContext);
            //保存附件数据
            BaseUtil.SaveAnnex(doMainContext.Entity.BillType, doMainContext.Entity.FileIDList, doMainContext.Entity.BillNumberID);
            //保存自定义项
            BaseUtil.CustomColumnsSave(doMainContext.Entity.BillNumberID, doMainContext.Entity.BillType.ToInt(), doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail);

            //自动保存种子(如果是在审核时生成种子则在审核时生成)
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // Runs only when UserConfigSetting.BillCodeCreateTime is "0"; with any other value
                // no seed is written during save.
                BaseUtil.SaveSeed(doMainContext.Entity.BillNumberID, doMainContext.Entity.BillDate,
                    doMainContext.Entity.BillType, doMainContext.Entity.BillCode);
            }
        }

        #region 解析生成多张单据
        /// <summary>
        /// Saves each entity in turn through SaveCore on the one dbContext given. Any rollback on
        /// failure is left to the caller, because this method does not catch anything.
        /// </summary>
        public BillBatchHandleResult GenerateSave(List<BuyQCBillEntity> list, int eid, BillOperationType type, IDbContext dbContext)
        {
            if (list == null)
            {
                throw new NullReferenceException("list");
            }
            IList<long> minBillNumberIds = new List<long>();
            IList<string> billCodes = new List<string>();
            foreach (var entity in list)
            {
                // Keeps the BuyQCBillEntity property pointing at the entity in progress; after the
                // loop it holds the last one.
                this.BuyQCBillEntity = entity;
                // A fresh context wraps the shared dbContext with the operator eid, so the Reviser
                // of an updated header is this eid.
                this.SaveCore(new DomainEntityContext<BuyQCBillEntity>(dbContext, entity, eid));
                //处理自定义项引用
                this.commonDomainService.BatchGenerateCopyUserDefine(dbContext, new AutoGenBillUserDefineDto
                {
                    BillNumberID = entity.BillNumberID,
                    BillType = entity.BillType,
                    FromBillnumberID = entity.Details.FirstOrDefault().FromBillNumberID,
                    FromBillType = entity.Details.FirstOrDefault().FromBillType,
                    FromBillIDs = entity.Details.Select(a => a.FromBillID).ToList(),
                    FromBillTypes = entity.Details.Select(a => a.FromBillType.ToInt()).ToList(),
                    FromBillnumberIDs = entity.Details.Select(a => a.FromBillNumberID).ToList(),
                }, false, false);
                //进行操作记录的写入

                minBillNumberIds.Add(entity.BillNumberID);
                // Codes are wrapped in 【】 before collection, e.g. code QC001 becomes 【QC001】 in
                // MetaData.
                billCodes.Add($"【{entity.BillCode}】");

                // The operation log entry is written after SaveCore, so billnumberid holds the id
                // assigned on insert.
                var commonDomainService = this.commonDomainService;
                commonDomainService.RecordBillOperationLog(new HashObject
                {
                    {"billnumberid",entity.BillNumberID},
                    {"billtype",entity.BillType},
                    {"billcode",entity.BillCode},
                    {"billdate",entity.BillDate},
                    {"dealbid",entity.DealBID},
                    {"eid",entity.EID},
                    {"did",entity.DID},
                    {"operationtype",type },
                    {"operateeid",eid },
                    {"draft", entity.Draft },
                    {"ip",commonDomainService.GetIP()}
                });
            }
            // The ids and codes stay in input order. State is Success with an empty message
            // whenever the loop finishes.
            var result = new BillBatchHandleResult()
            {
                BillNumberid = minBillNumberIds,
                Message = "",
                State = BillHandleState.Success,
                MetaData = billCodes,
            };

            return result;
        }
        #endregion

        #region 审核或反审核
        /// <summary>
        /// 审核或反审核
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="EID"></param>
        /// <returns></returns>
        public ResultOutput ReverseAudit(IDbContext dbContext, long billnumberid, BillType billType, string billCode, int EID)
        {
            // A bare entity that holds only the key and audit fields serves both as the header
            // update source and as the context for the write-back SQL.
            var result = new BuyQCBillEntity();
            result.BillNumberID = billnumberid;
            result.BillType = billType;
            result.IfAudit = 0;
            result.CheckTime = null;
            result.Reviser = EID.ParseToInt(0);
            result.LastUpdateTime = DateTime.Now;//最后更新时间
            result.Auditor = 0;
            result.Draft = true;
            var eid = EID;
            //临时处理(订单引用、PU引用、IU引用、配置订单引用、采购入库通知的更新回写质检次数、质检数量)
            DomainEntityContext<BuyQCBillEntity> domainEntityContext = new DomainEntityContext<BuyQCBillEntity>(dbContext, result, EID);
            // Runs the write-back in deduction mode before the header is updated. This mode skips
            // the IsDone/IsRejectDone/IsExistsQCItems statements and runs the BillDeleteService
            // fragment with true, plus the send-plan and order status updates.
            WriteOrderQCQty(domainEntityContext, true);
            //单据索引信息
            int index_amount = dbContext.Updateable(result, dbContext.Transaction)
                .UpdateColumns(a => new
                {
                    a.IfAudit,
                    a.CheckTime,
                    a.Reviser,
                    a.LastUpdateTime,
                    a.Auditor,
                    a.Draft
                }).Execute();//反审核
            //单据明细信息
            dbContext.Updateable<BuyQCBillDetailEntity>(dbContext.Transaction).SetColumns(a => a.Draft == true).Where(a => a.BillNumberID == billnumberid && a.BillType == billType).Execute();
            // The unnumbered statement above sets Draft true on every detail row of this bill and
            // type. IfAudit was set to 0 earlier, so the reverse-audit message is the one chosen.
            string msg = "";
            if (result.IfAudit == 1)
            {
                msg = string.Format("编号为：{0}的单据审核成功！", billCode);
            }
            else
            {
                msg = string.Format("编号为：{0}的单据反审核成功！", billCode);
            }
            // ResultData carries the value returned by the header update's Execute.
            var resultoutput = new ResultOutput()
            {
                Code = "SUCCESS",
                Msg = string.Format(msg, billCode),
                ResultData = index_amount,
            };
            return resultoutput;
        }
        #endregion

        #region 单据索引数据
        /// <summary>
        /// Draft is forced to true on every save. CreateDate is stamped here, but it is not in the
        /// update column list, so only an insert stores it.
        /// </summary>
        private void BillIndexSave(DomainEntityContext<BuyQCBillEntity> doMainContext)
        {
            var indexEntity = doMainContext.Entity;
            indexEntity.Draft = true;
            indexEntity.CreateDate = DateTime.Now;
            // BillTime is derived from BillDate by ToDayAppendNowTime.
            indexEntity.BillTime = indexEntity.BillDate.ToDayAppendNowTime();
            //先插入
            if (doMainContext.Entity.BillNumberID <= 0)
            {
                // The value returned by the insert becomes BillNumberID. Detail, fail and item
                // saves, attachments, custom columns and the write-back SQL all key on it
                // afterwards.
                doMainContext.Entity.BillNumberID = doMainContext.dbContext.Insertable(indexEntity, doMainContext.dbContext.Transaction).Execute();
            }
            else //后更新
            {
                // Reviser and LastUpdateTime are set only on update, to the context's EID and the
                // current time.
                indexEntity.Reviser = doMainContext.EID;
                indexEntity.LastUpdateTime = DateTime.Now;
                var updateSql = doMainContext.dbContext.Updateable(indexEntity, doMainContext.dbContext.Transaction)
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
                        //质检完成数量
                        a.TotalQty,
                        a.QualifiedQty,
                        a.QualifiedFloatQty,
                        a.FailQty,
                        a.FailFloatQty,
                    });
                // Draft is added to the update only when IsAllModify is false, and Draft was set
                // true at the top of this method.
                if (!indexEntity.IsAllModify)
                {
                    updateSql.UpdateColumns(a => new { a.Draft });
                }
                // The update is keyed on the pair BillNumberID and BillType, matching how every
                // other table in this class is filtered.
                updateSql.WhereColumns(a => new { a.BillNumberID, a.BillType })
                    .Execute();
            }
        }
        #endregion

        #region 单据明细数据
        /// <summary>
        /// Writes detail rows as a diff against the database. Rows stored for this bill whose ID is
        /// absent from the submitted list are deleted, rows with ID &gt; 0 are updated and rows
        /// with ID &lt;= 0 are inserted. For example, stored IDs 5, 6, 7 and submitted IDs 5, 7, 0
        /// delete 6, update 5 and 7, and insert one new row.
        /// </summary>
        private void BillDetailDTSave(DomainEntityContext<BuyQCBillEntity> doMainContext)
        {
            #region 质检明细数据
            var details = doMainContext.Entity.Details;
            details.ForEach(a =>
            {
                // Stamps the header's number, type and Draft onto each row. On a new bill this is
                // the id BillIndexSave just assigned.
                a.BillNumberID = doMainContext.Entity.BillNumberID;
                a.BillType = doMainContext.Entity.BillType;
                a.Draft = doMainContext.Entity.Draft;
            });
            //存储ids
            var ids = doMainContext.Entity.Details.Select(b => b.ID).ToList();
            //先删除后插入
            doMainContext.dbContext.Deleteable<BuyQCBillDetailEntity>(doMainContext.dbContext.Transaction).Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();
            // The delete, the unnumbered statement above, uses the ids captured before any insert,
            // so new rows (ID <= 0) never protect a stored row.
            if (details.Any(a => a.ID > 0))
            {
                var updateDetails = details.Where(a => a.ID > 0).ToList();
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
                        a.QualifiedFloatQty,
                        a.ConcessionFloatQty,
                        a.RejectFloatQty,
                        //质检
                        a.QCFloatUID,
                        a.QCFloatUnitRate,
                        a.QCFloatUnitMsg,
                        a.FailQty,
                        a.FailFloatQty,
                        a.OrderBillType,
                        a.OrderBillNumberID,
                        a.OrderBillID,
                        a.PQType,
                        a.PQReachQty,
                        a.PQReachFloatQty,
                        a.PQReachFloatUnitRate
                    })
                    .WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID })
                    .Execute();
            }
            if (details.Any(a => a.ID <= 0))
            {
                var insertDetails = details.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext.InsertableRange(insertDetails, doMainContext.dbContext.Transaction).Execute();
                // The insert does not give IDs back here, so they are re-read by ShowOrder within
                // this bill and type.
                var detailids = doMainContext.dbContext.Queryable<BuyQCBillDetailEntity>()
                    .Where(a => insertDetails.Select(b => b.ShowOrder).Contains(a.ShowOrder) && a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType)
                    .Select(a => new { a.ID, a.ShowOrder })
                    .ToList();
                foreach (var item in insertDetails)
                {
                    // Maps each inserted row to its new ID by ShowOrder. ShowOrder must be unique
                    // among the bill's detail rows: SingleOrDefault throws on two matches, and
                    // reading .ID throws when no row matches.
                    item.ID = detailids.SingleOrDefault(b => b.ShowOrder == item.ShowOrder).ID;
                }
            }
            #endregion  
            // Both child saves must run after the detail IDs are filled, because they copy detail
            // IDs into BillID.
            BillQCFailDetailDTSave(doMainContext);
            BillQCItemsDetailDTSave(doMainContext);
        }

        #region 保存不良明细数据
        /// <summary>
        /// Attaches fail rows to their detail row by RelativeRowID, then applies the same
        /// delete/update/insert diff as the detail save.
        /// </summary>
        private void BillQCFailDetailDTSave(DomainEntityContext<BuyQCBillEntity> doMainContext)
        {
            #region 质检明细数据
            var qcdetails = doMainContext.Entity.Details;
            foreach (var item in qcdetails)
            {
                // Copies the detail's number, type and ID into every fail row with the same
                // RelativeRowID. If two detail rows share a RelativeRowID, the later one's values
                // remain. Fail rows that match no detail keep the values they came with.
                doMainContext.Entity.QCFailDetails.Where(b => b.RelativeRowID == item.RelativeRowID).ToList().ForEach(a =>
                {
                    a.BillNumberID = item.BillNumberID;
                    a.BillType = item.BillType;
                    a.BillID = item.ID;
                });
            }
            var details = doMainContext.Entity.QCFailDetails;
            //存储ids
            var ids = details.Select(b => b.ID).ToList();
            //先删除后插入
            doMainContext.dbContext.Deleteable<BuyQCFailBillDetailEntity>(doMainContext.dbContext.Transaction).Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();
            // Existing fail rows are updated only in the listed columns, keyed on bill number,
            // type and ID.
            if (details.Any(a => a.ID > 0))
            {
                var updateDetails = details.Where(a => a.ID > 0);
                doMainContext.dbContext.UpdateableRange(updateDetails, doMainContext.dbContext.Transaction)
                    .UpdateColumns(a => new
                    {
                        //主子表关联ID
                        a.BillID,
                        //数量
                        a.Qty,
                        a.FloatUID,
                        a.FloatUnitRate,
                        a.FloatUnitMsg,
                        a.FloatQty,
                        //fail、discount、other
                        a.FailType,
                        a.Discount,
                        a.FailResult,
                        a.Remarks,
                        a.ShowOrder,
                    })
                    .WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID })
                    .Execute();
            }
            // New fail rows are inserted with the BillID copied above; their own IDs are not read
            // back.
            if (details.Any(a => a.ID <= 0))
            {
                var insertDetails = details.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext.InsertableRange(insertDetails, doMainContext.dbContext.Transaction).Execute();
            }
            #endregion
        }
        #endregion

        #region 保存检验项目明细
        /// <summary>
        /// Handles inspection-item rows the same way as fail rows: linked to details by
        /// RelativeRowID, then diffed by ID against the stored rows of this bill.
        /// </summary>
        private void BillQCItemsDetailDTSave(DomainEntityContext<BuyQCBillEntity> doMainContext)
        {
            #region 质检明细数据
            var qcdetails = doMainContext.Entity.Details;
            foreach (var item in qcdetails)
            {
                // Each item row takes BillNumberID, BillType and BillID from the detail row whose
                // RelativeRowID matches.
                doMainContext.Entity.QCItemsDetails.Where(b => b.RelativeRowID == item.RelativeRowID).ToList().ForEach(a =>
                {
                    a.BillNumberID = item.BillNumberID;
                    a.BillType = item.BillType;
                    a.BillID = item.ID;
                });
            }
            var details = doMainContext.Entity.QCItemsDetails;
            //存储ids
            var ids = details.Select(b => b.ID).ToList();
            //先删除后插入
            doMainContext.dbContext.Deleteable<BuyQCItemsBillDetailEntity>(doMainContext.dbContext.Transaction).Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();
            // Existing item rows are updated only in the listed columns, keyed on bill number,
            // type and ID.
            if (details.Any(a => a.ID > 0))
            {
                var updateDetails = details.Where(a => a.ID > 0);
                doMainContext.dbContext.UpdateableRange(updateDetails, doMainContext.dbContext.Transaction)
                    .UpdateColumns(a => new
                    {
                        //主子表关联ID
                        a.BillID,
                        //数量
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
                        //描述说明
                        a.Remarks,
                        a.ShowOrder,
                    })
                    .WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID })
                    .Execute();
            }
            // New item rows are inserted as they are; their IDs are not read back because nothing
            // later needs them.
            if (details.Any(a => a.ID <= 0))
            {
                var insertDetails = details.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext.InsertableRange(insertDetails, doMainContext.dbContext.Transaction).Execute();
            }
            #endregion
        }
        #endregion
        #endregion

        private void BackQCBillRefer(DomainEntityContext<BuyQCBillEntity> doMainContext)
        {
            BillDeleteService deleteService = new BillDeleteService();
            StringBuilder sqlstr = deleteService.GetBuyQCBILLBackQCBillRefer();

            doMainContext.dbContext.Execute(sqlstr.ToString(), new
            {
                billnumberid = doMainContext.Entity.BillNumberID,
                billtype = doMainContext.Entity.BillType,
            },
            doMainContext.dbContext.Transaction);
        }

        /// <summary>
        /// Builds one batch of SQL statements and runs it with two parameters. When isDeduction is
        /// false (save), the QC bill's own flags and the related header flags are recomputed first.
        /// Both modes then run the shared BillDeleteService fragment and the send-plan and order
        /// status updates.
        /// </summary>
        private void WriteOrderQCQty(DomainEntityContext<BuyQCBillEntity> doMainContext, bool isDeduction = false)
        {
            StringBuilder sqlstr = new StringBuilder();
            //是否扣减
            if (!isDeduction)   // 保存
            {
                //更新采购质检单完成状态 
                sqlstr.Append("update Bill_BuyQCBill set IsDone=case when PQReachQty-(ISNULL(ConcessionReachQty,0)+ISNULL(RejectQty,0))<=ISNULL(ReachQty,0) and ConcessionQty<=ISNULL(ConcessionReachQty,0) then 1 else 0 end,IsRejectDone=1 ");
                // IsDone is 1 when PQReachQty - (ConcessionReachQty + RejectQty) <= ReachQty and
                // ConcessionQty <= ConcessionReachQty, with NULLs counted as 0. For example, 100 -
                // (10 + 5) = 85 <= 85 and 10 <= 10 gives 1. IsRejectDone is reset to 1 for every
                // row of the bill here.
                sqlstr.Append("where BillnumberId=@billnumberid and Billtype=@billtype; ");
                sqlstr.Append(Environment.NewLine);
                // Lowers IsRejectDone to 0 for a detail that has FailType 0 fail rows unless every
                // one is referenced with ReachQty > 0. For example, 3 such rows with 2 qualifying
                // give 3 ≠ 2, so 0. Details with no FailType 0 rows keep the 1 set above.
                sqlstr.Append("update A set A.IsRejectDone=b.IsRejectDone ");
                sqlstr.Append("from Bill_BuyQCBill A ");
                sqlstr.Append("inner join (select BillNumberId,BillType,BillId,case when count(*) = sum(case when IsBillRefer=1 and ReachQty>0 then 1 else 0 end) then 1 else 0 end IsRejectDone from Bill_BuyQCFailBill where BillnumberId=@billnumberid and Billtype=@billtype and FailType=0 group by BillNumberId,BillType,BillId) ");
                sqlstr.Append(" B on A.BillNumberId=B.BillNumberId and A.BillType=B.BillType and A.ID=B.BillId; ");
                sqlstr.Append(Environment.NewLine);
                //更新质检完成状态ON采购送货计划明细 
                sqlstr.Append("update A set A.IsQCDone=b.IsQCDone,A.IsRejectDone=b.IsRejectDone ");
                // Updates the Bill_BuyPQIndex row that has this QC bill's own number and type.
                // IsQCDone and IsRejectDone are 1 only when every QC detail row has the flag at 1.
                sqlstr.Append("from Bill_BuyPQIndex A ");
                sqlstr.Append("inner join (select BillNumberID,BillType,case when count(*) = sum(case when IsDone=1 then 1 else 0 end) then 1 else 0 end IsQCDone,case when count(*) = sum(case when IsRejectDone=1 then 1 else 0 end) then 1 else 0 end IsRejectDone from Bill_BuyQCBill where BillnumberId=@billnumberid and Billtype=@billtype  Group by BillNumberID,BillType) ");
                sqlstr.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
                sqlstr.Append(Environment.NewLine);
                //更新订单配置单头生成检验项目
                if (doMainContext.Entity.QCItemsDetails.Any())
                {
                    // Appended only when the bill has inspection-item rows. It refreshes
                    // IsExistsQCItems through dbo.f_IfExistsQCItemsBill on Bill_BuyBill rows
                    // sourced from this bill that still hold 0.
                    sqlstr.Append("update A set A.IsExistsQCItems=dbo.f_IfExistsQCItemsBill(a.billnumberid,a.billtype,a.id,a.FromBillNumberID,a.FromBillType,a.FromBillId) ");
                    sqlstr.Append("from Bill_BuyBill A ");
                    sqlstr.Append("where a.FromBillNumberID=@billnumberid and a.FromBillType=@billtype and a.IsExistsQCItems=0; ");
                    sqlstr.Append(Environment.NewLine);
                }
            }
            BillDeleteService deleteService = new BillDeleteService();
            // The fragment depends on isDeduction and is appended in both modes, ahead of the
            // status updates below in the same batch.
            sqlstr.Append(deleteService.GetBuyQCBILLWriteOrderQCQtyStr(isDeduction));
            //更新送货计划质检状态
            sqlstr.Append("update A set A.IsBillRefer=1,A.IsQCDone=case when A.Qty<=PQReachQty then 1 else 0 end ");
            // Marks every send-plan row that this QC bill draws from as referenced. IsQCDone
            // becomes 1 when Qty <= PQReachQty, e.g. Qty 50 with PQReachQty 50 gives 1, and 60
            // gives 0.
            sqlstr.Append("from Bill_BuyPQSendBill A ");
            sqlstr.Append("inner join (select FromBillnumberId,FromBillType,FromBillId from Bill_BuyQCBill where BillnumberId=@billnumberid and Billtype=@billtype Group by FromBillnumberId,FromBillType,FromBillId) C ON A.BillnumberId=C.FromBillnumberId and A.BillType=C.FromBillType and A.ID=C.FromBillId; ");
            sqlstr.Append(Environment.NewLine);
            //更新送货计划单头质检状态,采购送货计划单头IsQCDone
            sqlstr.Append("update A set A.IsQCDone=b.IsQCDone,A.IsBillRefer=1 ");
            // A send-plan header's IsQCDone is 1 only when all its send rows have IsQCDone 1, with
            // NULL counted as 0. For example, 4 rows with 3 done give 0.
            sqlstr.Append("from Bill_BuyPQIndex A ");
            sqlstr.Append("inner join (select pq.BillNumberID,pq.BillType,case when count(*) = sum(ISNULL(pq.IsQCDone,0)) then 1 else 0 end IsQCDone from Bill_BuyPQSendBill pq ");
            sqlstr.Append("inner join (select FromBillnumberId,FromBillType from Bill_BuyQCBill where BillnumberId=@billnumberid and Billtype=@billtype Group by FromBillnumberId,FromBillType) b on pq.BillNumberID = b.FromBillnumberId and pq.BillType = b.FromBillType group by pq.BillNumberID,pq.BillType) ");
            sqlstr.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
            sqlstr.Append(Environment.NewLine);
            //更新订单质检状态
            sqlstr.Append("update A set A.IsQCDone = b.IsQCDone,A.IsQCBillRefer=1 ");
            // An order header's IsQCDone covers only order lines with PQType 1 or 2. Lines with no
            // Bill_OrderWriteBack row count as not done because of the left join and ISNULL.
            sqlstr.Append("from dbo.Bill_OrderIndex A ");
            sqlstr.Append("inner join (select ob.BillNumberID,ob.BillType,case when count(*) = sum(ISNULL(a.IsQCDone,0)) then 1 else 0 end IsQCDone from Bill_OrderBill ob left join Bill_OrderWriteBack a on ob.billnumberid=a.billnumberid and ob.billtype=a.billtype and a.BillId=ob.id ");
            sqlstr.Append("inner join (select OrderBillnumberId,OrderBillType from Bill_BuyQCBill where BillnumberId=@billnumberid and Billtype=@billtype Group By OrderBillnumberId,OrderBillType) b on ob.BillNumberID = b.OrderBillnumberId and ob.BillType = b.OrderBillType where ob.PQType in (1,2) group by ob.BillNumberID,ob.BillType) ");
            sqlstr.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
            sqlstr.Append(Environment.NewLine);
            // Runs the whole batch on the bill's transaction, so these flag changes commit or roll
            // back together with the bill's rows.
            doMainContext.dbContext.Execute(sqlstr.ToString(), new
            {
                billnumberid = doMainContext.Entity.BillNumberID,
                billtype = doMainContext.Entity.BillType,
            },
            doMainContext.dbContext.Transaction);
        }
    }
}
