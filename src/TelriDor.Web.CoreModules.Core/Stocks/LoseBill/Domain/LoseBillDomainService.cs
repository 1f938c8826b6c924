/*
 * Saves, posts and loads stock loss bills. Save and Pass first read the bill's audit status
 * through the provider resolved from the container, using a short-lived context, and refuse bills
 * that are in audit. They then open a second context, held in the DbContext property, and run the
 * write steps in one transaction. SaveCore validates and writes the header through BillIndexSave,
 * which sets the id of a new bill, then the detail rows through BillDetailDTSave, then
 * attachments, settings, quantities and custom columns. PassCore validates again and calls the
 * posting procedure. A BillHandleResultException rolls the transaction back and becomes the
 * returned result; any other exception rolls back and is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using AutoMapper;
using Galbenia.Dependency;

using TelriDor;
using TelriDor.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Billings.Common;
using TelriDor.Web.CoreModules.Core.Billings.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Custom.Data;
using TelriDor.Web.Core.Stocks.Items;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Billings;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using System.Data.SqlClient;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain
{
    /// <summary>
    /// Per-call state is kept in properties instead of being passed between the private steps. Two
    /// overlapping calls on one instance would therefore share the same entity and context.
    /// </summary>
    public class LoseBillDomainService : ILoseBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Assigned by the using statement in Save and Pass. BillIndexSave, BillDetailDTSave,
        /// SaveCore and PassCore read it and its Transaction, and it is disposed when that using
        /// block ends.
        /// </summary>
        protected DbContext DbContext { get; set; }
        /// <summary>
        /// The bill of the current call. BillIndexSave writes a new id back into it, and the later
        /// steps, the audit params and the result messages read that updated id.
        /// </summary>
        protected LoseBillEntity loseBillEntity { get; set; }
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Rebuilt over the current DbContext at the start of SaveCore and PassCore, so its writes
        /// go through the open transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Created with the current context and entity. SaveCore uses the same instance for its
        /// checks before and after writing.
        /// </summary>
        protected ILoseBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to the container's log and can be replaced. It records the exceptions caught in
        /// BillIndexSave and BillDetailDTSave.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Only the context factory is injected. The auditing provider is resolved inside each
        /// public operation.
        /// </summary>
        public LoseBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存报损单
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(LoseBillEntity entity)
        {
            // A null entity stops the call before any database work.
            if (entity == null)
                throw new NullReferenceException("entity");
            loseBillEntity = entity;

            IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            IfAuditStatus ifAudit;
            // This context is used only for the status lookup and is disposed before the
            // transaction opens, so the check reads outside the write transaction.
            using (var dbContext = DbContextFacotry.Create())
            {
                // The lookup keys on bill id and type. A new bill, which BillIndexSave recognises
                // by id -1, is looked up with that id.
                QueryBillStatusDto search = new QueryBillStatusDto();
                search.BillnumberID = loseBillEntity.BillNumberId;
                search.BillType = loseBillEntity.BillType;
                ifAudit = billAuditingProvider.QueryBillStatus(dbContext, search);

                // The stored status is copied onto the entity because BillIndexSave sends it as
                // @IfAudit. A failed or rejected bill is reset to NoAudit so that saving starts it
                // over; for example, a rejected bill gets NoAudit here and passes the checks
                // below.
                loseBillEntity.IfAudit = ifAudit;
                if (ifAudit == IfAuditStatus.AuditFail || ifAudit == IfAuditStatus.AuditReject)
                {
                    loseBillEntity.IfAudit = IfAuditStatus.NoAudit;
                }

                // A bill in audit or waiting for audit cannot be changed. The error result is
                // returned before any transaction opens.
                if (ifAudit == IfAuditStatus.AuditOn || ifAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = loseBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{loseBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }

                // Save also refuses an approved bill, while Pass lets one through and skips the
                // audit check.
                if (ifAudit == IfAuditStatus.AuditPass)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = loseBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{loseBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }

            }

            // Assigning the property here makes this context the one every private step uses. It
            // is disposed when the block ends, after Commit or Rollback.
            using (DbContext = DbContextFacotry.Create())
            {
                try
                {
                    this.DbContext.BeginTransaction();

                    // When neither setting is on, nothing is written, but the empty transaction
                    // still commits and the audit check below still runs.
                    if (LimitSetting.LIMIT_LOSE_BILL || LimitSetting.LIMIT_LOSE_MODIFY)
                    {
                        SaveCore();
                    }


                    this.DbContext.Commit();
                }
                catch (BillHandleResultException exception)
                {
                    // Validation and the write steps report expected failures as this exception.
                    // After rollback its result is returned to the caller instead of being thrown.
                    this.DbContext.Rollback();
                    return exception.HandleResult;
                }
                catch
                {
                    // Any other failure undoes the partial writes before it propagates.
                    this.DbContext.Rollback();
                    throw;
                }
            }

            // The audit check runs after commit, on a mapping of the entity that already carries
            // the id assigned to a new bill.
            var billParams = GetAuditingReasonParams();
            var auditResult = billAuditingProvider.Verify(billParams);

            // The bill is already committed at this point. An exception from the check is reported
            // with State Exception, but the saved data stays.
            if (auditResult.Result(AuditingResult.Exception))
            {
                return new BillHandleResult
                {
                    BillNumberid = loseBillEntity.BillNumberId,
                    State = BillHandleState.Exception,
                    Type = MsgType.Error,
                    Message = auditResult.Msg
                };
            }
            else if (auditResult.Result(AuditingResult.OnAuditing))
            {
                // The saved bill went into audit. Type IfAudit tells the caller this, and MetaData
                // carries the provider's message.
                return new BillHandleResult
                {
                    BillNumberid = loseBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.IfAudit,
                    MetaData = auditResult.Msg,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }
            else if (auditResult.Result(AuditingResult.NoAuditing) || auditResult.Result(AuditingResult.InvalidAuditScheme))
            {
                // When no audit applies, or the scheme is invalid, the status is written as
                // AuditFail in its own context, outside the committed transaction.
                using (var dbContext = DbContextFacotry.Create())
                {
                    var updateVo = new BillAuditUpdateDto();
                    updateVo.BillnumberID = loseBillEntity.BillNumberId;
                    updateVo.BillType = loseBillEntity.BillType;
                    updateVo.UpdateStatus = IfAuditStatus.AuditFail;
                    billAuditingProvider.UpdateBillIfAudit(dbContext, updateVo);
                }
            }

            // Every other outcome of the check falls through to the plain success result.
            return new BillHandleResult
            {
                BillNumberid = loseBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };

        }

        private AuditingReasonParams GetAuditingReasonParams()
        {
#pragma warning disable CS0618 // 类型或成员已过时
            var configuration = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<LoseBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<LoseBillDetailEntity, AuditingReasonDetailsParams>();
            });
#pragma warning restore CS0618 // 类型或成员已过时
            var mapper = configuration.CreateMapper();
            var billParams = mapper.Map<AuditingReasonParams>(this.loseBillEntity);
            return billParams;
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(LoseBillEntity entity)
        {
            // A null entity stops the call before any database work.
            if (entity == null)
                throw new NullReferenceException("entity");
            loseBillEntity = entity;

            // Starts as NoAudit and is overwritten by the lookup below.
            IfAuditStatus ifAudit = IfAuditStatus.NoAudit;
            IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            using (var dbContext = DbContextFacotry.Create())
            {
                QueryBillStatusDto search = new QueryBillStatusDto();
                search.BillnumberID = loseBillEntity.BillNumberId;
                search.BillType = loseBillEntity.BillType;
                ifAudit = billAuditingProvider.QueryBillStatus(dbContext, search);

                // As in Save, failed or rejected bills are reset to NoAudit before the header is
                // written.
                loseBillEntity.IfAudit = ifAudit;
                if (ifAudit == IfAuditStatus.AuditFail || ifAudit == IfAuditStatus.AuditReject)
                {
                    loseBillEntity.IfAudit = IfAuditStatus.NoAudit;
                }

                // Unlike Save, an approved bill is not refused here.
                if (ifAudit == IfAuditStatus.AuditOn || ifAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = loseBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{loseBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }


            // Saving, the status update and posting share this one transaction, so a failure while
            // posting also rolls back the save.
            using (DbContext = DbContextFacotry.Create())
            {
                try
                {
                    this.DbContext.BeginTransaction();

                    if (LimitSetting.LIMIT_LOSE_BILL || LimitSetting.LIMIT_LOSE_MODIFY)
                    {
                        SaveCore();
                    }

                    // An already approved bill goes straight to posting. Any other bill is checked
                    // against the audit scheme first, inside the transaction.
                    if (ifAudit != IfAuditStatus.AuditPass)
                    {
                        var billParams = GetAuditingReasonParams();

                        var auditResult = billAuditingProvider.Verify(billParams);

                        // An exception from the check is thrown as BillHandleResultException so
                        // that the catch below also rolls back the save.
                        if (auditResult.Result(AuditingResult.Exception))
                        {
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = loseBillEntity.BillNumberId,
                                Message = auditResult.Msg,
                                Type = MsgType.Error
                            });
                        }
                        else if (auditResult.Result(AuditingResult.OnAuditing))
                        {
                            // When audit starts, the saved draft is committed and the result is
                            // returned without posting.
                            this.DbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = loseBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.IfAudit,
                                MetaData = auditResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }

                        // For all other outcomes the status is written as AuditFail in the same
                        // transaction before posting, so it rolls back if posting fails.
                        var updateVo = new BillAuditUpdateDto();
                        updateVo.BillnumberID = loseBillEntity.BillNumberId;
                        updateVo.BillType = loseBillEntity.BillType;
                        updateVo.UpdateStatus = IfAuditStatus.AuditFail;
                        billAuditingProvider.UpdateBillIfAudit(this.DbContext, updateVo);

                    }

                    // PassCore validates and then posts. Its failures surface as exceptions that
                    // reach the catch blocks below.
                    PassCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException exception)
                {
                    this.DbContext.Rollback();
                    return exception.HandleResult;
                }
                catch
                {
                    this.DbContext.Rollback();
                    throw;
                }
            }

            return new BillHandleResult
            {
                BillNumberid = loseBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }
        /// <summary>
        /// 单据加载
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public LoseBillOutputEntity LoadBill(long billNumberID)
        {
            // This instance is replaced by the query result. A missing header throws instead of
            // returning it.
            var returnValue = new LoseBillOutputEntity();
            using (var dbContext = DbContextFacotry.Create())
            {
                // Reads the draft header for the bill id through a stored procedure, passing no
                // transaction, and takes the first row.
                var result = dbContext.Query<LoseBillOutputEntity>(
                         "[Web_Stat_StockBillIndexDraftQuery]", new
                         {
                             billNumberID
                         },
                         null,
                         true,
                         null,

                         CommandType.StoredProcedure)
 .FirstOrDefault();
                // A missing bill raises MessageException rather than returning null.
                if (result == null)
                {
                    throw new MessageException("单据不存在");
                }

                returnValue = result;

                // Detail rows for the same id come from a second procedure. An empty result is
                // kept as an empty list.
                List<LoseBillDetailOutputEntity> loseDetails = dbContext.Query<LoseBillDetailOutputEntity>(
          "[Web_Stat_LoseBillDetailDraftQuery]", new
          {
              billNumberID
          },
          null,
          true,
          null,
          CommandType.StoredProcedure).ToList();

                returnValue.Details = loseDetails;
            }



            return returnValue;
        }

        /// <summary>
        /// 报损单保存核心类
        /// </summary>
        private void SaveCore()
        {

            // The helper and validator are built over the transaction's context, so validation
            // reads the same uncommitted state that the writes produce.
            this.BaseUtil = new BaseDomainService(DbContext);
            this.Validator = new LoseBillDomainValidator(DbContext, loseBillEntity);
            // Validation runs before any write. If it throws, the caller rolls back.
            this.Validator.ProcessValidation();    //保存验证

            // The header is written first because, for a new bill, it assigns BillNumberId, which
            // the detail rows, attachments, settings and seed below all use.
            BillIndexSave();                          //保存单据索引
            BillDetailDTSave();                       //保存明细索引

            this.BaseUtil.SaveAnnex(loseBillEntity.BillType, loseBillEntity.FileIDList, loseBillEntity.BillNumberId);//保存辅助资料
            this.BaseUtil.SaveMultAtype(loseBillEntity.MultAType, loseBillEntity.BillNumberId, loseBillEntity.BillType); //保存多核算账结转设置
            BaseUtil.BillDealQTY(false, loseBillEntity.BillNumberId, loseBillEntity.BillType);//处理单据明细对象的数量
            this.BaseUtil.CustomColumnsSave(loseBillEntity.BillNumberId, (int)loseBillEntity.BillType, loseBillEntity.UserDefineIndex, loseBillEntity.UserDefineDetail);
            // A setting value of 0 records the code seed at save time. PassCore handles value 2 at
            // posting, and other values record no seed in this class.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(loseBillEntity.BillNumberId, loseBillEntity.BillDate, loseBillEntity.BillType, loseBillEntity.BillCode);
            }

            // This second check runs after all rows are written, so it can see them.
            this.Validator.ValidateVirtualStockAfterSave();

        }

        /// <summary>
        /// 报损单过账核心类
        /// </summary>
        private void PassCore()
        {

            // Pass validation runs in the same transaction, on the state left by SaveCore when
            // SaveCore ran.
            this.Validator = new LoseBillDomainValidator(DbContext, loseBillEntity);
            this.Validator.PassProcessValidation();  //过账验证

            // BaseUtil is rebuilt here because SaveCore does not run when both limit settings are
            // off.
            this.BaseUtil = new BaseDomainService(DbContext);

            int returnValue = 0;
            string returnMsg = string.Empty;
            try
            {
                // The poster comes from the session user, not from the entity.
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@Poster", SessionManager.EID);                 //过账人
                param.Add("@intBillNumberID", loseBillEntity.BillNumberId);       //单据编号 
                param.Add("@intBillType", (int)loseBillEntity.BillType);                    //单据类型
                // The procedure reports its outcome through these two output parameters, which are
                // read back after Execute. Any exception from the call is rethrown as a SQL-type
                // bill error.
                param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);//存储过程返回值
                param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);//存储过程错误信息
                this.DbContext.Execute("GP_Post_Stock", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
                returnValue = param.Get<int>("@intReturn");
                returnMsg = param.Get<string>("@strMsg");

            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(error: ErrorType.Sql, exception: ex);
            }
            // A negative code fails posting. The first call is passed whether the procedure
            // returned a message; the second carries the generic message with the code, so -3
            // gives a message ending in 【-3】.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(returnMsg), returnMsg);
                BillHandleResultException.ThrowError(message: $"单据过账失败，请确认后重试！【{returnValue}】");
            }

            // A setting value of 2 records the code seed only after posting succeeds. Here the
            // date is passed as a string.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(this.loseBillEntity.BillNumberId, this.loseBillEntity.BillDate.ToString(), this.loseBillEntity.BillType, this.loseBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 保存报损单索引
        /// </summary>
        private void BillIndexSave()
        {
            //新增
            if (loseBillEntity.BillNumberId == -1)
            {
                // An id of -1 marks a new bill. The header is inserted as a draft, and the
                // procedure's output becomes the bill's id.
                int returnValue = 0;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillDate", loseBillEntity.BillDate);                          //单据日期 
                    param.Add("@BillCode", loseBillEntity.BillCode);                          //单据编号 
                    param.Add("@BillType", loseBillEntity.BillType);                          //单据类型
                    param.Add("@EID", loseBillEntity.EID);                                    //承担部门
                    param.Add("@KInID", loseBillEntity.KInID);                                //报损仓库
                    param.Add("@KOutID", loseBillEntity.KOutID);                              //对方仓库
                    param.Add("@DID", loseBillEntity.DID);                                    //收发类别代码 （损益类别)
                    param.Add("@SID", loseBillEntity.SID);                                    //业务员（领用员）
                    param.Add("@Maker", loseBillEntity.Maker);                                //制单员
                    param.Add("@TotalMoney", loseBillEntity.TotalMoney);                      //合计金额
                    param.Add("@TotalQty", loseBillEntity.TotalQty);                          //合计数量
                    param.Add("@Period", loseBillEntity.Period);                              //会计期间
                    param.Add("@Explain", loseBillEntity.Explain);                            //摘要
                    param.Add("@Comment", loseBillEntity.Comment);                            //备注
                    param.Add("@Draft", true);                                                //草稿状态
                    param.Add("@IfAudit", loseBillEntity.IfAudit);                            //是否提交审核
                    param.Add("@ImportType", loseBillEntity.ImportType);                      //导入方式
                    param.Add("@ATID", loseBillEntity.ATID);                                  //核算帐套
                    param.Add("@IfCargo", loseBillEntity.IfCargo);                            //是否有货位
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);//单据编号
                    // Runs in the open transaction, so a later failure undoes the insert.
                    this.DbContext.Execute("Gp_InsertStockIndex", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    // Severity 16 is the usual level for errors raised inside procedures, so their
                    // text is passed to the user. Other SQL errors and non-SQL errors get a
                    // generic message, and each is logged first.
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(message: ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(message: "系统创建单据索引失败，请确认后重试！");
                    }

                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(message: "系统创建单据索引失败，请确认后重试！");
                }
                // A negative output means the insert failed; for example, -2 fails with that code
                // appended to the message.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(message: $"创建单据索引失败，请确认后重试！ {returnValue}");
                }
                // From here on the entity carries the new id, which BillDetailDTSave and the audit
                // params read.
                this.loseBillEntity.BillNumberId = returnValue;
            }
            else//编辑
            {
                // Any other id updates the existing header. Reviser comes from the session user,
                // and Maker and Draft are not sent.
                int returnValue = 0;
                string errStr = string.Empty;
                try
                {
                    //更新单据
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillNumberId", loseBillEntity.BillNumberId);                  //单据编号 
                    param.Add("@BillDate", loseBillEntity.BillDate);                          //单据日期 
                    param.Add("@BillCode", loseBillEntity.BillCode);                          //单据编号 
                    param.Add("@BillType", loseBillEntity.BillType);                          //单据类型
                    param.Add("@EID", loseBillEntity.EID);                                    //承担部门
                    param.Add("@KInID", loseBillEntity.KInID);                                //报损仓库
                    param.Add("@KOutID", loseBillEntity.KOutID);                              //对方仓库
                    param.Add("@DID", loseBillEntity.DID);                                    //收发类别代码 （损益类别)
                    param.Add("@SID", loseBillEntity.SID);                                    //业务员（领用员）
                    param.Add("@Reviser", SessionManager.EID);                                //修改人
                    param.Add("@TotalMoney", loseBillEntity.TotalMoney);                      //合计金额
                    param.Add("@TotalQty", loseBillEntity.TotalQty);                          //合计数量
                    param.Add("@Period", loseBillEntity.Period);                              //会计期间
                    param.Add("@Explain", loseBillEntity.Explain);                            //摘要
                    param.Add("@Comment", loseBillEntity.Comment);                            //备注
                    param.Add("@IfAudit", loseBillEntity.IfAudit);                            //是否提交审核
                    param.Add("@ImportType", loseBillEntity.ImportType);                      //导入方式
                    param.Add("@ATID", loseBillEntity.ATID);                                  //核算帐套
                    param.Add("@IfCargo", loseBillEntity.IfCargo);                            //是否有货位
                    param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);      //存储过程返回值
                    param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);//存储过程错误信息
                    // Runs in the open transaction and reports through the two output parameters
                    // read just after.
                    this.DbContext.Execute("Gp_UpdateStockIndex", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@intReturn");
                    errStr = param.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    // Same rule as for the insert: severity 16 messages reach the user, and every
                    // other failure gets the generic update message.
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(message: ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(message: "系统更新单据索引失败，请确认后重试！");
                    }

                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(message: "系统更新单据索引失败，请确认后重试！");
                }

                // A return of -1 means the draft is invalid or deleted and gets its own message.
                // Any other negative value gets the generic message with the code.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");

                    BillHandleResultException.ThrowError(message: $"更新单据索引失败，请确认后重试！ {returnValue}");
                }
            }
        }

        /// <summary>
        /// Packs all detail lines into one table and their serial numbers into another, then
        /// inserts both with one procedure call inside the transaction.
        /// </summary>
        private void BillDetailDTSave()
        {
            // Column order follows this array. A DataTable passed as a table-valued parameter is
            // matched by column position, so reordering this array changes which field lands in
            // which column.
            var arrayName = new string[]{
                 "BillNumberID",
                          "PID",
                          "Remarks",
                          "InputCostPrice",
                          "GoodsCostOrder",
                          "GoodsNumber",
                          "ProduceDate",
                          "ValidDate",
                          "GoodsCostPrice",
                          "IsInputCostPrice",
                          "SID",
                          "Qty",
                          "Price",
                          "Total",
                          "IsBaseUnitID",
                          "UID",
                          "MUID",
                          "MQty",
                          "MUnitRate",
                          "MUnitMsg",
                          "MPrice",
                          "FloatUID",
                          "FloatUnitRate",
                          "FloatUnitMsg",
                          "FloatQty",
                          "CargoID",
                          "ItemID",
                          "ShowOrder",
                          "Draft",
                          "IsIni",
                          "RedWord",
                           "KID",
                           "IfRepair"
            };
            // Numbering starts at 1 and is shared by each detail row and its serials.
            var showOrder = 1;
            DataTable detailTable = new DataTable();
            List<SerialEntity> serialList = new List<SerialEntity>();
            // The columns are added without a type, so DataTable makes them string columns and
            // each value below is stored as text.
            foreach (string item in arrayName)
            {
                detailTable.Columns.Add(item);
            }
            // An empty detail list still sends an empty table.
            foreach (var item in loseBillEntity.Details)
            {
                // Serials are appended with the current showOrder before it is incremented, so the
                // first line's serials and its row both carry 1.
                BaseUtil.AppendSerialToTable(serialList, item.Serial, item.Remarks1, item.Remarks2, loseBillEntity.BillNumberId, showOrder);
                DataRow dr = detailTable.NewRow();
                dr["BillNumberID"] = loseBillEntity.BillNumberId;
                dr["PID"] = item.PID;
                dr["Remarks"] = item.Remarks;
                dr["InputCostPrice"] = item.InputCostPrice;
                dr["GoodsCostOrder"] = item.GoodsCostOrder;
                dr["GoodsNumber"] = item.GoodsNumber;
                dr["ProduceDate"] = item.ProduceDate;
                dr["ValidDate"] = item.ValidDate;
                // The entered cost price is kept only when Costing is 3, or when it is 4 and the
                // item's CostingMethod is 3; otherwise -1 is sent. For example, Costing 4 with
                // CostingMethod 2 gives -1.
                dr["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && item.CostingMethod == 3) ? item.GoodsCostPrice : -1;
                dr["IsInputCostPrice"] = item.IsInputCostPrice;
                // A line with SID 0 takes the header's SID.
                dr["SID"] = item.SID == 0 ? loseBillEntity.SID : item.SID;
                dr["Qty"] = item.Qty;
                dr["Price"] = item.Price;
                dr["Total"] = item.Total;
                // The flag is 1 when the line's MUID equals its UID, and 0 otherwise.
                dr["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                dr["UID"] = item.UID;
                dr["MUID"] = item.MUID;
                dr["MQty"] = item.MQty;
                dr["MUnitRate"] = item.MUnitRate;
                dr["MUnitMsg"] = item.MUnitMsg;
                dr["MPrice"] = item.MPrice;
                dr["FloatUID"] = item.FloatUID;
                dr["FloatUnitRate"] = item.FloatUnitRate;
                dr["FloatUnitMsg"] = item.FloatUnitMsg;
                dr["FloatQty"] = item.FloatQty;
                dr["CargoID"] = item.CargoID;
                dr["ItemID"] = item.ItemID;
                dr["ShowOrder"] = showOrder++;
                // Lines are written as drafts with RedWord 0, whatever the entity holds.
                dr["Draft"] = true;
                dr["IsIni"] = item.IsIni;
                dr["RedWord"] = 0;
                dr["KID"] = item.KID;
                dr["IfRepair"] = item.IfRepair;
                detailTable.Rows.Add(dr);
            }

            // 职能： 调用数据库创建索引过程
            // 参数： @details 
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@details", detailTable);
                // The serial list is converted with ToDataTable, and an empty list is still
                // passed.
                param.Add("@Serials", serialList.ToDataTable());
                this.DbContext.Execute("GP_InsertLoseBillDT", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                this.Logger.Error(ex);
                // Same handling as the header: severity 16 messages are shown, and other failures
                // get a generic message after logging.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(message: ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(message: "创建单据明细失败，请确认后重试！");
                }

            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(message: "创建单据明细失败，请确认后重试！");
            }
        }


    }
}
