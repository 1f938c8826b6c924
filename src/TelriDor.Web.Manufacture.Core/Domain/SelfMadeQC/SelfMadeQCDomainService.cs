/*
 * Saves self-made QC bills, which have a header, detail rows, fail rows and QC item rows, inside
 * the caller's database transaction. It also keeps completion flags and quantities on related
 * records up to date through SQL. Save and GenerateSave both go through SaveCore. SaveCore
 * validates the bill, reverses the earlier write-back for a bill that already exists, writes the
 * header, then the details, then the child rows, and finally recomputes the write-back.
 * ReverseAudit runs the deducting write-back and then clears the audit columns. Every write passes
 * dbContext.Transaction, so committing or rolling back is left to the caller.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger.BillOperationLog;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Text;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCItems;
using JalviTec.ORM;
using TelriDor.Repository.Entitys.SelfMade;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC
{
    public class SelfMadeQCDomainService : BillBaseDominService, ISelfMadeQCDomainService, ISaveBillDomainProvider<Bill_SelfMadeQCBillEntity>, ITransientDependency
    {
        private readonly ICacheDefineManager defineManager;
        /// <summary>
        /// Handed to the validator built in SaveCore.
        /// </summary>
        private readonly ITelriDorSession session;

        /// <summary>
        /// Built directly rather than injected; GenerateSave uses it to copy user-defined columns,
        /// record operation logs and read the client IP.
        /// </summary>
        protected CommonDomainService commonDomainService { get; }

        public SelfMadeQCDomainService(ICacheDefineManager defineManager, ITelriDorSession session, IDogsAppService dog)
            : base(dog)
        {
            this.session = session;
            this.defineManager = defineManager;
            this.commonDomainService = new CommonDomainService();
        }

        #region 保存
        /// <summary>
        /// Throws NullReferenceException when the context lacks a db context or an entity.
        /// BillNumberId is read after SaveCore, so a new bill reports the id assigned during its
        /// insert.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeQCBillEntity> context)
        {
            IDbContext dbContext = context.dbContext;
            Bill_SelfMadeQCBillEntity orderBill_Entity = context.Entity;
            if (dbContext == null || orderBill_Entity == null)
            {
                throw new NullReferenceException("Save");
            }

            this.SaveCore(context);

            var message = string.Format("编号为：{0}的单据保存成功！", orderBill_Entity.BillCode);

            return new BillHandleResult { BillNumberid = orderBill_Entity.BillNumberId, Type = MsgType.WithOk, Message = message };
        }
        #endregion

        #region 审核/反审核
        /// <summary>
        /// Builds a partial entity that carries only the keys and the audit columns. The write-back
        /// runs first with isDeduction true, so only the SQL from BillDeleteService executes and
        /// the flag recomputation is skipped.
        /// </summary>
        public ResultOutput ReverseAudit(IDbContext dbContext, long billnumberid, BillType billType, string billCode, int EID)
        {
            var entity = new Bill_SelfMadeQCBillEntity()
            {
                BillNumberId = billnumberid,
                BillType = billType.ToInt(),
                IfAudit = 0,
                CheckTime = null,
                Reviser = EID.ParseToInt(),
                LastUpdateTime = DateTime.Now,
                Auditor = 0
            };

            DomainEntityContext<Bill_SelfMadeQCBillEntity> doMainContext = new DomainEntityContext<Bill_SelfMadeQCBillEntity>(dbContext, entity, EID);
            this.WriteTaskQCQty(doMainContext, true);

            // UpdateColumns limits the update to the audit columns, so the other properties, which
            // stay at their defaults on this partial entity, are never written.
            var affectedRow = dbContext.Updateable(entity, dbContext.Transaction).UpdateColumns(a => new
            {
                a.IfAudit,
                a.CheckTime,
                a.Reviser,
                a.LastUpdateTime,
                a.Auditor
            }).Execute();

            var resultMsg = "";
            if (entity.IfAudit == 1)
            {
                resultMsg = $"编号为：{billCode}的单据审核成功！";
            }
            else
            {
                resultMsg = $"编号为：{billCode}的单据反审核成功！";
            }

            // ResultData carries the number of rows affected by the audit-column update.
            return new ResultOutput
            {
                Code = "SUCCESS",
                Msg = string.Format(resultMsg, billCode),
                ResultData = affectedRow
            };
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// The order matters. Validation runs before any write. The old write-back is reversed
        /// while the stored rows are still unchanged. The header is saved before the details
        /// because details copy its BillNumberId, which a new bill only receives at insert. The
        /// write-back is reapplied last so it reads the freshly saved rows.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SelfMadeQCBillEntity> context)
        {
            //单据检查服务
            SelfMadeQCDomainValidator validator = new SelfMadeQCDomainValidator(session, base.dog);
            validator.CheckBill(context);

            //保存前的数据处理
            this.Before_SaveCore(context);

            this.BillIndexSave(context);
            this.BillDetailDTSave(context);
            this.After_SaveCore(context);
        }


        /// <summary>
        /// Every save marks the header as Draft and stamps CreateDate in memory. The insert path
        /// writes them; the update path does not, because neither column is in its list.
        /// </summary>
        private void BillIndexSave(DomainEntityContext<Bill_SelfMadeQCBillEntity> doMainContext)
        {
            Bill_SelfMadeQCBillEntity mst_entity = doMainContext.Entity;
            mst_entity.Draft = true;
            mst_entity.CreateDate = DateTime.Now;
            // The date part comes from BillDate and the time of day from the moment of saving.
            mst_entity.BillTime = mst_entity.BillDate.ToDayAppendNowTime();//单据时间默认为当天时分秒
            if (mst_entity.BillNumberId <= 0)
            {
                // A BillNumberId of zero or less means a new bill. The value returned by the
                // insert is stored as BillNumberId, and the details, child rows and write-back SQL
                // all key on it.
                doMainContext.Entity.BillNumberId = doMainContext.dbContext.Insertable(mst_entity, doMainContext.dbContext.Transaction).Execute();
            }
            else
            {
                // On update, the operator's EID becomes Reviser, and the row is matched by
                // BillNumberId together with BillType.
                mst_entity.Reviser = doMainContext.EID;
                mst_entity.LastUpdateTime = DateTime.Now;
                var res = doMainContext.dbContext.Updateable(mst_entity, doMainContext.dbContext.Transaction).UpdateColumns(a => new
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
                    a.QualifiedQty,
                    a.QualifiedFloatQty,
                    a.FailQty,
                    a.FailFloatQty,
                }).
                WhereColumns(a => new
                {
                    BillNumberId = a.BillNumberId,
                    BillType = a.BillType
                }).Execute();
            }
        }

        /// <summary>
        /// Stamps the header keys and Draft on every detail, deletes stored details missing from
        /// the incoming list, updates those with ID &gt; 0 and inserts those with ID &lt;= 0. It
        /// then reads back the new IDs so the fail rows and QC item rows can link to them.
        /// </summary>
        private void BillDetailDTSave(DomainEntityContext<Bill_SelfMadeQCBillEntity> doMainContext)
        {
            var details = doMainContext.Entity.Details;

            details.ForEach(a =>
            {
                a.BillNumberId = doMainContext.Entity.BillNumberId;
                a.BillType = doMainContext.Entity.BillType;
                a.Draft = doMainContext.Entity.Draft;
            });

            var ids = doMainContext.Entity.Details.Select(b => b.ID).ToList();
            // If Details is empty, ids is empty, so every stored detail of this bill is deleted.
            doMainContext.dbContext.Deleteable<Bill_SelfMadeQCBillDetailEntity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberId == doMainContext.Entity.BillNumberId && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();

            if (details.Any(a => a.ID > 0))
            {
                var updateDtals = details.Where(a => a.ID > 0).ToList();
                // Rows are matched on BillNumberId, BillType and ID together, so an ID belonging
                // to another bill updates nothing.
                doMainContext.dbContext.UpdateableRange(updateDtals, doMainContext.dbContext.Transaction).UpdateColumns(a => new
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
                }).
                WhereColumns(a => new { BillNumberId = a.BillNumberId, BillType = a.BillType, Id = a.ID }).Execute();
            }

            if (details.Any(a => a.ID <= 0))
            {
                var insertDetails = details.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext.InsertableRange<Bill_SelfMadeQCBillDetailEntity>(insertDetails, doMainContext.dbContext.Transaction).Execute();

                // Newly inserted rows get their IDs back by matching ShowOrder within this bill.
                // ShowOrder must therefore be unique in the bill. SingleOrDefault throws when two
                // stored rows share a ShowOrder, and reading ID throws when none matches.
                var newDetails = doMainContext.dbContext.Queryable<Bill_SelfMadeQCBillDetailEntity>().
                    Where(a => insertDetails.Select(b => b.ShowOrder).Contains(a.ShowOrder) && a.BillNumberId == doMainContext.Entity.BillNumberId && a.BillType == doMainContext.Entity.BillType)
                    .Select(a => new { ID = a.ID, ShowOrder = a.ShowOrder }).ToList();

                foreach (var item in insertDetails)
                {
                    item.ID = newDetails.SingleOrDefault(b => b.ShowOrder == item.ShowOrder).ID;
                }
            }

            //保存质检代串
            this.BillQCFailDetailDTSave(doMainContext);
            //保存质检项目
            this.BillQCItemsDetailDTSave(doMainContext);
        }
        #region 处理不合格代串数据
        /// <summary>
        /// Links each fail row to its detail through RelativeRowID, copying the detail's
        /// BillNumberId, BillType and ID (into Billid). It needs the IDs read back in
        /// BillDetailDTSave. Fail rows whose RelativeRowID matches no detail keep the keys they
        /// arrived with. After that it applies the same delete, update, insert pattern as the
        /// details.
        /// </summary>
        private void BillQCFailDetailDTSave(DomainEntityContext<Bill_SelfMadeQCBillEntity> doMainContext)
        {
            foreach (var item in doMainContext.Entity.Details)
            {
                doMainContext.Entity.QCFailDetails.Where(b => b.RelativeRowID == item.RelativeRowID).ToList()
                    .ForEach(a =>
                    {
                        a.BillNumberId = item.BillNumberId;
                        a.BillType = item.BillType;
                        a.Billid = item.ID;
                    });
            }

            var orderFailDetails = doMainContext.Entity.QCFailDetails;
            var ids = orderFailDetails.Select(b => b.ID).ToList();
            doMainContext.dbContext.Deleteable<Bill_SelfMadeQCFailBillEntity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberId == doMainContext.Entity.BillNumberId && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();

            if (orderFailDetails.Any(a => a.ID > 0))
            {
                var updateItemDtals = orderFailDetails.Where(a => a.ID > 0);
                // Billid is among the updated columns, so an existing fail row re-linked to a
                // newly inserted detail has its new link stored.
                doMainContext.dbContext.UpdateableRange(updateItemDtals, doMainContext.dbContext.Transaction).UpdateColumns(a => new
                {
                    a.Billid,
                    a.Qty,
                    a.FloatUID,
                    a.FloatUnitRate,
                    a.FloatUnitMsg,
                    a.FloatQty,
                    a.FailType,
                    a.Discount,
                    a.FailResult,
                    a.Remarks,
                    a.ShowOrder
                }).
                WhereColumns(a => new { BillNumberId = a.BillNumberId, BillType = a.BillType, Id = a.ID }).Execute();
            }

            if (orderFailDetails.Any(a => a.ID <= 0))
            {
                var insertFailDetails = orderFailDetails.Where(a => a.ID <= 0).ToList();
                // IDs of inserted fail rows are not read back, since nothing later in the save
                // refers to them.
                doMainContext.dbContext.InsertableRange<Bill_SelfMadeQCFailBillEntity>(insertFailDetails, doMainContext.dbContext.Transaction).Execute();
            }
        }
        #endregion

        #region 处理质检项目数据
        /// <summary>
        /// Mirrors the fail-row logic for QC item rows, linking each one through RelativeRowID and
        /// storing the detail's ID in BillId.
        /// </summary>
        private void BillQCItemsDetailDTSave(DomainEntityContext<Bill_SelfMadeQCBillEntity> doMainContext)
        {
            foreach (var item in doMainContext.Entity.Details)
            {
                doMainContext.Entity.QCItemsDetails.Where(b => b.RelativeRowID == item.RelativeRowID).ToList()
                    .ForEach(a =>
                    {
                        a.BillNumberId = item.BillNumberId;
                        a.BillType = item.BillType;
                        a.BillId = item.ID;
                    });
            }

            var orderItemsDetails = doMainContext.Entity.QCItemsDetails;
            var ids = orderItemsDetails.Select(b => b.ID).ToList();
            doMainContext.dbContext.Deleteable<Bill_SelfMadeQCItemsBillDetailEntity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberId == doMainContext.Entity.BillNumberId && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();

            if (orderItemsDetails.Any(a => a.ID > 0))
            {
                var updateItemDtals = orderItemsDetails.Where(a => a.ID > 0);
                doMainContext.dbContext.UpdateableRange(updateItemDtals, doMainContext.dbContext.Transaction).UpdateColumns(a => new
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
                    a.ShowOrder
                }).
                WhereColumns(a => new { BillNumberId = a.BillNumberId, BillType = a.BillType, Id = a.ID }).Execute();
            }
            if (orderItemsDetails.Any(a => a.ID <= 0))
            {
                var insertItemsDetails = orderItemsDetails.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext.InsertableRange<Bill_SelfMadeQCItemsBillDetailEntity>(insertItemsDetails, doMainContext.dbContext.Transaction).Execute();
            }
        }
        #endregion
        #endregion

        #region 批量生成保存

        /// <summary>
        /// Saves each bill through SaveCore on the shared dbContext and throws
        /// NullReferenceException for a null list. The result lists ids and bracketed codes in
        /// input order. Each bill needs at least one detail, because FirstOrDefault() on empty
        /// Details returns null and reading FromBillNumberID then throws.
        /// </summary>
        public BillBatchHandleResult GenerateSave(List<Bill_SelfMadeQCBillEntity> list, int eid, BillOperationType type, IDbContext dbContext)
        {
            if (list == null)
            {
                throw new NullReferenceException("list");
            }

            IList<long> billNumberIds = new List<long>();
            IList<string> billCodes = new List<string>();

            // An exception in any bill leaves the loop. Writes from earlier bills stay pending in
            // the caller's transaction.
            foreach (Bill_SelfMadeQCBillEntity orderBillEntity in list)
            {
                //1.保存单据
                this.SaveCore(new DomainEntityContext<Bill_SelfMadeQCBillEntity>(dbContext, orderBillEntity, eid));

                //2.复制自定义列数据
                commonDomainService.BatchGenerateCopyUserDefine(dbContext, new AutoGenBillUserDefineDto
                {
                    BillNumberID = orderBillEntity.BillNumberId,
                    BillType = orderBillEntity.BillType.ToBillType(),
                    FromBillnumberID = orderBillEntity.Details.FirstOrDefault().FromBillNumberID,
                    FromBillType = orderBillEntity.Details.FirstOrDefault().FromBillType.ToBillType(),
                    FromBillnumberIDs = orderBillEntity.Details.Select(a => a.FromBillNumberID).ToList(),
                    FromBillTypes = orderBillEntity.Details.Select(a => a.FromBillType).ToList(),
                    FromBillIDs = orderBillEntity.Details.Select(a => (long)a.FromBillID).ToList()
                }, false, false);

                billNumberIds.Add(orderBillEntity.BillNumberId);
                // A bill code C is recorded as "【C】" in MetaData.
                billCodes.Add(string.Format("【{0}】", orderBillEntity.BillCode));

                //3.记录单据修改日志
                this.commonDomainService.RecordBillOperationLog(new HashObject
                {
                    { "billnumberid",orderBillEntity.BillNumberId },
                    { "billtype", orderBillEntity.BillType },
                    { "billcode", orderBillEntity.BillCode },
                    { "billdate", orderBillEntity.BillDate },
                    { "wid",orderBillEntity.WID },
                    { "eid",orderBillEntity.EID },
                    { "did",orderBillEntity.DID },
                    { "operationtype", type },
                    { "operateeid", eid },
                    { "draft", orderBillEntity.Draft },
                    { "ip", this.commonDomainService.GetIP() },
                });
            }

            return new BillBatchHandleResult { BillNumberid = billNumberIds, Message = "", State = BillHandleState.Success, MetaData = billCodes };
        }

        #endregion
        #region 保存后的处理

        /// <summary>
        /// Runs only for bills that already exist (BillNumberId &gt; 0). The SQL executes against
        /// the rows as stored before this save replaces them; a new bill has nothing stored yet.
        /// </summary>
        private void Before_SaveCore(DomainEntityContext<Bill_SelfMadeQCBillEntity> doMainContext)
        {
            if (doMainContext.Entity.BillNumberId > 0)
            {
                this.BackQCBillRefer(doMainContext);
            }
        }


        /// <summary>
        /// Runs after the header, details, fail rows and QC items are all written, with isDeduction
        /// left false.
        /// </summary>
        private void After_SaveCore(DomainEntityContext<Bill_SelfMadeQCBillEntity> doMainContext)
        {
            this.WriteTaskQCQty(doMainContext);
        }
        /// <summary>
        ///反写质检单关联质检通知单的为单据质检数量
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BackQCBillRefer(DomainEntityContext<Bill_SelfMadeQCBillEntity> doMainContext)
        {
            // The SQL text comes from BillDeleteService, and @billnumberid and @billtype are bound
            // from the entity.
            BillDeleteService billDeleteService = new BillDeleteService();
            StringBuilder sbSQL = billDeleteService.GetSelfMadeQCBILLBackQCBillRefer();

            doMainContext.dbContext.Execute(sbSQL.ToString(), new { billnumberid = doMainContext.Entity.BillNumberId, billtype = doMainContext.Entity.BillType }, doMainContext.dbContext.Transaction);
        }
        /// <summary>
        /// 反写工序通知单为单据的完成数量0
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <param name="isDeduction"></param>
        private void WriteTaskQCQty(DomainEntityContext<Bill_SelfMadeQCBillEntity> doMainContext, bool isDeduction = false)
        {
            StringBuilder sbSQL = new StringBuilder();
            if (!isDeduction)
            {
                // Sets IsDone to 1 when PQReachQty minus the reached concession, reject and trash
                // quantities (nulls counted as 0) is at most ReachQty, and the concession and
                // trash targets are both reached. It also resets IsRejectDone to 1. For example,
                // PQReachQty 10, ConcessionReachQty 2, RejectQty 1 and TrashReachQty null give
                // 10-3=7. With ReachQty 7, ConcessionQty 2 and TrashQty 0, all three tests hold,
                // so IsDone is 1.
                sbSQL.Append("update Bill_SelfMadeQCBill set IsDone=case when PQReachQty-(ISNULL(ConcessionReachQty,0)+ISNULL(RejectQty,0)+ISNULL(TrashReachQty,0))<=ISNULL(ReachQty,0) and ConcessionQty<=ISNULL(ConcessionReachQty,0) and TrashQty<=ISNULL(TrashReachQty,0) then 1 else 0 end,IsRejectDone=1 ");
                sbSQL.Append("where BillnumberId=@billnumberid and Billtype=@billtype; ");
                sbSQL.Append(Environment.NewLine);

                // For each row that has FailType 0 fail rows, IsRejectDone stays 1 only if all of
                // them have IsBillRefer=1 and ReachQty>0. Rows without such fail rows are not
                // joined, so they keep the 1 set just above.
                sbSQL.Append("update A set A.IsRejectDone=b.IsRejectDone ");
                sbSQL.Append("from Bill_SelfMadeQCBill A ");
                sbSQL.Append("inner join (select BillNumberId,BillType,BillId,case when count(*) = sum(case when IsBillRefer=1 and ReachQty>0 then 1 else 0 end) then 1 else 0 end IsRejectDone from Bill_SelfMadeQCFailBill where BillnumberId=@billnumberid and Billtype=@billtype and FailType=0 group by BillNumberId,BillType,BillId) ");
                sbSQL.Append(" B on A.BillNumberId=B.BillNumberId and A.BillType=B.BillType and A.ID=B.BillId; ");
                sbSQL.Append(Environment.NewLine);

                // Must run after the two statements above because it reads their flags. The PQ
                // index gets IsQCDone=1 only when every row of this bill has IsDone=1, and
                // likewise for IsRejectDone.
                sbSQL.Append("update A set A.IsQCDone=b.IsQCDone,A.IsRejectDone=b.IsRejectDone ");
                sbSQL.Append("from Bill_SelfMadePQIndex A ");
                sbSQL.Append("inner join (select BillNumberID,BillType,case when count(*) = sum(case when IsDone=1 then 1 else 0 end) then 1 else 0 end IsQCDone,case when count(*) = sum(case when IsRejectDone=1 then 1 else 0 end) then 1 else 0 end IsRejectDone from Bill_SelfMadeQCBill where BillnumberId=@billnumberid and Billtype=@billtype  Group by BillNumberID,BillType) ");
                sbSQL.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
                sbSQL.Append(Environment.NewLine);

                // Runs only when the bill has QC item rows. It updates only receive-product rows
                // sourced from this bill whose IsExistsQCItems is still 0, so a flag already set
                // is never cleared here.
                if (doMainContext.Entity.QCItemsDetails.Any())
                {
                    sbSQL.Append("update A set A.IsExistsQCItems=dbo.f_IfExistsSelfMadeQCItemsBill(a.billnumberid,a.billtype,a.id,a.FromBillNumberID,a.FromBillType,a.FromBillId) ");
                    sbSQL.Append("from Bill_SelfMadeReceiveBill_Product A ");
                    sbSQL.Append("where a.FromBillNumberID=@billnumberid and a.FromBillType=@billtype and a.IsExistsQCItems=0; ");
                    sbSQL.Append(Environment.NewLine);
                }
            }

            BillDeleteService billDeleteService = new BillDeleteService();
            // The isDeduction flag chooses which write-back the helper returns, while the second
            // argument is fixed at false.
            sbSQL.Append(billDeleteService.GetSelfMadeQCBILLWriteOrderQCQtyStr(isDeduction, false));

            // Every statement in the batch uses the same two parameters, taken from the bill's
            // BillNumberId and BillType.
            doMainContext.dbContext.Execute(sbSQL.ToString(), new { billnumberid = doMainContext.Entity.BillNumberId, billtype = doMainContext.Entity.BillType }, doMainContext.dbContext.Transaction);
        }


        #endregion

    }
}
