/*
 * Saves purchase delivery bills (a header row in Bill_BuyPQIndex and detail rows in
 * Bill_BuyPQSendBill) inside a database context the caller supplies, and keeps the linked order
 * lines' reached quantities and done flags in step. Save handles one bill and GenerateSave handles
 * a batch; both run SaveCore, which validates, undoes the old order links when editing, writes the
 * header and then the details, recounts order quantities, and finally stores attachments, custom
 * columns and, depending on configuration, the code seed. ReverseAudit clears the audit fields and
 * runs the same order writeback in subtracting mode. BaseUtil is reassigned on every save, so it
 * holds state shared across calls.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Caches;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Domain
{
    /// <summary>
    /// 采购送货单单据领域服务
    /// </summary>
    public class BuyPQSendBillDomainService : BillBaseDominService, IBuyPQSendBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 数据库上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Bill单据公共领域服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// 采购送货单实体
        /// </summary>
        protected BuyPQSendBillEntity buyPQSendBillEntity { get; set; }
        /// <summary>
        /// 公共领域服务
        /// </summary>
        protected CommonDomainService commonDomainService { get; }
        /// <summary>
        /// 日志记录组件
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        /// <param name="dog"></param>
        public BuyPQSendBillDomainService(IDbContextFactory dbContextFacotry, IDogsAppService dog) : base(dog)
        {
            DbContextFacotry = dbContextFacotry;
            // Built directly rather than injected. GenerateSave uses it to copy user-defined
            // fields, write operation logs and read the client IP.
            commonDomainService = new CommonDomainService();
        }

        /// <summary>
        /// 保存采购送货单到数据库
        /// </summary> 
        /// <param name="doMainContext">领域实体上下文对象</param>
        /// <returns></returns> 
        public BillHandleResult Save(DomainEntityContext<BuyPQSendBillEntity> doMainContext)
        {
            // Save never commits. The caller owns the transaction, and this method only rolls back
            // on failure.
            try
            {
                SaveCore(doMainContext);
                return new BillHandleResult()
                {
                    BillNumberid = doMainContext.Entity.BillNumberID,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                };
            }
            catch (BillHandleResultException billException)
            {
                // A BillHandleResultException carries a ready-made result, so the work is rolled
                // back and that result is returned instead of thrown.
                doMainContext.dbContext.Rollback();
                return billException.HandleResult;
            }
            catch
            {
                doMainContext.dbContext.Rollback();
                // Any other exception is rolled back first, then rethrown with `throw;` so the
                // original stack trace is kept.
                throw;
            }
        }

        /// <summary>
        /// 根据订单批量生成采购送货单并保存到数据库
        /// </summary> 
        /// <param name="list">采购送货单对象集合</param>
        /// <param name="eid">当前登录ID</param>
        /// <param name="type">操作分类</param> 
        /// <param name="dbContext">数据库上下文</param>
        /// <returns></returns>
        public BillBatchHandleResult GenerateSave(List<BuyPQSendBillEntity> list, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type, IDbContext dbContext)
        {
            // An empty list is allowed and yields a success result with empty id and code lists.
            if (list == null)
            {
                throw new NullReferenceException(nameof(list));
            }
            IList<long> billIds = new List<long>();
            IList<string> billCode = new List<string>();
            foreach (var item in list)
            {
                buyPQSendBillEntity = item;
                // Every bill gets a context over the same dbContext, so the whole batch shares one
                // transaction. Nothing is rolled back here; an exception leaves the loop and
                // rollback is up to the caller.
                SaveCore(new DomainEntityContext<BuyPQSendBillEntity>(dbContext, item, eid));
                // Details must be non-empty. The first detail row supplies the single
                // FromBillnumberID and FromBillType, while the lists carry the source keys of
                // every row.
                commonDomainService.BatchGenerateCopyUserDefine(dbContext, new AutoGenBillUserDefineDto()
                {
                    BillNumberID = item.BillNumberID,
                    BillType = item.BillType,
                    FromBillnumberID = item.Details.FirstOrDefault().FromBillNumberID,
                    FromBillType = item.Details.FirstOrDefault().FromBillType.ToBillType(),
                    FromBillnumberIDs = item.Details.Select(a => a.FromBillNumberID).ToList(),
                    FromBillTypes = item.Details.Select(a => a.FromBillType).ToList(),
                    FromBillIDs = item.Details.Select(a => a.FromBillID).ToList(),
                }, false, false);
                // billIds and billCode are filled in step, so the same index refers to the same
                // bill. A code ABC is stored as 【ABC】.
                billIds.Add(item.BillNumberID);
                billCode.Add(string.Format("【{0}】", item.BillCode));
                //写入单据操作日志
                commonDomainService.RecordBillOperationLog(new HashObject()
                {
                    {"billnumberid",item.BillNumberID },
                    {"billtype",item.BillType},
                    {"billcode",item.BillCode},
                    {"billdate",item.BillDate},
                    {"dealbid",item.DealBID},
                    {"eid",item.EID},
                    {"did",item.DID},
                    {"operationtype",type },
                    {"operateeid",eid},
                    {"draft",item.Draft},
                    {"ip",commonDomainService.GetIP()}
                });
            }
            // The result is built only after every item succeeded, which is why State is always
            // Success and Message is empty.
            BillBatchHandleResult result = new BillBatchHandleResult()
            {
                BillNumberid = billIds,
                Message = "",
                State = BillHandleState.Success,
                MetaData = billCode
            };
            return result;
        }

        /// <summary>
        /// 单据反审核
        /// </summary> 
        /// <param name="dbContext"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param> 
        /// <param name="billCode"></param> 
        /// <param name="EID"></param> 
        /// <returns></returns> 
        public ResultOutput ReverseAudit(IDbContext dbContext, long billnumberid, BillType billType, string billCode, int EID)
        {
            // Only the key and the audit columns are set, because the update below writes just
            // those columns; the other entity fields stay at their defaults.
            BuyPQSendBillEntity buyPQSendBillEntity = new BuyPQSendBillEntity()
            {
                BillNumberID = billnumberid,
                BillType = billType,
                IfAudit = 0,
                CheckTime = null,
                Reviser = EID.ParseToInt(),
                LastUpdateTime = DateTime.Now,
                Auditor = 0
            };
            // The deduction runs before the header update on purpose. Its SQL subtracts quantities
            // only where the stored header still has IfAudit=1. If IfAudit were cleared first, the
            // CASE would yield 0 and the order lines would keep this bill's quantities.
            DomainEntityContext<BuyPQSendBillEntity> doMainContext = new DomainEntityContext<BuyPQSendBillEntity>(dbContext, buyPQSendBillEntity, EID);
            //数量的处理
            WriteOrderPQQty(doMainContext, true);
            //保存
            var result = dbContext.Updateable(buyPQSendBillEntity, dbContext.Transaction).UpdateColumns(a => new
            {
                a.IfAudit,
                a.CheckTime,
                a.Reviser,
                a.LastUpdateTime,
                a.Auditor
            }).Execute();
            // The entity was built with IfAudit 0, so the success branch is taken only if the
            // value is 1 after the update.
            string msg = "";
            if (buyPQSendBillEntity.IfAudit == 1)
            {
                msg = string.Format("编号为：{0}的单据审核成功！", billCode);
            }
            else
            {
                msg = string.Format("编号为：{0}的单据反审核成功！", billCode);
            }
            // ResultData carries whatever the ORM's Execute returned for the header update.
            return new ResultOutput()
            {
                Code = "SUCCESS",
                Msg = string.Format(msg, billCode),
                ResultData = result
            };
        }

        /// <summary>
        /// 采购送货单保存核心事务处理
        /// </summary> 
        /// <param name="doMainContext">领域实体上下文对象</param> 
        private void SaveCore(DomainEntityContext<BuyPQSendBillEntity> doMainContext)
        {
            // A new BaseDomainService is bound to this call's context, so attachments, custom
            // columns and the seed are written in the same transaction.
            BaseUtil = new BaseDomainService(doMainContext.dbContext);
            //验证
            BuyPQSendBillDomainValidator validator = new BuyPQSendBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);
            // Validation runs before any write. The steps that follow depend on their order. For
            // an existing bill, BackPQSendBillRefer must read the detail rows still stored before
            // they are replaced. BillIndexSave gives a new bill its BillNumberID, which the
            // details and all later SQL need. WriteOrderPQQty reads the details just saved.
            validator.ProcessValidation(true, false);
            //退回为推荐的追溯关系
            if (doMainContext.Entity.BillNumberID > 0)
                BackPQSendBillRefer(doMainContext);
            //单据头保存
            BillIndexSave(doMainContext);
            //单据明细保存
            BillDetailDTSave(doMainContext);
            //数量统计
            WriteOrderPQQty(doMainContext);
            //保存附件关系
            BaseUtil.SaveAnnex(doMainContext.Entity.BillType, doMainContext.Entity.FileIDList, doMainContext.Entity.BillNumberID);
            //自定义字段保存
            BaseUtil.CustomColumnsSave(doMainContext.Entity.BillNumberID,
                (int)doMainContext.Entity.BillType,
                doMainContext.Entity.UserDefineIndex,
                doMainContext.Entity.UserDefineDetail);
            // The code seed is saved only when the BillCodeCreateTime setting is exactly "0".
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                //保存快捷码
                BaseUtil.SaveSeed(doMainContext.Entity.BillNumberID, doMainContext.Entity.BillDate
               , doMainContext.Entity.BillType, doMainContext.Entity.BillCode);
            }
        }

        /// <summary>
        /// 采购送货单头信息保存
        /// </summary> 
        /// <param name="doMainContext">领域实体上下文对象</param> 
        private void BillIndexSave(DomainEntityContext<BuyPQSendBillEntity> doMainContext)
        {
            // This is an alias of the context entity, not a copy, so the Draft flag and the new ID
            // set here are visible to later steps.
            BuyPQSendBillEntity buyPQSendBillEntity = doMainContext.Entity;
            // Draft is always true after this step, and BillDetailDTSave copies it onto every
            // detail row.
            buyPQSendBillEntity.Draft = true;
            buyPQSendBillEntity.CreateDate = DateTime.Now;
            // BillTime combines the BillDate string with the current time of day.
            buyPQSendBillEntity.BillTime = buyPQSendBillEntity.BillDate.ToDayAppendNowTime();
            // An ID of zero or less marks a new bill. The insert returns the identity, which
            // becomes the bill's BillNumberID.
            if (buyPQSendBillEntity.BillNumberID <= 0)
            {
                doMainContext.Entity.BillNumberID = doMainContext.dbContext.Insertable(buyPQSendBillEntity, doMainContext.dbContext.Transaction).Execute();
            }
            else
            {
                buyPQSendBillEntity.Reviser = doMainContext.EID;
                buyPQSendBillEntity.LastUpdateTime = DateTime.Now;
                // Only the listed columns change. Maker and CreateDate are missing from the list,
                // so CreateDate set above is stored only on insert.
                var updateable = doMainContext.dbContext.Updateable(buyPQSendBillEntity, doMainContext.dbContext.Transaction)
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
                   a.TotalQty
               });
                // Draft, forced to true above, is named for update only when IsAllModify is false.
                if (!buyPQSendBillEntity.IsAllModify)
                {
                    updateable.UpdateColumns(a => new
                    {
                        a.Draft,
                    });
                }
                // Keyed on BillNumberID and BillType, so only this bill's header row is touched.
                updateable.WhereColumns(a => new { a.BillNumberID, a.BillType }).Execute();
            }
        }

        /// <summary>
        /// 采购送货单系统部分保存
        /// </summary> 
        /// <param name="doMainContext">领域实体上下文对象</param>
        private void BillDetailDTSave(DomainEntityContext<BuyPQSendBillEntity> doMainContext)
        {
            // Details must be non-null here.
            List<BuyPQSendBillDetailEntity> details = doMainContext.Entity.Details;
            details.ForEach(a =>
            {
                // Each row is stamped with the header key, which is known for a new bill only
                // after BillIndexSave.
                a.BillNumberID = doMainContext.Entity.BillNumberID;
                a.BillType = doMainContext.Entity.BillType;
                a.Draft = doMainContext.Entity.Draft;
            });
            //清理
            var ids = doMainContext.Entity.Details.Select(b => b.ID).ToList();
            // Deletes this bill's stored rows whose IDs were not submitted. New rows have IDs of
            // zero or less and match no stored row. Example: stored IDs 5, 6 and 7 with submitted
            // IDs 5 and 0 give this result: 6 and 7 are deleted, 5 is updated, and 0 is inserted.
            doMainContext.dbContext.Deleteable<BuyPQSendBillDetailEntity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();
            //更新
            if (details.Any(a => a.ID > 0))
            {
                // Rows with a positive ID are updated in place, matched on the bill key plus their
                // own ID.
                var billDetails = details.Where(a => a.ID > 0).ToList();
                doMainContext.dbContext.UpdateableRange(billDetails, doMainContext.dbContext.Transaction).UpdateColumns(a => new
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
                }).WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID }).Execute();
            }
            //新增
            if (details.Any(a => a.ID <= 0))
            {
                var billDetails = details.Where(a => a.ID <= 0).ToList();
                // Rows with an ID of zero or less are inserted as new lines of this bill.
                doMainContext.dbContext.InsertableRange(billDetails, doMainContext.dbContext.Transaction).Execute();
            }
        }

        /// <summary>
        /// 重置为推荐的追溯关系
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BackPQSendBillRefer(DomainEntityContext<BuyPQSendBillEntity> doMainContext)
        {
            StringBuilder sql = new StringBuilder();

            // For each order linked by this bill's stored rows, IsPQBillRefer is set to 1 if
            // another bill of the same type still references that order, and to 0 otherwise
            // (ISNULL turns "no row" into 0).
            sql.Append("update A set A.IsPQBillRefer=ISNULL((select top 1 1 from Bill_BuyPQSendBill B where A.BillnumberId = B.FromBillnumberId and A.BillType=B.FromBillType and B.BillnumberId<>@billnumberid and B.BillType=@billtype),0) ");
            sql.Append("from Bill_OrderIndex A ");
            // The join limits the update to orders referenced by this bill's stored rows, which
            // are read before BillDetailDTSave rewrites them.
            sql.Append("inner join (select FromBillnumberId,FromBillType from Bill_BuyPQSendBill where BillnumberId=@billnumberid and Billtype=@billtype Group By FromBillnumberId,FromBillType) pq on A.BillnumberId = pq.FromBillnumberId and A.BillType=pq.FromBillType; ");

            // Removes the writeback row of an order line when the line is referenced only by rows
            // of this bill that are being dropped (IDs not in @ids). The row is kept while any
            // other bill of this type, or a kept row of this bill, still points to that order
            // line.
            sql.Append(" DELETE FROM  Bill_OrderWriteBack WHERE Exists (select top 1 1 from Bill_BuyPQSendBill pq where pq.BillnumberId=@billnumberid and pq.Billtype=@billtype and pq.ID not in (SELECT a FROM dbo.f_split(@ids,',')) and Bill_OrderWriteBack.Billnumberid=pq.FromBillnumberId and Bill_OrderWriteBack.BillType=pq.FromBillType and Bill_OrderWriteBack.BillId=pq.FromBillId) AND NOT EXISTS (select top 1 1 from Bill_BuyPQSendBill pq where (pq.BillnumberId<>@billnumberid or (pq.BillnumberId=@billnumberid and pq.id in (SELECT a FROM dbo.f_split(@ids,',')))) and pq.Billtype=@billtype and Bill_OrderWriteBack.Billnumberid=pq.FromBillnumberId and Bill_OrderWriteBack.BillType=pq.FromBillType and Bill_OrderWriteBack.BillId=pq.FromBillId); ");

            // @ids is the submitted row IDs joined with commas, for example "5,0", which the SQL
            // splits with dbo.f_split.
            doMainContext.dbContext.Execute(sql.ToString(), new { billnumberid = doMainContext.Entity.BillNumberID, billtype = doMainContext.Entity.BillType, ids = string.Join(",", doMainContext.Entity.Details.Select(a => a.ID)) }, doMainContext.dbContext.Transaction);

        }

        /// <summary>
        /// 检验数写回订单
        /// </summary>
        /// <param name="doMainContext">领域实体上下文对象</param>
        /// <param name="isDeduction">是否扣减</param>
        private void WriteOrderPQQty(DomainEntityContext<BuyPQSendBillEntity> doMainContext, bool isDeduction = false)
        {
            // '+' adds this bill's quantities when saving; '-' takes them back out on reverse
            // audit.
            string opertor = "+";
            if (isDeduction)
            {
                opertor = "-";
            }
            StringBuilder sql = new StringBuilder();
            //数量统计
            if (!isDeduction)
            {
                // Sets a detail row's IsQCDone to 1 once Qty ≤ PQReachQty, with NULL treated as 0.
                // For Qty 10, a reach of 10 gives 1 and a reach of 8 gives 0. This runs only when
                // not deducting.
                sql.Append("update Bill_BuyPQSendBill set IsQCDone=case when Qty<=ISNULL(PQReachQty,0) then 1 else 0 end ");
                sql.Append("where BillnumberId=@billnumberid and Billtype=@billtype; ");

                sql.Append("update A set A.IsQCDone=b.IsQCDone ");
                sql.Append("from Bill_BuyPQIndex A ");
                // The header is done only if every detail row is done: with 3 rows of which 2 are
                // done, count 3 ≠ sum 2, so the header gets 0.
                sql.Append("inner join (select BillNumberID,BillType,case when count(*) = sum(case when IsQCDone=1 then 1 else 0 end) then 1 else 0 end IsQCDone from Bill_BuyPQSendBill where BillnumberId=@billnumberid and Billtype=@billtype Group By BillnumberId,Billtype) ");
                sql.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
            }
            // Creates a writeback row for each referenced order line that lacks one, so the
            // updates below have a row to join to. NOT EXISTS stops duplicates.
            sql.Append(" INSERT INTO Bill_OrderWriteBack (Billnumberid,Billtype,BillID) SELECT distinct FromBillnumberId,FromBillType,FromBillId from Bill_BuyPQSendBill where BillnumberId=@billnumberid and Billtype=@billtype and not exists (select 1 from Bill_OrderWriteBack where Bill_BuyPQSendBill.FromBillnumberId =Bill_OrderWriteBack.BillnumberId and Bill_BuyPQSendBill.FromBillType =Bill_OrderWriteBack.BillType and Bill_BuyPQSendBill.FromBillId =Bill_OrderWriteBack.BillId);"); ;
            sql.Append("update A set ");
            // A line's quantities count only while the stored header has IfAudit=1; otherwise 0 is
            // added. Example: an audited bill with rows of 4 and 6 against one order line changes
            // PQReachQty by 10, up or down depending on the operator.
            sql.Append(string.Format("A.PQReachQty=A.PQReachQty{0}(case when C.IfAudit=1 then B.Qty else 0 end),A.PQReachFloatQty=A.PQReachFloatQty{1}(case when C.IfAudit=1 then B.FloatQty else 0 end) ", opertor, opertor));
            sql.Append("from Bill_OrderWriteBack A ");
            // Rows of this bill that point to the same order line are summed, so each writeback
            // row is changed once.
            sql.Append("inner join (select BillnumberId,Billtype,FromBillnumberId,FromBillType,FromBillId,SUM(QTY) QTY,SUM(FloatQty) FloatQty from Bill_BuyPQSendBill where BillnumberId=@billnumberid and Billtype=@billtype Group By BillnumberId,Billtype,FromBillnumberId,FromBillType,FromBillId) B ON A.BillnumberId=B.FromBillnumberId and A.BillType=B.FromBillType and A.BillID=B.FromBillId ");
            sql.Append("inner join Bill_BuyPQIndex C ON B.BillnumberId=C.BillnumberId and B.BillType=C.BillType;");

            // An order line is done when the reached quantity meets its ordered Qty. For an order
            // of 20, a reach of 20 gives 1 and a reach of 19 gives 0.
            sql.Append("update A set A.IsPQDone=case when A.PQReachQty>=B.Qty then 1 else 0 end ");
            sql.Append("from Bill_OrderWriteBack A ");
            sql.Append("inner join Bill_OrderBill B ON A.BillnumberId=B.BillnumberId and A.BillType=B.BillType and A.BillId=B.Id ");
            sql.Append("inner join (select FromBillnumberId,FromBillType,FromBillId from Bill_BuyPQSendBill where BillnumberId=@billnumberid and Billtype=@billtype Group By FromBillnumberId,FromBillType,FromBillId) C ON A.BillnumberId=C.FromBillnumberId and A.BillType=C.FromBillType and A.BillID=C.FromBillId; ");

            // Sets each linked order header's flags from its lines with PQType 1 or 2. A flag is 1
            // only when every such line is done, and lines without a writeback row count as 0
            // through the left join and ISNULL. IsPQBillRefer is set to 1 unconditionally.
            sql.Append("update A set A.IsPQDone = b.IsPQDone,A.IsQCDone = b.IsQCDone,A.IsPQBillRefer=1 ");
            sql.Append("from dbo.Bill_OrderIndex A ");
            sql.Append("inner join (select ob.BillNumberID,ob.BillType,case when count(*) = sum(ISNULL(a.IsPQDone,0)) then 1 else 0 end IsPQDone,case when count(*) = sum(ISNULL(a.IsQCDone,0)) then 1 else 0 end IsQCDone from Bill_OrderBill ob left join Bill_OrderWriteBack a on ob.billnumberid=a.billnumberid and ob.billtype=a.billtype and a.BillId=ob.id ");
            sql.Append("inner join (select FromBillnumberId,FromBillType from Bill_BuyPQSendBill where BillnumberId=@billnumberid and Billtype=@billtype Group By FromBillnumberId,FromBillType) b on ob.BillNumberID = b.FromBillNumberID and ob.BillType = b.FromBillType where ob.PQType in (1,2) group by ob.BillNumberID,ob.BillType) ");
            sql.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
            // The statements run as one batch in the bill's transaction, in order, so the
            // writeback insert comes before the updates that depend on it.
            doMainContext.dbContext.Execute(sql.ToString(), new
            {
                billnumberid = doMainContext.Entity.BillNumberID,
                billtype = doMainContext.Entity.BillType
            }, doMainContext.dbContext.Transaction);
        }
    }
}
