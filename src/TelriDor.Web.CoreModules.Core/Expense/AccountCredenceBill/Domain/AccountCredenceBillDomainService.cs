/*
 * Saves, posts and loads accounting voucher bills through stored procedures. Save and Pass first
 * read the bill's approval status on a short-lived connection and refuse bills that are under
 * review. They then open a transaction on the shared DbContext property and run SaveCore, which
 * writes the header, details, attachments, custom columns and code seed. Pass also consults the
 * approval provider and posts the bill through PassCore. The private helpers get their input only
 * from the instance properties accountCredenceBillEntity, DbContext, BaseUtil and Validator, so
 * they are valid only after a public method has set the entity and opened the transaction. Errors
 * raised in the helpers as BillHandleResultException become a rolled-back result instead of an
 * exception.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain
{
    /// <summary>
    /// 生成保存会计记账凭证领域服务
    /// </summary>
    public class AccountCredenceBillDomainService :
        IAccountCredenceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 数据库上下文连接
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 单据实体
        /// </summary>
        protected AccountCredenceBillEntity accountCredenceBillEntity { get; set; }

        /// <summary>
        /// 数据库上下文
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 日志类
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 通用的基础类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 科目验证接口
        /// </summary>
        protected IAccountCredenceBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry">数据库连接</param>
        public AccountCredenceBillDomainService(
            IDbContextFactory dbContextFacotry)
        {
            // Only the factory is injected. The audit provider is resolved on each call, and
            // BaseUtil and Validator are built per transaction, because they are bound to the
            // DbContext of that call.
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public BillHandleResult Save(AccountCredenceBillEntity entity)
        {
            // A null entity is reported as a NullReferenceException whose message is the parameter
            // name, before any connection is opened.
            if (entity == null)
            {
                throw new System.NullReferenceException(nameof(entity));
            }

            // The entity is kept on the instance so the helpers can read it. BillIndexSave
            // overwrites its BillNumberId for new bills, so the caller's object is changed.
            // Overlapping calls on one instance would share this entity and DbContext.
            this.accountCredenceBillEntity = entity;

            //检验单据保存状态
            IBillAuditingProvider billAudit = IocInstance.Resolve<IBillAuditingProvider>();

            using (var conn = this.DbContextFacotry.Create())
            {
                // The status is read on its own connection, which is disposed before the save
                // transaction starts. The entity takes the queried status, but Pass and Reject are
                // reset to Null, so a re-saved bill starts unapproved again.
                var ifAuditStatus = billAudit.QueryBillStatus(conn, new QueryBillStatusDto
                {
                    BillnumberID = this.accountCredenceBillEntity.BillNumberId,
                    BillType = this.accountCredenceBillEntity.BillType,
                });
                //启动的是驳回流程
                accountCredenceBillEntity.IfAudit = ifAuditStatus;
                //未启动的都默认为未审核
                if (ifAuditStatus == IfAuditStatus.AppAuditStatePass
                    || ifAuditStatus == IfAuditStatus.AppAuditStateReject
                    )
                {
                    //保存时的状态，如果已审批通过或已结束，则改为未审核
                    accountCredenceBillEntity.IfAudit = IfAuditStatus.AppAuditStateNull;
                }
                //检测是否已经启动审批流程
                if (ifAuditStatus == IfAuditStatus.AppAuditStateOn
                    || ifAuditStatus == IfAuditStatus.AppAuditStateProcess)
                {
                    // A bill whose approval is started or in process is refused, and nothing is
                    // written.
                    return new BillHandleResult
                    {
                        BillNumberid = accountCredenceBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{accountCredenceBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
                else if (ifAuditStatus == IfAuditStatus.AppAuditStateEnd)//审批流程完结
                {
                    // Save also refuses a bill whose approval has ended. Pass does not refuse this
                    // status and instead skips approval for it.
                    return new BillHandleResult
                    {
                        BillNumberid = accountCredenceBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{accountCredenceBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }
            }

            #region 保存单据

            //开启事务  
            DbContext = this.DbContextFacotry.Create();
            // The finally block disposes the context even if BeginTransaction itself throws.
            try
            {
                // Every helper passes DbContext.Transaction to its commands, so header, detail,
                // annex, custom-column and seed writes commit or roll back together.
                DbContext.BeginTransaction();
                try
                {
                    // SaveCore needs the entity and the open transaction set up above.
                    this.SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Helpers report expected failures as BillHandleResultException carrying a
                    // prepared result. The writes are undone and that result goes back to the
                    // caller as an error result, not a thrown exception.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    DbContext.Rollback();
                    // Any other failure also rolls back every write before it propagates to the
                    // caller.
                    throw ex;
                }
            }
            finally
            {
                // The context is disposed whether the save committed, rolled back or threw.
                if (DbContext != null) DbContext.Dispose();
            }

            #endregion


            //审批
            var config = new MapperConfiguration((IMapperConfigurationExpression configExpression) =>
            {
                // The mapper configuration is built on every call. It maps the bill and its detail
                // type to the auditing parameter types by matching member names.
                configExpression.CreateMap<AccountCredenceBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<AccountCredenceBillEntityDetail, AuditingReasonDetailsParams>();
            });
            var mapper = config.CreateMapper();
            // The model is mapped after the save, so a new bill already carries the BillNumberId
            // assigned by BillIndexSave.
            var model = mapper.Map<AuditingReasonParams>(accountCredenceBillEntity);

            // The save is already committed at this point, so every Verify outcome below leaves
            // the saved bill in the database.
            var verityResult = billAudit.Verify(param: model);
            if (verityResult.Result(AuditingResult.VERIFY_NO))//无法启动审批-报错
            {
                // If approval cannot be started, the result has the PostAuditError state and the
                // verifier's message, even though the bill itself was saved.
                return new BillHandleResult
                {
                    BillNumberid = accountCredenceBillEntity.BillNumberId,
                    State = BillHandleState.PostAuditError,
                    Type = MsgType.Error,
                    Message = verityResult.Msg
                };
            }
            else if (verityResult.Result(AuditingResult.VERIFY_YES)) //保存并启动审核
            {

                // When approval is required, the verifier's message is returned as MetaData with
                // the PostAuditMsg type, so the caller can start the approval flow.
                return new BillHandleResult
                {
                    BillNumberid = accountCredenceBillEntity.BillNumberId,
                    State = BillHandleState.Succeed,
                    Type = MsgType.PostAuditMsg,
                    MetaData = verityResult.Msg,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }
            // For direct or no-approval outcomes the status is set to Pass on a fresh connection,
            // outside the committed transaction, so this update is not undone if the save is
            // rolled back later.
            if (verityResult.Result(AuditingResult.VERIFY_DIRECT) || verityResult.Result(AuditingResult.VERIFY_NOAPPROVAL))
            {
                // A separate connection is needed because DbContext was disposed in the finally
                // block above.
                using (var conn = DbContextFacotry.Create())
                {
                    //修改为不审批过账(直接把审批状态修改为通过)
                    var msgUpdate = billAudit.UpdateBillIfAudit(conn, new BillAuditUpdateDto
                    {
                        BillnumberID = accountCredenceBillEntity.BillNumberId,
                        BillType = accountCredenceBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.AppAuditStatePass
                    });
                }
            }
            // Direct, no-approval and any unmatched Verify outcome all end with this plain success
            // message.
            return new BillHandleResult
            {
                BillNumberid = accountCredenceBillEntity.BillNumberId,
                Type = MsgType.Succeed,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        /// <summary>
        /// 过账
        /// </summary>
        public BillHandleResult Pass(AccountCredenceBillEntity entity)
        {
            // Like Save, a null entity fails before any database work.
            if (entity == null)
            {
                throw new System.NullReferenceException(nameof(entity));
            }
            // The helpers called below read this shared entity.
            this.accountCredenceBillEntity = entity;
            //审批流状态
            var ifAuditStatus = IfAuditStatus.AppAuditStateNull;


            //检验单据过账状态
            IBillAuditingProvider billAudit = IocInstance.Resolve<IBillAuditingProvider>();
            // The queried status is kept in a local variable, because the approval step below
            // branches on the raw value and not on the reset value stored on the entity.
            using (var conn = this.DbContextFacotry.Create())
            {
                // The status is copied to the entity as in Save, with Pass and Reject reset to
                // Null.
                ifAuditStatus = billAudit.QueryBillStatus(conn, new QueryBillStatusDto
                {
                    BillnumberID = this.accountCredenceBillEntity.BillNumberId,
                    BillType = this.accountCredenceBillEntity.BillType,
                });
                //启动的是驳回流程
                accountCredenceBillEntity.IfAudit = ifAuditStatus;
                //未启动的都默认为未审核
                if (ifAuditStatus == IfAuditStatus.AppAuditStatePass
                    || ifAuditStatus == IfAuditStatus.AppAuditStateReject
                    )
                {
                    //保存时的状态，如果已审批通过或已结束，则改为未审核
                    accountCredenceBillEntity.IfAudit = IfAuditStatus.AppAuditStateNull;
                }
                //检测是否已经启动审批流程
                if (ifAuditStatus == IfAuditStatus.AppAuditStateOn
                    || ifAuditStatus == IfAuditStatus.AppAuditStateProcess)
                {
                    // Only started or in-process approvals are refused here. A bill whose approval
                    // has ended continues and is posted without a new approval.
                    return new BillHandleResult
                    {
                        BillNumberid = accountCredenceBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{accountCredenceBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            //开启事务
            DbContext = this.DbContextFacotry.Create();
            // The finally block disposes the transaction context on every path, including the
            // early return after VERIFY_YES.
            try
            {
                // Saving, the approval status update and posting all share this one transaction.
                DbContext.BeginTransaction();
                try
                {
                    this.accountCredenceBillEntity = entity;
                    //！保存&检测会计记账凭证单据信息个数限制
                    if (LimitSetting.LIMIT_ACCOUNT_CREDENCE_BILL || LimitSetting.LIMIT_ACCOUNT_CREDENCE_MODIFY)
                    {
                        // The bill is rewritten only when one of the two limit settings is on.
                        // Otherwise posting uses the header and details already in the database,
                        // identified by the entity's BillNumberId.
                        SaveCore();
                    }
                    // Approval is checked only when the queried status is not End. For example, a
                    // Reject status reaches Verify, while an End status goes straight to PassCore.
                    if (ifAuditStatus != IfAuditStatus.AppAuditStateEnd)//未审批
                    {
                        //审批
                        var config = new MapperConfiguration((IMapperConfigurationExpression configExpression) =>
                        {
                            // These are the same member-name mappings that Save uses to build the
                            // auditing model.
                            configExpression.CreateMap<AccountCredenceBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<AccountCredenceBillEntityDetail, AuditingReasonDetailsParams>();
                        });
                        var mapper = config.CreateMapper();
                        // The model is built after the optional SaveCore, so it reflects any
                        // BillNumberId assigned inside this transaction.
                        var model = mapper.Map<AuditingReasonParams>(accountCredenceBillEntity);
                        // Verify runs while the transaction is still open, so its outcome decides
                        // whether the writes above are kept.
                        var verityResult = billAudit.Verify(param: model);
                        if (verityResult.Result(AuditingResult.VERIFY_NO))//无法启动审批-报错
                        {
                            // This throw goes to the catch below, which rolls back any SaveCore
                            // writes and returns this result. No State is set, unlike the matching
                            // result in Save.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = accountCredenceBillEntity.BillNumberId,
                                Message = verityResult.Msg,
                                Type = MsgType.Error
                            });
                        }
                        else if (verityResult.Result(AuditingResult.VERIFY_YES))
                        {
                            // When approval is required, the saved data is committed and the
                            // method returns without posting. Posting must wait for a later Pass
                            // after approval ends.
                            DbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = accountCredenceBillEntity.BillNumberId,
                                State = BillHandleState.Succeed,
                                Type = MsgType.PostAuditMsg,
                                MetaData = verityResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        //修改为不审批过账(直接把审批状态修改为通过)
                        var msgUpdate = billAudit.UpdateBillIfAudit(
                            DbContext,
                            new BillAuditUpdateDto
                            {
                                BillnumberID = accountCredenceBillEntity.BillNumberId,
                                BillType = accountCredenceBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.AppAuditStatePass
                            });
                    }

                    #region 过账
                    // Other Verify outcomes reach here after the status is set to Pass on
                    // DbContext inside the same transaction. A later failure in PassCore therefore
                    // also undoes that status change.
                    PassCore();
                    // One commit covers the optional save, the status update and the posting
                    // procedure together.
                    DbContext.Commit();
                    #endregion
                }
                catch (BillHandleResultException ex)
                {
                    // Validation and posting failures raised as BillHandleResultException undo all
                    // work in this transaction and return their prepared result.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Unexpected failures are rolled back and rethrown to the caller.
                    DbContext.Rollback();
                    throw ex;
                }
            }
            finally
            {
                // The context is disposed on every path, including the VERIFY_YES early return
                // after its commit.
                if (DbContext != null) DbContext.Dispose();
            }

            //丢出结果信息
            return new BillHandleResult
            {
                BillNumberid = accountCredenceBillEntity.BillNumberId,
                Type = MsgType.Succeed,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }

        /// <summary>
        /// 加载会计记账凭证信息
        /// </summary>
        /// <param name="billNumberID">会计记账凭证单号</param>
        /// <returns></returns>
        public AccountCredenceBillOutputEntity LoadBill(long billNumberID)
        {
            // This starting instance is replaced by the query result when a header row is found.
            AccountCredenceBillOutputEntity credenceBillOutput = new AccountCredenceBillOutputEntity();
            using (var context = this.DbContextFacotry.Create())
            {

                var parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);
                // The header comes from a stored procedure, and only its first row is used. No row
                // means the bill does not exist, which is reported as a MessageException.
                var credenceBill = context.Query<AccountCredenceBillOutputEntity>
                    ("[Web_Stat_CredenceBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (credenceBill == null)
                {
                    throw new MessageException("单据不存在");
                }
                credenceBillOutput = credenceBill;
                // The detail rows come from a second procedure on the same connection. A bill
                // without details gets an empty list, not null.
                var credenceBillDetail = context.Query<AccountCredenceBillOutputEntityDetail>
                    ("[Web_Stat_AccountCredenceBillDetailDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                credenceBillOutput.Details = credenceBillDetail;
            }
            return credenceBillOutput;
        }

        #region 保存会计记账凭证
        /// <summary>
        /// The caller must have set the entity and opened the transaction on DbContext. BaseUtil
        /// and Validator are rebuilt here so they use the current context.
        /// </summary>
        private void SaveCore()
        {

            //基础类
            this.BaseUtil = new BaseDomainService(this.DbContext);
            //数据验证
            this.Validator = new AccountCredenceBillDomainValidator(this.DbContext, this.accountCredenceBillEntity);
            // Validation runs before any write. BillIndexSave must run before the detail, annex
            // and custom-column saves, because for a new bill it assigns the BillNumberId they
            // use.
            this.Validator.ProcessValidation();

            #region 数据入库

            //表头入库
            this.BillIndexSave();
            //表体入库
            this.BillDetailDTSave();
            //附件保存
            this.BaseUtil.SaveAnnex(this.accountCredenceBillEntity.BillType, this.accountCredenceBillEntity.FileIDList, this.accountCredenceBillEntity.BillNumberId);
            //保存自定义栏目
            this.BaseUtil.CustomColumnsSave(this.accountCredenceBillEntity.BillNumberId, (int)this.accountCredenceBillEntity.BillType, accountCredenceBillEntity.UserDefineIndex, accountCredenceBillEntity.UserDefineDetail);

            //单号入库
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // When BillCodeCreateTime is "0" the code seed is stored at save time. With "2",
                // PassCore stores it after posting instead.
                this.BaseUtil.SaveSeed(accountCredenceBillEntity.BillNumberId, this.accountCredenceBillEntity.BillDate, accountCredenceBillEntity.BillType, accountCredenceBillEntity.BillCode);
            }

            #endregion
        }
        #endregion

        #region 会计记账凭证过账
        /// <summary>
        /// Posting has its own validation pass. BaseUtil is rebuilt here because Pass may call this
        /// without SaveCore having run in the same transaction.
        /// </summary>
        private void PassCore()
        {
            //重置数据验证
            this.Validator = new AccountCredenceBillDomainValidator(this.DbContext, this.accountCredenceBillEntity);
            //数据验证
            this.Validator.PassProcessValidation();

            //基础类
            this.BaseUtil = new BaseDomainService(this.DbContext);
            #region 数据保存

            // The defaults stay in place if the procedure call throws, because that path goes to
            // the error handler below.
            int returnValue = 0;
            string msgInfo = string.Empty;
            try
            {
                var parameters = new SqlDbParameters();
                // The poster is the current session user, not any user field on the entity.
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", this.accountCredenceBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)this.accountCredenceBillEntity.BillType);
                // The procedure reports its outcome through these two output parameters, which are
                // read back after execution.
                parameters.Add("@intReturn", 0, dbType: System.Data.DbType.Int32, direction: ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, dbType: System.Data.DbType.String,
                     direction: System.Data.ParameterDirection.Output);

                // The posting procedure runs inside the caller's transaction, so a later rollback
                // also undoes the posting.
                DbContext.Execute("GP_Post_Credence", param: parameters, transaction: DbContext.Transaction,
                    commandType: CommandType.StoredProcedure);

                // Output values are read only after Execute has returned.
                returnValue = parameters.Get<int>("@intReturn");
                msgInfo = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any failure of the procedure call is reported as a system error, with the
                // original exception passed to ThrowError.
                BillHandleResultException.ThrowError(true, ErrorType.SysError, ex);
            }

            // A negative return means posting failed. If the procedure supplied a message, that
            // message is shown. Otherwise the generic text carries the code, so a return of -3
            // ends with 【-3】.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msgInfo), msgInfo);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{returnValue}】");
            }

            #endregion

            //（审批后）单号入库
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // With setting "2" the code seed is stored only after posting succeeds.
                this.BaseUtil.SaveSeed(accountCredenceBillEntity.BillNumberId, this.accountCredenceBillEntity.BillDate, accountCredenceBillEntity.BillType, accountCredenceBillEntity.BillCode);
            }
        }
        #endregion

        #region 表头入库
        /// <summary>
        /// 会计记账凭证表头入库
        /// </summary>
        private void BillIndexSave()
        {
            string msgInfo = string.Empty;


            //会计记账凭证表头入库
            if (this.accountCredenceBillEntity.BillNumberId == -1)
            {
                // A BillNumberId of -1 marks a new bill, which is inserted as a draft. Any other
                // value updates the existing header.
                int returnValue = 0;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", this.accountCredenceBillEntity.BillDate);//单据日期
                    parameters.Add("@BillCode", this.accountCredenceBillEntity.BillCode);//单据编码
                    parameters.Add("@BillType", this.accountCredenceBillEntity.BillType);//单据类型
                    parameters.Add("@EID", this.accountCredenceBillEntity.EID);//员工编号
                    parameters.Add("@DID", this.accountCredenceBillEntity.DID);//部门编号
                    parameters.Add("@SID", this.accountCredenceBillEntity.SID);//账套编号
                    parameters.Add("@CID", this.accountCredenceBillEntity.CID);//币种编号
                    parameters.Add("@Rate", this.accountCredenceBillEntity.Rate);//汇率
                    parameters.Add("@Maker", this.accountCredenceBillEntity.Maker);//制单人
                    parameters.Add("@TotalMoney", this.accountCredenceBillEntity.TotalMoney);//总金额
                    parameters.Add("@NTotalMoney", this.accountCredenceBillEntity.NTotalMoney);//总数量
                    parameters.Add("@Period", this.accountCredenceBillEntity.Period);//帐期
                    parameters.Add("@Explain", this.accountCredenceBillEntity.Explain);//单据摘要
                    parameters.Add("@Comment", this.accountCredenceBillEntity.Comment);//备注
                    // New headers are always inserted with the draft flag set.
                    parameters.Add("@Draft", true);//草稿标记
                    parameters.Add("@ImportType", this.accountCredenceBillEntity.ImportType);//导入方式
                    // The procedure returns the new bill number, or a negative code on failure,
                    // through this output parameter.
                    parameters.Add("@returnValue", 0, dbType: System.Data.DbType.Int32, direction: ParameterDirection.Output);

                    // The insert joins the open transaction, so a later failure in the detail save
                    // removes the new header as well.
                    DbContext.Execute("Gp_InsertCredenceIndex", param: parameters, transaction: DbContext.Transaction,
                        commandType: CommandType.StoredProcedure);

                    // The new number is read back after the procedure has run.
                    returnValue = parameters.Get<int>("@returnValue");

                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // SQL Server errors of severity class 16 with a message are passed to the user
                    // as written. Other SQL errors get a generic failure message.
                    Logger.Error(ex);
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    // Non-SQL failures are logged and reported with the same generic creation
                    // message.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative code stops the save and shows the code, for example "... -2". A
                // non-negative value becomes the BillNumberId used by the details, attachments,
                // custom columns, seed and auditing model.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                }

                //重新赋值单据号
                this.accountCredenceBillEntity.BillNumberId = returnValue;
            }
            else
            {
                // The update branch keeps the entity's existing BillNumberId.
                int returnValue = 0;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberId", accountCredenceBillEntity.BillNumberId);//单据编号
                    parameters.Add("@BillDate", accountCredenceBillEntity.BillDate);//单据日期
                    parameters.Add("@BillCode", accountCredenceBillEntity.BillCode);//单据编码
                    parameters.Add("@BillType", accountCredenceBillEntity.BillType);//单据类型
                    parameters.Add("@EID", accountCredenceBillEntity.EID);//员工编号
                    parameters.Add("@DID", accountCredenceBillEntity.DID);//部门编号
                    parameters.Add("@SID", accountCredenceBillEntity.SID);//账套编号
                    parameters.Add("@CID", accountCredenceBillEntity.CID);//币种编号
                    parameters.Add("@Rate", accountCredenceBillEntity.Rate);//汇率
                    // The reviser is taken from the session user, not from the entity.
                    parameters.Add("@Reviser", SessionManager.EID);//修改人
                    parameters.Add("@TotalMoney", accountCredenceBillEntity.TotalMoney);//总金额
                    parameters.Add("@NTotalMoney", accountCredenceBillEntity.NTotalMoney);//总数量
                    parameters.Add("@Period", accountCredenceBillEntity.Period);//帐期
                    parameters.Add("@Explain", accountCredenceBillEntity.Explain);//单据摘要
                    parameters.Add("@Comment", accountCredenceBillEntity.Comment);//备注
                    parameters.Add("@ImportType", accountCredenceBillEntity.ImportType);//导入方式
                    // The return code is read from this output parameter.
                    parameters.Add("@intReturn", 0, dbType: System.Data.DbType.Int32, direction: ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, dbType: System.Data.DbType.String,
                        direction: System.Data.ParameterDirection.Output);

                    // The update runs inside the caller's transaction like the insert.
                    DbContext.Execute("Gp_UpdateCredenceIndex", param: parameters, transaction: DbContext.Transaction,
                        commandType: CommandType.StoredProcedure);

                    // Only the return code decides the outcome below.
                    returnValue = parameters.Get<int>("@intReturn");
                    var msg = parameters.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // The same severity-16 rule as the insert passes the database's own message
                    // through.
                    Logger.Error(ex);
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    // Other failures get the generic update message.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // A return of -1 gets the specific message for an invalid or deleted draft. Any
                // other negative code, such as -5, shows the generic message with the code.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {returnValue}");
                }
            }
        }
        #endregion

        #region 表体入库
        private void BillDetailDTSave()
        {
            // The detail rows go to the procedure as one table parameter. The columns are created
            // without a type, so they hold strings, and they are sent in this order.
            string[] paramName = {"BillNumberID",	"AID"	,"BID"	,"J_Total"	,"D_Total",	"Remarks",	"TeamNo"	,"ID"	,"SID"	,"NJ_Total",	"ND_Total"	,"CID"	,"Rate"	,"RedWord",	"Draft",	"ShowOrder"	};
            // Rows are numbered from 1 in list order, so three details get ShowOrder 1, 2 and 3.
            int sheetOrder = 1;
            DataTable table = new DataTable();
            foreach (var param in paramName)
            {
                table.Columns.Add(param);
            }
            // Details must not be null, and each detail becomes one row.
            foreach (AccountCredenceBillEntityDetail detail in accountCredenceBillEntity.Details)
            {
                DataRow dataRow = table.NewRow();
                // Every row uses the header's BillNumberId, which BillIndexSave has already set
                // for new bills.
                dataRow["BillNumberID"] = accountCredenceBillEntity.BillNumberId;
                dataRow["AID"] = detail.AID;
                dataRow["BID"] = detail.BID;
                dataRow["J_Total"] = detail.J_Total;
                dataRow["D_Total"] = detail.D_Total;
                dataRow["Remarks"] = detail.Remarks;
                dataRow["TeamNo"] = detail.TeamNo;
                dataRow["ID"] = detail.ID;
                // A detail with SID 0 takes the header's SID. For example, detail SID 0 with
                // header SID 5 stores 5, while detail SID 7 stays 7.
                dataRow["SID"] = detail.SID == 0 ? accountCredenceBillEntity.SID : detail.SID;
                dataRow["NJ_Total"] = detail.NJ_Total;
                dataRow["ND_Total"] = detail.ND_Total;
                dataRow["CID"] = detail.CID;
                dataRow["Rate"] = detail.Rate;
                // RedWord and Draft come from the header and are copied to every row.
                dataRow["RedWord"] = accountCredenceBillEntity.RedWord;
                dataRow["Draft"] = accountCredenceBillEntity.Draft;
                dataRow["ShowOrder"] = sheetOrder++;
                table.Rows.Add(dataRow);
            }
            try
            {
                var parameters = new SqlDbParameters();
                // The whole table is passed as one parameter.
                parameters.Add("@details", table);
                // All rows are inserted in one call inside the transaction. An empty Details list
                // sends a table with no rows.
                DbContext.Execute("GP_InsertAccountCredenceDT", param: parameters, transaction: DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // The severity-16 message rule matches the header save.
                Logger.Error(ex);
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                // Non-SQL failures are logged and reported with the generic detail-creation
                // message.
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
        #endregion
    }
}
