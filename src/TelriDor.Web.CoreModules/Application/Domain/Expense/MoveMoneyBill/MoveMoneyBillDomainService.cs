/*
 * Saves, posts and loads a bill made of one header row and detail lines split into incoming
 * (Details) and outgoing (OutDetails) entries. Most writes use the caller's transaction carried by
 * DomainEntityContext. Save writes a draft through SaveCore and then asks the audit provider's
 * Verify what to report. SavePass and Pass first read the bill's audit status on a separate
 * short-lived context and refuse bills waiting for audit or turned down. They then optionally run
 * SaveCore, run the same Verify and finish with PassCore, which calls the posting stored
 * procedure. SaveCore and PassCore each rebind the shared BaseUtil field to the current context,
 * so BaseUtil is null until one of them has run on this instance.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain;
using TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;

namespace TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill
{
    public class MoveMoneyBillDomainService : IMoveMoneyBillDomainService, ITransientDependency
    {
        private MultipleAccountAsBillService multAccountAsBillService;
        protected IDbContext DbContext { get; set; }
        /// <summary>
        /// Supplies the separate contexts that SavePass, Pass and LoadBill open for reads outside
        /// the caller's transaction.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Helper bound to one IDbContext. SaveCore and PassCore replace it on every call, so it
        /// always points at the context of the latest call on this instance.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Defaults to IocInstance.Log, and only the general catch in Save writes to it.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Only the factory and the multiple-account service are stored here, and BaseUtil stays
        /// null until SaveCore or PassCore assigns it.
        /// </summary>
        public MoveMoneyBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            this.DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
        }

        #region method        
        /// <summary>
        /// 修改单据审核
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        public void UpdateBillAuditState(IDbContext dbContext, MoveMoneyBillEntity entity)
        {
            // Runs the GP_BillAuditCheck procedure in the caller's current transaction with the
            // bill number, the bill type as an int, DID and the fixed table name Bill_ARAPIndex.
            // No output parameter is read back.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BillNumberId", entity.BillNumberID);
            parameters.Add("@BillType", (int)entity.BillType);
            parameters.Add("@DID", entity.DID);
            parameters.Add("@TableName", "Bill_ARAPIndex");
            dbContext.Execute("GP_BillAuditCheck", parameters, dbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 存草稿
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        public BillHandleResult Save(DomainEntityContext<MoveMoneyBillEntity> doMainContext)
        {
            // Everything below uses the caller's dbContext and its transaction, and both catch
            // blocks roll that transaction back.
            try
            {
                #region 1 初始化预审核信息
                // The audit provider is resolved from the container on every call rather than
                // injected.
                IBillAuditingProvider auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
                QueryBillStatusDto queryBillStatusDto = new QueryBillStatusDto
                {

                    BillnumberID = doMainContext.Entity.BillNumberID,
                    BillType = doMainContext.Entity.BillType,

                };

                // This status read runs on the caller's context, unlike SavePass and Pass, which
                // read it on a separate context from the factory.
                IfAuditStatus auditAtatus = auditProvider.QueryBillStatus(doMainContext.dbContext, queryBillStatusDto);//获取草稿的审核状态
                // A bill waiting for audit or turned down falls back to OriginalDraft before it is
                // rewritten, and any other status is kept, e.g. AuditedPass stays AuditedPass.
                if (auditAtatus == IfAuditStatus.TurnDown || auditAtatus == IfAuditStatus.WaitAudit)
                {
                    doMainContext.Entity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                else
                {
                    doMainContext.Entity.IfAudit = auditAtatus;
                }

                //2 保存草稿
                SaveCore(doMainContext);
                // The message is built only after SaveCore returned, so it exists only once
                // validation and every write succeeded. The Error branch puts it in front of the
                // audit message.
                string msg = $"编号为：{doMainContext.Entity.BillCode}的单据保存成功！";

                //预审核处理
                var config = new MapperConfiguration(configExpression =>
                {
                    // The mapping configuration is rebuilt on each call. The detail map is
                    // registered so that nested MoveMoneyBillDetailEntity values can map to
                    // AuditingReasonDetailsParams.
                    configExpression.CreateMap<MoveMoneyBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<MoveMoneyBillDetailEntity, AuditingReasonDetailsParams>();
                });
                var mapper = config.CreateMapper();
                AuditingReasonParams auditParams = mapper.Map<AuditingReasonParams>(doMainContext.Entity);
                // The user-defined header and detail values are copied by hand after mapping and
                // replace whatever the mapper put into these two members.
                auditParams.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                auditParams.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                // The verdict only decides what is reported and whether the bill is flagged
                // WaitAudit. The draft itself has already been written by SaveCore.
                AuditingVerifyResult verifyResult = auditProvider.Verify(auditParams);

                // Returns State -1 with the save message and the audit message joined by a
                // newline, without rolling back what SaveCore wrote.
                if (verifyResult.Result(AuditingResult.Error))
                {
                    //草稿审核不通过（视为保存失败，因为草稿本身不属于审核查询范围）
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = (BillHandleState)(-1),
                        Type = MsgType.WithOk,
                        Message = $"{msg}\n审核结果:{verifyResult.Msg}"
                    };
                }
                else if (verifyResult.Result(AuditingResult.NotSet))
                {
                    //无需审核
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = (BillHandleState)0,
                        Type = MsgType.WithOk,
                        MetaData = verifyResult.Msg,
                        Message = $"编号为：{doMainContext.Entity.BillCode}的单据保存成功！"
                    };
                }
                else if (verifyResult.Result(AuditingResult.WithAuditConfirm) || verifyResult.Result(AuditingResult.WithAuditConfirm))
                {
                    //需要审核或者变为需要审核
                    BillAuditUpdateDto billAuditUpdate = new BillAuditUpdateDto
                    {
                        BillnumberID = doMainContext.Entity.BillNumberID,
                        BillType = doMainContext.Entity.BillType,
                        UpdateStatus = IfAuditStatus.WaitAudit,

                    };
                    // Flags the bill WaitAudit in the database through the caller's context. The
                    // next line mirrors that status on the entity so the caller sees the same
                    // value.
                    auditProvider.UpdateBillIfAudit(doMainContext.dbContext, billAuditUpdate);
                    doMainContext.Entity.IfAudit = IfAuditStatus.WaitAudit;
                }
                // Reached after the confirm branch, or when Verify reports none of the tested
                // results. State is left at its default, and Type is default(MsgType) rather than
                // WithOk.
                return new BillHandleResult
                {
                    BillNumberid = doMainContext.Entity.BillNumberID,
                    Type = default(MsgType),
                    Message = $"编号为：{doMainContext.Entity.BillCode}的单据保存成功！"
                };
                #endregion
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException from validation or from a write undoes the whole
                // transaction, and the result it carries is returned in place of a normal one.
                doMainContext.dbContext.Rollback();
                return ex.HandleResult;
            }
            catch (Exception ex)
            {
                // Any other failure is logged as fatal and the transaction is rolled back before
                // the exception reaches the caller.
                Logger.Log(LogLevel.Fatal, "Save错误", ex);
                doMainContext.dbContext.Rollback();
                throw ex;
            }
        }

        private void SaveCore(DomainEntityContext<MoveMoneyBillEntity> doMainContext)
        {
            // Rebinding here makes the annex, custom-column, seed and initial-effect writes below
            // join the same transaction as the header and lines.
            BaseUtil = new BaseDomainService(doMainContext.dbContext);
            //校验
            MoveMoneyBillDomainValidator validator = new MoveMoneyBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);
            // Validation runs before any write, so if it throws, none of the writes below happen.
            validator.ProcessValidation(true, false);

            //主表保存
            BillIndexSave(doMainContext);
            //明细保存-主表明细
            BillDetailDTSave(doMainContext);
            //附件保存
            BaseUtil.SaveAnnex(doMainContext.Entity.BillType, doMainContext.Entity.FileIDList, doMainContext.Entity.BillNumberID);
            //自定义列保存
            BaseUtil.CustomColumnsSave(doMainContext.Entity.BillNumberID, (int)doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail);

            //保存编码
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The code seed is stored at save time only when BillCodeCreateTime is "0".
                // PassCore stores it at posting time when the setting is "2", and for any other
                // value neither method stores it.
                BaseUtil.SaveSeed(doMainContext.Entity.BillNumberID, doMainContext.Entity.BillDate, doMainContext.Entity.BillType, doMainContext.Entity.BillCode);
            }

            //保存前影响
            if (doMainContext.Entity.IsIni)
            {
                // Only bills flagged IsIni get this write, after their header and lines exist.
                BaseUtil.SaveIniBillEffect(doMainContext.Entity.BillNumberID, doMainContext.Entity.BillType);
            }
        }

        /// <summary>
        /// 主表保存
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillIndexSave(DomainEntityContext<MoveMoneyBillEntity> doMainContext)
        {
            // entity is the same object as doMainContext.Entity, so every field set below stays
            // visible to the caller and to BillDetailDTSave.
            MoveMoneyBillEntity entity = doMainContext.Entity;
            entity.Draft = true;
            entity.CreateDate = DateTime.Now;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();

            // A non-positive BillNumberID means a new bill, and the value returned by the insert
            // becomes BillNumberID. BillDetailDTSave then copies this BillNumberID onto every
            // line.
            if (entity.BillNumberID <= 0)
            {
                doMainContext.Entity.BillNumberID = doMainContext.dbContext.Insertable(entity, doMainContext.dbContext.Transaction)
                    .Execute();
            }
            else
            {
                // Reviser takes the context's EID only on updates, and inserts leave it as
                // supplied.
                entity.Reviser = doMainContext.EID;
                entity.LastUpdateTime = DateTime.Now;
                // Draft is true unless IsAllModify is set. The Draft column is written only when
                // IsAllModify is false, so the stored header Draft can only be set to true here.
                // When IsAllModify is true the in-memory false still reaches the detail lines.
                entity.Draft = !entity.IsAllModify;
                // CreateDate is set above but is not in this column list, so an existing header
                // keeps its stored creation date.
                var updateable = doMainContext.dbContext.Updateable(entity, doMainContext.dbContext.Transaction)
                .UpdateColumns(a =>
                   new
                   {//根据单据单据修做更新列
                       a.BillDate,
                       a.BillTime,
                       a.BillCode,
                       a.AlertDay,
                       a.IfMulAccount,
                       a.AID,
                       a.EID,
                       a.DID,
                       a.SID,
                       a.CID,
                       a.Rate,
                       a.Reviser,
                       a.TotalInMoney,
                       a.NTotalInMoney,
                       a.TotalMoney,
                       a.NTotalMoney,
                       a.Period,
                       a.Explain,
                       a.Comment,
                       a.IfStopMoney,
                       a.IfAudit,
                       a.IfYearBill,
                       a.IsIni,
                       a.ImportType,
                       a.Atid,
                       a.ARAPACID,
                       a.IsCheckAccount,
                       a.Reconciliation,
                       a.LastUpdateTime,
                       a.FeeAID,
                       a.TotalFee,
                       a.NTotalFee,
                   })
                //根据传入的单据修改状态更新草稿状态
                .UpdateColumnsIF(!entity.IsAllModify, a => new { a.Draft });

                // The row is matched on both BillNumberID and BillType, not on the number alone.
                updateable.WhereColumns(a => new { a.BillNumberID, a.BillType })
                .Execute();

            }
        }

        /// <summary>
        /// 主表明细保存
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillDetailDTSave(DomainEntityContext<MoveMoneyBillEntity> doMainContext)
        {
            // Union merges both lists and drops duplicates by the line type's equality, so a line
            // object present in both lists is saved once.
            var detailsList = doMainContext.Entity.Details.Union(doMainContext.Entity.OutDetails).ToList();
            // Every line takes the header's number, type, SID and Draft, including the Draft value
            // chosen in BillIndexSave.
            detailsList.ForEach(a =>
            {
                a.BillNumberID = doMainContext.Entity.BillNumberID;
                a.BillType = doMainContext.Entity.BillType;
                a.SID = doMainContext.Entity.SID;
                a.Draft = doMainContext.Entity.Draft;
            });
            // Every stored line of this bill and type whose ID is missing from this list is
            // deleted. New lines carry IDs of zero or less and so protect no row. For example,
            // lines with IDs 5, 7 and 0 keep rows 5 and 7 and remove any other row such as 6.
            var ids = detailsList.Select(b => b.ID).ToList();
            //删除已存在单号,BillType,但检索不到ids的明细数据
            doMainContext.dbContext.Deleteable<MoveMoneyBillDetailEntity>(doMainContext.dbContext.Transaction)
                .Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID))
                .Execute();

            // Lines with a positive ID are updated in place, matched on number, type and ID. Only
            // the listed columns change.
            if (detailsList.Any(a => a.ID > 0))
            {
                //存在，更新明细数据
                var updateEnttitys = detailsList.Where(a => a.ID > 0);

                doMainContext.dbContext.UpdateableRange(updateEnttitys, doMainContext.dbContext.Transaction)
                    .UpdateColumns(a => new //更新明细数据
                    {
                        a.SID,
                        a.AID,
                        a.NTotal,
                        a.Total,
                        a.Remarks,
                        a.ShowOrder,
                        a.Draft,
                        a.FeeRate,
                        a.FeeTotalInMoney,
                        a.NFeeTotalInMoney,
                        a.TotalInMoney,
                        a.NTotalInMoney,
                        a.InOrOut
                    })
                    .WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID })
                    .Execute();
            }
            // Lines with an ID of zero or less are inserted, and on a first save all lines take
            // this path.
            if (detailsList.Any(a => a.ID <= 0))
            {
                //不存，新增明细数据
                var insertEntitys = detailsList.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext.InsertableRange(insertEntitys, doMainContext.dbContext.Transaction).Execute();
            }

        }

        /// <summary>
        /// 保存并过账
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        public BillHandleResult SavePass(DomainEntityContext<MoveMoneyBillEntity> doMainContext)
        {
            // A null Entity stops the method before any context is opened or any status is read.
            if (doMainContext.Entity == null)
            {
                throw new NullReferenceException(nameof(doMainContext.Entity));
            }

            #region 1初始化审核信息
            // The default value is replaced by the status read below, so it only matters if that
            // read fails.
            IfAuditStatus auditAtatus = IfAuditStatus.OriginalDraft;
            IBillAuditingProvider auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // The status is read on a separate context from the factory that is disposed before
            // the writes start, so this read is not part of the caller's transaction.
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                QueryBillStatusDto queryBillStatusDto = new QueryBillStatusDto()
                {
                    BillnumberID = doMainContext.Entity.BillNumberID,
                    BillType = doMainContext.Entity.BillType,
                };
                auditAtatus = auditProvider.QueryBillStatus(dbContext, queryBillStatusDto);
                doMainContext.Entity.IfAudit = auditAtatus;

                // This applies the same fallback to OriginalDraft as Save, and the entity keeps
                // that value even when the next check returns early.
                if (auditAtatus == IfAuditStatus.TurnDown || auditAtatus == IfAuditStatus.WaitAudit)
                {
                    doMainContext.Entity.IfAudit = IfAuditStatus.OriginalDraft;
                }

                // Bills waiting for audit or turned down return here before the try block, so
                // nothing has been written and nothing is rolled back.
                if (auditAtatus == IfAuditStatus.WaitAudit || auditAtatus == IfAuditStatus.TurnDown)
                {
                    //审核单据不允许保存审核
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        BillCode = doMainContext.Entity.BillCode,
                        Type = MsgType.WithOk,
                        Message = $"编号为：{ doMainContext.Entity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            try
            {
                #endregion

                //确认主界面信息是否正确
                if (LimitSetting.LIMIT_TRANSFER_BILL || LimitSetting.LIMIT_TRANSFER_MODIFY)
                {
                    // The bill is saved before posting only when either limit setting is on.
                    // Otherwise no save happens and posting works from what is already stored.
                    SaveCore(doMainContext);
                }

                // A bill already approved skips the pre-audit and goes straight to PassCore.
                if (auditAtatus != IfAuditStatus.AuditedPass)
                {
                    #region 2预审核处理
                    //预审核处理
                    var config = new MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<MoveMoneyBillEntity, AuditingReasonParams>();
                        configExpression.CreateMap<MoveMoneyBillDetailEntity, AuditingReasonDetailsParams>();
                    });
                    var mapper = config.CreateMapper();
                    // The audit parameters are built exactly as in Save, including the manual copy
                    // of the user-defined values.
                    AuditingReasonParams auditParams = mapper.Map<AuditingReasonParams>(doMainContext.Entity);
                    auditParams.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                    auditParams.UserDefineDetail = doMainContext.Entity.UserDefineDetail;

                    AuditingVerifyResult verifyResult = auditProvider.Verify(auditParams);

                    // Throwing here instead of returning sends control to the catch below, which
                    // rolls back any SaveCore writes before returning this result.
                    if (verifyResult.Result(AuditingResult.Error))
                    {
                        throw new BillHandleResultException(new BillHandleResult()
                        {
                            BillNumberid = doMainContext.Entity.BillNumberID,
                            BillCode = doMainContext.Entity.BillCode,
                            Message = verifyResult.Msg,
                            Type = MsgType.WithOk
                        });
                    }

                    if (verifyResult.Result(AuditingResult.NotSet))
                    {
                        // With no audit rule set, the transaction is committed and a save result
                        // is returned. PassCore does not run on this path.
                        doMainContext.dbContext.Commit();
                        return new BillHandleResult
                        {
                            BillNumberid = doMainContext.Entity.BillNumberID,
                            BillCode = doMainContext.Entity.BillCode,
                            State = (BillHandleState)0,
                            Type = MsgType.WithOk,
                            MetaData = verifyResult.Msg,
                            Message = $"编号为：{doMainContext.Entity.BillCode}的单据保存成功！"
                        };
                    }

                    //需要审核或者变为需要审核
                    BillAuditUpdateDto billAuditUpdate = new BillAuditUpdateDto
                    {
                        BillnumberID = doMainContext.Entity.BillNumberID,
                        BillType = doMainContext.Entity.BillType,
                        UpdateStatus = IfAuditStatus.WaitAudit,
                    };
                    // Any other verdict flags the bill WaitAudit in the transaction and then falls
                    // through to PassCore.
                    auditProvider.UpdateBillIfAudit(doMainContext.dbContext, billAuditUpdate);
                    #endregion
                }

                // Runs for approved bills and for the WaitAudit path above, but not after the
                // NotSet commit.
                PassCore(doMainContext);

            }
            catch (BillHandleResultException ex)
            {
                // Also catches the pre-audit Error thrown above, so that path undoes SaveCore's
                // writes as well.
                doMainContext.dbContext.Rollback();
                return ex.HandleResult;
            }
            catch
            {
                // The bare throw keeps the original stack trace after the rollback.
                doMainContext.dbContext.Rollback();
                throw;
            }

            // Reached only after PassCore returns without throwing.
            return new BillHandleResult
            {
                BillNumberid = doMainContext.Entity.BillNumberID,
                BillCode = doMainContext.Entity.BillCode,
                Type = default(MsgType),
                Message = $"编号为：{doMainContext.Entity.BillCode}的单据过账成功！"
            };
        }


        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        public BillHandleResult Pass(DomainEntityContext<MoveMoneyBillEntity> doMainContext)
        {
            // Pass follows SavePass step for step except that it never calls SaveCore. The posting
            // procedure therefore works on the bill as already stored, and the entity here is used
            // for status, audit parameters and validation.
            if (doMainContext.Entity == null)
            {
                throw new NullReferenceException(nameof(doMainContext.Entity));
            }

            #region 1初始化审核信息
            IfAuditStatus auditAtatus = IfAuditStatus.OriginalDraft;
            IBillAuditingProvider auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // As in SavePass, the status read uses its own context outside the caller's
            // transaction.
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                QueryBillStatusDto queryBillStatusDto = new QueryBillStatusDto()
                {
                    BillnumberID = doMainContext.Entity.BillNumberID,
                    BillType = doMainContext.Entity.BillType,
                };
                auditAtatus = auditProvider.QueryBillStatus(dbContext, queryBillStatusDto);
                doMainContext.Entity.IfAudit = auditAtatus;

                if (auditAtatus == IfAuditStatus.TurnDown || auditAtatus == IfAuditStatus.WaitAudit)
                {
                    doMainContext.Entity.IfAudit = IfAuditStatus.OriginalDraft;
                }

                // Bills waiting for audit or turned down are refused before any write, so no
                // rollback is needed.
                if (auditAtatus == IfAuditStatus.WaitAudit || auditAtatus == IfAuditStatus.TurnDown)
                {
                    //审核单据不允许保存审核
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        BillCode = doMainContext.Entity.BillCode,
                        Type = MsgType.WithOk,
                        Message = $"编号为：{ doMainContext.Entity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            try
            {
                #endregion
                // Approved bills skip Verify and are posted directly.
                if (auditAtatus != IfAuditStatus.AuditedPass)
                {
                    #region 2预审核处理
                    //预审核处理
                    var config = new MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<MoveMoneyBillEntity, AuditingReasonParams>();
                        configExpression.CreateMap<MoveMoneyBillDetailEntity, AuditingReasonDetailsParams>();
                    });
                    var mapper = config.CreateMapper();
                    AuditingReasonParams auditParams = mapper.Map<AuditingReasonParams>(doMainContext.Entity);
                    auditParams.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                    auditParams.UserDefineDetail = doMainContext.Entity.UserDefineDetail;

                    AuditingVerifyResult verifyResult = auditProvider.Verify(auditParams);

                    // Thrown so that the catch below rolls back before returning the audit
                    // message.
                    if (verifyResult.Result(AuditingResult.Error))
                    {
                        throw new BillHandleResultException(new BillHandleResult()
                        {
                            BillNumberid = doMainContext.Entity.BillNumberID,
                            BillCode = doMainContext.Entity.BillCode,
                            Message = verifyResult.Msg,
                            Type = MsgType.WithOk
                        });
                    }

                    if (verifyResult.Result(AuditingResult.NotSet))
                    {
                        // When no audit rule applies, the transaction is committed and a
                        // save-style result is returned without posting.
                        doMainContext.dbContext.Commit();
                        return new BillHandleResult
                        {
                            BillNumberid = doMainContext.Entity.BillNumberID,
                            BillCode = doMainContext.Entity.BillCode,
                            State = (BillHandleState)0,
                            Type = MsgType.WithOk,
                            MetaData = verifyResult.Msg,
                            Message = $"编号为：{doMainContext.Entity.BillCode}的单据保存成功！"
                        };
                    }

                    //需要审核或者变为需要审核
                    BillAuditUpdateDto billAuditUpdate = new BillAuditUpdateDto
                    {
                        BillnumberID = doMainContext.Entity.BillNumberID,
                        BillType = doMainContext.Entity.BillType,
                        UpdateStatus = IfAuditStatus.WaitAudit,
                    };
                    // The bill is flagged WaitAudit and still posted by PassCore below.
                    auditProvider.UpdateBillIfAudit(doMainContext.dbContext, billAuditUpdate);
                    #endregion
                }
                PassCore(doMainContext);

            }
            catch (BillHandleResultException ex)
            {
                // Any BillHandleResultException, from Verify or from PassCore, undoes the
                // transaction before its result is returned.
                doMainContext.dbContext.Rollback();
                return ex.HandleResult;
            }
            catch
            {
                doMainContext.dbContext.Rollback();
                throw;
            }

            // The success message says the bill was posted, and is reached only when PassCore
            // completed.
            return new BillHandleResult
            {
                BillNumberid = doMainContext.Entity.BillNumberID,
                BillCode = doMainContext.Entity.BillCode,
                Type = default(MsgType),
                Message = $"编号为：{doMainContext.Entity.BillCode}的单据过账成功！"
            };

        }

        private void PassCore(DomainEntityContext<MoveMoneyBillEntity> doMainContext)
        {
            // Posting validation runs before the procedure, so if it throws the balances are not
            // touched.
            var validation = new MoveMoneyBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);
            validation.PassProcessValidation();
            // BaseUtil is rebound here because PassCore can run without SaveCore, for example from
            // Pass or AllModifyPass. In this method it is used only for the code seed.
            BaseUtil = new BaseDomainService(doMainContext.dbContext);

            //余额表更新
            int intReturn = 0;
            string strMsg = string.Empty;
            // The procedure runs in the caller's transaction with the context's EID as @Poster,
            // and identifies the bill by number and type only.
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@Poster", doMainContext.EID);
                parameters.Add("@intBillNumberID", doMainContext.Entity.BillNumberID);
                parameters.Add("@intBillType", (int)doMainContext.Entity.BillType);
                // The two output parameters carry the procedure's status code and message back,
                // and they are read only after Execute returns.
                parameters.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                doMainContext.dbContext.Execute("GP_Post_Expense_Fund", parameters, doMainContext.dbContext.Transaction, null, CommandType.StoredProcedure);
                intReturn = parameters.Get<int>("@intReturn");
                strMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call is passed to
                // BillHandleResultException.ThrowError with ErrorType.PassError and the original
                // exception.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            //01-01-自行处理返回值及信息-开始
            if (intReturn < 0)
            {
                // A negative code is treated as failure. The first call passes the procedure's
                // message only when it is non-empty, and the second passes a generic message
                // ending in the code, e.g. -3 ends with 【-3】. Zero or positive values skip both
                // calls.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{intReturn}】");
            }
            //01-01-自行处理返回值及信息-结束 

            //H1 保存编码种子
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // The code seed is stored at posting time only when BillCodeCreateTime is "2",
                // which complements the "0" case in SaveCore.
                BaseUtil.SaveSeed(doMainContext.Entity.BillNumberID, doMainContext.Entity.BillDate, doMainContext.Entity.BillType, doMainContext.Entity.BillCode);
            }
        }



        #endregion

        /// <summary>
        /// 加载指定单据: the header from Bill_FundIndex, its lines from Bill_MoveMoneyBill in their
        /// saved order, the receiving accounts (InOrOut 0) as Details and the paying ones (InOrOut 1)
        /// as outdetails, as SaveCore stores them
        /// </summary>
        public MoveMoneyBillOutputEntity LoadBill(long billNumberID)
        {
            // Opens its own context outside any caller transaction. An unknown number raises
            // MessageException rather than returning null.
            using (IDbContext db = DbContextFacotry.Create())
            {
                var bill = db.Query<MoveMoneyBillOutputEntity>("SELECT * FROM Bill_FundIndex WHERE BillNumberID=@BillNumberID", new { BillNumberID = billNumberID }).FirstOrDefault();
                if (bill == null)
                    throw new MessageException("单据不存在");
                const string detailSql = "SELECT * FROM Bill_MoveMoneyBill WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND InOrOut=@InOrOut ORDER BY ShowOrder";
                // The same query text runs twice and differs only in InOrOut. BillType comes from
                // the loaded header, so lines of another type under the same number are never
                // read.
                bill.Details = db.Query<MoveMoneyBillDetailOutputEntity>(detailSql, new { BillNumberID = billNumberID, BillType = (int)bill.BillType, InOrOut = 0 }).ToList();
                bill.outdetails = db.Query<Application.Expense.MoveMoneyBill.Dtos.MoveMoneyOutBillDetailOutputEntity>(detailSql, new { BillNumberID = billNumberID, BillType = (int)bill.BillType, InOrOut = 1 }).ToList();
                return bill;
            }
        }

        public BillHandleResult AllModifySave(DomainEntityContext<MoveMoneyBillEntity> domainEntityContext)
        {
            // A null Entity is rejected before SaveCore runs.
            if (domainEntityContext.Entity == null)
            {
                throw new NullReferenceException(nameof(domainEntityContext.Entity));
            }

            try
            {
                // Runs SaveCore alone, with no audit-status read and no Verify.
                SaveCore(domainEntityContext);
            }
            catch (BillHandleResultException ex)
            {
                // Unlike Save, this catch returns the carried result without calling Rollback.
                return ex.HandleResult;
            }
            catch
            {
                throw;
            }

            return new BillHandleResult
            {
                BillNumberid = domainEntityContext.Entity.BillNumberID,
                BillCode = domainEntityContext.Entity.BillCode,
                Type = default(MsgType),
                Message = $"编号为：{domainEntityContext.Entity.BillCode}的单据保存成功！"
            };
        }

        public BillHandleResult AllModifyPass(DomainEntityContext<MoveMoneyBillEntity> domainEntityContext)
        {
            try
            {
                // Posts through PassCore without reading the audit status or running Verify. As in
                // AllModifySave, a BillHandleResultException is returned without calling Rollback.
                PassCore(domainEntityContext);
            }
            catch (BillHandleResultException ex)
            {
                return ex.HandleResult;
            }
            catch
            {
                throw;
            }

            // Entity is read again here for the number and code, after PassCore has already used
            // it.
            return new BillHandleResult
            {
                BillNumberid = domainEntityContext.Entity.BillNumberID,
                BillCode = domainEntityContext.Entity.BillCode,
                Type = default(MsgType),
                Message = $"编号为：{domainEntityContext.Entity.BillCode}的单据过账成功！"
            };
        }
    }
}
