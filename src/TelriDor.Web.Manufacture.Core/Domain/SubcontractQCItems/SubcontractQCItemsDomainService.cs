/*
 * Saves a subcontract quality-check report bill inside the caller's database context. Save
 * validates the bill, writes the header, writes the detail rows, and then flags the linked
 * subcontract receive product rows as having a report. The header has to be written first, because
 * inserting it assigns the BillNumberId that the detail save stamps onto every row and the final
 * update filters on. Details are kept in step with the database: rows missing from the incoming
 * list are deleted, rows with a positive ID are updated, and the rest are inserted. Every
 * statement goes through the same dbContext, and the final SQL passes its transaction explicitly.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Dogs;
using TelriDor.Repository.Entitys;
using Galbenia.Dependency;
using TelriDor.Web.Caches;
using System;
using System.Data;
using TelriDor.Repository;
using TelriDor.Web.Models;
using System.Linq;
using System.Linq.Expressions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQCItems
{
    internal class SubcontractQCItemsDomainService : BillBaseDominService, ISubcontractQCItemsDomainService, ISaveBillDomainProvider<Bill_SubcontractQCItemsBillEntity>, ITransientDependency
    {
        #region 依赖注入

        private readonly ICacheDefineManager defineManager;
        private readonly ITelriDorSession session;

        /// <summary>
        /// The dog service is handed to the base class, and Save later uses the inherited dog to
        /// build the validator.
        /// </summary>
        public SubcontractQCItemsDomainService(ICacheDefineManager defineManager, ITelriDorSession session, IDogsAppService dog) : base(dog)
        {
            this.session = session;
            this.defineManager = defineManager;
        }

        #endregion


        #region 保存业务范机

        /// <summary>
        /// Throws NullReferenceException when the context has no database context or no entity.
        /// Validation failures surface as exceptions from CheckBill, so nothing is written once a
        /// check fails.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SubcontractQCItemsBillEntity> context)
        {
            #region 前期验证
            var dbContext = context.dbContext;
            var BillMaster = context.Entity;
            //特殊
            if (dbContext == null || BillMaster == null)
            {
                throw new NullReferenceException("Save");
            }
            #endregion

            Domain.SubcontractQCItems.SubcontractQCItemsDomainValidator validator = new Domain.SubcontractQCItems.SubcontractQCItemsDomainValidator(session, dog);
            validator.CheckBill(context);
            #region 单据保存操作
            // The order matters because SaveCore assigns the header id that the update in
            // After_SaveCore filters on.
            Before_SaveCore(context);
            SaveCore(context);
            After_SaveCore(context);
            #endregion
            string result = string.Format("编号为：{0}的单据保存成功！", BillMaster.BillCode);
            BillHandleResult handleResult = new BillHandleResult();
            //返回成功消息
            handleResult.BillNumberid = BillMaster.BillNumberId;
            handleResult.Type = MsgType.WithOk;
            handleResult.Message = "质检报告保存成功！";
            return handleResult;
        }
        private void SaveCore(DomainEntityContext<Bill_SubcontractQCItemsBillEntity> context)
        {
            BillIndexSave(context);
            BillDetailDTSave(context);
        }
        #region 单据保存前 后事件

        /// <summary>
        /// 保存前事件
        /// </summary>
        /// <param name="doMainContext"></param>
        private void Before_SaveCore(DomainEntityContext<Bill_SubcontractQCItemsBillEntity> doMainContext)
        {

        }
        /// <summary>
        /// 保存后事件
        /// </summary>
        /// <param name="doMainContext"></param>
        private void After_SaveCore(DomainEntityContext<Bill_SubcontractQCItemsBillEntity> doMainContext)
        {
            //更新委外接收单表身是否存在质检报告
            WriteIsExistsQCItems(doMainContext);
        }
        #endregion

        #region 子方法
        /// <summary>
        /// 保存单据表头信息
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillIndexSave(DomainEntityContext<Bill_SubcontractQCItemsBillEntity> doMainContext)
        {
            var main = doMainContext.Entity;
            #region 表头DB操作

            // Every save marks the bill as draft and resets CreateDate. CreateDate is not in the
            // update column list, so only an insert stores it.
            main.Draft = true;
            main.CreateDate = DateTime.Now;
            main.BillTime = main.BillDate.ToDayAppendNowTime();
            #region 提交单据
            // A BillNumberId of zero or less means the header has never been stored. The insert's
            // return value becomes the id that the details and the receive-bill update depend on.
            if (main.BillNumberId <= 0)
            {
                //插入
                doMainContext.Entity.BillNumberId = doMainContext.dbContext.Insertable(main).Execute();
            }
            else
            {
                //更新单据
                main.LastUpdateTime = DateTime.Now;
                // An update writes only the listed columns, matched by BillNumberId and BillType,
                // so any other header field changed on the entity is not stored.
                doMainContext.dbContext.Updateable(main).UpdateColumns(a => new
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
                }).WhereColumns(a => new { a.BillNumberId, a.BillType }).Execute();
            }

            #endregion



            #endregion
        }

        private void BillDetailDTSave(DomainEntityContext<Bill_SubcontractQCItemsBillEntity> doMainContext)
        {
            #region 获取表身数据
            // Details must not be null, or ForEach throws before any detail row is written.
            var content = doMainContext.Entity.Details;

            content.ForEach(a =>
            {
                // Source-bill fields are copied from the header only onto rows that have no source
                // of their own, so rows that are already linked keep their link.
                if (doMainContext.Entity.FromBillID > 0 && a.FromBillID <= 0)
                {
                    //传递来源单据ID
                    a.FromBillID = doMainContext.Entity.FromBillID;
                    a.FromBillNumberID = doMainContext.Entity.FromBillNumberID;
                    a.FromBillType = doMainContext.Entity.FromBillType;
                    a.Remarks = a.Remarks.AsEmptyIfNull();
                    a.RelativeRowID = a.RelativeRowID.AsEmptyIfNull();
                }
                // Every row is stamped with the header's number and type, so the delete, update
                // and insert below all target this bill, including one that was just inserted.
                a.BillNumberId = doMainContext.Entity.BillNumberId;
                a.BillType = doMainContext.Entity.BillType;
            });
            #endregion

            #region  #region 获取表身操作类别数据集码


            // Deletes this bill's stored rows whose ID is not in the incoming list. For example,
            // stored rows 5, 7 and 9 against incoming rows 5 and 9 plus a new row with ID 0 delete
            // row 7, update rows 5 and 9, and insert the new row. An empty list deletes every
            // stored row.
            var ids = content.Select(b => b.ID).ToList();
            doMainContext.dbContext.Deleteable<Bill_SubcontractQCItemsBillDetailEntity>()
                .Where(a => a.BillNumberId == doMainContext.Entity.BillNumberId && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();
            #endregion

            #region 批量修改单据表身已有数据

            //修行中的所有数据集
            if (content.Any(a => a.ID > 0))
            {

                //修改明细表
                var _details = content.Where(a => a.ID > 0).ToList();
                // Existing rows are updated only in the listed columns, matched on bill number,
                // bill type and row ID.
                doMainContext.dbContext.UpdateableRange<Bill_SubcontractQCItemsBillDetailEntity>(_details).UpdateColumns(a => new
                {
                    Qty = a.Qty,
                    Remarks = a.Remarks,
                    ShowOrder = a.ShowOrder,
                    FloatQty = a.FloatQty,
                    QualifiedQty = a.QualifiedQty,
                    QualifiedFloatQty = a.QualifiedFloatQty,
                    FromBillNumberID = a.FromBillNumberID,
                    FromBillID = a.FromBillID,
                    FromBillType = a.FromBillType,
                    FailQty=a.FailQty,
                    FailFloatQty=a.FailFloatQty,FailResult=a.FailResult,
                    PQID=a.PQID,EID=a.EID,DID=a.DID
                }).WhereColumns(x => new { x.BillNumberId, x.BillType, x.ID }).Execute();
            }
            #endregion

            #region 新增表身信息
            //新增相应表身信息
            if (content.Any(a => a.ID <= 0))
            {

                //新增信息
                var _details = content.Where(a => a.ID <= 0).ToList();
                // Rows with an ID of zero or less are treated as new and inserted in one batch.
                doMainContext.dbContext.InsertableRange<Bill_SubcontractQCItemsBillDetailEntity>(_details).Execute();



            }
            #endregion
        }
        /// <summary>
        /// 保存委外接收单是否存在质检报告
        /// </summary>
        /// <param name="doMainContext"></param>
        private void WriteIsExistsQCItems(DomainEntityContext<Bill_SubcontractQCItemsBillEntity> doMainContext)
        {
            // Sets IsExistsQCItems to 1 on each receive product row that a saved report row points
            // to through its source bill number, source bill type and source row ID. This
            // statement only sets the flag and never clears it.
            string strSql = @"
                UPDATE a
                SET IsExistsQCItems=1
                FROM Bill_SubcontractReceiveBill_Product a
                INNER JOIN Bill_SubcontractQCItemsBill b
                ON b.FromBillNumberID=a.BillNumberID AND b.FromBillType=a.BillType AND b.FromBillID=a.ID
                WHERE b.BillNumberID=@intBillNumberID
                AND b.BillType=@intBillType
                ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@intBillNumberID", doMainContext.Entity.BillNumberId);
            // The bill type filter is the constant 830, not the entity's BillType.
            param.Add("@intBillType", 830);
            doMainContext.dbContext.Execute(strSql, param, doMainContext.dbContext.Transaction);

        }

        #endregion 
        #endregion
    }
}
