/*
 * Saves, posts, fully modifies, imports and re-settles bills kept in Bill_ARAPIndex and their
 * detail and settlement tables, by running SQL Server stored procedures and statements through an
 * IDbContext. Each public entry point first stores the bill in paymentBillEntity and a context in
 * the IDbContext property, then calls private helpers that read both. SaveCore writes the index,
 * details, attachments, custom columns and settlement rows, and PassCore posts the saved bill.
 * Save and Pass read the bill's audit status in a separate context, run their writes in one
 * transaction, and ask IBillAuditingProvider whether the bill needs audit. Helper failures arrive
 * as BillHandleResultException, which the entry points turn into a BillHandleResult after rolling
 * back.
 */
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.CoreModules.Application.Entitys.PaymentBill;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain
{
    
    /// <summary>
    /// Registered as transient, but every public method keeps the bill and context in instance
    /// properties. Two calls running at once on the same instance would therefore overwrite each
    /// other's state.
    /// </summary>
    public class PaymentBillDomainService : IPaymentBillDomainService, ITransientDependency
    {
        #region propertys 

        /// <summary>
        /// Defaults to the container's shared log, so errors are still recorded when no logger is
        /// injected.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// The current unit of work. Save, Pass, AllModifyPass, PassReBalance and DeleteProcess set
        /// it through their using statements, and ImportBill and SaveAndPass set it to the caller's
        /// context. Every private helper executes on it and on its Transaction, so it must be set
        /// before any helper runs.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill being processed, shared by all helpers. BillIndexSave writes a newly assigned
        /// BillNumberId back into it, and the later steps read that id.
        /// </summary>
        protected PaymentBillEntity paymentBillEntity { get; set; }

        /// <summary>
        /// Creates fresh contexts. It is used both for the main transaction and for side reads such
        /// as the audit status query and the per-row currency lookups.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt around the current IDbContext before each use, so it never keeps a context from
        /// an earlier call.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        protected IPaymentBillDomainValidator Validator { get; set; }

        #endregion

        #region construct 
        /// <summary>
        /// Only the factory is injected. The validator and BaseDomainService are built per
        /// operation because both need the live context.
        /// </summary>
        public PaymentBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }
        #endregion

        #region save

        /// <summary>
        /// Saves the bill as a draft in its own transaction, then decides its audit state outside
        /// that transaction. An audit Error result is returned after the save has already been
        /// committed.
        /// </summary>
        public BillHandleResult Save(PaymentBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // paymentBillEntity and entity are the same object from here on, so IfAudit set below
            // is the value read again at the audit check after the save.
            paymentBillEntity = entity;
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

			// A short-lived context is used only to read the stored audit status before the write
			// transaction starts.
			using (var db=DbContextFacotry.Create())
			{
				var querystatus = new QueryBillStatusDto
				{
					BillnumberID = paymentBillEntity.BillNumberId,
					BillType = paymentBillEntity.BillType
				};
				var ifAudit = auditingProvider.QueryBillStatus(db,querystatus);
				paymentBillEntity.IfAudit = ifAudit;
				// A bill whose stored status is NoNeedAudit or TurnDown is saved back as
				// OriginalDraft. For example, a turned-down bill re-enters the audit flow as a
				// fresh draft, and other statuses are saved unchanged.
				if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
				{
					paymentBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
				}
			}

			// The using assigns the property, so SaveCore and all of its helpers run on this
			// context and its transaction.
			using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // SaveCore either completes every write or throws. A BillHandleResultException
                    // is turned into the returned result, and any other exception is rethrown, in
                    // both cases after rollback.
                    SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();
                    throw;
                }
            }

            // AutoMapper copies the matching header and detail properties into the audit request.
            // The mapping configuration is built anew on every call.
            var mapConfig = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<PaymentBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<PaymentBillDetailEntity, AuditingReasonDetailsParams>();
            });
            // This maps paymentBillEntity after the save, so a new bill already carries the
            // BillNumberId assigned by BillIndexSave.
            var audit = mapConfig.CreateMapper().Map<AuditingReasonParams>(paymentBillEntity);
            // Audit rules are evaluated only when EID and DID are both non-zero and the bill is
            // not already AuditedPass, WaitAudit or Auditing. Otherwise the plain success result
            // at the end is returned.
            if (entity.EID != 0 && entity.DID != 0 && entity.IfAudit != IfAuditStatus.AuditedPass
                           && entity.IfAudit != IfAuditStatus.WaitAudit&& entity.IfAudit != IfAuditStatus.Auditing)
            {
                //对象映射不了自定义栏位，这里如果有原因加值
                audit.UserDefineIndex = paymentBillEntity.UserDefineIndex;
                audit.UserDefineDetail = paymentBillEntity.UserDefineDetail;

                // Verify decides whether the saved bill must go through audit. Its result is
                // tested below against Error, then WithAuditConfirm, then NotSet or
                // NotMatchConditions.
                var isNeedAudit = auditingProvider.Verify(audit);
                // The save is already committed when Error is returned, so the caller receives an
                // error while the draft stays stored.
                if (isNeedAudit.Result(AuditingResult.Error))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = paymentBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = isNeedAudit.Msg
                    };
                }
                // WithAuditConfirm returns success with the provider's message in MetaData, so the
                // caller can ask the user to confirm the audit step.
                if (isNeedAudit.Result(AuditingResult.WithAuditConfirm))
                {
                    using (var dbcontext = this.DbContextFacotry.Create())
                    {
                        // Only for ImportType -788 with an OriginalDraft status does the stored
                        // audit flag become NoNeedAudit before the confirmation result is
                        // returned.
                        if (this.paymentBillEntity.ImportType == -788 && this.paymentBillEntity.IfAudit == IfAuditStatus.OriginalDraft)
                        {
                            var updateParams = new BillAuditUpdateDto { BillnumberID = this.paymentBillEntity.BillNumberId, BillType = this.paymentBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit };
                            auditingProvider.UpdateBillIfAudit(dbcontext, updateParams);
                        }
                        return new BillHandleResult
                        {
                            BillNumberid = paymentBillEntity.BillNumberId,
                            State = BillHandleState.Success,
                            Type = MsgType.WithAuditConfirm,
                            MetaData = isNeedAudit.Msg,
                            Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                        };
                    }
                }

                // When no audit rule is set, or no rule matches, the bill is marked NoNeedAudit in
                // a separate context and then falls through to the normal success result.
                if (isNeedAudit.Result(AuditingResult.NotSet) || isNeedAudit.Result(AuditingResult.NotMatchConditions))
                {
                    using (var dbcontext = this.DbContextFacotry.Create())
                    {
                        var updateParams = new BillAuditUpdateDto { BillnumberID = this.paymentBillEntity.BillNumberId, BillType = this.paymentBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit };
                        auditingProvider.UpdateBillIfAudit(dbcontext, updateParams);
                    }
                }
            }

            // Success with MsgType.WithOk. The message embeds BillCode, for example a bill code
            // "FK-001" appears inside the saved text.
            return new BillHandleResult
            {
                BillNumberid = paymentBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// Imports one bill inside the caller's context. A transaction is begun only if the caller
        /// has none, and the method commits or rolls back whatever transaction is open when it
        /// finishes.
        /// </summary>
        public ResultInfo ImportBill(IDbContext dbContext, PaymentBillEntity entity)
        {
            ResultInfo result = new ResultInfo();
            // Helpers execute on the IDbContext property, so it has to point at the caller's
            // context before SaveCore runs.
            this.IDbContext = dbContext;
            if (!dbContext.HasBeginTransaction())
                dbContext.BeginTransaction();
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            try
            {
                // Imported bills are stored with ImportType -989, which BillIndexSave passes to
                // the index procedures.
                entity.ImportType = -989;
                paymentBillEntity = entity;

                SaveCore();

                // Runs after SaveCore so that a new bill already has its assigned BillNumberId for
                // the audit check.
                UpdateBillAuditState(dbContext, entity);

                // The draft flag is true because importing only saves the bill and does not post
                // it.
                RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, entity.BillCode, entity.BillDate,
                    entity.DealBID, entity.BID, entity.EID, entity.DID, entity.NTotalMoney, BillOperationType.BillImport, true);

                result.Success("");

                if (dbContext.HasBeginTransaction())
                    dbContext.Commit();

                return result;
            }
            catch (BillHandleResultException ex)
            {
                string msg = ex.HandleResult.Message;
                // A duplicate-code message that offers to generate a new number is replaced with a
                // plain duplicate-code import failure, since an import has no way to answer that
                // prompt. Any other message is returned unchanged.
                if (msg.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    msg = "单据编号重复，导入失败！";
                }

                // Only BillHandleResultException is handled here, and any other exception leaves
                // the transaction for the caller to end.
                if (dbContext.HasBeginTransaction())
                    dbContext.Rollback();

                result.Error(msg);

                return result;
            }
        }

        /// <summary>
        /// Writes one bill operation log entry. Nothing is written when the BillOperationLogExecute
        /// logger action cannot be resolved or reports that writing is off.
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int dealbid, int bid, int eid, int did, decimal ntotalmoney, BillOperationType type, bool draft)
        {
            // The action is resolved by name and checked with the same name before the parameters
            // are built.
            ILoggerAction loggerAction = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (loggerAction != null)
            {
                if (loggerAction.IsWrite("BillOperationLogExecute"))
                {
                    IHashObject param = new HashObject();

                    param.Add("billnumberid", BillNumberID);
                    param.Add("billtype", BillType);
                    param.Add("billcode", BillCode);
                    param.Add("billdate", BillDate);
                    param.Add("dealbid", dealbid);
                    param.Add("bid", bid);
                    param.Add("eid", eid);
                    param.Add("did", did);
                    param.Add("ntotalmoney", ntotalmoney);
                    param.Add("operationtype", type);
                    // The operator comes from the current session, not from the bill's EID or DID.
                    param.Add("operateeid", SessionManager.EID);
                    param.Add("draft", draft);
                    // The client address is taken from the current HTTP request, or is empty when
                    // there is none.
                    param.Add("ip", GetIP());

                    LogWrite.BillOperation(param);
                }
            }

        }

        /// <summary>
        /// Returns an empty string when there is no HTTP context or request. Otherwise it returns
        /// the first non-empty address source, but only if that value is one dotted IPv4 address.
        /// </summary>
        private string GetIP()
        {
            if (HttpContext.Current == null)
                return string.Empty;

            HttpRequest request = HttpContext.Current.Request;
            if (request == null)
                return string.Empty;

            // X-Forwarded-For is preferred. REMOTE_ADDR and UserHostAddress are tried only when
            // the earlier source is empty, not when it is present but invalid.
            string result = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(result))
            {
                result = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(result))
            {
                result = request.UserHostAddress;
            }
            string pattern = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";
            if (!string.IsNullOrEmpty(result) && Regex.IsMatch(result, pattern))
            {
                return result;
            }
            return "127.0.0.1";
        }

        /// <summary>
        /// Runs GP_BillAuditCheck on Bill_ARAPIndex for this bill and DID.
        /// </summary>
        public void UpdateBillAuditState(IDbContext dbContext, PaymentBillEntity entity)
        {
            var dict = new SqlDbParameters();
            dict.Add("@BillNumberId", entity.BillNumberId);
            dict.Add("@BillType", (int)entity.BillType);
            dict.Add("@DID", entity.DID);
            dict.Add("@TableName", "Bill_ARAPIndex");
            // The command goes through this.IDbContext but uses dbContext.Transaction, so callers
            // must set the property to the same context first, as ImportBill does.
            this.IDbContext.Execute("GP_BillAuditCheck", dict, dbContext.Transaction, commandType: CommandType.StoredProcedure);

        }

        #endregion

        #region Pass

        /// <summary>
        /// Posts the bill. It may save it first, may stop at an audit confirmation, and otherwise
        /// calls PassCore, all inside one transaction opened after a separate status read.
        /// </summary>
        public BillHandleResult Pass(PaymentBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            paymentBillEntity = entity;
			// Keeps the raw stored status. Later checks use this value rather than the reset value
			// written to the entity.
			var ifAudit = IfAuditStatus.OriginalDraft;
			var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

			using (var db = DbContextFacotry.Create())
			{
				var querystatus = new QueryBillStatusDto
				{
					BillnumberID = paymentBillEntity.BillNumberId,
					BillType = paymentBillEntity.BillType
				};
				ifAudit = auditingProvider.QueryBillStatus(db, querystatus);
				paymentBillEntity.IfAudit = ifAudit;
				// As in Save, NoNeedAudit and TurnDown are saved back as OriginalDraft.
				if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
				{
					paymentBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
				}
				// A bill that is Auditing or WaitAudit cannot be posted. The method returns before
				// any transaction is opened.
				if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
				{
					return new BillHandleResult
					{
						BillNumberid = paymentBillEntity.BillNumberId,
						Type = MsgType.WithError,
						Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", paymentBillEntity.BillCode)
					};
				}
			}


            // All later steps, including the audit flag update, run on this one transaction.
            using (IDbContext = DbContextFacotry.Create())
			{

				IDbContext.BeginTransaction();
                try
                {
                    // The bill is re-saved only when either limit setting is on and the entity has
                    // not asked to skip saving. Otherwise the stored draft is posted as it is.
                    if ((TelriDor.Web.Config.LimitSetting.LIMIT_PAY_BILL || TelriDor.Web.Config.LimitSetting.LIMIT_PAY_MODIFY) && !entity.IfSkipSave)
                    {
                        SaveCore();
                    }
					// Audit rules are checked for any stored status other than AuditedPass. A
					// TurnDown bill, for example, is checked again.
					if (ifAudit != IfAuditStatus.AuditedPass)
					{

						var mapConfig = new MapperConfiguration(configExpression =>
						{
							configExpression.CreateMap<PaymentBillEntity, AuditingReasonParams>();
							configExpression.CreateMap<PaymentBillDetailEntity, AuditingReasonDetailsParams >();
						});

						var audit = mapConfig.CreateMapper().Map<AuditingReasonParams>(paymentBillEntity);
						//对象映射不了自定义栏位，这里如果有原因加值
						audit.UserDefineIndex = paymentBillEntity.UserDefineIndex;
						audit.UserDefineDetail = paymentBillEntity.UserDefineDetail;

						// Verify sees the entity after any SaveCore above, so new ids and totals
						// are included.
						var isNeedAudit = auditingProvider.Verify(audit);
						// Thrown rather than returned so the catch below rolls back anything
						// SaveCore wrote in this transaction.
						if (isNeedAudit.Result(AuditingResult.Error))
						{
							throw new BillHandleResultException(new BillHandleResult
							{
								BillNumberid = paymentBillEntity.BillNumberId,
								Message = isNeedAudit.Msg,
								Type = MsgType.WithError
							});
						}
						// For WithAuditConfirm the save is committed and the method returns
						// without posting, and the confirmation message travels in MetaData.
						if (isNeedAudit.Result(AuditingResult.WithAuditConfirm))
						{
							// The commit happens inside the try, so this return leaves the using
							// with the transaction already finished.
							IDbContext.Commit();
							return new BillHandleResult
							{
								BillNumberid = paymentBillEntity.BillNumberId,
								State = BillHandleState.Success,
								Type = MsgType.WithAuditConfirm,
								MetaData = isNeedAudit.Msg,
								Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
							};
						}
						// Any other Verify result marks the bill NoNeedAudit on the same
						// transaction before it is posted.
						var updateParams = new BillAuditUpdateDto { BillnumberID = this.paymentBillEntity.BillNumberId, BillType = this.paymentBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit };
						auditingProvider.UpdateBillIfAudit(this.IDbContext, updateParams);
					}



					// PassCore validates the bill and runs the posting procedure, throwing
					// BillHandleResultException on any failure.
					PassCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();
                    throw;
                }
            }

            return new BillHandleResult
            {
                BillNumberid = paymentBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };

        }

        /// <summary>
        /// Saves and posts on the caller's context with no transaction handling, null check or
        /// catch of its own. Exceptions reach the caller, which owns commit and rollback.
        /// </summary>
        public BillHandleResult SaveAndPass(IDbContext dbContext, PaymentBillEntity entity)
        {
            this.IDbContext = dbContext;
            paymentBillEntity = entity;
            SaveCore();
            PassCore();
            // Logs through BillOperationLogHandler on the caller's context with draft false,
            // unlike RecordBillOperationLog used elsewhere in this class.
            BillOperationLogHandler.RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, "dbo.Bill_ARAPIndex", false, BillOperationType.Pass, dbContext);
            return new BillHandleResult
            {
                BillNumberid = paymentBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };

        }

        #endregion

        #region PassAllModify

        /// <summary>
        /// Re-saves a bill that is already posted. IsCruxDataModify chooses between an in-place
        /// update of the saved data and a red-word, delete and re-post cycle.
        /// </summary>
        public BillHandleResult AllModifyPass(PaymentBillEntity entity, bool IsCruxDataModify)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            paymentBillEntity = entity;
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // Without key data changes the bill is saved again and the copy of DID, EID
                    // and BillDate in Main_ListTable is updated, with no re-post.
                    if (!IsCruxDataModify)
                    {
                        SaveCore();

                        SaveOtherTableData();
                    }
                    else
                    {
                        // With key data changes the bill is red-worded, the red bill is removed
                        // and the original is reset to a draft, then it is saved and posted again
                        // under the same BillNumberId.
                        var billnumberid = paymentBillEntity.BillNumberId;
                        // Gp_RedWord receives IsAllModify so it can report an already existing red
                        // bill during a full modification.
                        RedBill();
                        // Must follow RedBill, because it deletes the red bill that RedBill
                        // created and reverts the blue bill to draft before SaveCore runs.
                        DeleteRedBill();
                        SaveCore();
                        PassCore();
                    }

                    // Runs on both branches to stamp the reviser, poster, post time and, when set,
                    // the bill time.
                    SaveOtherField();

                    RecordBillOperationLog(paymentBillEntity.BillNumberId, (int)paymentBillEntity.BillType,
                        paymentBillEntity.BillCode, paymentBillEntity.BillDate, paymentBillEntity.DealBID,
                        paymentBillEntity.BID, paymentBillEntity.EID, paymentBillEntity.DID, paymentBillEntity.NTotalMoney, BillOperationType.AllModify, false);

                    IDbContext.Commit();

                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();
                    throw;
                }
            }


            return new BillHandleResult
            {
                BillNumberid = paymentBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// Maps delete return codes to messages: -4 and -5 each give a specific message, and so
        /// does -3. Any other code, including 0, gives an empty string.
        /// </summary>
        private string GetDelErrorMsg(int intReturn)
        {
            if (intReturn == -4)
            {
                return "删除失败！该单据已支付";
            }

            if (intReturn == -5)
            {
                return "删除草稿失败！该单据已过账";
            }
            if (intReturn == -3)
            {
                return "删除失败！含有由pos上次数据生成的零售单";
            }

            return "";
        }

        /// <summary>
        /// Red-words the current bill through Gp_RedWord on the open transaction, using the session
        /// EID and the entity's RedReason.
        /// </summary>
        private void RedBill()
        {
            int intReturn = 0;
            string strErrorMsg = string.Empty;

            SqlDbParameters intParam = new SqlDbParameters();
            long intBillNumberID = paymentBillEntity.BillNumberId;

            intParam.Add("@intBlueBillNumberID", intBillNumberID);
            intParam.Add("@intEID", SessionManager.EID);
            intParam.Add("@strRedReason", paymentBillEntity.RedReason);
            intParam.Add("@intBillType", (int)paymentBillEntity.BillType);
            intParam.Add("@isAllModify", paymentBillEntity.IsAllModify);//整单修改时直接调用红冲存储时没有这个参数无法提示重复生成红冲单
            intParam.Add("@intReturn", 0, direction: ParameterDirection.Output);
            intParam.Add("@strMsg", string.Empty, direction: ParameterDirection.Output);

            // The procedure reports its outcome through the two output parameters, which are read
            // after execution.
            this.IDbContext.Execute("Gp_RedWord", intParam, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            intReturn = intParam.Get<int>("@intReturn");
            strErrorMsg = intParam.Get<string>("@strMsg");

            // An error is raised only when the return code is non-zero and a message is present. A
            // non-zero code with an empty message does not raise here.
            if (intReturn != 0 && !string.IsNullOrEmpty(strErrorMsg))
            {
                BillHandleResultException.ThrowError(true, strErrorMsg);
            }
        }

        /// <summary>
        /// Removes every red bill linked to the current bill and returns the current bill to an
        /// unposted draft state.
        /// </summary>
        private void DeleteRedBill()
        {
            string selectSql = @"Select  redbillnumberid From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", this.paymentBillEntity.BillNumberId);
            parameters.Add("@intBillType", (int)this.paymentBillEntity.BillType);

            var infoList = this.IDbContext.Select(selectSql, parameters, this.IDbContext.Transaction);
            // One pass per linked red bill. When there is no link row, only the final reset
            // statement runs.
            foreach (var item in infoList)
            {
                var redBillNumberid = item.GetValue<long>("redbillnumberid");
                // Builds an id list from the red id and this bill's id. For red 501 and bill 500
                // it gives "501,500".
                var billNumberIdlist = string.Concat(redBillNumberid, ",", this.paymentBillEntity.BillNumberId);
                parameters = new SqlDbParameters();
                parameters.Add("@BillType", (int)this.paymentBillEntity.BillType);
                // The index and detail tables lose only the red bill's rows. The custom column,
                // settlement and list tables lose rows for both ids, so this bill's settlement and
                // list rows are cleared as well.
                this.IDbContext.Execute(string.Format(@"DELETE Bill_ARAPIndex WHERE BillNumberId in ({0}) AND BillType=@BillType
                                    DELETE Bill_PayBill WHERE BillNumberId in ({1}) AND BillType = @BillType
                                    DELETE Bill_ARAPIndex_UserDefine WHERE BillNumberId in ({2}) AND BillType = @BillType
                                    DELETE Bill_PayBill_UserDefine WHERE BillNumberId in ({3}) AND BillType = @BillType
                                    DELETE Bill_CompleteTotal WHERE MoneyBillNumberID in({4})
	                                DELETE Bill_CompleteGoodsTotal WHERE MoneyBillNumberID in({5})
                                    DELETE Main_ListTable WHERE BillNumberId in({6}) AND BillType = @BillType"
                                     , redBillNumberid, redBillNumberid, billNumberIdlist, billNumberIdlist, billNumberIdlist, billNumberIdlist, billNumberIdlist), parameters, this.IDbContext.Transaction);
            }

            // Removes link rows where this bill is either side, then sets Draft=1 and clears
            // RedWord and the write-off fields on the index, and Draft and RedWord on
            // Bill_PayBill.
            selectSql = @"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId)
                          update dbo.Bill_ARAPIndex set Draft=1,RedWord=0,WriteOff=0,WriteOffDate=null WHERE BillNumberId = @BillNumberId
                          update dbo.Bill_PayBill set Draft=1,RedWord=0 WHERE BillNumberId = @BillNumberId";
            parameters = new SqlDbParameters();
            parameters.Add("@BillNumberId", this.paymentBillEntity.BillNumberId);
            this.IDbContext.Execute(selectSql, parameters, this.IDbContext.Transaction);
        }

        /// <summary>
        /// Updates the reviser, poster, post time and LastUpdateTime on the index row. BillTime is
        /// written only when it has a value.
        /// </summary>
        private void SaveOtherField()
        {
            SqlDbParameters parameters = new SqlDbParameters();
			StringBuilder billtimeupdate = new StringBuilder();
			parameters.Add("@BillNumberId", paymentBillEntity.BillNumberId);
            parameters.Add("@Reviser", paymentBillEntity.Reviser);
            parameters.Add("@Posttime", paymentBillEntity.Posttime);
            parameters.Add("@Poster", paymentBillEntity.Poster);
			// When BillTime is set, ",BillTime=@BillTime" is appended to the SET list. When it is
			// null, the column keeps its stored value.
			if (paymentBillEntity.BillTime!=null)
			{
				billtimeupdate.Append(",BillTime=@BillTime");
				parameters.Add("@BillTime", paymentBillEntity.BillTime.Value);
			}
            // Only the BillTime fragment is formatted into the text, and every value travels as a
            // parameter.
            this.IDbContext.Execute(string.Format(@"update Bill_ARAPIndex set
LastUpdateTime=getdate(),Reviser=@Reviser,Posttime=@Posttime,Poster=@Poster{0} where BillNumberId = @BillNumberId "
				,billtimeupdate.ToString()), parameters, this.IDbContext.Transaction);
        }

        /// <summary>
        /// Copies the bill's DID, EID and BillDate into its Main_ListTable rows for this bill type.
        /// </summary>
        private void SaveOtherTableData()
        {
            SqlDbParameters parameters = new SqlDbParameters();

            parameters.Add("@DID", this.paymentBillEntity.DID);
            parameters.Add("@EID", this.paymentBillEntity.EID);
            parameters.Add("@BillDate", this.paymentBillEntity.BillDate);
            parameters.Add("@BillNumberId", this.paymentBillEntity.BillNumberId);
            parameters.Add("@BillType", (int)this.paymentBillEntity.BillType);

            this.IDbContext.Execute(@"update Main_ListTable set DID=@DID,EID=@EID,BillDate=@BillDate where BillNumberId=@BillNumberId and BillType=@BillType"
                , parameters, this.IDbContext.Transaction);
        }

        #endregion

        #region core
        /// <summary>
        /// Validates and writes the whole bill on the current transaction. The order matters
        /// because BillIndexSave may assign the BillNumberId that every later step uses.
        /// </summary>
        private void SaveCore()
        {
            // Both objects are created on each call so they use the context currently in
            // IDbContext.
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new PaymentBillDomainValidator(this.IDbContext, this.paymentBillEntity);
            // The validator throws before anything is written when the bill is invalid.
            Validator.ProcessValidation(true, false);

            // Inserts the index when BillNumberId is -1, otherwise updates it. Either way it must
            // run before the details are saved.
            BillIndexSave();

            BillDetailDTSave();

            // Attachments, multiple account types and custom columns are all keyed by the
            // BillNumberId that is now final.
            BaseUtil.SaveAnnex(paymentBillEntity.BillType, paymentBillEntity.FileIDList, paymentBillEntity.BillNumberId);
            BaseUtil.SaveMultAtype(paymentBillEntity.MultAType, this.paymentBillEntity.BillNumberId, this.paymentBillEntity.BillType);

            this.BaseUtil.CustomColumnsSave(this.paymentBillEntity.BillNumberId,
               (int)this.paymentBillEntity.BillType, paymentBillEntity.UserDefineIndex, paymentBillEntity.UserDefineDetail);
            // With setting "0" the code seed is saved at save time. PassCore saves it at post time
            // when the setting is "2".
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(paymentBillEntity.BillNumberId, paymentBillEntity.BillDate, paymentBillEntity.BillType, paymentBillEntity.BillCode);
            }
        }
        /// <summary>
        /// Posts the saved bill through GP_Post_ARAP on the current transaction, after the post
        /// validation.
        /// </summary>
        private void PassCore()
        {
            this.Validator = new PaymentBillDomainValidator(this.IDbContext, this.paymentBillEntity);
            // Post validation runs before anything is posted and throws on failure.
            Validator.PassProcessValidation();

            this.BaseUtil = new BaseDomainService(this.IDbContext);

            int intReturn = 0;
            string strErrorMsg = string.Empty;
            // Any exception from the procedure call is replaced by a PassError
            // BillHandleResultException carrying the original exception.
            try
            {
                SqlDbParameters intParam = new SqlDbParameters();

                intParam.Add("@Poster", SessionManager.EID);
                intParam.Add("@intBillNumberID", paymentBillEntity.BillNumberId);
                intParam.Add("@intBillType", (int)paymentBillEntity.BillType);
                intParam.Add("@intReturn", 0, direction: ParameterDirection.Output);
                intParam.Add("@strMsg", string.Empty, direction: ParameterDirection.Output);

                this.IDbContext.Execute("GP_Post_ARAP", intParam, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturn = intParam.Get<int>("@intReturn");
                strErrorMsg = intParam.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // Only negative codes fail here, and zero or positive codes count as posted.
            if (intReturn < 0)
            {
                // The procedure's own message is used when it returned one. Otherwise the generic
                // text is given with the code, so -2 yields the failure text ending in 【-2】.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strErrorMsg), strErrorMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intReturn));
            }
            // With setting "2" the code seed is saved only after a successful post.
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(paymentBillEntity.BillNumberId, paymentBillEntity.BillDate, paymentBillEntity.BillType, paymentBillEntity.BillCode);
            }

        }
        #endregion
        /// <summary>
        /// 查询单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public PaymentBillOutputEntity LoadBill(long billNumberID)
        {
            // Loads the header, payment details, by-bill settlement rows and by-goods settlement
            // rows through four read procedures in one short-lived context. A missing header
            // raises MessageException.
            PaymentBillOutputEntity result = new PaymentBillOutputEntity();
            using (var db = this.DbContextFacotry.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);

                var bill = db.Query<PaymentBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // The detail procedures are not called when the header is missing.
                if (bill == null) throw new MessageException("单据不存在");
                result = bill;

                var details = db.Query<PaymentBillDetailOutputEntity>("[Web_Stat_PayBillDetailDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                result.Details = details;

                var details1 = db.Query<CompleteTotalByBillOutputEntity>("[Web_Stat_CompleteTotalQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                result.BillDetails = details1;

                var details2 = db.Query<CompleteTotalByGoodsOutputEntity>("[Web_Stat_CompleteGoodsTotalQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                result.GoodsDetails = details2;

                // Custom columns are always loaded with BillType.PAYMENT_VCHTYPE, whatever the
                // stored bill type is.
                this.BaseUtil = new BaseDomainService(db);
                BaseUtil.GetCustomColumns(billNumberID, BillType.PAYMENT_VCHTYPE, result);
            }

            return result;


        }

        #region 重新生成结算结果

        /// <summary>
        /// Re-runs settlement for a bill: it checks status and validates first, then rolls back the
        /// old settlement, saves the new one and writes a settlement log entry in one transaction.
        /// </summary>
        public BillHandleResult PassReBalance(PaymentBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    paymentBillEntity = entity;
                    this.BaseUtil = new BaseDomainService(this.IDbContext);
                    // When CheckBillStatus returns false, the method returns the red-word error
                    // before any commit.
                    var status = BaseUtil.CheckBillStatus(this.IDbContext, entity.BillNumberId, (int)entity.BillType);
                    if (!status)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = paymentBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = "单据已红冲，不能保存结算过程！"
                        };

                    }
                    // CheckGatheringBillReBalance throws BillHandleResultException when the new
                    // settlement is not allowed, and the first catch returns its result after
                    // logging.
                    Validator = new PaymentBillDomainValidator(this.IDbContext, this.paymentBillEntity);
                    Validator.CheckGatheringBillReBalance();

                }
                catch (BillHandleResultException ex)
                {
                    this.Logger.Error(ex);
                    return ex.HandleResult;
                }
                // Second phase on the same context and transaction. paymentBillEntity and BaseUtil
                // are set again before the balance steps.
                try
                {
                    paymentBillEntity = entity;
                    this.BaseUtil = new BaseDomainService(this.IDbContext);
                    // The old settlement is undone before SaveBalance writes the new rows, so both
                    // run in one transaction and either both commit or neither does.
                    RollBackBalance();

                    SaveBalance();
                    // Log handle type 4 is passed to Gp_BalanceProcessLog, which decides what it
                    // means.
                    BalanceProcessLogSave(4);
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A helper's BillHandleResultException is reported as an error result built
                    // from its message.
                    return new BillHandleResult
                    {
                        BillNumberid = paymentBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = ex.HandleResult.Message
                    };
                }
                catch (Exception ex)
                {
                    // Any other exception is rolled back, logged and replaced with a generic
                    // re-settlement failure.
                    IDbContext.Rollback();
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "重新结算失败，请确认后重试！");
                }

            }
            return new BillHandleResult
            {
                BillNumberid = paymentBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = "重新结算成功！"
            };
        }
        /// <summary>
        /// Clears a bill's settlement: it writes a settlement log entry with handle type 3, rolls
        /// back the balance and re-runs the list-table settlement, all in one transaction.
        /// </summary>
        public BillHandleResult DeleteProcess(PaymentBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    paymentBillEntity = entity;
                    this.BaseUtil = new BaseDomainService(this.IDbContext);
                    var status = BaseUtil.CheckBillStatus(this.IDbContext, entity.BillNumberId, (int)entity.BillType);
                    if (!status)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = paymentBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = "单据已红冲，不能重新结算！"
                        };

                    }
                    // The log is written before the rollback, so it records the settlement rows
                    // held on the entity before they are undone.
                    BalanceProcessLogSave(3);
                    RollBackBalance();

                    // Must run after RollBackBalance. Its non-zero return code raises an error.
                    ListTable_ReBalance();
                    IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    // Every exception here, including BillHandleResultException, is logged and
                    // replaced with one generic failure message.
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "重新结算失败，请确认后重试！");
                }

            }
            return new BillHandleResult
            {
                BillNumberid = paymentBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = "重新结算成功！"
            };
        }

        #endregion

        #region save
        /// <summary>
        /// 保存临时索引信息
        /// </summary>
        private void BillIndexSave()
        {
            // The local-currency completed total is NCompleteTotal times Rate. For example, 100 at
            // a rate of 6.5 gives 650.
            var LocalCompleteTotal = this.paymentBillEntity.NCompleteTotal * this.paymentBillEntity.Rate;
            // A BillNumberId of -1 marks a bill not yet stored. The insert procedure returns its
            // new id.
            if (paymentBillEntity.BillNumberId == -1L)
            {
                int intReturn = 0;
                try
                {
                    SqlDbParameters intParam = new SqlDbParameters();
                    intParam.Add("@BillDate", paymentBillEntity.BillDate);
                    intParam.Add("@BillCode", paymentBillEntity.BillCode);
                    intParam.Add("@BillType", paymentBillEntity.BillType);
                    intParam.Add("@BID", paymentBillEntity.BID);
                    intParam.Add("@DealBID", paymentBillEntity.DealBID);
                    intParam.Add("@EID", paymentBillEntity.EID);
                    intParam.Add("@DID", paymentBillEntity.DID);
                    intParam.Add("@SID", paymentBillEntity.SID);
                    intParam.Add("@CID", paymentBillEntity.CID);
                    intParam.Add("@Rate", paymentBillEntity.Rate);
                    intParam.Add("@Maker", paymentBillEntity.Maker);
                    intParam.Add("@TotalMoney", paymentBillEntity.TotalMoney);
                    intParam.Add("@NTotalMoney", paymentBillEntity.NTotalMoney);
                    intParam.Add("@PreferenceMoney", paymentBillEntity.PreferenceMoney);
                    intParam.Add("@NPreferenceMoney", paymentBillEntity.NPreferenceMoney);
                    intParam.Add("@Period", paymentBillEntity.Period);
                    intParam.Add("@Explain", paymentBillEntity.Explain);
                    intParam.Add("@Comment", paymentBillEntity.Comment);
                    // New index rows are always inserted as drafts. Posting is a separate step in
                    // PassCore.
                    intParam.Add("@Draft", true);
                    intParam.Add("@IfAudit", paymentBillEntity.IfAudit);
                    intParam.Add("@IfYearBill", paymentBillEntity.IfYearBill);
                    intParam.Add("@IsIni", paymentBillEntity.IsIni);
                    intParam.Add("@SettleStyle", paymentBillEntity.SettleStyle);
                    intParam.Add("@SettleState", paymentBillEntity.SettleState);
                    intParam.Add("@ImportType", paymentBillEntity.ImportType);
                    intParam.Add("@ATID", paymentBillEntity.ATID);
                    intParam.Add("@ARAPACID", paymentBillEntity.ARAPACID);
                    intParam.Add("@ChargeOffBID", paymentBillEntity.ChargeOffBID);
                    intParam.Add("@ChargeOffType", paymentBillEntity.ChargeOffType);
                    intParam.Add("@ChargeOffTotal", paymentBillEntity.ChargeOffTotal);
                    intParam.Add("@NChargeOffTotal", paymentBillEntity.NChargeOffTotal);
                    intParam.Add("@CompleteTotal", LocalCompleteTotal);
                    intParam.Add("@NCompleteTotal", paymentBillEntity.NCompleteTotal);
                    intParam.Add("@WriteOff", paymentBillEntity.WriteOff);
                    intParam.Add("@IsCheckAccount", paymentBillEntity.IsCheckAccount);
                    intParam.Add("@Reconciliation", paymentBillEntity.Reconciliation);
                    intParam.Add("@FromBillNumberId", paymentBillEntity.FromBillNumberId);
                    intParam.Add("@FromBillType", paymentBillEntity.FromBillType);
                    intParam.Add("@IsAssetInit", paymentBillEntity.IsAssetInit);
                    intParam.Add("@returnValue", 0, direction: ParameterDirection.Output);

                    // Gp_InsertARAPIndex returns the new BillNumberId through @returnValue.
                    this.IDbContext.Execute("Gp_InsertARAPIndex", intParam, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    intReturn = intParam.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    // SQL errors of severity 16 with a message pass that message on. All other
                    // failures give a generic index creation message.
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
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative return is an error and is reported with its code. For example, -3 is
                // appended to the message.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", intReturn));
                }

                // The new id is stored on the shared entity so that details, attachments, custom
                // columns and settlement rows are keyed to it.
                paymentBillEntity.BillNumberId = intReturn;
            }
            else
            {
                // An existing bill is updated in place. The reviser is the session EID, not a
                // value from the entity.
                int intReturn = 0;
                string strErrorMsg = string.Empty;
                try
                {
                    SqlDbParameters intParam = new SqlDbParameters();
                    intParam.Add("@BillNumberId", paymentBillEntity.BillNumberId);
                    intParam.Add("@BillDate", paymentBillEntity.BillDate);
                    intParam.Add("@BillCode", paymentBillEntity.BillCode);
                    intParam.Add("@BillType", paymentBillEntity.BillType);
                    intParam.Add("@BID", paymentBillEntity.BID);
                    intParam.Add("@DealBID", paymentBillEntity.DealBID);
                    intParam.Add("@EID", paymentBillEntity.EID);
                    intParam.Add("@DID", paymentBillEntity.DID);
                    intParam.Add("@SID", paymentBillEntity.SID);
                    intParam.Add("@CID", paymentBillEntity.CID);
                    intParam.Add("@Rate", paymentBillEntity.Rate);
                    intParam.Add("@Reviser", SessionManager.EID);
                    intParam.Add("@TotalMoney", paymentBillEntity.TotalMoney);
                    intParam.Add("@NTotalMoney", paymentBillEntity.NTotalMoney);
                    intParam.Add("@PreferenceMoney", paymentBillEntity.PreferenceMoney);
                    intParam.Add("@NPreferenceMoney", paymentBillEntity.NPreferenceMoney);
                    intParam.Add("@Period", paymentBillEntity.Period);
                    intParam.Add("@Explain", paymentBillEntity.Explain);
                    intParam.Add("@Comment", paymentBillEntity.Comment);
                    intParam.Add("@IfAudit", paymentBillEntity.IfAudit);
                    intParam.Add("@IfYearBill", paymentBillEntity.IfYearBill);
                    intParam.Add("@IsIni", paymentBillEntity.IsIni);
                    intParam.Add("@SettleStyle", paymentBillEntity.SettleStyle);
                    intParam.Add("@SettleState", paymentBillEntity.SettleState);
                    intParam.Add("@ImportType", paymentBillEntity.ImportType);
                    intParam.Add("@ATID", paymentBillEntity.ATID);
                    intParam.Add("@ARAPACID", paymentBillEntity.ARAPACID);
                    intParam.Add("@ChargeOffBID", paymentBillEntity.ChargeOffBID);
                    intParam.Add("@ChargeOffType", paymentBillEntity.ChargeOffType);
                    intParam.Add("@ChargeOffTotal", paymentBillEntity.ChargeOffTotal);
                    intParam.Add("@NChargeOffTotal", paymentBillEntity.NChargeOffTotal);
                    intParam.Add("@CompleteTotal", LocalCompleteTotal);
                    intParam.Add("@NCompleteTotal", paymentBillEntity.NCompleteTotal);
                    intParam.Add("@WriteOff", paymentBillEntity.WriteOff);
                    intParam.Add("@IsCheckAccount", paymentBillEntity.IsCheckAccount);
                    intParam.Add("@Reconciliation", paymentBillEntity.Reconciliation);
                    // IsAllModify is passed only to the update procedure. The insert branch has no
                    // such parameter.
                    intParam.Add("@IsAllModify", paymentBillEntity.IsAllModify);
                    intParam.Add("@IsAssetInit", paymentBillEntity.IsAssetInit);
                    intParam.Add("@intReturn", 0, direction: ParameterDirection.Output);
                    intParam.Add("@strMsg", string.Empty, direction: ParameterDirection.Output);

                    // Gp_UpdateARAPIndex reports its outcome in @intReturn and @strMsg.
                    this.IDbContext.Execute("Gp_UpdateARAPIndex", intParam, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    intReturn = intParam.Get<int>("@intReturn");
                    strErrorMsg = intParam.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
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
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                // -1 reports an invalid or deleted draft. Any other negative code gives the
                // generic update failure with the procedure's message.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(intReturn == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");

                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}",strErrorMsg));
                }
            }
        }

        /// <summary>
        /// 保存单据明细表
        /// </summary>
        private void BillDetailDTSave()
        {
            // Column names of the table-valued parameter sent to Gp_InsertPaymentBillDT. Columns
            // added by name only are string-typed, so every value is sent as its string form.
            string[] array = new string[] { "BillNumberID", "AID", "Total", "Remarks", "TeamNo", "ID", "SID"
                ,"VipID", "OrderBillId", "OrderBillNumberID", "OrderBillType", "NTotal", "ShowOrder", "Draft", "IsIni" };
            var dt = new System.Data.DataTable();

            List<SerialEntity> list = new List<SerialEntity>();

            foreach (string arr in array)
            {
                dt.Columns.Add(arr);
            }

            foreach (PaymentBillDetailEntity detail in paymentBillEntity.Details)
            {
                var dr = dt.NewRow();
                dr["BillNumberID"] = this.paymentBillEntity.BillNumberId;
                dr["AID"] = detail.AID;
                dr["Total"] = detail.Total;
                dr["Remarks"] = detail.Remarks;
                dr["TeamNo"] = detail.TeamNo;
                dr["ID"] = detail.ID;
                // A detail SID of 0 inherits the header SID. For example, detail 0 with header 7
                // gives 7.
                dr["SID"] = detail.SID == 0 ? this.paymentBillEntity.SID : detail.SID;
                // A VipID of 0 is stored as -1, and other values are kept as they are.
                dr["VipID"] = detail.VipID == 0 ? -1 : detail.VipID;
                dr["OrderBillId"] = detail.OrderBillId;
                dr["OrderBillNumberID"] = detail.OrderBillNumberID;
                dr["OrderBillType"] = detail.OrderBillType;
                dr["NTotal"] = detail.NTotal;
                // ShowOrder keeps the row's position from the input grid.
                dr["ShowOrder"] = detail.__RowIndex;
                // Detail rows are drafts unless the bill is being fully modified, which is the
                // same rule used by both settlement detail tables.
                dr["Draft"] = !this.paymentBillEntity.IsAllModify;
                dr["IsIni"] = this.paymentBillEntity.IsIni;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@details", dt);

                // Writes the details first. The settlement rows and the settlement log that follow
                // belong to the same bill.
                this.IDbContext.Execute("Gp_InsertPaymentBillDT", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                //只有收付款单的源单类型为订货、销售订单时才会同步各结算表
                if (this.paymentBillEntity.SettleStyle == 2)
                {
                    //生成结算日志--按商品
                    this.CompleteTotalByGoodsSave();
                }
                if (this.paymentBillEntity.SettleStyle == 1)
                {
                    this.CompleteTotalByBillSave();
                }

                // Every detail save also writes a settlement log with handle type -1, even when
                // SettleStyle selected neither settlement table.
                this.BalanceProcessLogSave(-1);
            }
            catch (BillHandleResultException ex)
            {
                // BillHandleResultException from the settlement helpers is passed on unchanged, so
                // their own messages are not replaced by the generic one below.
                throw ex;
            }
            catch (SqlException ex)
            {
                this.Logger.Error(ex);
                // Severity 16 errors keep their message. Other database or general errors give a
                // generic detail creation message.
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
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 结算日志
        /// </summary>
        private void BalanceProcessLogSave(int HandleType)
        {
            // Builds a table-valued parameter for Gp_BalanceProcessLog. Its rows depend on
            // SettleStyle: 1 takes BillDetails, 0 takes Details, and any other value sends an
            // empty table.
            var array = new string[] { "ID", "GoodsBillNumberID", "MoneyBillNumberID", "CompleteTotal",
                "Draft", "EID", "NCompleteTotal", "GoodsBillID", "BillType", "ShowOrder" };
            var dt = new DataTable();
            foreach (var arr in array)
            {
                dt.Columns.Add(arr);
            }
            //按明细日志
            if (this.paymentBillEntity.SettleStyle == 1)
            {
                // One row per settlement detail, with the completed total converted to local
                // currency.
                foreach (var detail in paymentBillEntity.BillDetails)
                {
                    var dr = dt.NewRow();
                    var localCompleteTotal = new decimal();
                    // The currency lookup uses a new context for each row, separate from the
                    // bill's transaction.
                    using (IDbContext dbcontext = this.DbContextFacotry.Create())
                    {
                        if (detail.CID != 0)
                        {
                            var basis = dbcontext.QueryFirstOrDefault(@"SELECT basistype FROM Ac_Currency WHERE CId=@cid", new { cid = detail.CID });//本位币
                            // For basistype 0 the total is multiplied by the bill's Rate,
                            // otherwise it is divided by it. With 100 and a rate of 2 this gives
                            // 200 or 50, and a row with CID 0 keeps 0.
                            if (basis.basistype == 0)   //本位币
                            {
                                localCompleteTotal = detail.NCompleteTotal * this.paymentBillEntity.Rate;
                            }
                            else//原币
                            {
                                localCompleteTotal = detail.NCompleteTotal / this.paymentBillEntity.Rate;
                            }
                        }
                    }
                    dr["ID"] = detail.ID;
                    dr["GoodsBillNumberID"] = detail.GoodsBillNumberID;
                    dr["MoneyBillNumberID"] = this.paymentBillEntity.BillNumberId;
                    dr["CompleteTotal"] = localCompleteTotal;
                    dr["Draft"] = this.paymentBillEntity.Draft;
                    dr["EID"] = detail.EID;
                    dr["NCompleteTotal"] = detail.NCompleteTotal;
                    dr["GoodsBillID"] = detail.GoodsBillID;
                    dr["BillType"] = detail.BillType;
                    dr["ShowOrder"] = detail.__RowIndex;
                    dt.Rows.Add(dr);
                }
            }
            // With SettleStyle 0 each payment detail logs a row linked to its order bill, with
            // zero totals and EID 0.
            if (this.paymentBillEntity.SettleStyle == 0)
            {
                foreach (var detail in paymentBillEntity.Details)
                {
                    var dr = dt.NewRow();
                    dr["ID"] = detail.ID;
                    // The order bill id and type stand in for the goods bill fields.
                    dr["GoodsBillNumberID"] = detail.OrderBillNumberID;
                    dr["MoneyBillNumberID"] = this.paymentBillEntity.BillNumberId;
                    dr["CompleteTotal"] = 0;
                    dr["Draft"] = this.paymentBillEntity.Draft;
                    dr["EID"] = 0;
                    dr["NCompleteTotal"] = 0;
                    dr["GoodsBillID"] = 0;
                    dr["BillType"] = detail.OrderBillType;
                    dr["ShowOrder"] = detail.__RowIndex;
                    dt.Rows.Add(dr);
                }
            }

            try
            {
                // The operator is the session EID. HandleType is passed through from the caller:
                // -1 from BillDetailDTSave, 3 from DeleteProcess and 4 from PassReBalance.
                SqlDbParameters intParam = new SqlDbParameters();
                intParam.Add("@details", dt);
                intParam.Add("@OperatorID", SessionManager.EID);
                intParam.Add("@HandleType", HandleType);
                intParam.Add("@BillType", (int)paymentBillEntity.BillType);

                // Any failure here is logged and replaced by a log-write failure message.
                this.IDbContext.Execute("Gp_BalanceProcessLog", intParam, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "写入日志失败，请确认后重试！");
            }

        }
        /// <summary>
        /// 结算商品明细表
        /// </summary>
        private void CompleteTotalByGoodsSave()
        {
            // Columns for the by-goods settlement table-valued parameter sent to
            // Gp_InsertCompleteGoodsTotalDT.
            string[] array = new string[] { "ID", "GoodsBillNumberID", "MoneyBillNumberID", "InOrOut", "CompleteQTY"
                , "Draft", "PID", "GoodsBillID", "CompleteTotal", "NCompleteTotal", "BillType", "ShowOrder","EID" };
            var dt = new System.Data.DataTable();
            foreach (string arr in array)
            {
                dt.Columns.Add(arr);
            }

            foreach (var detail in paymentBillEntity.GoodsDetails)
            {
                var dr = dt.NewRow();
                // Each goods row uses its own Rate, not the header rate. For example, 40 at a rate
                // of 6.5 gives 260.
                var localCompleteTotal = detail.NCompleteTotal * detail.Rate;
                dr["ID"] = detail.ID;
                dr["GoodsBillNumberID"] = detail.GoodsBillNumberID;
                dr["MoneyBillNumberID"] = this.paymentBillEntity.BillNumberId;
                dr["InOrOut"] = detail.InOrOut;
                dr["CompleteQTY"] = detail.CompleteQTY;
                // The draft flag follows the same rule as the payment detail rows.
                dr["Draft"] = !this.paymentBillEntity.IsAllModify;
                dr["PID"] = detail.PID;
                dr["GoodsBillID"] = detail.GoodsBillID;
                dr["CompleteTotal"] = localCompleteTotal;
                dr["NCompleteTotal"] = detail.NCompleteTotal;
                dr["BillType"] = detail.BillType;
                dr["ShowOrder"] = detail.__RowIndex;
                dr["EID"] = detail.EID;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters intParam = new SqlDbParameters();
                intParam.Add("@details", dt);
                this.IDbContext.Execute("Gp_InsertCompleteGoodsTotalDT", intParam, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 结算表明细保存
        /// </summary>
        private void CompleteTotalByBillSave()
        {
            // Columns for the by-bill settlement table-valued parameter sent to
            // Gp_InsertCompleteTotalDT.
            string[] array = new string[] { "ID", "GoodsBillNumberID","MoneyBillNumberID", "CompleteTotal"
                ,"Draft", "EID", "NCompleteTotal", "GoodsBillID", "BillType", "ShowOrder" };
            var dt = new System.Data.DataTable();
            foreach (string arr in array)
            {
                dt.Columns.Add(arr);
            }

            foreach (var detail in paymentBillEntity.BillDetails)
            {
                var dr = dt.NewRow();
                var localCompleteTotal = new decimal();
                // Same conversion as in BalanceProcessLogSave: basistype 0 multiplies by the bill
                // rate, any other value divides by it, and a row with CID 0 keeps a total of 0.
                using (IDbContext dbcontext = this.DbContextFacotry.Create())
                {
                    if (detail.CID != 0)
                    {
                        var basis = dbcontext.QueryFirstOrDefault(@"SELECT basistype FROM Ac_Currency WHERE CId=@cid", new { cid = detail.CID });//本位币
                        if (basis.basistype == 0)   //本位币
                        {
                            localCompleteTotal = detail.NCompleteTotal * this.paymentBillEntity.Rate;
                        }
                        else//原币
                        {
                            localCompleteTotal = detail.NCompleteTotal / this.paymentBillEntity.Rate;
                        }
                    }
                }
                dr["ID"] = detail.ID;
                dr["GoodsBillNumberID"] = detail.GoodsBillNumberID;
                dr["MoneyBillNumberID"] = paymentBillEntity.BillNumberId;
                // The converted local total is stored next to the original NCompleteTotal.
                dr["CompleteTotal"] = localCompleteTotal;
                dr["Draft"] = !this.paymentBillEntity.IsAllModify;
                dr["EID"] = detail.EID;
                dr["NCompleteTotal"] = detail.NCompleteTotal;
                dr["GoodsBillID"] = detail.GoodsBillID;
                dr["BillType"] = detail.BillType;
                dr["ShowOrder"] = detail.__RowIndex;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters intParam = new SqlDbParameters();
                intParam.Add("@details", dt);
                // Runs on the bill's transaction, so these rows commit or roll back together with
                // the rest of the save.
                this.IDbContext.Execute("Gp_InsertCompleteTotalDT", intParam, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                // Unlike the goods version, the raw exception message is passed to the caller.
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        #endregion

        #region 重新生成结算结果
        /// <summary>
        /// 重新生成结算明细
        /// </summary>
        private void ListTable_ReBalance()
        {
            // Re-runs the list-table settlement for the bill through GP_Post_ListTable_ReBalance
            // on the current transaction.
            int intReturn = 0;
            string strErrorMsg = string.Empty;
            try
            {
                SqlDbParameters intParam = new SqlDbParameters();
                intParam.Add("@Poster", SessionManager.EID);
                intParam.Add("@intBillNumberID", paymentBillEntity.BillNumberId);
                intParam.Add("@intBillType", (int)paymentBillEntity.BillType);
                intParam.Add("@intReturn", 0, direction: ParameterDirection.Output);
                intParam.Add("@strMsg", string.Empty, direction: ParameterDirection.Output);

                this.IDbContext.Execute("GP_Post_ListTable_ReBalance", intParam, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturn = intParam.Get<int>("@intReturn");
                strErrorMsg = intParam.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "重新结算出错，请确认后重试！");
            }

            // Any non-zero code fails here, positive codes included, unlike PassCore, which
            // rejects only negative ones. The message shows both the code and the procedure text.
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("重新结算失败，请确认后重试！ {0}【{1}】", intReturn, strErrorMsg));
            }
        }

        /// <summary>
        /// Undoes the bill's existing settlement through GP_Post_HandleBalance_Re with handleType
        /// 1, on the current transaction.
        /// </summary>
        private void RollBackBalance()
        {
            int intReturn = 0;
            string strErrorMsg = string.Empty;
            SqlDbParameters intParam = new SqlDbParameters();
            try
            {
                intParam.Add("@intBillNumberID", paymentBillEntity.BillNumberId);
                intParam.Add("@handleType", 1);
                intParam.Add("@intBillType", (int)paymentBillEntity.BillType);
                intParam.Add("@intReturn", 0, direction: ParameterDirection.Output);
                intParam.Add("@strMsg", string.Empty, direction: ParameterDirection.Output);

                this.IDbContext.Execute("GP_Post_HandleBalance_Re", intParam, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturn = intParam.Get<int>("@intReturn");
                strErrorMsg = intParam.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "重新结算出错，请确认后重试！");
            }

            // A non-zero code raises an error with the code and the procedure message, so -1 with
            // message "x" shows "-1【x】".
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("重新结算失败，请确认后重试！ {0}【{1}】", intReturn, strErrorMsg));
            }
        }

        /// <summary>
        /// 付款单查询下推的源单
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="sourceBill"></param>
        /// <returns></returns>
        public IList<PaymentToSourceBillEntity> QueryPaymentSourceBill(IDbContext dbContext, IList<BillIDEntity> sourceBill)
        {
            // Sends the requested source bills as a table-valued parameter and returns the rows
            // from Web_QueryBatchARAPSourceBill. Each call runs on the caller's context without a
            // transaction.
            var fakeid = 0;
            string[] array = new string[] { "BillType", "BillNumberID", "ID", "ShowOrder" };
            var dt = new System.Data.DataTable();
            foreach (string arr in array)
            {
                dt.Columns.Add(arr);
            }

            foreach (var bill in sourceBill)
            {
                var dr = dt.NewRow();
                dr["BillType"] = bill.BillType;
                dr["BillNumberID"] = bill.BillNumberID;
                dr["ID"] = bill.ID;
                // ShowOrder numbers rows 0, 1, 2 and so on in input order, so the procedure can
                // tell the rows apart and keep their order.
                dr["ShowOrder"] = fakeid;
                dt.Rows.Add(dr);
                fakeid++;
            }

            SqlDbParameters intParam = new SqlDbParameters();
            intParam.Add("@tb", dt);
            // The command timeout is 3600 seconds. An empty input list sends an empty table.
            return dbContext.Query<PaymentToSourceBillEntity>("Web_QueryBatchARAPSourceBill", intParam, commandTimeout: 3600, commandType: CommandType.StoredProcedure).ToList();
        }

        //批量付款生成结算
        private void SaveBalance()
        {
            int intReturn = 0;
            string strErrorMsg = string.Empty;
            try
            {
                // Stores the entity's SettleStyle on the index row first. The numeric values are
                // formatted into the SQL text.
                var update = $"update bill_arapindex set SettleStyle={this.paymentBillEntity.SettleStyle} where billnumberid={this.paymentBillEntity.BillNumberId} and billtype={(int)this.paymentBillEntity.BillType} ";
                this.IDbContext.Execute(update, null, this.IDbContext.Transaction);
                // With SettleStyle 0 only the style is stored. The return skips the detail tables
                // and GP_Post_HandleBalance, and intReturn stays 0, so no error is raised.
                if (paymentBillEntity.SettleStyle == 0)
                    return;
                //只有收付款单的源单类型为订货、销售订单时才会同步各结算表
                if (this.paymentBillEntity.SettleStyle == 2)
                {
                    //生成结算日志--按商品
                    this.CompleteTotalByGoodsSave();
                }
                // Style 1 writes the by-bill settlement rows and then re-runs the list-table
                // settlement.
                if (this.paymentBillEntity.SettleStyle == 1)
                {
                    this.CompleteTotalByBillSave();
                    this.ListTable_ReBalance();
                }
                // Runs GP_Post_HandleBalance for every SettleStyle other than 0, including values
                // that wrote no settlement rows above.
                SqlDbParameters intParam = new SqlDbParameters();
                intParam.Add("@intBillNumberID", paymentBillEntity.BillNumberId);
                intParam.Add("@intBillType", (int)paymentBillEntity.BillType);
                intParam.Add("@intReturn", 0, direction: ParameterDirection.Output);
                intParam.Add("@strMsg", string.Empty, direction: ParameterDirection.Output);
                this.IDbContext.Execute("GP_Post_HandleBalance", intParam, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturn = intParam.Get<int>("@intReturn");
                strErrorMsg = intParam.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Every exception in this block, including BillHandleResultException from the
                // helpers, is replaced by the generic re-settlement error.
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "重新结算出错，请确认后重试！");
            }

            // A non-zero code from GP_Post_HandleBalance raises the failure message with its code
            // and text.
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("重新结算失败，请确认后重试！ {0}【{1}】", intReturn, strErrorMsg));
            }
        }
        #endregion

    }
}
