/*
 * Saves purchase QC reject bills and writes reference flags and quantities back to the QC bills
 * and fail-bill details they come from. Save runs SaveCore inside a context and transaction owned
 * by the caller, while GenerateSave opens its own context and saves a whole list in one
 * transaction, logging each bill. SaveCore always runs the same sequence: validate, write the
 * header, sync the details, save annexes and custom columns, optionally save the seed, then write
 * back to the source rows. The write-back finishes with SQL that sets IsRejectDone on source rows
 * once no unreferenced FailType 0 failure remains.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Domain;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using JalviTec.ORM;
using static TelriDor.StringExtensions;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Domain
{
    public class BuyQCRejectBillDomainService : BillBaseDominService, IBuyQCRejectBillDomainService, ITransientDependency
    {
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// 连接工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Reassigned on every SaveCore call so it is bound to the database context of the bill
        /// currently being saved.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; } 

        /// <summary>
        /// GenerateSave sets this to each item as the loop reaches it.
        /// </summary>
        protected BuyQCRejectBillEntity buyQCRejectBillEntity { get; set; }

        protected CommonDomainService commonDomainService { get; }

        /// <summary>
        /// The common domain service is created here rather than injected, and dog is handed
        /// straight to the base class.
        /// </summary>
        public BuyQCRejectBillDomainService(IDbContextFactory dbContextFacotry, IDogsAppService dog) : base(dog)
        {
            this.DbContextFacotry = dbContextFacotry;
            commonDomainService = new CommonDomainService();
        }

        /// <summary>
        /// This method never begins or commits the transaction, so the caller owns the commit. On
        /// any failure it rolls back first, then either returns the exception's HandleResult or
        /// rethrows.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<BuyQCRejectBillEntity> doMainContext)
        {
            try
            {
                SaveCore(doMainContext);
                return new BillHandleResult
                {
                    BillNumberid = doMainContext.Entity.BillNumberID,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{doMainContext.Entity.BillCode}的单据保存成功！"
                };
            }
            catch (BillHandleResultException ex)
            {
                doMainContext.dbContext.Rollback();
                return ex.HandleResult;
            }
            catch
            {
                doMainContext.dbContext.Rollback();
                throw;
            }
        }

        /// <summary>
        /// 单据生成保存
        /// </summary>
        public BillBatchHandleResult GenerateSave(IList<BuyQCRejectBillEntity> list, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type)
        {
            // An empty list still opens and commits a transaction and returns Success with empty
            // id and code lists.
            if (list == null)
                throw new System.NullReferenceException(nameof(list));

            IList<long> billNumberid = new List<long>();
            IList<string> billCodes = new List<string>();

            using (var dbContext = DbContextFacotry.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    // All items share one transaction, so if a later item fails, every item saved
                    // before it is rolled back as well.
                    foreach (var item in list)
                    {
                        buyQCRejectBillEntity = item;
                        SaveCore(new DomainEntityContext<BuyQCRejectBillEntity>(dbContext, item, eid));

                        billNumberid.Add(item.BillNumberID);
                        // Each code is wrapped in brackets for the result metadata, so a code of X
                        // becomes "【X】".
                        billCodes.Add(string.Format("【{0}】", item.BillCode));
                        // One operation log is written per saved bill. The eid parameter goes in
                        // as operateeid, while the eid entry holds the bill's own EID.
                        commonDomainService.RecordBillOperationLog(new HashObject()
                        {
                            { "billnumberid", item.BillNumberID },
                            { "billtype", item.BillType },
                            { "billcode", item.BillCode },
                            { "billdate", item.BillDate },
                            { "dealbid", item.DealBID },
                            { "eid", item.EID },
                            { "did", item.DID },
                            { "operationtype", type },
                            { "operateeid", eid },
                            { "draft", item.Draft },
                            { "ip", commonDomainService.GetIP() }
                        });
                    }

                    // The commit happens only after every item has been saved and logged.
                    dbContext.Commit();

                    return new BillBatchHandleResult
                    {
                        BillNumberid = billNumberid,
                        Message = "",
                        State = BillHandleState.Success,
                        MetaData = billCodes
                    };
                }
                catch (BillHandleResultException ex)
                {
                    // Error results carry an empty id list and no MetaData, whichever exception
                    // type was caught.
                    dbContext.Rollback();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = ex.HandleResult.Message,
                        State = BillHandleState.Error

                    };
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = ex.Message,
                        State = BillHandleState.Error

                    };
                }
            }
        }

        #region * Save Methods *
        /// <summary>
        /// The order of steps matters. The header is written before the details, annexes and custom
        /// columns because a new bill only receives its BillNumberID on insert. The write-back runs
        /// last because its SQL reads the rows saved here.
        /// </summary>
        private void SaveCore(DomainEntityContext<BuyQCRejectBillEntity> doMainContext)
        {
            this.BaseUtil = new BaseDomainService(doMainContext.dbContext);
            var domainValidator = new BuyQCRejectBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);

            domainValidator.ProcessValidation(true, false);

            BillIndexSave(doMainContext);

            BillDetailDTSave(doMainContext);
            BaseUtil.SaveAnnex(doMainContext.Entity.BillType, doMainContext.Entity.FileIDList, doMainContext.Entity.BillNumberID);
            //保存自定义列
            BaseUtil.CustomColumnsSave(doMainContext.Entity.BillNumberID, (int)doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail);

            // The seed is saved only when this setting equals "0".
            if (UserConfigSetting.BillCodeCreateTime == "0")
                BaseUtil.SaveSeed(doMainContext.Entity.BillNumberID, doMainContext.Entity.BillDate, doMainContext.Entity.BillType, doMainContext.Entity.BillCode);

            WriteBackData(doMainContext);
        }

        private void BillIndexSave(DomainEntityContext<BuyQCRejectBillEntity> doMainContext)
        {
            var entity = doMainContext.Entity;
            // Draft is set to true on every save, but only the insert path writes it to the table.
            entity.Draft = true;

            entity.CreateDate = DateTime.Now;

            // BillTime is derived from BillDate through ToDayAppendNowTime.
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();

            // A BillNumberID of zero or less means a new bill, and the value returned by the
            // insert becomes its id. Otherwise only the listed columns are updated, matched on
            // BillNumberID and BillType, so CreateDate, BillTime and Draft keep their stored
            // values.
            if (entity.BillNumberID <= 0)
                doMainContext.Entity.BillNumberID = doMainContext.dbContext.Insertable(entity, doMainContext.dbContext.Transaction).Execute();
            else
            {
                entity.Reviser = doMainContext.EID;
                entity.LastUpdateTime = DateTime.Now;
                doMainContext.dbContext.Updateable<BuyQCRejectBillEntity>(entity, doMainContext.dbContext.Transaction).UpdateColumns(a => new
                {
                    a.BillCode,
                    a.EID,
                    a.DID,
                    a.Reviser,
                    a.LastUpdateTime,
                    a.Explain,
                    a.Comment
                }).WhereColumns(a => new { a.BillNumberID, a.BillType }).Execute();
            }
        }
        /// <summary>
        /// Details are synced as a diff against the stored rows. For example, if rows 1, 2 and 3
        /// are stored and the list holds row 2 plus a new row with ID 0, rows 1 and 3 are deleted,
        /// row 2 has only its Remarks updated, and the new row is inserted.
        /// </summary>
        private void BillDetailDTSave(DomainEntityContext<BuyQCRejectBillEntity> doMainContext)
        {
            var list = doMainContext.Entity.Details;
            list.ForEach(a =>
            {
                // Every line is stamped with the header's keys, so lines of a new bill pick up the
                // id assigned just before.
                a.BillNumberID = doMainContext.Entity.BillNumberID;
                a.BillType = doMainContext.Entity.BillType;
            });

            var ids = doMainContext.Entity.Details.Select(b => b.ID).ToList();
            // The delete has to run before the insert. New lines carry an ID of zero or less,
            // which matches no stored row, so they cannot protect old rows from deletion.
            doMainContext.dbContext.Deleteable<BuyQCRejectBillDetailEntity>(doMainContext.dbContext.Transaction).Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();

            if (list.Any(a => a.ID > 0))
            {
                var updateList = list.Where(a => a.ID > 0).ToList();
                doMainContext.dbContext.UpdateableRange(updateList, doMainContext.dbContext.Transaction).UpdateColumns(a => new
                {
                    a.Remarks
                }).WhereColumns(a => new
                {
                    a.BillNumberID,
                    a.BillType,
                    a.ID
                }).Execute();
            }//更新

            if (list.Any(a => a.ID <= 0))
            {
                var addList = list.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext.InsertableRange(addList, doMainContext.dbContext.Transaction).Execute();
            }//新增
        }

        private void WriteBackData(DomainEntityContext<BuyQCRejectBillEntity> doMainContext)
        {
            var rejectBillList = new List<BuyQCRejectBillEntity>();
            var pqBillList = new List<Bill_BuyQCBill>();
            var failBillList = new List<BuyQCFailBillDetailEntity>();

            // Lines are grouped by source bill number, type and line ID, so each distinct source
            // QC bill line gets exactly one update entry.
            var rejectBillGroup = doMainContext.Entity.Details.GroupBy(s => new { s.FromBillNumberID, s.FromBillType, s.FromBillID });
            foreach (var item in rejectBillGroup)
            {
                pqBillList.Add(new Bill_BuyQCBill
                {
                    BillNumberId = item.Key.FromBillNumberID.ParseToInt(0),
                    BillType = (int)item.Key.FromBillType,
                    ID = item.Key.FromBillID.ParseToInt(0),
                    IsRejectBillRefer = true
                });

                // This list is keyed only on source bill number and type, so several lines from
                // the same source bill produce a single IsRejectBillRefer update.
                if (!rejectBillList.Any(s => s.BillNumberID == item.Key.FromBillNumberID && s.BillType == item.Key.FromBillType))
                {
                    rejectBillList.Add(new BuyQCRejectBillEntity
                    {
                        BillNumberID = item.Key.FromBillNumberID,
                        BillType = item.Key.FromBillType,
                        IsRejectBillRefer = true
                    });
                }
            }

            // Fail-bill details are not grouped. Each line sets its referenced fail detail's
            // ReachQty and ReachFloatQty to that line's own Qty and FloatQty.
            foreach (var item in doMainContext.Entity.Details)
            {
                failBillList.Add(new BuyQCFailBillDetailEntity
                {
                    BillNumberID = item.FromBillNumberID.ParseToInt(0),
                    BillType = item.FromBillType,
                    ID = item.FromFailBillID.ParseToInt(0),
                    ReachQty = item.Qty,
                    ReachFloatQty = item.FloatQty,
                    IsBillRefer = true
                });
            }

            // Each bulk update writes only the listed columns on rows matched by the key columns,
            // so all other fields of the placeholder objects are ignored.
            doMainContext.dbContext.UpdateableRange(rejectBillList, doMainContext.dbContext.Transaction).UpdateColumns(a => new
            {
                a.IsRejectBillRefer
            }).WhereColumns(a => new
            {
                a.BillNumberID,
                a.BillType
            }).Execute();

            doMainContext.dbContext.UpdateableRange(pqBillList, doMainContext.dbContext.Transaction).UpdateColumns(a => new
            {
                a.IsRejectBillRefer
            }).WhereColumns(a => new
            {
                a.BillNumberId,
                a.BillType,
                a.ID
            }).Execute();

            doMainContext.dbContext.UpdateableRange(failBillList, doMainContext.dbContext.Transaction).UpdateColumns(a => new
            {
                a.ReachQty,
                a.ReachFloatQty,
                a.IsBillRefer
            }).WhereColumns(a => new
            {
                a.BillNumberID,
                a.BillType,
                a.ID
            }).Execute();

            #region # 更新待来料检验状态
            //退待来料检验状态
            var updateStatusSql = @"update b set IsRejectDone=1 from Bill_BuyQCBill b 
INNER JOIN Bill_BuyQCRejectBill br on br.FromBillNumberID = b.BillNumberId and br.FromBillType = b.BillType and br.FromBillID = b.ID
where br.BillNumberID = @BillNumberID and not exists(
    select 1 from Bill_BuyQCFailBill r
    where r.BillNumberId = b.BillNumberId and r.BillType = b.BillType and r.Billid = b.ID and r.FailType = 0 and r.IsBillRefer = 0
);
update b set IsRejectDone=1 from Bill_BuyPQIndex b
INNER JOIN Bill_BuyQCBill bc on bc.BillNumberId=b.BillNumberId and bc.BillType=b.BillType
INNER JOIN Bill_BuyQCRejectBill br on br.FromBillNumberID=bc.BillNumberId and br.FromBillType=bc.BillType and br.FromBillID=bc.ID
where br.BillNumberID=@BillNumberID and not exists(
	select 1 from Bill_BuyQCFailBill r
	where r.BillNumberId=b.BillNumberId and r.BillType=b.BillType and r.FailType=0 and r.IsBillRefer=0
);
";
#endregion
            // The first statement sets IsRejectDone on each QC bill line linked to this reject
            // bill, but only if no fail record with FailType 0 and IsBillRefer 0 still points at
            // that line. The second statement marks the whole Bill_BuyPQIndex bill, and its check
            // spans every line of that bill, because it does not filter on Billid.
            doMainContext.dbContext.Execute(updateStatusSql, new { BillNumberID = doMainContext.Entity.BillNumberID }, doMainContext.dbContext.Transaction);
        }

        #endregion
    }
}
