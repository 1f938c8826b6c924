/*
 * Saves and posts vip credits exchange bills, and loads them back with their details. Save and
 * Pass first read the bill's audit status in a short-lived context and refuse bills that are in
 * audit. They then open a second context with a transaction, in which SaveCore writes the index
 * row, detail and serial rows, attachments, custom columns and code seed through stored
 * procedures. The auditing provider's Verify decides whether audit confirmation is needed, and
 * Pass posts the bill through PassCore in the same transaction when it is not. The entity and the
 * transactional context are kept in instance properties, so SaveCore, BillIndexSave,
 * BillDetailDTSave and PassCore only work after Save or Pass has set them.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.VipModules.Core.Billings.VipCreditsExchangeBill.Validation;
using TelriDor.Web.VipModules.Core.Common.Domain;
using TelriDor.Web.VipModules.Core.Common.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.VipModules.Core.Billings.VipCreditsExchangeBill.Domain
{
    /// <summary>
    /// Represents the vip bill domain service.
    /// </summary>
    public class VipCreditsExchangeBillDomainService : IVipCreditsExchangeBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 用于数据访问的上下文对象。
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Gets the log operator.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 实体对象。
        /// </summary>
        protected VipCreditsExchangeBillEntity vipCreditsExchangeBillEntity { get; set; }

        /// <summary>
        /// 获取 连接工厂。
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Helper for attachments, quantities, custom columns, serials, code seeds and vip checks.
        /// SaveCore and PassCore each build a new one on the current transactional IDbContext, so
        /// it is never reused across contexts.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Validator bound to the current IDbContext and entity. SaveCore and PassCore recreate it
        /// each time, and SaveCore keeps it for the virtual stock check that runs after all writes.
        /// </summary>
        protected IVipCreditsExchangeBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Initializes by db context factory.
        /// </summary>
        public VipCreditsExchangeBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is injected. Every database context is created per operation from
            // it, and the auditing provider is resolved from IocInstance inside Save and Pass.
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存一张单据。
        /// </summary>
        public BillHandleResult Save(VipCreditsExchangeBillEntity entity)
        {
            // The entity is stored in a property so the private save steps can read it and write
            // the new BillNumberId back into it.
            if (entity == null) throw new NullReferenceException(nameof(entity));
            vipCreditsExchangeBillEntity = entity;
            // Resolved on every call and used for the status query, Verify, and the later status
            // update.
            var AuditingService = IocInstance.Resolve<IBillAuditingProvider>();

            BillHandleResult handleResult;
            // This first context only reads the audit status and is disposed before any write
            // starts, so the check runs outside the save transaction.
            using (var dbContext = DbContextFacotry.Create())
            {
                var param = new QueryBillStatusDto
                {
                    BillnumberID = vipCreditsExchangeBillEntity.BillNumberId,
                    BillType = vipCreditsExchangeBillEntity.BillType
                };
                var ifAudit = AuditingService.QueryBillStatus(dbContext, param);
                // The stored status is copied onto the entity because BillIndexSave passes
                // entity.IfAudit to the stored procedure as @IfAudit.
                this.vipCreditsExchangeBillEntity.IfAudit = ifAudit;

                // A bill with no audit needed or one that was turned down is saved back as
                // OriginalDraft. For example, a TurnDown bill is written with IfAudit =
                // OriginalDraft, so a rejected bill can be edited and verified again.
                if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                {
                    this.vipCreditsExchangeBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }

                // Bills waiting for audit or in audit are not saved at all. Only the error result
                // with the bill code is returned.
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    handleResult = new BillHandleResult
                    {
                        BillNumberid = vipCreditsExchangeBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{vipCreditsExchangeBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                    return handleResult;
                }

                // An audited-pass bill is refused by Save, while Pass lets it through and skips
                // verification.
                if (ifAudit == IfAuditStatus.AuditedPass)
                {
                    handleResult = new BillHandleResult
                    {
                        BillNumberid = vipCreditsExchangeBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{vipCreditsExchangeBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                    return handleResult;
                }
            }

            // The new context is also assigned to IDbContext, so SaveCore and the methods it calls
            // run their stored procedures on this context and its transaction.
            using (var dbContext = IDbContext = DbContextFacotry.Create())
            {
                try
                {
                    dbContext.BeginTransaction();
                    SaveCore();
                    dbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    dbContext.Rollback();
                    handleResult = e.HandleResult;
                    return handleResult;
                }
                catch (Exception e)
                {
                    dbContext.Rollback();
                    throw e;
                }
            }
            // Verification runs only after the commit, against the entity as saved. The map copies
            // the header and its detail entities into the auditing parameter types, and the custom
            // column data is set by hand afterwards.
            var configMapper = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<VipCreditsExchangeBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<VipCreditsExchangeBillDetailEntity, AuditingReasonDetailsParams>();
            }).CreateMapper();

            var reasonParam = configMapper.Map<AuditingReasonParams>(vipCreditsExchangeBillEntity);
            reasonParam.UserDefineIndex = vipCreditsExchangeBillEntity.UserDefineIndex;
            reasonParam.UserDefineDetail = vipCreditsExchangeBillEntity.UserDefineDetail;
            var result = AuditingService.Verify(reasonParam);

            // On a verification error the save has already been committed. Only the returned
            // result reports the error, with State Error and the provider's message.
            if (result.Result(AuditingResult.Error))
            {
                return new BillHandleResult
                {
                    BillNumberid = vipCreditsExchangeBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = result.Msg
                };
            }

            // When audit confirmation is needed, the provider's message is returned as MetaData
            // together with a success state. The audit status is not changed here.
            if (result.Result(AuditingResult.WithAuditConfirm))
            {
                return new BillHandleResult
                {
                    BillNumberid = vipCreditsExchangeBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithAuditConfirm,
                    MetaData = result.Msg,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }

            // When no audit rule is set or no rule matches, the bill is marked NoNeedAudit in a
            // fresh context with no explicit transaction.
            if (result.Result(AuditingResult.NotSet) || result.Result(AuditingResult.NotMatchConditions))
            {
                using (var dbContext = DbContextFacotry.Create())
                {
                    var auditParam = new BillAuditUpdateDto
                    {
                        BillnumberID = vipCreditsExchangeBillEntity.BillNumberId,
                        BillType = vipCreditsExchangeBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.NoNeedAudit
                    };
                    AuditingService.UpdateBillIfAudit(dbContext, auditParam);
                }
            }

            // Reached after a NotSet or NotMatchConditions update, and also for any Verify result
            // not tested above.
            return new BillHandleResult
            {
                BillNumberid = vipCreditsExchangeBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！",
            };
        }

        /// <summary>
        /// 过账一张单据。
        /// </summary>
        public BillHandleResult Pass(VipCreditsExchangeBillEntity entity)
        {
            // Same guard and entity hand-off as Save. Pass needs the entity stored in the property
            // before PassCore runs.
            if (entity == null)
                throw new NullReferenceException(nameof(entity));
            this.vipCreditsExchangeBillEntity = entity;

            // The initial OriginalDraft is overwritten by the queried status. After the using
            // block, ifAudit decides whether verification is skipped.
            var ifAudit = IfAuditStatus.OriginalDraft;
            var AuditingService = IocInstance.Resolve<IBillAuditingProvider>();
            using (var dbContext = DbContextFacotry.Create())
            {
                var param = new QueryBillStatusDto
                {
                    BillnumberID = vipCreditsExchangeBillEntity.BillNumberId,
                    BillType = vipCreditsExchangeBillEntity.BillType
                };
                ifAudit = AuditingService.QueryBillStatus(dbContext, param);
                this.vipCreditsExchangeBillEntity.IfAudit = ifAudit;

                // Same normalization as Save. A NoNeedAudit or TurnDown bill is written back as
                // OriginalDraft if SaveCore runs below.
                if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                {
                    this.vipCreditsExchangeBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Unlike Save, there is no refusal for AuditedPass here. Such a bill goes on to be
                // posted without being verified again.
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = vipCreditsExchangeBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{vipCreditsExchangeBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }
            // The transactional context is shared with IDbContext, so SaveCore, UpdateBillIfAudit
            // and PassCore all write inside this one transaction.
            using (var dbContext = IDbContext = DbContextFacotry.Create())
            {
                try
                {
                    dbContext.BeginTransaction();
                    string okResultMsg = string.Empty;

                    // The bill is saved again before posting only when either LimitSetting flag is
                    // set. Otherwise posting works on the rows already stored, and the entity is
                    // used only for verification and messages.
                    if (LimitSetting.LIMIT_CENTCHANGE_BILL || LimitSetting.LIMIT_CENTCHANGE_MODIFY)
                        SaveCore();

                    // Verification is skipped for bills already audited and passed. For every
                    // other status, Verify runs inside the open transaction, before posting.
                    if (ifAudit != IfAuditStatus.AuditedPass)
                    {
                        var configMapper = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<VipCreditsExchangeBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<VipCreditsExchangeBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper();

                        var reasonParam = configMapper.Map<AuditingReasonParams>(vipCreditsExchangeBillEntity);
                        reasonParam.UserDefineIndex = vipCreditsExchangeBillEntity.UserDefineIndex;
                        reasonParam.UserDefineDetail = vipCreditsExchangeBillEntity.UserDefineDetail;
                        var auditingResult = AuditingService.Verify(reasonParam);
                        // A verification error is thrown as BillHandleResultException. The catch
                        // below rolls back any SaveCore writes and returns this result.
                        if (auditingResult.Result(AuditingResult.Error))
                        {
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = vipCreditsExchangeBillEntity.BillNumberId,
                                Message = auditingResult.Msg,
                                Type = MsgType.WithError
                            });
                        }

                        // On audit confirmation the transaction is committed without posting. Any
                        // SaveCore writes are kept, and the caller gets the provider's message as
                        // MetaData.
                        if (auditingResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            dbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = vipCreditsExchangeBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = auditingResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }

                        // Any other verification outcome marks the bill NoNeedAudit inside the
                        // same transaction before posting, so a later posting failure also undoes
                        // this status change.
                        var auditParam = new BillAuditUpdateDto
                        {
                            BillnumberID = vipCreditsExchangeBillEntity.BillNumberId,
                            BillType = vipCreditsExchangeBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        AuditingService.UpdateBillIfAudit(IDbContext, auditParam);
                    }

                    // Posting happens last. okResultMsg collects the stored procedure's message
                    // and the vip credit check text.
                    PassCore(ref okResultMsg);

                    // A single commit covers the optional save, the audit status update and the
                    // posting.
                    dbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    dbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception e)
                {
                    dbContext.Rollback();
                    throw e;
                }

                // The success result is built only after the commit. Both catch blocks and the
                // audit-confirm branch have already returned, so only a fully posted bill reaches
                // this point.
                return new BillHandleResult
                {
                    BillNumberid = vipCreditsExchangeBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{entity.BillCode}的单据过账成功！",
                };
            }
        }

        /// <summary>
        /// Order matters. BaseUtil must exist before BillDetailDTSave uses it for serials, and
        /// BillIndexSave must run first because a new bill gets its BillNumberId there, which the
        /// detail rows, attachments, quantities, custom columns and seed all use.
        /// </summary>
        private void SaveCore()
        {
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new VipCreditsExchangeBillDomainValidator(IDbContext, vipCreditsExchangeBillEntity);
            // Runs before any write. A failing validation throws and stops the save, and the
            // caller rolls back.
            Validator.ProcessValidation();

            BillIndexSave();

            BillDetailDTSave();

            BaseUtil.SaveAnnex(
                vipCreditsExchangeBillEntity.BillType,
                vipCreditsExchangeBillEntity.FileIDList,
                vipCreditsExchangeBillEntity.BillNumberId
            );

            BaseUtil.BillDealQTY(false, vipCreditsExchangeBillEntity.BillNumberId, vipCreditsExchangeBillEntity.BillType);
            BaseUtil.CustomColumnsSave(vipCreditsExchangeBillEntity.BillNumberId, (int)vipCreditsExchangeBillEntity.BillType,
                    vipCreditsExchangeBillEntity.UserDefineIndex,
                    vipCreditsExchangeBillEntity.UserDefineDetail);
            // The code seed is saved at save time only for this setting value. PassCore saves it
            // after posting for the value "2".
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(vipCreditsExchangeBillEntity.BillNumberId, vipCreditsExchangeBillEntity.BillDate, vipCreditsExchangeBillEntity.BillType,
                    vipCreditsExchangeBillEntity.BillCode);
            }
            // The virtual stock check comes last, after the index, details and quantities have
            // been written in the current transaction.
            Validator.ValidateVirtualStockAfterSave();
        }

        private void BillIndexSave()
        {
            // A BillNumberId of -1 marks a bill that has no index row yet. It is inserted, and the
            // id returned by the procedure replaces -1 on the entity.
            if (vipCreditsExchangeBillEntity.BillNumberId == -1)
            {
                int result = 0;
                try
                {
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillDate", vipCreditsExchangeBillEntity.BillDate);
                    dbParams.Add("@BillCode", vipCreditsExchangeBillEntity.BillCode);
                    dbParams.Add("@BillType", vipCreditsExchangeBillEntity.BillType);
                    dbParams.Add("@Comment", vipCreditsExchangeBillEntity.Comment);
                    dbParams.Add("@BID", vipCreditsExchangeBillEntity.BID);
                    dbParams.Add("@EID", vipCreditsExchangeBillEntity.EID);
                    dbParams.Add("@KID", vipCreditsExchangeBillEntity.KID);
                    dbParams.Add("@DID", vipCreditsExchangeBillEntity.DID);
                    dbParams.Add("@SID", vipCreditsExchangeBillEntity.SID);
                    dbParams.Add("@DealBID", vipCreditsExchangeBillEntity.DealBID);
                    dbParams.Add("@Maker", vipCreditsExchangeBillEntity.Maker);
                    dbParams.Add("@Period", vipCreditsExchangeBillEntity.Period);
                    dbParams.Add("@Explain", vipCreditsExchangeBillEntity.Explain);
                    // New bills are always inserted as drafts, whatever entity.Draft holds.
                    dbParams.Add("@Draft", true);
                    dbParams.Add("@IfAudit", vipCreditsExchangeBillEntity.IfAudit);
                    dbParams.Add("@VipID", vipCreditsExchangeBillEntity.VipId);
                    dbParams.Add("@ARAPACID", vipCreditsExchangeBillEntity.ARAPACID);
                    dbParams.Add("@ATID", vipCreditsExchangeBillEntity.Atid);
                    dbParams.Add("@importtype", vipCreditsExchangeBillEntity.ImportType);
                    dbParams.Add("@Total", vipCreditsExchangeBillEntity.Total);
                    dbParams.Add("@TotalQty", vipCreditsExchangeBillEntity.TotalQty);
                    // Output parameter that receives the new bill id, or a negative code when the
                    // insert fails.
                    dbParams.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    // Runs on the context's current transaction, so the insert is rolled back with
                    // the rest of the save.
                    IDbContext.Execute(@"Gp_InsertVipPointExchangeIndex", dbParams,
                        transaction: IDbContext.Transaction,
                        commandType: CommandType.StoredProcedure);

                    result = dbParams.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException sqlEx)
                {
                    Logger.Error(sqlEx);
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, $"系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    BillHandleResultException.ThrowError(true, $"系统创建单据索引失败，请确认后重试！");
                }

                // A negative return code is reported with the code appended. For example, a return
                // of -2 yields the create-index failure message ending in -2.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {result}");
                }
                // Later save steps read this id, so it must be set before BillDetailDTSave runs.
                vipCreditsExchangeBillEntity.BillNumberId = result;
            }
            else
            {
                // Existing bills are updated in place. The reviser is the current session user,
                // and the procedure returns a code and a message.
                var result = 0;
                var resultMsg = string.Empty;
                try
                {
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillNumberId", vipCreditsExchangeBillEntity.BillNumberId);
                    dbParams.Add("@BillDate", vipCreditsExchangeBillEntity.BillDate);
                    dbParams.Add("@BillCode", vipCreditsExchangeBillEntity.BillCode);
                    dbParams.Add("@BillType", vipCreditsExchangeBillEntity.BillType);
                    dbParams.Add("@Comment", vipCreditsExchangeBillEntity.Comment);
                    dbParams.Add("@BID", vipCreditsExchangeBillEntity.BID);
                    dbParams.Add("@EID", vipCreditsExchangeBillEntity.EID);
                    dbParams.Add("@KID", vipCreditsExchangeBillEntity.KID);
                    dbParams.Add("@DID", vipCreditsExchangeBillEntity.DID);
                    dbParams.Add("@SID", vipCreditsExchangeBillEntity.SID);
                    dbParams.Add("@DealBID", vipCreditsExchangeBillEntity.DealBID);
                    // Comes from the session, not the entity, so the user who saves the update is
                    // recorded as reviser.
                    dbParams.Add("@Reviser", SessionManager.EID);
                    dbParams.Add("@Period", vipCreditsExchangeBillEntity.Period);
                    dbParams.Add("@Explain", vipCreditsExchangeBillEntity.Explain);
                    dbParams.Add("@IfAudit", vipCreditsExchangeBillEntity.IfAudit);
                    dbParams.Add("@VipID", vipCreditsExchangeBillEntity.VipId);
                    dbParams.Add("@ARAPACID", vipCreditsExchangeBillEntity.ARAPACID);
                    dbParams.Add("@ATID", vipCreditsExchangeBillEntity.Atid);
                    dbParams.Add("@importtype", vipCreditsExchangeBillEntity.ImportType);
                    dbParams.Add("@Total", vipCreditsExchangeBillEntity.Total);
                    dbParams.Add("@TotalQty", vipCreditsExchangeBillEntity.TotalQty);
                    dbParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    dbParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    IDbContext.Execute(@"Gp_UpdateVipPointExchangeIndex", dbParams,
                        transaction: IDbContext.Transaction,
                        commandType: CommandType.StoredProcedure);

                    result = dbParams.Get<int>("@intReturn");
                    resultMsg = dbParams.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException sqlEx)
                {
                    Logger.Error(sqlEx);
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, $"系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    BillHandleResultException.ThrowError(true, $"系统更新单据索引失败，请确认后重试！");
                }
                // A return of -1 is reported as an invalid or deleted draft bill. Any other
                // negative code gets the update failure text followed by the procedure's @strMsg.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(result == -1, $"这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {resultMsg}");
                }
            }
        }

        /// <summary>
        /// Builds one DataTable row per detail and a serial list. Both are sent in a single stored
        /// procedure call, so every detail of the bill is written together.
        /// </summary>
        private void BillDetailDTSave()
        {
            // Column names must match what Gp_InsertVipCreditsExchangeBillDT reads from @details.
            // The columns are added untyped, so values are stored in them as strings.
            var tableColumns = new[]
            {
                "BillNumberID", "PID", "Qty", "Price", "Total", "Remarks", "InputCostPrice",
                "GoodsNumber", "ProduceDate", "ValidDate", "GoodsCostPrice", "GoodsCostOrder",
                "IsInputCostPrice", "KID", "SID", "CargoId", "UID", "FloatUID", "FloatQty", "FloatUnitRate",
                "ItemId", "IsIni", "Draft", "ShowOrder", "BillType", "IsService","PBUsercodeID"
            };
            var dataTable = new DataTable();
            var serialList = new List<SerialEntity>();
            foreach (var col in tableColumns)
            {
                dataTable.Columns.Add(col);
            }

            // An entity with no details sends an empty table. Serials are collected for each row,
            // keyed by bill id and row index.
            foreach (var detail in vipCreditsExchangeBillEntity.Details)
            {
                BaseUtil.AppendSerialToTable(serialList, detail.Serial, detail.Remarks1, detail.Remarks2,
                    vipCreditsExchangeBillEntity.BillNumberId, detail.__RowIndex);

                var row = dataTable.NewRow();
                row["BillNumberID"] = vipCreditsExchangeBillEntity.BillNumberId;
                row["PID"] = detail.PID;
                row["Qty"] = detail.Qty;
                row["Price"] = detail.Price;
                row["Total"] = detail.Total;
                row["Remarks"] = detail.Remarks;
                row["InputCostPrice"] = detail.InputCostPrice;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;
                // The detail's cost price is kept only when Costing is 3, or when Costing is 4 and
                // the detail's CostingMethod is 3. Otherwise -1 is stored. For example, Costing 4
                // with CostingMethod 1 gives -1.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 3 ||
                    (UserConfigSetting.Costing == 4 && detail.CostingMethod == 3) ? detail.GoodsCostPrice : -1;
                row["GoodsCostOrder"] = detail.GoodsCostOrder;
                row["IsInputCostPrice"] = detail.IsInputCostPrice;
                row["KID"] = detail.KID;
                // SID comes from the bill header, not the detail, so every row shares the header's
                // value.
                row["SID"] = vipCreditsExchangeBillEntity.SID;
                row["CargoId"] = detail.CargoID;
                row["UID"] = detail.UID;
                row["FloatUID"] = detail.FloatUID;
                row["FloatQty"] = detail.FloatQty;
                row["FloatUnitRate"] = detail.FloatUnitRate;
                row["ItemId"] = detail.ItemId;
                row["IsIni"] = false;
                row["Draft"] = vipCreditsExchangeBillEntity.Draft;
                // The row index doubles as the display order and as the key that links serials to
                // their row.
                row["ShowOrder"] = detail.__RowIndex;
                // The bill type is fixed to the credits exchange type for every row, not copied
                // from the entity.
                row["BillType"] = (int)BillType.QP_CENTCHANGE_VCHTYPE;
                row["IsService"] = detail.IsService;
                row["PBUsercodeID"] = detail.PBUsercodeID;
                dataTable.Rows.Add(row);
            }

            try
            {
                var dbParams = new SqlDbParameters()
                {
                    { "@details", dataTable },
                    { "@serials", serialList.ToDataTable() }
                };
                IDbContext.Execute(@"Gp_InsertVipCreditsExchangeBillDT", dbParams,
                    transaction: IDbContext.Transaction,
                    commandType: CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException sqlEx)
            {
                Logger.Error(sqlEx);
                if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                {
                    BillHandleResultException.ThrowError(true, sqlEx.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, $"创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, $"创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Validates for posting, then calls the posting procedure with the current session user as
        /// poster. It appends the procedure message and the vip credit check text to okResultMsg,
        /// which belongs to the caller.
        /// </summary>
        private void PassCore(ref string okResultMsg)
        {
            this.Validator = new VipCreditsExchangeBillDomainValidator(IDbContext, vipCreditsExchangeBillEntity);
            // Posting validation runs against the current transactional context, so it sees any
            // rows SaveCore wrote earlier in the same transaction.
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(IDbContext);

            int result = 0;
            string resultMsg = string.Empty;
            try
            {
                var dbParams = new SqlDbParameters
                    {
                        { "@Poster", SessionManager.EID },
                        { "@intBillNumberID", vipCreditsExchangeBillEntity.BillNumberId },
                        { "@intBillType", (int)vipCreditsExchangeBillEntity.BillType },
                        { "@intReturn", 0, DbType.Int32, ParameterDirection.Output },
                        { "@strMsg", string.Empty, DbType.String, ParameterDirection.Output }
                    };

                IDbContext.Execute(@"GP_POST_VipPointExchange", dbParams,
                    transaction: IDbContext.Transaction,
                    commandType: CommandType.StoredProcedure);


                result = dbParams.Get<int>("@intReturn");
                resultMsg = dbParams.Get<string>("@strMsg");
            }
            catch (Exception e)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, e);
            }
            // For a negative code, a non-empty procedure message is shown on its own. Otherwise a
            // generic message with the code is used; for example, -3 with an empty message gives
            // the failure text ending in 【-3】.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(resultMsg), resultMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{result}】");
            }

            // Seed saving at post time, the counterpart of the "0" case in SaveCore.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(vipCreditsExchangeBillEntity.BillNumberId, vipCreditsExchangeBillEntity.BillDate, vipCreditsExchangeBillEntity.BillType,
                    vipCreditsExchangeBillEntity.BillCode);
            }

            // Only bills with a positive vip id get the vip credit check. The procedure's message
            // is added first, on a new line, when it is not empty.
            if (vipCreditsExchangeBillEntity.VipId > 0)
            {
                if (resultMsg != "")
                {
                    okResultMsg += "\n" + resultMsg;
                }
                // An empty ATypeDetailEntity list is passed, and the helper may add its own text
                // to okResultMsg by reference.
                this.BaseUtil.CheckVipJF(vipCreditsExchangeBillEntity.VipId, new List<ATypeDetailEntity>(), ref okResultMsg);
            }
        }

        /// <summary>
        /// Read-only and outside any transaction. It loads the header row, then the detail rows for
        /// the same id, in its own context.
        /// </summary>
        public VipCreditsExchangeBillOutputEntity LoadBill(long billnumberId)
        {
            var result = new VipCreditsExchangeBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                var billIndex = db.Query<VipCreditsExchangeBillOutputEntity>(
                    "[Web_Stat_VipCreditsExchangeIndexQuery]"
                    , new
                    {
                        BillNumberID = billnumberId
                    }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                // A missing header row stops the load with a MessageException, and the detail
                // query never runs.
                if (billIndex == null)
                {
                    throw new MessageException("单据不存在");
                }
                // The placeholder created above is replaced by the queried header object.
                result = billIndex;
                var billDetial = db.Query<VipCreditsExchangeBillOutputDetailEntity>("[Web_Stat_VipCreditsExchangeBillQuery]",
                        new
                        {
                            BillNumberID = billnumberId
                        }, null, true, null, CommandType.StoredProcedure)
                        .ToList();
                result.Details = billDetial;
                // Total is recalculated as the sum of the detail totals, overriding any header
                // value. With no details the sum is 0.
                result.Total = billDetial.Sum(item => item.Total);
            }
            return result;
        }
    }
}
