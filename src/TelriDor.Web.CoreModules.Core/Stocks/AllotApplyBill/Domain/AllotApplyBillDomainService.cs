/*
 * Saves and posts allot apply bills against the database, and loads them back for display. Save
 * first checks the bill's audit status and referenced flag on a short-lived connection and may
 * return an error result early. It then writes the bill in one transaction through SaveCore:
 * validation, the header, the detail rows, custom columns, attachments and sometimes the code
 * seed. After commit it runs the auditing rules and may mark the bill Passed. Pass can run
 * SaveCore and always runs PassCore inside a single transaction. The private core methods read the
 * shared DbContext, AllotApplyBillEntity, BaseUtil and Validator properties, so they run only
 * after Save or Pass has assigned them.
 */
#region

using Galbenia.Dependency;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Consts;
using TelriDor.Web.Services.Common;

#endregion

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain
{
    /// <summary>
    /// Per-call state lives in properties rather than parameters, so one instance serves one save
    /// or post at a time; the helpers below take no arguments and read these properties.
    /// </summary>
    public class AllotApplyBillDomainService : IAllotApplyBillDomainService, ITransientDependency
    {
        #region 属性

        /// <summary>
        /// 数据库上下文
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 需要处理的实体数据
        /// </summary>
        protected AllotApplyBillEntity AllotApplyBillEntity { get; set; }

        /// <summary>
        /// 数据库上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 公共单据领域服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 调拨申请单域验证器
        /// </summary>
        protected IAllotApplyBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志处理
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        #endregion

        #region 构造函数
        /// <summary>
        /// Only the factory is injected; every database context, the validator and the
        /// BaseDomainService are created inside each call.
        /// </summary>
        public AllotApplyBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }
        #endregion

        #region 保存单据 / bool getIsBillrefer(DbContext conn, AllotApplyBillEntity entity) / Save(AllotApplyBillEntity entity)

        /// <summary>
        /// 判断是否被引用
        /// </summary>
        private bool getIsBillrefer(DbContext conn, AllotApplyBillEntity entity)
        {
            // Reads the stored IsBillRefer flag of this bill from the request index table, within
            // the caller's transaction if one is open.
            var s = "SELECT IsBillRefer  FROM Bill_AllotRequestIndex where BillNumberId=@billnumberid";
            var parameters = new SqlDbParameters();
            parameters.Add("@billnumberid", entity.BillNumberId);
            // Only a stored value of exactly 1 counts as referenced; 0 or any other number gives
            // false.
            return conn.ExecuteSingle<int>(0, s, parameters, conn.Transaction) == 1;
        }

        /// <summary>
        /// 保存草稿  (新增和编辑)
        /// </summary>
        /// <returns></returns>
        public BillHandleResult Save(AllotApplyBillEntity entity)
        {
            // A null entity is rejected before any connection is opened.
            if (entity == null)
                throw new NullReferenceException(@"entity");

            // Stored on the shared property because the status checks and SaveCore read the bill
            // from there, not from the argument.
            AllotApplyBillEntity = entity;

            // This value from the client is replaced below by the flag read from the database, so
            // the stored flag decides the Reject handling.
            bool isaa = AllotApplyBillEntity.IsBillRefer;
            // The same provider is used for three steps: the status query here, rule verification
            // after commit, and the update to Passed.
            var provider = IocInstance.Resolve<IBillAuditingProvider>(nameof(IBillAuditingProvider));
            // This first context opens no transaction; it is disposed before the save transaction
            // starts, so none of these reads are part of the save.
            using (var conn = DbContextFacotry.Create())
            {
                isaa = getIsBillrefer(conn, entity);
                var queryParams = new QueryBillStatusDto()
                {
                    BillnumberID = AllotApplyBillEntity.BillNumberId,
                    BillType = AllotApplyBillEntity.BillType
                };


                // The current database status is copied onto the entity, so the IfAudit value that
                // BillIndexSave writes starts from the stored state and is only adjusted below.
                IfAuditStatus ifAuditStatus = provider.QueryBillStatus(conn, queryParams);
                AllotApplyBillEntity.IfAudit = ifAuditStatus;
                // A bill already passed cannot be saved again; the early return happens before any
                // write.
                if (ifAuditStatus == IfAuditStatus.Passed)
                {
                    return new BillHandleResult { BillNumberid = AllotApplyBillEntity.BillNumberId, Type = MsgType.Error, Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", AllotApplyBillEntity.BillCode) };
                }
                // NotPassed and Approving both count as under audit and block the save with the
                // same message.
                if (ifAuditStatus == IfAuditStatus.NotPassed || ifAuditStatus == IfAuditStatus.Approving)
                {
                    return new BillHandleResult { BillNumberid = AllotApplyBillEntity.BillNumberId, Type = MsgType.Error, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", AllotApplyBillEntity.BillCode) };
                }

                // A bill that was modified during audit is written back as NoApproval, restarting
                // its audit state.
                if (ifAuditStatus == IfAuditStatus.HaveModified)
                {
                    //已经生成的单据，在审核中被修改，再保存后的业务状态已经变为已修改，需要将业务状态改为未过账
                    AllotApplyBillEntity.IfAudit = IfAuditStatus.NoApproval;
                }



                // An unreferenced rejected bill is saved as NoApproval, so it leaves the rejected
                // state.
                if (!isaa)
                {
                    if (ifAuditStatus == IfAuditStatus.Reject)
                    {
                        //已经生成的单据，在单据被驳回再保存后的业务状态已经变为已修改，需要将业务状态改为未过账
                        AllotApplyBillEntity.IfAudit = IfAuditStatus.NoApproval;
                    }
                }

                // A referenced rejected bill can only be saved when no auditing conditions exist
                // for its bill type and DID.
                if (isaa)
                {
                    //当单据已经生成，并且已审核，更改业务状态，也会变成已修改状态
                    if (ifAuditStatus == IfAuditStatus.Reject)
                    {
                        var pservice = IocInstance.Resolve<IAuditingProvider>(nameof(IAuditingProvider));

                        var paramsAuding = new AuditingConfiguationParams()
                        {
                            BillType = AllotApplyBillEntity.BillType,
                            DID = AllotApplyBillEntity.DID
                        };

                        // The conditions are looked up by bill type and department; a null result
                        // is replaced by a new AuditingEntity, so the AuditingID check does not
                        // dereference null.
                        var auditingreasons = pservice.QueryBillReasonsList(paramsAuding);
                        // Any condition with a positive AuditingID blocks the save, because the
                        // bill is both referenced and subject to audit.
                        if ((auditingreasons ?? new AuditingEntity()).AuditingID > 0)
                        {
                            return new BillHandleResult { BillNumberid = AllotApplyBillEntity.BillNumberId, Type = MsgType.Error, Message = string.Format("编号为：{0}的单据已经被引用且存在审核条件，不允许保存！", AllotApplyBillEntity.BillCode) };
                        }
                        else
                        {
                            // Without conditions the bill keeps Reject as its status instead of
                            // being reset to NoApproval.
                            AllotApplyBillEntity.IfAudit = IfAuditStatus.Reject;
                        }
                    }
                }

            }

            //保存草稿、过账操作
            using (DbContext = DbContextFacotry.Create())
            {
                // Every write in SaveCore passes DbContext.Transaction, so the header, details,
                // order status, custom columns, attachments and seed commit or roll back together.
                DbContext.BeginTransaction();

                try
                {
                    // The shared property is pointed at the argument again just before the core
                    // writes run.
                    AllotApplyBillEntity = entity;
                    SaveCore();
                    // Commit happens only when every SaveCore step finished without throwing.
                    DbContext.Commit();
                }
                catch (BillHandleResultException exception)
                {
                    // Business failures raised through BillHandleResultException are logged and
                    // rolled back, then returned as the result instead of propagating.
                    Logger.Error(exception);
                    DbContext.Rollback();
                    return exception.HandleResult;
                }
                catch (Exception exception)
                {
                    // Any other failure is logged and rolled back, then rethrown to the caller.
                    Logger.Error(exception);
                    DbContext.Rollback();
                    throw exception;
                }

                // Maps the bill and its detail entries onto the auditing rule parameters; the
                // detail map lets the nested detail list be converted along with the header.
                var mapperConfig = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<AllotApplyBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<AllotApplyBillDetailEntity, AuditingReasonDetailsParams>();
                });

                var mapper = mapperConfig.CreateMapper();

                // Mapping happens after commit, so for a new bill the parameters carry the
                // BillNumberId assigned by BillIndexSave.
                var verifyParams = mapper.Map<AuditingReasonParams>(AllotApplyBillEntity);

                // Verification runs after the commit, so the draft stays saved whatever the rules
                // decide.
                var result = provider.Verify(verifyParams);



                // A rule error returns an error result, but the saved draft is not undone.
                if (result.Result(AuditingResult.Error))
                {
                    return new BillHandleResult { BillNumberid = AllotApplyBillEntity.BillNumberId, State = BillHandleState.Error, Type = MsgType.Error, Message = result.Msg };
                }
                // A rule exception is reported as a warning with the Debit state; the rule message
                // goes in MetaData while Message still reports a successful save.
                if (result.Result(AuditingResult.Exception))
                {
                    return new BillHandleResult { BillNumberid = AllotApplyBillEntity.BillNumberId, State = BillHandleState.Debit, Type = MsgType.Warning, MetaData = result.Msg, Message = string.Format("编号为：{0}的单据保存成功！", AllotApplyBillEntity.BillCode) };
                }
                // When the rules pass, the status is set to Passed on a fresh connection outside
                // the save transaction, so a failure here does not undo the committed draft.
                if (result.Result(AuditingResult.Successfull) || result.Result(AuditingResult.SuccessfullEqual))
                {
                    using (var conn = DbContextFacotry.Create())
                    {
                        var parametes = new BillAuditUpdateDto()
                        {
                            BillnumberID = AllotApplyBillEntity.BillNumberId,
                            BillType = AllotApplyBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.Passed
                        };
                        // Uses the third context, which begins no transaction here.
                        provider.UpdateBillIfAudit(conn, parametes);
                    }
                    ;
                }
                // Reached after a Passed update or when the verify result matches none of the
                // checked outcomes; both report a plain success.
                var message = string.Format("编号为：{0}的单据保存成功！", AllotApplyBillEntity.BillCode);
                return new BillHandleResult { BillNumberid = AllotApplyBillEntity.BillNumberId, Type = MsgType.Sucess, Message = message };
            }
        }

        /// <summary>
        ///  过账草稿
        /// </summary>
        public BillHandleResult Pass(AllotApplyBillEntity entity)
        {
            // A null entity is rejected before the transaction opens.
            if (entity == null)
                throw new NullReferenceException(@"entity");

            using (DbContext = DbContextFacotry.Create())
            {
                // Saving and posting share this transaction, so a failed post also discards the
                // save done just before it.
                DbContext.BeginTransaction();
                try
                {
                    AllotApplyBillEntity = entity;
                    // The draft is saved first only when either limit setting is on; otherwise
                    // only PassCore runs, and it works on the bill already stored under
                    // BillNumberId.
                    if (LimitSetting.LIMIT_ALLOT_APPLY_BILL || LimitSetting.LIMIT_ALLOT_APPLY_MODIFY)
                    {
                        SaveCore();
                    }
                    // Posting runs after the save, so a new bill already has the id that
                    // BillIndexSave assigned.
                    PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException exception)
                {
                    // Business failures are rolled back and returned as results; unlike Save, this
                    // path does not log them.
                    DbContext.Rollback();
                    return exception.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    // Other failures roll back and are rethrown with their original stack.
                    throw;
                }
            }

            // The success message uses the bill code from the argument and the id from the shared
            // entity, which SaveCore may have just assigned.
            return new BillHandleResult { BillNumberid = AllotApplyBillEntity.BillNumberId, Type = MsgType.Sucess, Message = "编号为：" + entity.BillCode + "的单据过账成功！" };
        }

        #region 核心方法

        #region 保存单据核心
        /// <summary>
        /// 保存单据核心
        /// </summary>
        private void SaveCore()
        {
            // Bound to the current context, so the custom column, attachment and seed writes join
            // the open transaction.
            BaseUtil = new BaseDomainService(DbContext);

            Validator = new AllotApplyBillDomainValidator(DbContext, AllotApplyBillEntity);

            // Validation runs before any write of this save.
            Validator.ProcessValidation();

            // The header must be written before the details: for a new bill it assigns the
            // BillNumberId that every detail row, custom column, attachment and seed refers to.
            BillIndexSave();

            BillDetailDTSave();

            // Custom header and detail columns are stored under the bill id and the bill type as
            // an int.
            BaseUtil.CustomColumnsSave(AllotApplyBillEntity.BillNumberId,
                (int)AllotApplyBillEntity.BillType,
                AllotApplyBillEntity.UserDefineIndex,
                AllotApplyBillEntity.UserDefineDetail);

            // Attachments listed in FileIDList are linked to this bill id.
            BaseUtil.SaveAnnex(AllotApplyBillEntity.BillType, AllotApplyBillEntity.FileIDList, AllotApplyBillEntity.BillNumberId);
            //当编码方案为保存时生成(单据不需要生效) 则保存种子
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(AllotApplyBillEntity.BillNumberId, AllotApplyBillEntity.BillDate, AllotApplyBillEntity.BillType, AllotApplyBillEntity.BillCode);
            }
        }
        #endregion

        #region  过账核心

        /// <summary>
        ///过账
        /// 修改单据状态为过账  并调用存储过程
        /// </summary>
        private void PassCore()
        {
            // Posting validation runs before the stored procedure is called.
            Validator = new AllotApplyBillDomainValidator(DbContext, AllotApplyBillEntity);

            Validator.PassProcessValidation();

            // A new BaseDomainService on the same context, used only for the post-time seed.
            BaseUtil = new BaseDomainService(DbContext);

            var returnCode = 0;
            var strMsg = string.Empty;

            try
            {
                var pStorageSP = new SqlDbParameters();
                // The poster is the current session's EID, not an id taken from the bill.
                pStorageSP.Add(@"@Poster", SessionManager.EID);
                pStorageSP.Add(@"@intBillNumberID", AllotApplyBillEntity.BillNumberId);
                pStorageSP.Add(@"@intBillType", (int)AllotApplyBillEntity.BillType);
                // Two output parameters carry the procedure's status code and message back.
                pStorageSP.Add(@"@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                pStorageSP.Add(@"@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // Runs inside the caller's transaction, so a later failure in Pass rolls the
                // posting back as well.
                DbContext.Execute("GP_Post_Stock", pStorageSP, DbContext.Transaction, null, commandType: CommandType.StoredProcedure);

                returnCode = pStorageSP.Get<int>(@"@intReturn");
                strMsg = pStorageSP.Get<string>(@"@strMsg");
            }
            catch (Exception exception)
            {
                // Any exception from the call is passed to BillHandleResultException.ThrowError as
                // a system error, the exception type that Save and Pass turn into a result.
                BillHandleResultException.ThrowError(true, ErrorType.System, exception);
            }

            // A negative code is a failure. The calls act as ordered guards: the procedure's own
            // message is used when it is non-empty, otherwise the fallback shows the code, e.g. -3
            // gives "单据过账失败，请确认后重试！【-3】".
            if (returnCode < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, $@"单据过账失败，请确认后重试！【{returnCode}】");
            }

            // Seed stored at post time only with code creation setting "2".
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(AllotApplyBillEntity.BillNumberId, AllotApplyBillEntity.BillDate, AllotApplyBillEntity.BillType, AllotApplyBillEntity.BillCode);
            }

		}
		#endregion
		#endregion
		#endregion 


		#region 加载单据明细 / AllotApplyBillOutputEntity LoadBill(long billNumberID)

		/// <summary>
		/// 加载单据明细
		/// </summary>
		/// <param name="billNumberID">需要加载的单据编号ID</param>
		/// <returns>调拨申请单</returns>
		public AllotApplyBillOutputEntity LoadBill(long billNumberID)
        {
            // Uses its own connection with no transaction; nothing here writes.
            var result = new AllotApplyBillOutputEntity();

            using (var conn = DbContextFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);
                parameters.Add("@BillType", BillType.AllotApplyBill);
                // The header comes from the draft index query, keyed by billNumberID.
                var reader = conn.Query<AllotApplyBillOutputEntity>("[Web_Stat_AllotApplyBillIndexDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure);
                var oresult = reader.FirstOrDefault();
                // A missing header raises MessageException, so callers never get an empty bill.
                if (oresult == null)
                {
                    throw new TelriDor.MessageException("单据不存在");
                }
                result = oresult;
                // Details come from a second procedure with the same id and are attached to the
                // header result.
                var details = conn.Query<AllotApplyBillDetailOutputEntity>("[Web_Stat_AllotApplyBillDetailDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                result.Details = details;
            }

            return result;
        }

        #endregion

        #region 保存 / void BillIndexSave()

        /// <summary>
        /// 保存单据
        /// </summary>
        void BillIndexSave()
        {
            // A BillNumberId of -1 marks a new bill and is inserted; any other id updates the
            // existing header.
            if (AllotApplyBillEntity.BillNumberId == -1)
            {
                var returnValue = 0;
                try
                {
                    var parameters = new SqlDbParameters();

                    parameters.Add("@BillDate", AllotApplyBillEntity.BillDate);
                    // An empty reach date is sent as null rather than as an empty string.
                    parameters.Add("@ReachDate", AllotApplyBillEntity.ReachDate == "" ? null : AllotApplyBillEntity.ReachDate);
                    parameters.Add("@BillCode", AllotApplyBillEntity.BillCode);
                    parameters.Add("@BillType", AllotApplyBillEntity.BillType);
                    parameters.Add("@EID", AllotApplyBillEntity.EID);
                    parameters.Add("@KInID", AllotApplyBillEntity.KInID);
                    parameters.Add("@KOutID", AllotApplyBillEntity.KOutID);
                    parameters.Add("@DID", AllotApplyBillEntity.DID);
                    parameters.Add("@SID", AllotApplyBillEntity.SID);
                    parameters.Add("@Maker", AllotApplyBillEntity.Maker);
                    // On insert the reviser comes from the entity; the update branch uses the
                    // session EID instead.
                    parameters.Add("@Reviser", AllotApplyBillEntity.Reviser);
                    parameters.Add("@TotalQty", AllotApplyBillEntity.TotalQty);
                    parameters.Add("@TotalMoney", AllotApplyBillEntity.TotalMoney);
                    parameters.Add("@Period", AllotApplyBillEntity.Period);
                    parameters.Add("@Explain", AllotApplyBillEntity.Explain);
                    parameters.Add("@Comment", AllotApplyBillEntity.Comment);
                    parameters.Add("@IfAudit", AllotApplyBillEntity.IfAudit);
                    parameters.Add("@ImportType", AllotApplyBillEntity.ImportType);
                    parameters.Add("@BillStatus", AllotApplyBillEntity.BillStatus);
                    parameters.Add("@IsAutoGenerate", AllotApplyBillEntity.IsAutoGenerate);
                    parameters.Add("@IsStop", AllotApplyBillEntity.IsStop);
                    parameters.Add("@StopReason", AllotApplyBillEntity.StopReason);
                    parameters.Add("@IsDone", AllotApplyBillEntity.IsDone);

                    // On success the insert procedure returns the new bill id through this output
                    // parameter.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    DbContext.Execute("Gp_InsertAllotApplyIndex", parameters, DbContext.Transaction, null, commandType: CommandType.StoredProcedure);

                    returnValue = parameters.Get<int>("@returnValue");
                }
                catch (SqlException exception)
                {
                    Logger.Error(exception);
                    // A SQL error of severity class 16 with a message is shown to the user as
                    // raised by the procedure; other SQL errors get the generic text.
                    if (exception.Class == 16 && !string.IsNullOrEmpty(exception.Message))
                    {
                        BillHandleResultException.ThrowError(true, exception.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception exception)
                {
                    Logger.Error(exception);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // Negative return values are failures: -1 and -102 have their own messages, and
                // any other value falls through to the generic text, e.g. -5 gives
                // "创建单据索引失败，请确认后重试！ -5".
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, @"您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！");
                    BillHandleResultException.ThrowError(returnValue == -102, "您的激活账套总数已超出限制,请与您的系统管理员联系！");
                    BillHandleResultException.ThrowError(true, $@"创建单据索引失败，请确认后重试！ {returnValue}");
                }

                // The returned id replaces -1 on the shared entity; everything after this in
                // SaveCore, and the result of Save or Pass, uses it.
                AllotApplyBillEntity.BillNumberId = returnValue;
            }
            else
            {
                // Updates keep the existing BillNumberId; the returned value is only checked for
                // errors.
                var returnValue = 0;
                try
                {
                    var parameters = new SqlDbParameters();

                    parameters.Add("@BillNumberId", AllotApplyBillEntity.BillNumberId);
                    parameters.Add("@BillDate", AllotApplyBillEntity.BillDate);
                    parameters.Add("@ReachDate", AllotApplyBillEntity.ReachDate == "" ? null : AllotApplyBillEntity.ReachDate);
                    parameters.Add("@BillCode", AllotApplyBillEntity.BillCode);
                    parameters.Add("@BillType", AllotApplyBillEntity.BillType);
                    parameters.Add("@EID", AllotApplyBillEntity.EID);
                    parameters.Add("@KInID", AllotApplyBillEntity.KInID);
                    parameters.Add("@KOutID", AllotApplyBillEntity.KOutID);
                    parameters.Add("@DID", AllotApplyBillEntity.DID);
                    parameters.Add("@SID", AllotApplyBillEntity.SID);
                    parameters.Add("@Maker", AllotApplyBillEntity.Maker);
                    // The reviser recorded on update is the current session's EID.
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalQty", AllotApplyBillEntity.TotalQty);
                    parameters.Add("@TotalMoney", AllotApplyBillEntity.TotalMoney);
                    parameters.Add("@Period", AllotApplyBillEntity.Period);
                    parameters.Add("@Explain", AllotApplyBillEntity.Explain);
                    parameters.Add("@Comment", AllotApplyBillEntity.Comment);
                    parameters.Add("@IfAudit", AllotApplyBillEntity.IfAudit);
                    parameters.Add("@ImportType", AllotApplyBillEntity.ImportType);
                    parameters.Add("@BillStatus", AllotApplyBillEntity.BillStatus);
                    parameters.Add("@IsAutoGenerate", AllotApplyBillEntity.IsAutoGenerate);
                    parameters.Add("@IsStop", AllotApplyBillEntity.IsStop);
                    parameters.Add("@StopReason", AllotApplyBillEntity.StopReason);
                    parameters.Add("@IsDone", AllotApplyBillEntity.IsDone);
                    // Only the update also sends IsModifyVerifyMQty.
                    parameters.Add("@IsModifyVerifyMQty", AllotApplyBillEntity.IsModifyVerifyMQty);

                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    DbContext.Execute("Gp_UpdateAllotApplyIndex", parameters, DbContext.Transaction, null, commandType: CommandType.StoredProcedure);

                    returnValue = parameters.Get<int>("@returnValue");
                }
                catch (SqlException exception)
                {
                    Logger.Error(exception);
                    // Same severity 16 rule as the insert branch.
                    if (exception.Class == 16 && !string.IsNullOrEmpty(exception.Message))
                    {
                        BillHandleResultException.ThrowError(true, exception.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception exception)
                {
                    Logger.Error(exception);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                // -6 and -7 have their own messages; other negative values are reported with the
                // code.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -6, "该调拨申请单明细行已全部被调用，请确认后重试！");
                    BillHandleResultException.ThrowError(returnValue == -7, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $@"更新单据索引失败，请确认后重试！ {returnValue}");
                }
            }
        }
        #endregion

        #region 保存明细  / void BillDetailDTSave()



        /// <summary>
        ///保存明细  按保存明细DT创建数据表 
        /// </summary>
        void BillDetailDTSave()
        {
            // Column names of the detail table handed to GP_InsertAllotApplyBillDT; the columns
            // are added without a type, so every value is stored as a string.
            string[] dtCoulmnNames = new string[]{
            "ID","BillNumberID","ReachDate","PID","SID","KInID","KOutID","InCargoID","OutCargoID","ItemId","Remarks","IsStop","StopReason","IsDone","BillType",
            "ShowOrder","OrderBillNumberID","OrderBillID","OrderBillType","UID","IsBaseUnitID","MUID","FloatUID","MUnitRate","MUnitMsg","FloatUnitRate","FloatUnitMsg",
            "PlanQty","PlanMQty","PlanFloatQty","Price","MPrice","Total","VerifyQty","ReachAllotQty","VerifyMQty","VerifyFloatQty"
            };

            var detailsTable = new DataTable(); //明细数据表
            // Display order starts at 1 and increases per detail in list order, so three details
            // get 1, 2 and 3.
            var showorder = 1; //显示序号
            var dticoulmnNames = new string[] { "BillNumberID", "BillType" };
            var idtable = new DataTable();

            foreach (var name in dticoulmnNames)
                idtable.Columns.Add(name);

            foreach (var name in dtCoulmnNames)
                detailsTable.Columns.Add(name);

            foreach (var detail in AllotApplyBillEntity.Details)
            {
                var idtRow = idtable.NewRow();
                idtRow["BillNumberID"] = AllotApplyBillEntity.BillNumberId;
                idtRow["BillType"] = (int)AllotApplyBillEntity.BillType;
                idtable.Rows.Add(idtRow);
                var detailsRow = detailsTable.NewRow();
                detailsRow["ID"] = detail.ID;
                detailsRow["BillNumberID"] = AllotApplyBillEntity.BillNumberId;
                // An empty reach date becomes null; any other value is parsed and reformatted as a
                // short date. Text DateTime.Parse can't read throws here, outside the try block,
                // so it reaches Save's general catch instead of becoming a handled result.
                detailsRow["ReachDate"] = detail.ReachDate == "" ? null : DateTime.Parse(detail.ReachDate).ToShortDateString();
                detailsRow["PID"] = detail.PID;
                // SID and KOutID come from the header, so every row shares them; OutCargoID is
                // always written as 0.
                detailsRow["SID"] = AllotApplyBillEntity.SID;    //客户
                detailsRow["KInID"] = detail.KInID;
                detailsRow["KOutID"] = AllotApplyBillEntity.KOutID;
                detailsRow["InCargoID"] = detail.InCargoID;
                detailsRow["OutCargoID"] = 0;
                detailsRow["ItemId"] = detail.ItemId;
                detailsRow["Remarks"] = detail.Remarks;
                detailsRow["IsStop"] = detail.IsStop;
                detailsRow["StopReason"] = detail.StopReason;
                detailsRow["IsDone"] = detail.IsDone;
                detailsRow["BillType"] = (int)AllotApplyBillEntity.BillType;
                detailsRow["ShowOrder"] = showorder++;
                detailsRow["OrderBillNumberID"] = detail.OrderBillNumberID;
                detailsRow["OrderBillID"] = detail.OrderBillID;
                detailsRow["OrderBillType"] = detail.OrderBillType;
                detailsRow["UID"] = detail.UID;
                // The row is marked as base unit when MUID equals UID, e.g. MUID 3 and UID 3 give
                // 1, and MUID 3 with UID 5 give 0.
                detailsRow["IsBaseUnitID"] = (detail.MUID == detail.UID) ? 1 : 0;
                detailsRow["MUID"] = detail.MUID;
                detailsRow["FloatUID"] = detail.FloatUID;
                detailsRow["MUnitRate"] = detail.MUnitRate;
                detailsRow["MUnitMsg"] = detail.MUnitMsg;
                detailsRow["FloatUnitRate"] = detail.FloatUnitRate;
                detailsRow["FloatUnitMsg"] = detail.FloatUnitMsg;
                // The entered Qty, MQty and FloatQty are stored as the planned quantities.
                detailsRow["PlanQty"] = detail.Qty;
                detailsRow["PlanMQty"] = detail.MQty;
                detailsRow["PlanFloatQty"] = detail.FloatQty;
                detailsRow["Price"] = detail.Price;
                detailsRow["MPrice"] = detail.MPrice;
                detailsRow["Total"] = detail.Total;
                detailsRow["VerifyQty"] = detail.VerifyQty;
                detailsRow["ReachAllotQty"] = detail.ReachAllotQty;
                detailsRow["VerifyMQty"] = detail.VerifyMQty;
                detailsRow["VerifyFloatQty"] = detail.VerifyFloatQty;
                detailsTable.Rows.Add(detailsRow);
            }

            try
            {
                // Queried before the insert procedure runs, so its result reflects the state
                // before this save; that result then drives the sales order update.
                var dt = GetDelBeforeFromSaleID(detailsTable);

                var parameters = new SqlDbParameters();

                parameters.Add("@details", detailsTable);

                // The whole detail table goes to the procedure in one call, within the save
                // transaction.
                DbContext.Execute("GP_InsertAllotApplyBillDT", parameters, DbContext.Transaction, null, commandType: CommandType.StoredProcedure);

                //保存成功的，还要跟新订单的物流状态,id,detail
                UpdateSaleOrderStatus(dt);
            }
            catch (SqlException exception)
            {
                // Same error handling as the header: severity 16 messages pass through, anything
                // else gets the generic detail failure text.
                Logger.Error(exception);
                if (exception.Class == 16 && !string.IsNullOrEmpty(exception.Message))
                {
                    BillHandleResultException.ThrowError(true, exception.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
        #endregion

        #region 保存调拨申请单更新销售订单状态 / void UpdateSaleOrderStatus(DataTable dt)

        /// <summary>
        /// Gets the table from GetDelBeforeFromSaleID and runs in the save transaction, so sales
        /// order status changes roll back together with the bill.
        /// </summary>
        void UpdateSaleOrderStatus(DataTable dt)
        {
            var parameters = new SqlDbParameters();

            parameters.Add("@allotRequestDetails", dt);

            DbContext.Execute("Gp_AllotRequestWithUpdateSaleOrderState", parameters, DbContext.Transaction, null, commandType: CommandType.StoredProcedure);
        }
        #endregion

        #region 根据临时表的销售订单ID获取保存前的销售订单ID / DataTable GetDelBeforeFromSaleID(DataTable dt)

        /// <summary>
        /// 根据临时表的销售订单ID获取保存前的销售订单ID
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        DataTable GetDelBeforeFromSaleID(DataTable dt)
        {
            // Sends the bill id and type along with the new detail table and returns whatever
            // table the procedure produces.
            var parameters = new SqlDbParameters();
            parameters.Add("@billNumberId", AllotApplyBillEntity.BillNumberId);
            parameters.Add("@billType", (int)AllotApplyBillEntity.BillType);
            parameters.Add("@details", dt);
            DataTable dtresult = DbContext.QueryDataTable("Web_QueryAllotBillIDList_DelBefore", parameters, DbContext.Transaction, null, commandType: CommandType.StoredProcedure);
            return dtresult;
        }
        #endregion
    }
}
