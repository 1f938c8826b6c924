/*
 * Saves, posts and loads payment write-off bills against the database through stored procedures,
 * with an external audit engine deciding whether a saved bill needs approval. Save and Pass first
 * read the bill's audit status in a short-lived context, then open one transaction, store it in
 * DbContext and run SaveCore and/or PassCore, which build the validator and BaseDomainService on
 * that same context so every write commits or rolls back together. SaveCore writes the index row
 * first because a new bill only gets its BillNumberId there, and every later write uses that id.
 * The bill being processed lives in instance properties, so the private helpers read whatever the
 * public method assigned last.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Domain
{
	/// <summary>
	/// 付款冲销单领域服务实现
	/// </summary>
	public class PayReduceBillDomainService : IPayReduceBillDomainService, ITransientDependency
	{
		/// <summary>
		/// 数据库上下文
		/// </summary>
		protected DbContext DbContext { get; set; }

		/// <summary>
		/// Bill handled by the current Save or Pass call; the private helpers read it, and
		/// BillIndexSave writes a newly created BillNumberId back into it, so concurrent calls on
		/// one instance would overwrite each other's bill.
		/// </summary>
		protected PayReduceBillEntity payReduceBillEntity { get; set; }

		/// <summary>
		/// Opens a separate context for each status check, each transaction, the post-commit audit
		/// update and each read.
		/// </summary>
		protected IDbContextFactory DbContextFacotry { get; }

		/// <summary>
		/// 基础单据数据领域服务
		/// </summary>
		protected BaseDomainService BaseUtil { get; set; }

		/// <summary>
		/// 业务验证器
		/// </summary>
		protected IPayReduceBillDomainValidator Validator { get; set; }

		/// <summary>
		/// Used to record database exceptions before they are turned into bill handling errors.
		/// </summary>
		public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

		/// <summary>
		/// Only the factory is injected; the validator and BaseDomainService are created per call
		/// over the transaction's context.
		/// </summary>
		public PayReduceBillDomainService(IDbContextFactory dbContextFacotry)
		{
			this.DbContextFacotry = dbContextFacotry;
		}

		/// <summary>
		/// 保存单据
		/// </summary>
		/// <param name="entity">付款冲销单实体</param>
		/// <returns>单据操作结果</returns>
		public BillHandleResult Save(PayReduceBillEntity entity)
		{
			if (entity == null)
				throw new NullReferenceException("entity");

			// Assigned before anything else so SaveCore and the index and detail helpers see the
			// same object.
			this.payReduceBillEntity = entity;

			// The same provider serves the status check before saving and the verification after
			// the commit.
			var auditingService = IocInstance.Resolve<IBillAuditingProvider>("");

			// Default for opening bills, which skip the status check, so they are written with
			// IfAudit NO.
			payReduceBillEntity.IfAudit = IfAuditStatus.NO;
			// Opening bills bypass both the status check and the audit engine; both blocks test
			// IsIni.
			if (!payReduceBillEntity.IsIni)
			{

				// The status check uses its own context, closed before the save transaction opens.
				using (var context = DbContextFacotry.Create(""))
				{
					//检查单据状态
					var queryin = new QueryBillStatusDto
					{
						BillnumberID = payReduceBillEntity.BillNumberId,
						BillType = payReduceBillEntity.BillType
					};
					var status = auditingService.QueryBillStatus(context, queryin);
					// IfAudit is sent as @IfAudit by the index procedures, so the stored status is
					// what gets written unless remapped below.
					payReduceBillEntity.IfAudit = status;

					// A bill never audited or previously denied is rewritten as Saved; for example
					// a Deny status is stored as Saved so it can go through the audit engine
					// again.
					if (status == IfAuditStatus.NO || status == IfAuditStatus.Deny)
					{
						payReduceBillEntity.IfAudit = IfAuditStatus.Saved;
					}

					// A bill currently in the audit flow cannot be changed; nothing is written.
					if (status == IfAuditStatus.Checking || status == IfAuditStatus.WaitNotify)
					{
						var result = new BillHandleResult
						{
							BillNumberid = payReduceBillEntity.BillNumberId,
							Type = MsgType.Error,
							Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", payReduceBillEntity.BillCode)
						};
						return result;
					}
					// An approved bill cannot be re-saved.
					if (status == IfAuditStatus.Pass)
					{
						var result = new BillHandleResult
						{
							BillNumberid = payReduceBillEntity.BillNumberId,
							Type = MsgType.Error,
							Message = String.Format("编号为：{0}的单据已经审核通过，不允许此操作！", payReduceBillEntity.BillCode)
						};
						return result;
					}
				}
			}


			// Kept in a property because SaveCore, the validator and BaseDomainService all work on
			// this transaction.
			this.DbContext = DbContextFacotry.Create("");
			try
			{
				this.DbContext.BeginTransaction();

				// Business failures arrive as BillHandleResultException, which is rolled back and
				// returned as a result; any other exception is rolled back and rethrown.
				this.SaveCore();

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
			finally
			{
				// Runs on every path, including the return from the catch block.
				this.DbContext?.Dispose();
			}

			// Verification happens after the commit, so the bill stays stored even when the engine
			// returns Error below.
			if (!payReduceBillEntity.IsIni)
			{

				// 使用AutoMapper 对象映射工具 转换对象
				var config = new MapperConfiguration(configExpression =>
				{
					// The detail map lets the nested detail entities be converted along with the
					// header.
					configExpression.CreateMap<PayReduceBillEntity, AuditingReasonParams>();
					configExpression.CreateMap<PayReduceBillDetailEntity, AuditingReasonDetailsParams>();
				});//构造字段映射
				var auditingreasondata = config.CreateMapper().Map<AuditingReasonParams>(payReduceBillEntity);//使用AutoMapper做数据映射

				//之后调用审核引擎
				var verifyResult = auditingService.Verify(auditingreasondata);

				// Engine rejection is returned with State Error and the engine's message.
				if (verifyResult.Result(AuditingResult.Error))
				{
					var result = new BillHandleResult
					{
						BillNumberid = payReduceBillEntity.BillNumberId,
						State = BillHandleState.Error,
						Type = MsgType.Error,
						Message = verifyResult.Msg
					};

					return result;
				}
				// The bill needs approval: reported as a successful save of type Audit, with the
				// engine's message in MetaData for the caller.
				if (verifyResult.Result(AuditingResult.NeedAudit))
				{
					var result = new BillHandleResult
					{
						BillNumberid = payReduceBillEntity.BillNumberId,
						State = BillHandleState.Success,
						Type = MsgType.Audit,
						MetaData = verifyResult.Msg,
						Message = String.Format("编号为：{0}的单据保存成功！", entity.BillCode)
					};

					return result;
				}
				// Auto-approved bills have their audit flag reset to NO in a new context, outside
				// the committed transaction, then fall through to the normal success result.
				if (verifyResult.Result(AuditingResult.Approved) || verifyResult.Result(AuditingResult.Pass))
				{
					using (var context=DbContextFacotry.Create("")) 
					{
						var billauditupdateparams = new BillAuditUpdateDto()
						{
							BillnumberID = payReduceBillEntity.BillNumberId,
							BillType = payReduceBillEntity.BillType,
							UpdateStatus = IfAuditStatus.NO
						};
						auditingService.UpdateBillIfAudit(context, billauditupdateparams);
					}
				   
				}
			}
			// Also reached by opening bills and by any verify result not tested above.
			return new BillHandleResult
			{
				BillNumberid = payReduceBillEntity.BillNumberId,
				Type = MsgType.Success,
				Message = String.Format("编号为：{0}的单据保存成功！", entity.BillCode)
			};
		}

		/// <summary>
		/// 单据过账
		/// </summary>
		/// <param name="entity">付款冲销单实体</param>
		/// <returns></returns>
		public BillHandleResult Pass(PayReduceBillEntity entity)
		{
			if (entity == null)
				throw new NullReferenceException("entity");

			this.payReduceBillEntity = entity;

			// Overwritten by the query below; it later decides whether verification runs.
			IfAuditStatus status = IfAuditStatus.Saved;

			var auditingService = IocInstance.Resolve<IBillAuditingProvider>("");

			// Unlike Save, this check also runs for opening bills and does not reject an approved
			// bill, which instead skips verification and goes straight to posting.
			using (var context = DbContextFacotry.Create(""))
			{
				//检查单据状态
				var queryin = new QueryBillStatusDto
				{
					BillnumberID = payReduceBillEntity.BillNumberId,
					BillType = payReduceBillEntity.BillType
				};
				status = auditingService.QueryBillStatus(context, queryin);
				payReduceBillEntity.IfAudit = status;

				// Same mapping as in Save: never audited or denied becomes Saved.
				if (status == IfAuditStatus.NO || status == IfAuditStatus.Deny)
				{
					payReduceBillEntity.IfAudit = IfAuditStatus.Saved;
				}

				// A bill in the audit flow cannot be posted.
				if (status == IfAuditStatus.Checking || status == IfAuditStatus.WaitNotify)
				{
					var result = new BillHandleResult
					{
						BillNumberid = payReduceBillEntity.BillNumberId,
						Type = MsgType.Error,
						Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", payReduceBillEntity.BillCode)
					};
					return result;
				}
			}

			this.DbContext = DbContextFacotry.Create("");
			try
			{
				this.DbContext.BeginTransaction();

				// The bill is re-saved inside the posting transaction only when either setting is
				// on; otherwise posting uses the stored draft as is.
				if ((Web.Config.LimitSetting.LIMIT_PAY_REDUCE_BILL) || (Web.Config.LimitSetting.LIMIT_PAY_REDUCE_MODIFY))
				{
					this.SaveCore();
				}

				// Already approved bills are posted without asking the audit engine again.
				if (status != IfAuditStatus.Pass)
				{
					// 使用AutoMapper 对象映射工具 转换对象
					var config = new MapperConfiguration(configExpression =>
					{
						configExpression.CreateMap<PayReduceBillEntity, AuditingReasonParams>();
						configExpression.CreateMap<PayReduceBillDetailEntity, AuditingReasonDetailsParams>();
					});//构造字段映射
					var auditingreasondata = config.CreateMapper().Map<AuditingReasonParams>(payReduceBillEntity);//使用AutoMapper做数据映射

					//之后调用审核引擎
					var verifyResult = auditingService.Verify(auditingreasondata);

					// Thrown so the catch below rolls back, including any writes made by SaveCore
					// above.
					if (verifyResult.Result(AuditingResult.Error))
					{
						throw new BillHandleResultException(new BillHandleResult
						{
							BillNumberid = this.payReduceBillEntity.BillNumberId,
							Message = verifyResult.Msg,
							Type = MsgType.Error
						});
					}
					// Commits the save without posting and returns; the bill waits for approval
					// while the finally block still disposes the context.
					if (verifyResult.Result(AuditingResult.NeedAudit))
					{
						DbContext.Commit();
						var result = new BillHandleResult
						{
							BillNumberid = payReduceBillEntity.BillNumberId,
							State = BillHandleState.Success,
							Type = MsgType.Audit,
							MetaData = verifyResult.Msg,
							Message = String.Format("编号为：{0}的单据保存成功！", entity.BillCode)
						};
						return result;
					}
					else
					{
						// Any other result, such as Approved or Pass, resets the audit flag inside
						// this transaction and posting continues.
						var billauditupdateparams = new BillAuditUpdateDto()
						{
							BillnumberID = payReduceBillEntity.BillNumberId,
							BillType = payReduceBillEntity.BillType,
							UpdateStatus = IfAuditStatus.NO
						};
						auditingService.UpdateBillIfAudit(this.DbContext, billauditupdateparams);
					}

				}

				// Runs posting validation and the posting procedure on the same transaction.
				this.PassCore();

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
			finally
			{
				this.DbContext?.Dispose();
			}

			// Reached only after PassCore and the commit succeed.
			return new BillHandleResult
			{
				BillNumberid = payReduceBillEntity.BillNumberId,
				Type = MsgType.Success,
				Message = String.Format("编号为：{0}的单据过账成功！", entity.BillCode)
			};
		}

		#region 读取单据

		/// <summary>
		/// 读取单据
		/// </summary>
		/// <param name="billNumberID">单据号</param>
		/// <returns></returns>
		public PayReduceBillOutputEntity LoadBill(long billNumberID)
		{
			// Replaced by the header query result; the new instance is only returned if that
			// replacement is skipped.
			PayReduceBillOutputEntity resultEntity = new PayReduceBillOutputEntity();
			using (var db = this.DbContextFacotry.Create(""))
			{
				var indexParamters = new SqlDbParameters();
				indexParamters.Add("@billNumberID", billNumberID);
				// Reads the header through a stored procedure outside any transaction; a missing
				// header raises MessageException instead of returning an empty bill.
				var iniquery = db.Query<PayReduceBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", indexParamters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
				if (iniquery == null) { throw new MessageException("单据不存在"); }
				resultEntity = iniquery;
				var detailParamters = new SqlDbParameters();
				detailParamters.Add("@billNumberID", billNumberID);
				// Detail rows are read with the same id and attached as a list, which is empty
				// when the bill has none.
				var iniDetaillquery = db.Query<AddebtBillDetailOutputEntity>("[Web_Stat_AddebtBillDetailDraftQuery]", detailParamters, null, true, null, CommandType.StoredProcedure).ToList();
				resultEntity.Details = iniDetaillquery;
			}
			return resultEntity;
		}

		#endregion 读取单据

		#region 私有方法

		/// <summary>
		/// 保存单据(内核)
		/// </summary>
		/// <exception cref="BillHandleResultException">业务验证中发现问题，或过账异常时</exception>
		private void SaveCore()
		{
			// Both helpers are bound to the transaction's context so their writes share its commit
			// or rollback.
			this.BaseUtil = new BaseDomainService(this.DbContext);
			// Validation runs before any write made by this method.
			this.Validator = new PayReduceBillDomainValidator(this.DbContext, this.payReduceBillEntity);

			//领域服务，业务验证
			this.Validator.ProcessValidation();


			// An existing opening bill has its earlier effect removed before its rows are
			// rewritten; the effect is applied again at the end. A new bill (id -1) has nothing to
			// remove.
			if (payReduceBillEntity.IsIni && payReduceBillEntity.BillNumberId != -1)
			{
				this.BaseUtil.DelIniBillEffect(payReduceBillEntity.BillNumberId,
					payReduceBillEntity.BillType);
			}

			// Must come first: for a new bill it replaces the -1 id with the id returned by the
			// database, which the detail rows, annexes, account types, custom columns and seed all
			// use.
			this.BillIndexSave();

			this.BillDetailDTSave();

			this.BaseUtil.SaveAnnex(this.payReduceBillEntity.BillType, this.payReduceBillEntity.FileIDList,
				this.payReduceBillEntity.BillNumberId);

			this.BaseUtil.SaveMultAtype(this.payReduceBillEntity.MultAType,
				this.payReduceBillEntity.BillNumberId, this.payReduceBillEntity.BillType);

			this.BaseUtil.CustomColumnsSave(payReduceBillEntity.BillNumberId, (int)payReduceBillEntity.BillType,
				payReduceBillEntity.UserDefineIndex, payReduceBillEntity.UserDefineDetail);

			// Setting "0" saves the bill code seed at save time; setting "2" saves it at posting
			// in PassCore; any other value saves it in neither.
			if (Web.Config.UserConfigSetting.BillCodeCreateTime == "0")
			{
				this.BaseUtil.SaveSeed(payReduceBillEntity.BillNumberId, payReduceBillEntity.BillDate,
					payReduceBillEntity.BillType, payReduceBillEntity.BillCode);
			}

			if (payReduceBillEntity.IsIni)
			{
				// Re-applies the opening bill's effect from the rows just written.
				this.BaseUtil.SaveIniBillEffect(payReduceBillEntity.BillNumberId,
					payReduceBillEntity.BillType);
			}
		}

		/// <summary>
		/// 单据过账(内核)
		/// </summary>
		/// <exception cref="BillHandleResultException">业务验证中发现问题，或过账异常时</exception>
		private void PassCore()
		{
			// A fresh validator is built because SaveCore may not have run in this transaction.
			this.Validator = new PayReduceBillDomainValidator(this.DbContext, this.payReduceBillEntity);

			//领域服务，业务验证
			this.Validator.PassProcessValidation();

			// Needed here for SaveSeed, since BaseUtil is only otherwise set when SaveCore ran.
			this.BaseUtil = new BaseDomainService(this.DbContext);

			var returnValue = 0;
			var msg = string.Empty;
			try
			{
				var parameters = new SqlDbParameters();
				// The poster is the signed-in user, not the employee on the bill.
				parameters.Add("@Poster", SessionManager.EID);
				parameters.Add("@intBillNumberID", this.payReduceBillEntity.BillNumberId);
				parameters.Add("@intBillType", (int)this.payReduceBillEntity.BillType);
				// Both output parameters are read back after the call: a negative return code
				// marks failure and the message explains it.
				parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
				parameters.Add("@strMsg", String.Empty, DbType.String, ParameterDirection.Output);

				DbContext.Execute("GP_Post_ARAP", parameters, DbContext.Transaction, null, CommandType.StoredProcedure);

				returnValue = parameters.Get<Int32>("@intReturn");
				msg = parameters.Get<String>("@strMsg");
			}
			catch (Exception ex)
			{
				// Any exception from the call is converted with the posting error type so the
				// caller's BillHandleResultException handler rolls back and returns it.
				BillHandleResultException.ThrowError(true, ErrorType.BillPass, ex);
			}

			//返回值验证
			if (returnValue < 0)
			{
				// The first call reports the procedure's own message when one came back; the
				// second carries the bare code, for example a return of -3 gives 【-3】.
				BillHandleResultException.ThrowError(!String.IsNullOrEmpty(msg), msg);

				BillHandleResultException.ThrowError(true, String.Format("单据过账失败，请确认后重试！【{0}】", returnValue));
			}
			// Seed saved at posting time only when the setting is "2".
			if (Web.Config.UserConfigSetting.BillCodeCreateTime == "2")
			{
				this.BaseUtil.SaveSeed(this.payReduceBillEntity.BillNumberId, this.payReduceBillEntity.BillDate,
					this.payReduceBillEntity.BillType, this.payReduceBillEntity.BillCode);
			}

		}

		/// <summary>
		/// 保存单据索引数据
		/// </summary>
		/// <exception cref="BillHandleResultException">发现异常时</exception>
		private void BillIndexSave()
		{
			// Header totals are summed from the detail rows: rows with CompleteTotal 30 and 20
			// send 50; no rows send 0.
			decimal completeTotal = 0;
			decimal nCompleteTotal = 0;
			foreach (var item in payReduceBillEntity.Details)
			{
				completeTotal += item.CompleteTotal;
				nCompleteTotal += item.NCompleteTotal;
			}


			// -1 marks a bill that has no index row yet.
			if (payReduceBillEntity.BillNumberId == -1)
			{//新增

				int returnValue = 0;
				try
				{
				
					var parameters = new SqlDbParameters();
					parameters.Add("@BillDate", payReduceBillEntity.BillDate);
					parameters.Add("@BillCode", payReduceBillEntity.BillCode);
					parameters.Add("@BillType", payReduceBillEntity.BillType);
					parameters.Add("@BID", payReduceBillEntity.BID);
					parameters.Add("@DealBID", payReduceBillEntity.DealBID);
					parameters.Add("@EID", payReduceBillEntity.EID);
					parameters.Add("@DID", payReduceBillEntity.DID);
					parameters.Add("@SID", payReduceBillEntity.SID);
					parameters.Add("@CID", payReduceBillEntity.CID);
					parameters.Add("@Rate", payReduceBillEntity.Rate);
					parameters.Add("@Maker", payReduceBillEntity.Maker);
					parameters.Add("@TotalMoney", payReduceBillEntity.TotalMoney);
					parameters.Add("@NTotalMoney", payReduceBillEntity.NTotalMoney);
					parameters.Add("@PreferenceMoney", payReduceBillEntity.PreferenceMoney);
					parameters.Add("@NPreferenceMoney", payReduceBillEntity.NPreferenceMoney);
					parameters.Add("@Period", payReduceBillEntity.Period);
					parameters.Add("@Explain", payReduceBillEntity.Explain);
					parameters.Add("@Comment", payReduceBillEntity.Comment);
					// The index row is always written as a draft, whatever the entity holds.
					parameters.Add("@Draft", true);// 单据传入状态为草稿
					parameters.Add("@IfAudit", payReduceBillEntity.IfAudit);
					parameters.Add("@IfYearBill", payReduceBillEntity.IfYearBill);
					parameters.Add("@IsIni", payReduceBillEntity.IsIni);
					//增加两个参数：
					parameters.Add("@SettleStyle", payReduceBillEntity.SettleStyle);
					parameters.Add("@SettleState", payReduceBillEntity.SettleState);
					parameters.Add("@ImportType", payReduceBillEntity.ImportType);
					parameters.Add("@ATID", payReduceBillEntity.ATID);
					parameters.Add("@ARAPACID", payReduceBillEntity.ARAPACID);
					parameters.Add("@ChargeOffBID", payReduceBillEntity.ChargeOffBID);
					parameters.Add("@ChargeOffType", payReduceBillEntity.ChargeOffType);
					parameters.Add("@ChargeOffTotal", payReduceBillEntity.ChargeOffTotal);
					parameters.Add("@NChargeOffTotal", payReduceBillEntity.NChargeOffTotal);
					parameters.Add("@CompleteTotal", completeTotal);
					parameters.Add("@NCompleteTotal", nCompleteTotal);
					parameters.Add("@WriteOff", payReduceBillEntity.WriteOff);
					parameters.Add("@IsCheckAccount", payReduceBillEntity.IsCheckAccount);
					parameters.Add("@Reconciliation", payReduceBillEntity.Reconciliation);
					// Receives the new BillNumberId, or a negative code on failure.
					parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);


					DbContext.Execute("Gp_InsertARAPIndex", parameters,
						DbContext.Transaction, null, CommandType.StoredProcedure);

					returnValue = parameters.Get<Int32>("@returnValue");
				}
				catch (System.Data.SqlClient.SqlException ex)
				{
					Logger.Error(ex);
					// Errors raised at severity 16 with a message carry the database's own text to
					// the user; other SQL errors get the generic message.
					if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
					{
						BillHandleResultException.ThrowError(true, ex.Message);
					}

					BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
					BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
				}

				// A negative code fails the save and shows the code, for example -2 gives a
				// message ending in -2.
				if (returnValue < 0)
				{
					BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
				}

				// The new id flows into the detail rows, later SaveCore steps and the returned
				// result.
				payReduceBillEntity.BillNumberId = returnValue;
			}
			else
			{//修改
				int returnValue = 0;
				string msg = string.Empty;
				try
				{
					var parameters = new SqlDbParameters();
					parameters.Add("@BillNumberId", payReduceBillEntity.BillNumberId);
					parameters.Add("@BillDate", payReduceBillEntity.BillDate);
					parameters.Add("@BillCode", payReduceBillEntity.BillCode);
					parameters.Add("@BillType", payReduceBillEntity.BillType);
					parameters.Add("@BID", payReduceBillEntity.BID);
					parameters.Add("@DealBID", payReduceBillEntity.DealBID);
					parameters.Add("@EID", payReduceBillEntity.EID);
					parameters.Add("@DID", payReduceBillEntity.DID);
					parameters.Add("@SID", payReduceBillEntity.SID);
					parameters.Add("@CID", payReduceBillEntity.CID);
					parameters.Add("@Rate", payReduceBillEntity.Rate);
					// On update the reviser is the signed-in user; Maker and Draft are not sent.
					parameters.Add("@Reviser", SessionManager.EID);
					parameters.Add("@TotalMoney", payReduceBillEntity.TotalMoney);
					parameters.Add("@NTotalMoney", payReduceBillEntity.NTotalMoney);
					parameters.Add("@PreferenceMoney", payReduceBillEntity.PreferenceMoney);
					parameters.Add("@NPreferenceMoney", payReduceBillEntity.NPreferenceMoney);
					parameters.Add("@Period", payReduceBillEntity.Period);
					parameters.Add("@Explain", payReduceBillEntity.Explain);
					parameters.Add("@Comment", payReduceBillEntity.Comment);
					parameters.Add("@IfAudit", payReduceBillEntity.IfAudit);
					parameters.Add("@IfYearBill", payReduceBillEntity.IfYearBill);
					parameters.Add("@IsIni", payReduceBillEntity.IsIni);
					//增加两个参数：
					parameters.Add("@SettleStyle", payReduceBillEntity.SettleStyle);
					parameters.Add("@SettleState", payReduceBillEntity.SettleState);
					parameters.Add("@ImportType", payReduceBillEntity.ImportType);
					parameters.Add("@ATID", payReduceBillEntity.ATID);
					parameters.Add("@ARAPACID", payReduceBillEntity.ARAPACID);
					parameters.Add("@ChargeOffBID", payReduceBillEntity.ChargeOffBID);
					parameters.Add("@ChargeOffType", payReduceBillEntity.ChargeOffType);
					parameters.Add("@ChargeOffTotal", payReduceBillEntity.ChargeOffTotal);
					parameters.Add("@NChargeOffTotal", payReduceBillEntity.NChargeOffTotal);
					parameters.Add("@CompleteTotal", completeTotal);
					parameters.Add("@NCompleteTotal", nCompleteTotal);
					parameters.Add("@WriteOff", payReduceBillEntity.WriteOff);
					parameters.Add("@IsCheckAccount", payReduceBillEntity.IsCheckAccount);
					parameters.Add("@Reconciliation", payReduceBillEntity.Reconciliation);
					// Update uses a return code and message pair rather than returning an id.
					parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
					parameters.Add("@strMsg", String.Empty, DbType.String, ParameterDirection.Output);


					DbContext.Execute("Gp_UpdateARAPIndex", parameters,
						DbContext.Transaction, null, CommandType.StoredProcedure);

					returnValue = parameters.Get<Int32>("@intReturn");
					msg = parameters.Get<String>("@strMsg");
				}
				catch (System.Data.SqlClient.SqlException ex)
				{
					Logger.Error(ex);
					if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
					{
						BillHandleResultException.ThrowError(true, ex.Message);
					}

					BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
					BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
				}

				if (returnValue < 0)
				{
					// Code -1 means the draft no longer exists or is invalid; any other negative
					// code gets the generic message with the code.
					BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");

					BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", returnValue));
				}
			}
		}

		/// <summary>
		/// 保存单据明细数据
		/// </summary>
		/// <exception cref="BillHandleResultException">发现异常时</exception>
		private void BillDetailDTSave()
		{
			// Columns are added without a type, so each value is stored as a string and the
			// procedure's parameter type does the conversion.
			string[] fields = { "BillNumberID", "Remarks", "BID", "RedWord", "TeamNo",
				"SID" ,"Total", "NTotal" , "CompleteTotal" , "NCompleteTotal", "IniCompleteTotal",
				"IniNCompleteTotal", "ChargeOffTotal", "NChargeOffTotal", "ShowOrder",  "AlertDay",
				"IfStopMoney", "Draft", "IsIni", "Billtype" };

			// ShowOrder follows the order of Details, starting at 1: three rows get 1, 2 and 3.
			var showOrder = 1;

			//准备传参明细表
			DataTable dt = new DataTable();
			foreach (var field in fields)
			{
				dt.Columns.Add(field);
			}
			foreach (var row in payReduceBillEntity.Details)
			{
				var dr = dt.NewRow();
				dr["BillNumberID"] = this.payReduceBillEntity.BillNumberId;
				dr["Remarks"] = row.Remarks;
				dr["BID"] = row.BID;
				dr["RedWord"] = row.RedWord;
				dr["TeamNo"] = row.TeamNo;
				// Every row takes SID from the header, not from the detail row.
				dr["SID"] = payReduceBillEntity.SID;
				dr["Total"] = row.Total;
				dr["NTotal"] = row.NTotal;
				dr["CompleteTotal"] = row.CompleteTotal;
				dr["NCompleteTotal"] = row.NCompleteTotal;
				dr["IniCompleteTotal"] = row.IniCompleteTotal;
				dr["IniNCompleteTotal"] = row.IniNCompleteTotal;
				dr["ChargeOffTotal"] = row.ChargeOffTotal;
				dr["NChargeOffTotal"] = row.NChargeOffTotal;
				dr["ShowOrder"] = showOrder++;
				dr["AlertDay"] = row.AlertDay;
				dr["IfStopMoney"] = row.IfStopMoney;
				// Rows are written as drafts, matching the index row.
				dr["Draft"] = true;
				dr["IsIni"] = this.payReduceBillEntity.IsIni;
				dr["Billtype"] = (int)this.payReduceBillEntity.BillType;

				dt.Rows.Add(dr);
			}
			//执行插入SQL
			try
			{
				var parameters = new SqlDbParameters();
				// All rows go in one table parameter, so the detail insert is a single call; an
				// empty Details list still sends an empty table.
				parameters.Add("@details", dt);
				DbContext.Execute("Gp_InsertAdDebtBillDT", parameters, DbContext.Transaction, null, CommandType.StoredProcedure);
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				Logger.Error(ex);
				if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
				{
					BillHandleResultException.ThrowError(true, ex.Message);
				}

				BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
			}
		}

		#endregion 私有方法
	}
}
