/*
 * Saves and posts a shared-fee bill. Save and Pass first read the bill's audit status on a
 * short-lived context and turn away bills whose status blocks the operation. They then open a
 * transactional context, stored in the IDbContext property, and call SaveCore, which validates the
 * header, writes the index record and the three detail tables through stored procedures, then
 * custom columns, attachments and possibly the code seed. Save runs the audit-rule verification
 * after its commit, while Pass verifies inside the transaction and then calls PassCore to run the
 * posting procedure. The private steps read their inputs from the SharedFeeBillEntity, IDbContext
 * and BaseUtil properties rather than from parameters, so they only work after a public method has
 * set these. Failures raised as BillHandleResultException are rolled back and returned as a
 * result; other exceptions are rolled back and rethrown.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.SharedFeeBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using Galbenia.Dependency;
using System;
using System.Data;
using System.Web;

namespace TelriDor.Web.CoreModules.Core.Expense.SharedFeeBill.Domain
{
    /// <summary>  
    /// 共享费单单据域对象处理类
    /// </summary>  
    public class SharedFeeBillDomainService : ISharedFeeBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 数据库上下文
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 共享费单 单据数据实体
        /// </summary>
        protected SharedFeeBillEntity SharedFeeBillEntity { get; set; }

        /// <summary>
        /// 数据库上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 基础关联方法类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 费用单 领域验证实现
        /// </summary>
        protected ISharedFeeBillDomainValidator Validator { get; set; }

        /// <summary>  
        /// 构造函数
        /// </summary>  
        /// <param name="dbContextFacotry"></param> 
        public SharedFeeBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the context factory is injected; the validator, BaseUtil and auditing provider
            // are created or resolved inside each call.
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>  
        /// 保存 单据
        /// </summary>  
        /// <param name="entity">实体参数</param> 
        public BillHandleResult Save(SharedFeeBillEntity entity)
        {
            // Checked before any database work, so a missing bill leaves nothing to roll back.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }


            // Kept on the instance because SaveCore and the helpers read the bill from this
            // property. The caller's object is changed in place: IfAudit is overwritten and, for a
            // new bill, BillNumberID receives the generated id.
            this.SharedFeeBillEntity = entity;

            #region  --审核检查--

            // The same provider instance is used for the status query, the verification and the
            // status update later in this method.
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            // A plain context without a transaction, used only for the status check; it is
            // disposed before the saving context is opened.
            using (var dbContext = this.DbContextFacotry.Create())
            {
                var billStatusQuery = new QueryBillStatusDto()
                {
                    BillnumberID = this.SharedFeeBillEntity.BillNumberID,
                    BillType = this.SharedFeeBillEntity.BillType
                };

                // This queried status decides the checks below. The copy on the entity is later
                // written by BillIndexSave as the IfAudit parameter.
                var ifAudit = auditingProvider.QueryBillStatus(dbContext, billStatusQuery);
                this.SharedFeeBillEntity.IfAudit = ifAudit;

                // NoNeedAudit and TurnDown bills are written back as OriginalDraft, so they stay editable.
                // The local ifAudit keeps the real queried state, and the checks below use that
                // value.
                if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                {
                    this.SharedFeeBillEntity.IfAudit = IfAuditStatus.OriginalDraft; //允许【暂存/Passing Failed】的单据可以编辑在进行【保存】或【暂存】操作
                }

                //正在验证或通过
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    // Returned before anything is written; State is left unset in this result.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.SharedFeeBillEntity.BillNumberID,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.SharedFeeBillEntity.BillCode)
                    };
                }

                // Save also refuses an approved bill. Any status not tested here, such as
                // OriginalDraft, falls through to the save.
                if (ifAudit == IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.SharedFeeBillEntity.BillNumberID,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", this.SharedFeeBillEntity.BillCode)
                    };
                }
            }
            #endregion

            // The context is assigned to the property so that SaveCore and every helper send their
            // statements on this context and its Transaction. After the block the property still
            // refers to the disposed context.
            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                // The transaction must be open before SaveCore, because each stored-procedure call
                // passes this.IDbContext.Transaction.
                this.IDbContext.BeginTransaction();

                try
                {
                    this.SaveCore();

                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    // A BillHandleResultException is how the save steps report business failures,
                    // so its result becomes the method's normal return value after the rollback.
                    this.IDbContext.Rollback();

                    //处理结果异常返回结果
                    return e.HandleResult;
                }
                catch (Exception e)
                {
                    this.IDbContext.Rollback();

                    throw e;
                }
            }

            // Verification runs only after the save has committed. An Error result returns Error,
            // but the saved data stays in the database.
            var config = new MapperConfiguration(configExpression =>
            {
                // The mapping configuration is built on every call. The two detail maps let
                // AutoMapper convert nested detail collections of these entity types into
                // AuditingReasonDetailsParams.
                configExpression.CreateMap<SharedFeeBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<SharedFeeBillFeeDetailEntity, AuditingReasonDetailsParams>();
                configExpression.CreateMap<SharedSourceBillDetailEntity, AuditingReasonDetailsParams>();
            });
            var mapper = config.CreateMapper();

            // Mapped after SaveCore, so a new bill already carries its generated BillNumberID.
            var reqBillExtendVerification = mapper.Map<AuditingReasonParams>(this.SharedFeeBillEntity);
            // These two values are set explicitly after mapping, so they come straight from the
            // entity whatever the map produced for them.
            reqBillExtendVerification.UserDefineIndex = this.SharedFeeBillEntity.UserDefineIndex;
            reqBillExtendVerification.UserDefineDetail = this.SharedFeeBillEntity.UserDefineDetail;

            // The result is tested in this order: Error, WithAuditConfirm, then NotSet or
            // NotMatchConditions. Any other result reaches the plain success return at the end.
            var vNext = auditingProvider.Verify(reqBillExtendVerification);

            if (vNext.Result(AuditingResult.Error))
            {
                // Only this result sets State to Error; the message comes from the verifier.
                return new BillHandleResult()
                {
                    BillNumberid = this.SharedFeeBillEntity.BillNumberID,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = vNext.Msg
                };
            }

            if (vNext.Result(AuditingResult.WithAuditConfirm))
            {
                // The audit status stays as written by the save, and the verifier's message goes
                // back as MetaData rather than as the user message.
                return new BillHandleResult()
                {
                    BillNumberid = this.SharedFeeBillEntity.BillNumberID,
                    State = BillHandleState.Success,
                    Type = MsgType.WithAuditConfirm,
                    MetaData = vNext.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                };
            }

            // When no auditing applies (NotSet or NotMatchConditions) the bill is set to NoNeedAudit
            // on a separate context, outside the committed transaction.
            if (vNext.Result(AuditingResult.NotSet) || vNext.Result(AuditingResult.NotMatchConditions))
            {
                /*append at 170928,到revert的设置为暂存单据是为了使用审核流程是，在设置撤回后，使用审核列表单击审核可以修改单据，不用先到列表先撤回在修改*/

                using (var dbContext = this.DbContextFacotry.Create())
                {
                    // NoNeedAudit is written as the status, while the save itself stored
                    // OriginalDraft for bills that were NoNeedAudit or TurnDown.
                    var draft = new BillAuditUpdateDto()
                    {
                        BillnumberID = this.SharedFeeBillEntity.BillNumberID,
                        BillType = this.SharedFeeBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.NoNeedAudit,
                    };

                    // This update runs on its own context without a transaction, so if it throws,
                    // the bill's saved data is already committed.
                    auditingProvider.UpdateBillIfAudit(dbContext, draft);
                }
            }

            // Reached after NotSet or NotMatchConditions and also after any result the checks
            // above do not test.
            return new BillHandleResult()
            {
                BillNumberid = this.SharedFeeBillEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = "编号为：" + entity.BillCode + "的单据保存成功！"
            };
        }

        /// <summary>  
        /// 暂存并过账单
        /// </summary>  
        /// <param name="entity">实体参数</param> 
        public BillHandleResult Pass(SharedFeeBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // Same in-place use of the caller's entity as in Save.
            this.SharedFeeBillEntity = entity;

            #region  --审核检查--

            // This starts as OriginalDraft so that a failed lookup cannot look like AuditedPass. The
            // real value is assigned below.
            var ifAudit = IfAuditStatus.OriginalDraft;
            // Resolved once; this instance also serves the verification and status update inside
            // the transaction.
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            using (var dbContext = this.DbContextFacotry.Create())
            {
                var billStatusQuery = new QueryBillStatusDto()
                {
                    BillnumberID = this.SharedFeeBillEntity.BillNumberID,
                    BillType = this.SharedFeeBillEntity.BillType
                };

                // Besides blocking bills under audit, this value decides later whether
                // verification is skipped.
                ifAudit = auditingProvider.QueryBillStatus(dbContext, billStatusQuery);
                this.SharedFeeBillEntity.IfAudit = ifAudit;

                if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                {
                    this.SharedFeeBillEntity.IfAudit = IfAuditStatus.OriginalDraft; //允许【暂存/Passing Failed】的单据可以编辑在进行【保存】或【暂存】操作
                }

                //正在验证或通过
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    // Unlike Save, an AuditedPass bill is not refused here; it is saved again and
                    // goes straight to posting.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.SharedFeeBillEntity.BillNumberID,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.SharedFeeBillEntity.BillCode)
                    };
                }
            }
            #endregion

            // The property is set to the transactional context so SaveCore, UpdateBillIfAudit and
            // PassCore all share one transaction.
            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();

                try
                {
                    // The save, verification, status change and posting all share one transaction.
                    // An Error, or any failure in PassCore, rolls back the saved bill as well.
                    this.SaveCore();

                    /*未审核通过的单据先进行审核验证，再过账*/
                    if (ifAudit != IfAuditStatus.AuditedPass)
                    {
                        // Same mapping as in Save, but built inside the transaction and after
                        // SaveCore, so the verifier sees the id assigned by this save.
                        var config = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<SharedFeeBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<SharedFeeBillFeeDetailEntity, AuditingReasonDetailsParams>();
                            configExpression.CreateMap<SharedSourceBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        var mapper = config.CreateMapper();

                        var reqBillExtendVerification = mapper.Map<AuditingReasonParams>(this.SharedFeeBillEntity);
                        reqBillExtendVerification.UserDefineIndex = this.SharedFeeBillEntity.UserDefineIndex;
                        reqBillExtendVerification.UserDefineDetail = this.SharedFeeBillEntity.UserDefineDetail;

                        var vNext = auditingProvider.Verify(reqBillExtendVerification);

                        if (vNext.Result(AuditingResult.Error))
                        {
                            // Thrown rather than returned so the catch below rolls back the bill
                            // written by SaveCore before the result goes back.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = this.SharedFeeBillEntity.BillNumberID,
                                Message = vNext.Msg,
                                Type = MsgType.WithError
                            });
                        }

                        // When WithAuditConfirm is returned, the save is committed and the method
                        // returns before posting. The flow data in Msg goes back as MetaData for
                        // workflow submission.
                        if (vNext.Result(AuditingResult.WithAuditConfirm))
                        {
                            // Commits the saved bill inside the try and returns; the using block
                            // then disposes the context without PassCore being called.
                            this.IDbContext.Commit();

                            return new BillHandleResult()
                            {
                                BillNumberid = this.SharedFeeBillEntity.BillNumberID,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = vNext.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }

                        // Reached only when Verify returned neither Error nor WithAuditConfirm.
                        var wbillAuditDto = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.SharedFeeBillEntity.BillNumberID,
                            BillType = this.SharedFeeBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit,
                        };

                        // This runs inside the transaction, so the NoNeedAudit status rolls back if
                        // posting fails.
                        auditingProvider.UpdateBillIfAudit(this.IDbContext, wbillAuditDto);
                    }

                    // Runs for AuditedPass bills without verification, and for the others once
                    // their status has been set to NoNeedAudit.
                    this.PassCore();

                    // Only committed if both the save and the posting complete without an
                    // exception.
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    this.IDbContext.Rollback();

                    //处理结果异常返回结果
                    return e.HandleResult;
                }
                catch (Exception e)
                {
                    this.IDbContext.Rollback();

                    throw e;
                }
            }

            // Reached only after the commit above.
            return new BillHandleResult()
            {
                BillNumberid = this.SharedFeeBillEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = "编号为：" + entity.BillCode + "的单据过账成功！"
            };
        }

        /// <summary>  
        /// 保存
        /// </summary>  
        private void SaveCore()
        {
            //1、创建调用需要的基础类
            this.BaseUtil = new BaseDomainService(this.IDbContext);

            //2、表头必录项检查
            this.Validator = new SharedFeeBillDomainValidator(this.IDbContext, this.SharedFeeBillEntity);
            // Validation runs before any write in this method, on the same transactional context.
            this.Validator.ProcessValidation(true, false);

            //3、以下开始进行单据保存

            //3.1、先保存表头（包括 zz_BillInDex和SharedFeeBillIndex两张表）
            this.BillIndexSave();

            //3.2、保存表体——单据上表体、单据下表体和单据的BJFy
            this.BillDetailDTSave();

            //3.3、自定义列存储

            this.BaseUtil.CustomColumnsSave(this.SharedFeeBillEntity.BillNumberID,
                                            (int)this.SharedFeeBillEntity.BillType,
                                            this.SharedFeeBillEntity.UserDefineIndex,
                                            this.SharedFeeBillEntity.UserDefineDetail);

            //3.4、附件——单据的附件
            this.BaseUtil.SaveAnnex(this.SharedFeeBillEntity.BillType,
                                   this.SharedFeeBillEntity.FileIDList,
                                   this.SharedFeeBillEntity.BillNumberID);

            // BillCodeCreateTime decides when the code seed is stored: "0" stores it here on every
            // save, "2" stores it in PassCore after posting, and any other value stores it in
            // neither place.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // Uses BillNumberID after BillIndexSave, so a new bill passes its generated id.
                this.BaseUtil.SaveSeed
                    (this.SharedFeeBillEntity.BillNumberID,
                     this.SharedFeeBillEntity.BillDate,
                     this.SharedFeeBillEntity.BillType,
                     this.SharedFeeBillEntity.BillCode);
            }
        }

        /// <summary>  
        /// 过账业务审核流
        /// </summary> 
        private void PassCore()
        {
            //1、创建调用需要的基础类
            this.BaseUtil = new BaseDomainService(this.IDbContext);

            // These defaults are only read when the procedure call returns normally; an exception
            // is converted in the catch below.
            var r = 0;
            var strMsg = string.Empty;
            try
            {
                var param = new SqlDbParameters();
                // The poster is the current session's EID, not the entity's Poster field.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", this.SharedFeeBillEntity.BillNumberID);
                param.Add("@intBillType", (int)this.SharedFeeBillEntity.BillType);
                // Both outputs are declared so the procedure can return a status code and a
                // message, read back after Execute.
                param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // Runs on this.IDbContext.Transaction, so the posting is committed or rolled back
                // together with the save.
                IDbContext.Execute("GP_Post_SharedFee", param, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                r = param.Get<int>("@intReturn");
                strMsg = param.Get<string>("@strMsg");
            }
            catch (Exception e)
            {
                // Any database exception here is turned into a PassError rather than
                // passed on unchanged.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, e); //刷新缓存
            }

            // Only negative codes count as failure; zero or positive means the bill posted. The
            // procedure's message is used when it is non-empty, otherwise the generic text
            // includes the code, e.g. r = -3 gives "...【-3】".
            if (r < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", r));
            }

            // Seed saving on post applies only when BillCodeCreateTime is "2", matching the "0"
            // case in SaveCore.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed
                    (this.SharedFeeBillEntity.BillNumberID,
                     this.SharedFeeBillEntity.BillDate,
                     this.SharedFeeBillEntity.BillType,
                     this.SharedFeeBillEntity.BillCode);
            }
        }

        #region ==表头信息==

        /// <summary>  
        /// 保存、修改单据索引
        /// </summary>
        private void BillIndexSave()
        {
            // Holds the procedure's output: the new bill id on success, a negative code on
            // failure.
            var intReturn = 0;

            // X,创建一个单据索引记录
            #region 新增单据头

            if (this.SharedFeeBillEntity.BillNumberID == -1)
            {
                // Reached when BillNumberID is -1, which this code treats as a new bill; any other
                // value updates an existing index instead.
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("BillDate", this.SharedFeeBillEntity.BillDate);
                    param.Add("BillCode", this.SharedFeeBillEntity.BillCode);
                    param.Add("BillType", this.SharedFeeBillEntity.BillType);
                    param.Add("EID", this.SharedFeeBillEntity.EID);
                    param.Add("DID", this.SharedFeeBillEntity.DID);
                    param.Add("SID", this.SharedFeeBillEntity.SID);
                    param.Add("Maker", this.SharedFeeBillEntity.Maker);
                    param.Add("Reviser", this.SharedFeeBillEntity.Reviser);
                    param.Add("Poster", this.SharedFeeBillEntity.Poster);
                    param.Add("Explain", this.SharedFeeBillEntity.Explain);
                    param.Add("Comment", this.SharedFeeBillEntity.Comment);
                    // A null RedReason is sent as an empty string.
                    param.Add("RedReason", this.SharedFeeBillEntity.RedReason ?? "");
                    // Draft is always sent as true, both on insert and on update.
                    param.Add("Draft", true);
                    // Carries the status set in Save or Pass, where NoNeedAudit and TurnDown were
                    // already replaced by OriginalDraft.
                    param.Add("IfAudit", this.SharedFeeBillEntity.IfAudit);
                    param.Add("RedWord", this.SharedFeeBillEntity.RedWord);
                    param.Add("WriteOff", this.SharedFeeBillEntity.WriteOff);
                    param.Add("ImportType", this.SharedFeeBillEntity.ImportType);
                    param.Add("TotalMoney", this.SharedFeeBillEntity.TotalMoney);
                    // Output parameter read after Execute into intReturn.
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertSharedFeeIndex", param, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                    intReturn = param.Get<int>("@returnValue");
                }
                catch (Exception e)
                {
                    // The real exception is only logged; the caller receives a fixed message.
                    Logger.Error(e);

                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // Three specific negative codes each get their own message; the last call passes
                // true, so any other negative code gets the generic message with the code
                // appended.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(intReturn == -1, "您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！");
                    BillHandleResultException.ThrowError(intReturn == -8, "期初单据录单日期大于本期开始日期，不能保存！");
                    BillHandleResultException.ThrowError(intReturn == -102, "您的激活账套总数已超出限制,请与您的系统管理员联系！");
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", intReturn));
                }

                // From here on the detail rows, custom columns, attachments, seed and posting all
                // use this id, and the caller's entity keeps it.
                this.SharedFeeBillEntity.BillNumberID = intReturn;
            }
            #endregion
            else
            {
                /*修改单据*/
                var strMsg = string.Empty;
                // Stays 0 if the update procedure does not return normally, which the check below
                // treats as success.
                var r = 0;
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("BillNumberId", this.SharedFeeBillEntity.BillNumberID);
                    param.Add("BillDate", this.SharedFeeBillEntity.BillDate);
                    param.Add("BillCode", this.SharedFeeBillEntity.BillCode);
                    param.Add("BillType", this.SharedFeeBillEntity.BillType);
                    param.Add("EID", this.SharedFeeBillEntity.EID);
                    param.Add("DID", this.SharedFeeBillEntity.DID);
                    param.Add("SID", this.SharedFeeBillEntity.SID);
                    // The reviser is taken from the session, not from the entity's Reviser field.
                    param.Add("Reviser", SessionManager.EID);
                    param.Add("Explain", this.SharedFeeBillEntity.Explain);
                    param.Add("Comment", this.SharedFeeBillEntity.Comment);
                    param.Add("RedReason", this.SharedFeeBillEntity.RedReason ?? "");
                    param.Add("Draft", true);
                    param.Add("IfAudit", this.SharedFeeBillEntity.IfAudit);
                    param.Add("ImportType", this.SharedFeeBillEntity.ImportType);
                    param.Add("TotalMoney", this.SharedFeeBillEntity.TotalMoney);
                    param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateSharedFeeIndex", param, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                    r = param.Get<int>("@intReturn");
                    strMsg = param.Get<string>("@strMsg");
                }
                catch (Exception e)
                {
                    Logger.Error(e);

                    // Logs the exception and reports the same message as the insert branch.
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative code raises an error only when the procedure also returned a message;
                // with an empty message the save continues.
                if (r < 0)
                {
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                }
            }
        }
        #endregion

        #region ==表体信息==

        /// <summary>  
        /// 保存、修改表体信息
        /// </summary>
        private void BillDetailDTSave()
        {
            //1、保存单据上表体
            this.BillDetail_A_DTSave();

            //2、保存单据下表体
            this.BillDetail_B_DTSave();

            //3、保存单据下费用表体
            this.BillDetail_B_A_DTSave();
        }

        /// <summary>
        /// 保存V1，创建单据上表体
        /// </summary> 
        private void BillDetail_A_DTSave()
        {
            // Columns.Add(string) creates string-typed columns, so every value below is stored in
            // its text form, e.g. (int)BillType as digits and Draft true as "True".
            var tableHeader = new string[] { "BillNumberID", "BillType", "FromBillNumberID", "FromBillType", "FromBillID", "FeeAID", "Total", "SID", "Draft", "RedWord", "Remarks", "ShowOrder" };

            var dtProducts = new DataTable();

            foreach (var s in tableHeader)
            {
                dtProducts.Columns.Add(s);
            }

            // Each line of Details becomes one row; with no lines an empty table is still sent to
            // the procedure.
            foreach (var detail in this.SharedFeeBillEntity.Details)
            {
                var dr = dtProducts.NewRow();
                // Uses the id set by BillIndexSave, so a new bill's lines point at its generated
                // header.
                dr["BillNumberID"] = this.SharedFeeBillEntity.BillNumberID;
                dr["BillType"] = (int)this.SharedFeeBillEntity.BillType;
                dr["FromBillNumberID"] = detail.FromBillNumberID;
                dr["FromBillType"] = (int)detail.FromBillType;
                dr["FromBillID"] = detail.FromBillID;
                dr["RedWord"] = detail.RedWord;
                // The display order comes from the line's __RowIndex.
                dr["ShowOrder"] = detail.__RowIndex;
                dr["FeeAID"] = detail.FeeAID;
                dr["Draft"] = true;
                dr["SID"] = this.SharedFeeBillEntity.SID;
                dr["Total"] = detail.Total;
                // Remarks are sent as an empty string when null.
                dr["Remarks"] = detail.Remarks ?? "";

                dtProducts.Rows.Add(dr);
            }

            try
            {
                var param = new SqlDbParameters();
                // The whole table goes in one call as the @details parameter.
                param.Add("@details", dtProducts);
                IDbContext.Execute("Gp_InsertSharedFeeBillDT", param, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                // Logged before the fixed message is raised.
                Logger.Error(e);

                BillHandleResultException.ThrowError(true, "创建单据上表体明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 保存V2，创建单据下表体
        /// </summary> 
        private void BillDetail_B_DTSave()
        {
            // Same header and source columns as the upper table except FeeAID, with the columns
            // listed in a different order.
            var tableHeader = new string[] { "BillNumberID", "BillType", "FromBillNumberID", "FromBillID", "FromBillType", "Remarks", "ShowOrder", "Total", "SID", "Draft", "RedWord" };

            var dtProducts = new DataTable();

            foreach (var s in tableHeader)
            {
                dtProducts.Columns.Add(s);
            }

            // One row per entry in SourceDetails, using the same header id and SID as the upper
            // table.
            foreach (var detail in this.SharedFeeBillEntity.SourceDetails)
            {
                var dr = dtProducts.NewRow();
                dr["BillNumberID"] = this.SharedFeeBillEntity.BillNumberID;
                dr["BillType"] = (int)this.SharedFeeBillEntity.BillType;
                dr["FromBillNumberID"] = detail.FromBillNumberID;
                dr["FromBillID"] = detail.FromBillID;
                dr["FromBillType"] = (int)detail.FromBillType;
                dr["Remarks"] = detail.Remarks;
                dr["ShowOrder"] = detail.__RowIndex;
                // Draft is stored here as 1, so in this string column it reads "1", while the
                // upper table stores "True".
                dr["Draft"] = 1;
                dr["RedWord"] = detail.RedWord;
                dr["Total"] = detail.Total;
                dr["SID"] = this.SharedFeeBillEntity.SID;

                dtProducts.Rows.Add(dr);
            }

            try
            {
                var param = new SqlDbParameters();
                param.Add("@details", dtProducts);
                // Runs after Gp_InsertSharedFeeBillDT within the same transaction.
                IDbContext.Execute("Gp_InsertSharedSourceBillDT", param, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                Logger.Error(e);

                // Unlike the other detail saves, the exception's own message is passed on to the
                // caller's result.
                BillHandleResultException.ThrowError(true, e.Message);
            }
        }

        /// <summary>  
        /// 保存V3，创建单据下费用表体
        /// </summary> 
        private void BillDetail_B_A_DTSave()
        {
            // Fee lines carry only the bill keys, the fee account and the amount; BillID is filled
            // from each line's FeeDetailID.
            var tableHeader = new string[] { "BillType", "BillNumberID", "BillID", "FeeAID", "TotalFee" };

            var dtProducts = new DataTable();

            foreach (var s in tableHeader)
            {
                dtProducts.Columns.Add(s);
            }

            // One row per entry in FeeDetails; an empty collection sends an empty table.
            foreach (var detail in this.SharedFeeBillEntity.FeeDetails)
            {
                var dr = dtProducts.NewRow();
                dr["BillID"] = detail.FeeDetailID;
                dr["BillType"] = (int)this.SharedFeeBillEntity.BillType;
                dr["BillNumberID"] = this.SharedFeeBillEntity.BillNumberID;
                dr["FeeAID"] = detail.FeeAID;
                dr["TotalFee"] = detail.TotalFee;
                dtProducts.Rows.Add(dr);
            }

            try
            {
                var param = new SqlDbParameters();
                param.Add("@details", dtProducts);
                // The last of the three detail writes, all inside the transaction opened by Save
                // or Pass.
                IDbContext.Execute("Gp_InsertSharedSourceFeeBillDT", param, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                // Logs the exception, then raises a fixed message for the lower-table failure.
                Logger.Error(e);

                BillHandleResultException.ThrowError(true, "创建单据下表体明细失败，请确认后重试！");
            }
        }
        #endregion
    }
}
