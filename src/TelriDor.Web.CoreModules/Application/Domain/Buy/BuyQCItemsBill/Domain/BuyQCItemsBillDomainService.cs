/*
 * Saves a quality-inspection report inside the caller's database transaction. Save reads the audit
 * status of a bill that already exists, refuses bills that are being audited or have passed audit,
 * then calls SaveCore, which validates, writes the header to Bill_BuyPQIndex, syncs the detail
 * rows in Bill_BuyQCItemsBill, flags the source purchase rows as inspected, and saves annexes,
 * custom columns and, depending on configuration, the code seed. The header must be written first,
 * because a new bill's identity becomes the BillNumberID that every later step uses as its key. On
 * failure the transaction is rolled back here; nothing in this class commits it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.BillPublicService.CommonDomain;
using Galbenia.Dependency;
using JalviTec.ORM;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Config;
using System.Data.SqlClient;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Domain;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Languages;
using TelriDor.Web.BillPublicService.Auditing;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Domain
{
    /// <summary>
    /// 质检报告领域服务类
    /// </summary>
    public class BuyQCItemsBillDomainService : BillBaseDominService, IBuyQCItemsBillDomainService, ITransientDependency
    {
        /// <summary>
        ///数据仓储服务连接工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 当前事物执行的服务对象
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 质检报告实体
        /// </summary>
        protected BuyQCItemsBillEntity BuyQCItemsBillEntity { get; set; }

        /// <summary>
        /// 日志服务类
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 公共领域服务
        /// </summary>
        protected TelriDor.Web.BillPublicService.CommonDomain.CommonDomainService commonDomainService { get; }

        /// <summary>
        /// The dog service goes to the base class; the factory is only stored, since every save
        /// runs on the dbContext that comes with the DomainEntityContext.
        /// </summary>
        public BuyQCItemsBillDomainService(IDbContextFactory dbContextFacotry, IDogsAppService dog) : base(dog)
        {
            DbContextFacotry = dbContextFacotry;
            commonDomainService = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainService();
        }

        #region 接口方法

        /// <summary>
        /// 保存单据
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<BuyQCItemsBillEntity> doMainContext)
        {
            try
            {
                var isAudit = IfAuditStatus.OriginalDraft;
                // Resolves the auditing provider from the container on each save; it is used only
                // when the bill already exists.
                var provider = IocInstance.Resolve<IBillAuditingProvider>("");
                //获得单据状态之前，先判断是否启用了审批
                if (doMainContext.Entity.BillNumberID > 0)
                {
                    var queryDto = new QueryBillStatusDto
                    {
                        BillnumberID = doMainContext.Entity.BillNumberID,
                        BillType = doMainContext.Entity.BillType
                    };
                    // Only saved bills (BillNumberID > 0) have a status to query; a new bill keeps
                    // OriginalDraft.
                    isAudit = provider.QueryBillStatus(doMainContext.dbContext, queryDto);
                }
                // The status is copied onto the entity so that BillIndexSave writes it to the
                // IfAudit column and SaveCore can test it for NoNeedAudit.
                doMainContext.Entity.IfAudit = (int)isAudit;

                // A bill in Auditing or EndPassed gets an error result before anything is written,
                // so there is nothing to roll back.
                if (isAudit == IfAuditStatus.Auditing || isAudit == IfAuditStatus.EndPassed)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", doMainContext.Entity.BillCode)
                    };
                }

                //集团公司审批标记为已修改或已弃审，则改为保存状态
                if (isAudit == IfAuditStatus.Modified || isAudit == IfAuditStatus.TurnDown)
                {
                    // Modified and TurnDown bills drop back to OriginalDraft, so saving them
                    // restarts the audit cycle.
                    doMainContext.Entity.IfAudit = (int)IfAuditStatus.OriginalDraft;
                }

                this.SaveCore(doMainContext);
                return new BillHandleResult
                {
                    BillNumberid = doMainContext.Entity.BillNumberID,
                    Type = MsgType.WithOk,
                    Message = "质检报告保存成功！"
                };
            }
            catch (BillHandleResultException e)
            {
                // Validation failures arrive as BillHandleResultException; after the rollback
                // their prepared result is returned to the caller instead of an exception.
                doMainContext.dbContext.Rollback();
                return e.HandleResult;
            }
            catch
            {
                // Any other exception is rethrown with its stack intact once the transaction has
                // been rolled back.
                doMainContext.dbContext.Rollback();
                throw;
            }
        }

        #endregion

        #region 内部方法

        /// <summary>
        /// 保存单据核心方法
        /// </summary>
        /// <param name="doMainContext"></param>
        private void SaveCore(DomainEntityContext<BuyQCItemsBillEntity> doMainContext)
        {
            // A new BaseDomainService is bound to this call's dbContext, so the annex,
            // custom-column and seed writes go through the same context as the bill rows.
            BaseUtil = new BaseDomainService(doMainContext.dbContext);
            BuyQCItemsBillDomainValidator buyQCItemsBillDomainValidator = new BuyQCItemsBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);
            // Validation runs before any write, and the core-data flag is always passed as true.
            // It sees the incoming Draft flag, because BillIndexSave only sets Draft afterwards.
            buyQCItemsBillDomainValidator.ProcessValidation(true, false);
            BillIndexSave(doMainContext);
            // Details are saved after the header because each row copies the header's
            // BillNumberID, which a new bill only gets from the header insert.
            BillDetailDTSave(doMainContext);
            // Must follow the detail save, because its UPDATE joins the rows just written to
            // Bill_BuyQCItemsBill.
            WriteIsExistsQCItems(doMainContext);
            if (doMainContext.Entity.IfAudit == (int)IfAuditStatus.NoNeedAudit) WriteRelativeData(doMainContext);
            BaseUtil.SaveAnnex(doMainContext.Entity.BillType, doMainContext.Entity.FileIDList, doMainContext.Entity.BillNumberID);
            //保存自定义栏目
            BaseUtil.CustomColumnsSave(doMainContext.Entity.BillNumberID, (int)doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail);
            //保存单据种子编码
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The seed is recorded only when BillCodeCreateTime is "0".
                BaseUtil.SaveSeed(doMainContext.Entity.BillNumberID, doMainContext.Entity.BillDate, doMainContext.Entity.BillType, doMainContext.Entity.BillCode);
            }
        }

        /// <summary>
        /// 保存单据头部信息
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillIndexSave(DomainEntityContext<BuyQCItemsBillEntity> doMainContext)
        {
            // This is the same object as doMainContext.Entity, so the assignments below also
            // change the context's entity.
            BuyQCItemsBillEntity entity = doMainContext.Entity;
            //设置单据头部信息
            entity.Draft = true;
            // CreateDate is set on every save, but the update column list below leaves it out, so
            // only an insert stores it.
            entity.CreateDate = DateTime.Now;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();

            if (entity.BillNumberID <= 0)
            {
                // The insert returns the new identity, which becomes the BillNumberID that every
                // later step uses.
                doMainContext.Entity.BillNumberID = doMainContext.dbContext.Insertable(entity, doMainContext.dbContext.Transaction).Execute();
            }
            else
            {
                //修改人只获取Token里的
                entity.Reviser = doMainContext.EID;
                entity.LastUpdateTime = DateTime.Now;
                // Example: IsAllModify false gives Draft true, and that value is written by the
                // extra UpdateColumns call. IsAllModify true gives Draft false in memory, but the
                // column is not in the update list, so the stored Draft stays unchanged.
                entity.Draft = !entity.IsAllModify;
                // Only the listed columns are written, so Maker and CreateDate keep their stored
                // values on an update.
                var updateable = doMainContext.dbContext.Updateable(entity, doMainContext.dbContext.Transaction).UpdateColumns(a => new { a.BillDate, a.BillTime, a.BillCode, a.EID, a.DID, a.SID, a.Reviser, a.Explain, a.Comment, a.Auditor, a.IfAudit, a.CheckTime, a.ImportType, a.LastUpdateTime, a.TotalQty, a.FromBillNumberID, a.FromBillType, a.FromBillID }); ;
                if (!entity.IsAllModify)
                {
                    updateable.UpdateColumns(a => new { a.Draft });
                }
                // The row is matched on BillNumberID plus BillType, not on BillNumberID alone.
                updateable.WhereColumns(a => new { a.BillNumberID, a.BillType }).Execute();
            }
        }


            /// <summary>
            /// 数据是否已检验
            /// </summary>
            /// <param name="doMainContext"></param>
            private void WriteIsExistsQCItems(DomainEntityContext<BuyQCItemsBillEntity> doMainContext)
            {
                // Sets IsExistsQCItems to 1 on each purchase row that a detail row of this report
                // points to through its From keys. The bill type is the fixed QC report type, not
                // the entity's BillType.
                var strSql = @"
                UPDATE a
                SET IsExistsQCItems=1
                FROM Bill_BuyBill a
                INNER JOIN Bill_BuyQCItemsBill b
                ON b.FromBillNumberID=a.BillNumberID AND b.FromBillType=a.BillType AND b.FromBillID=a.ID
                WHERE b.BillNumberID=@intBillNumberID
                AND b.BillType=@intBillType
                ";
                // Runs in the context's transaction, so it is rolled back together with the bill
                // if a later step fails.
                doMainContext.dbContext.Execute(strSql, new SqlDbParameters()
                    .Add("@intBillNumberID", doMainContext.Entity.BillNumberID)
                    .Add("@intBillType", (int)BillType.BUY_QCItemsBILL_VCHTYPE), doMainContext.dbContext.Transaction);
            }

            /// <summary>
            /// 保存单据明细信息
            /// </summary>
            /// <param name="doMainContext"></param>
            private void BillDetailDTSave(DomainEntityContext<BuyQCItemsBillEntity> doMainContext)
            {
                List<BuyQCItemsBillDetailEntity> detailList = doMainContext.Entity.Details;
                // Every row gets the header's number and type. Each row's source keys are
                // overwritten with the header's, so all rows point to the same source row.
                detailList.ForEach(a =>
                {
                    a.BillNumberID = doMainContext.Entity.BillNumberID;
                    a.BillType = doMainContext.Entity.BillType;
                    a.FromBillNumberID = doMainContext.Entity.FromBillNumberID;
                    a.FromBillType = doMainContext.Entity.FromBillType;
                    a.FromBillID = doMainContext.Entity.FromBillID;
                });

                //获取要删除的行ID
                List<int> ids = doMainContext.Entity.Details.Select(b => b.ID).ToList();
                //删除已经存在数据库而此次单据保存 却没有的行
                doMainContext.dbContext.Deleteable<BuyQCItemsBillDetailEntity>(doMainContext.dbContext.Transaction).Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID)).Execute();

                //修改原单据行
                if (detailList.Any(a => a.ID > 0))
                {
                    // The delete step above has already removed stored rows whose ID is missing
                    // from the incoming list. Example: stored rows 5, 6 and 7; incoming rows 5, 7
                    // and one with ID 0. Row 6 is deleted, rows 5 and 7 are updated here, and the
                    // new row is inserted below.
                    var upList = detailList.Where(a => a.ID > 0);
                    // Matching on BillNumberID, BillType and ID means an ID that belongs to
                    // another bill updates nothing.
                    doMainContext.dbContext.UpdateableRange(upList, doMainContext.dbContext.Transaction).UpdateColumns(a => new {
                        a.Qty,
                        a.BillNumberID,
                        a.BillType,
                        a.BillID,
                        a.PQID,
                        a.EID,
                        a.DID,
                        a.Remarks,
                        a.ShowOrder,
                        a.FloatQty,
                        a.FromBillNumberID,
                        a.FromBillID,
                        a.FromBillType,
                        a.QualifiedQty,
                        a.QualifiedFloatQty,
                        a.FailQty,
                        a.FailFloatQty,
                        a.FailResult,
                    })
                        .WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID }).Execute();
                }

                //增加新的单据行
                if (detailList.Any(a => a.ID <= 0))
                {
                    // Rows with ID <= 0 are new; ToList fixes the set before the insert runs.
                    List<BuyQCItemsBillDetailEntity> insertDetailList = detailList.Where(a => a.ID <= 0).ToList();
                    doMainContext.dbContext.InsertableRange(insertDetailList, doMainContext.dbContext.Transaction).Execute();
                }
            }

            /// <summary>
            /// 写入关联单据的数据
            /// </summary>
            /// <param name="doMainContext"></param>
            private void WriteRelativeData(DomainEntityContext<BuyQCItemsBillEntity> doMainContext, bool isDeduction = false)
            {
                var symbol = "+";
                if (isDeduction)
                {
                    symbol = "-";
                }
                var strSql = new StringBuilder();

            } 
        #endregion
    }
}
