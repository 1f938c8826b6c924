/*
 * Saves a quality-check report inside the caller's database transaction. Save checks its inputs,
 * runs the validator and then calls the pre-save, core and post-save steps in that order. The core
 * step writes the header before the details, because each detail row takes the header's
 * BillNumberId, and a new bill only gets that value from the insert. After saving, one SQL update
 * sets IsExistsQCItems on the product rows that this bill's details point to. Every write passes
 * dbContext.Transaction, and nothing here commits it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia;
using TelriDor.Web.Config;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using AutoMapper;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCItems
{
    #region 领域服务
    internal class SelfMadeQCItemsDomainService : BillBaseDominService, ISelfMadeQCItemsDomainService
    {
        private readonly ICacheDefineManager defineManager;
        private readonly ITelriDorSession session;

        public SelfMadeQCItemsDomainService(ICacheDefineManager defineManager, ITelriDorSession session, IDogsAppService dog) : base(dog)
        {
            this.session = session;
            this.defineManager = defineManager;
        }

        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeQCItemsBillEntity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;
            // A missing database context or entity raises NullReferenceException with the message
            // "Save". A null context itself would fail earlier, when its members are read.
            if (dbContext == null || entity == null)
            {
                throw new NullReferenceException(nameof(Save));
            }

            //检查校验领域
            var domainValidator = new SelfMadeQCItemsDomainValidator(session, dog);
            // Validation runs before any write, so a rejected bill leaves the database unchanged.
            domainValidator.CheckBill(context);

            //保存领域
            Before_SaveCore(context);
            SaveCore(context);
            After_SaveCore(context);

            // For a new bill, BillNumberid carries the identity value just assigned by the insert.
            return new BillHandleResult()
            {
                BillNumberid = entity.BillNumberId,
                Type = MsgType.WithOk,
                Message = "质检报告保存成功！"
            };
        }


        #region 保存
        /// <summary>
        /// The header must be saved first, because the detail step copies entity.BillNumberId onto
        /// each row.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SelfMadeQCItemsBillEntity> context)
        {
            BillIndexSave(context);
            BillDetailDTSave(context);
        }

        private void Before_SaveCore(DomainEntityContext<Bill_SelfMadeQCItemsBillEntity> doMainContext)
        {
        }

        private void After_SaveCore(DomainEntityContext<Bill_SelfMadeQCItemsBillEntity> doMainContext)
        {
            //检测是否有质检项目
            WriteIsExistsQCItems(doMainContext);
        }

        private void BillIndexSave(DomainEntityContext<Bill_SelfMadeQCItemsBillEntity> doMainContext)
        {
            var billIndex = doMainContext.Entity;
            billIndex.Draft = true;
            billIndex.CreateDate = DateTime.Now;
            billIndex.BillTime = billIndex.BillDate.ToDayAppendNowTime();
            // Example: BillNumberId 0 takes the insert path; BillNumberId 55 updates the row with
            // key 55 and the same BillType.
            if (billIndex.BillNumberId <= 0)
            {
                doMainContext.Entity.BillNumberId = doMainContext.dbContext.Insertable(billIndex, doMainContext.dbContext.Transaction).Execute();
            }
            else
            {
                billIndex.LastUpdateTime = DateTime.Now;
                // Only the listed columns change. CreateDate, Maker and the qualified and fail
                // totals keep their stored values.
                doMainContext.dbContext.Updateable(billIndex, doMainContext.dbContext.Transaction).UpdateColumns(a => new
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
                }).WhereColumns(a => new { a.BillNumberId, a.BillType }).Execute();
            }
        }

        private void BillDetailDTSave(DomainEntityContext<Bill_SelfMadeQCItemsBillEntity> doMainContext)
        {
            var items = doMainContext.Entity.Details;
            items.ForEach(a =>
            {
                // Only rows with no source of their own inherit the header's source. Example: if
                // the header's FromBillID is 12, a row with 0 gets 12 and a row with 7 keeps 7.
                // Null Remarks and RelativeRowID become empty only inside this branch.
                if (doMainContext.Entity.FromBillID > 0 && a.FromBillID <= 0)
                {
                    //携带上单据头的来源信息
                    a.FromBillID = doMainContext.Entity.FromBillID;
                    a.FromBillNumberID = doMainContext.Entity.FromBillNumberID;
                    a.FromBillType = doMainContext.Entity.FromBillType;
                    a.Remarks = a.Remarks.AsEmptyIfNull();
                    a.RelativeRowID = a.RelativeRowID.AsEmptyIfNull();
                }
                // Runs after the header save, so new rows get the identity value of a newly
                // inserted header.
                a.BillNumberId = doMainContext.Entity.BillNumberId;
                a.BillType = doMainContext.Entity.BillType;
            });

            // New rows contribute IDs of 0 or less to this list. The delete must run before the
            // insert, because freshly inserted rows would have IDs missing from the list and would
            // be removed.
            var ids = items.Select(b => b.ID).ToList();

            doMainContext.dbContext.Deleteable<Bill_SelfMadeQCItemsBillDetailEntity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberId == doMainContext.Entity.BillNumberId && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID))
                .Execute();
            if (items.Any(a => a.ID > 0))
            {
                // Existing rows are matched on BillNumberId, BillType and ID. RelativeRowID is not
                // in the update list, so an edit to it is not stored.
                doMainContext.dbContext.UpdateableRange(items.Where(a => a.ID > 0).ToList(), doMainContext.dbContext.Transaction).UpdateColumns(a => new
                {
                    a.Qty,
                    a.Remarks,
                    a.ShowOrder,
                    a.FloatQty,
                    a.QualifiedQty,
                    a.QualifiedFloatQty,
                    a.FromBillNumberID,
                    a.FromBillID,
                    a.FromBillType,
                    a.FailQty,
                    a.FailFloatQty,
                    a.FailResult,
                    a.PQID,
                    a.EID,
                    a.DID
                }).WhereColumns(a => new { a.BillNumberId, a.BillType, a.ID }).Execute();
            }
            if (items.Any(a => a.ID <= 0))
            {
                // Rows with ID 0 or less are inserted as new detail rows of this bill.
                doMainContext.dbContext.InsertableRange(items.Where(a => a.ID <= 0).ToList(), doMainContext.dbContext.Transaction).Execute();
            }
        }

        //质检项目维护
        private void WriteIsExistsQCItems(DomainEntityContext<Bill_SelfMadeQCItemsBillEntity> doMainContext)
        {
            // Joins this bill's detail rows to product rows on the source bill number, type and
            // row ID. It flags only product rows that some detail row points to; detail rows
            // without a matching source change nothing.
            var sql = @"
                UPDATE a
                SET IsExistsQCItems=1
                FROM Bill_SelfMadeReceiveBill_Product a
                INNER JOIN Bill_SelfMadeQCItemsBill b
                ON b.FromBillNumberID=a.BillNumberID AND b.FromBillType=a.BillType AND b.FromBillID=a.ID
                WHERE b.BillNumberID=@intBillNumberID
                AND b.BillType=@intBillType
                ";
            var parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", doMainContext.Entity.BillNumberId);
            // Detail rows are matched on the fixed BillType value 730, so only details stored with
            // that type are joined.
            parameters.Add("@intBillType", 730);
            doMainContext.dbContext.Execute(sql, parameters, doMainContext.dbContext.Transaction);
        }

        #endregion
    }

    #endregion
}
