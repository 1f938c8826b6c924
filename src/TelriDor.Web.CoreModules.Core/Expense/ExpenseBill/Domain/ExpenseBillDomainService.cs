/*
 * Saves, posts and loads expense bills through stored procedures, and ties each save or post to an
 * approval check from the bill auditing provider. Save and Pass first read the bill's approval
 * status on a short-lived connection and reject bills that are under review or already approved.
 * They then open a transaction in the shared DbContext property and call the private core methods,
 * which all read the bill from the shared expenseBillEntity property. BillIndexSave writes the new
 * bill id back to the entity before the detail, attachment, account and custom-column steps use
 * it, so that order must be kept. LoadBill uses its own connection and touches no shared state.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;
	using System.Linq;
	using AutoMapper;
	using Galbenia.Dependency;
	using DbConnection;
	using TelriDor.Web.BillPublicService.Auditing;
	using TelriDor.Web.BillPublicService.MultipleAccount;
	using TelriDor.Web.Config;
	using TelriDor.Web.Core.Billings;
	using TelriDor.Web.Core.Billings.Exceptions;
	using TelriDor.Web.CoreModules.Core.Common.Domain;
	using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Validation;
	using TelriDor.Web.FrameWorks;
	using TelriDor.Web.Models;
	using TelriDor.Web.Models.Auditing;

	/// <summary>
	/// Keeps per-call state (the current bill, the open context, the helper and the validator) in
	/// instance properties, so one instance should not serve two Save or Pass calls at the same
	/// time.
	/// </summary>
	public class ExpenseBillDomainService : IExpenseBillDomainService, ITransientDependency
	{
		/// <summary>
		/// Reads the extra account rows attached to a bill when LoadBill builds its output.
		/// </summary>
		private readonly MultipleAccountAsBillService multAccountAsBillService;

		public ExpenseBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
		{
			this.DbContextFacotry = dbContextFacotry;
			this.multAccountAsBillService = _multAccountAsBillService;
		}

		/// <summary>
		/// Set by Save and Pass through their using blocks. It holds the open transaction that
		/// SaveCore, PassCore, BillIndexSave and BillDetailDTSave run their procedures in, so these
		/// private methods only work while one of those calls is active.
		/// </summary>
		protected DbContext DbContext { get; set; }

		/// <summary>
		/// The bill being saved or posted. BillIndexSave replaces its BillNumberID of -1 with the
		/// id the database assigns, and every later step reads that id from here.
		/// </summary>
		protected ExpenseBillEntity expenseBillEntity { get; set; }

		public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

		protected IDbContextFactory DbContextFacotry { get; }

		/// <summary>
		///     基础服务类
		/// </summary>
		protected BaseDomainService BaseUtil { get; set; }

		/// <summary>
		///     验证器
		/// </summary>
		protected IExpenseBillDomainValidator Validator { get; set; }

		/// <summary>
		/// 保存
		/// 如果数据库中保存的数据跟从参数传过来的不一样，就把参数的按照数据库的来。
		/// </summary>
		/// <param name="entity"> </param>
		/// <returns> </returns>
		public BillHandleResult Save(ExpenseBillEntity entity)
		{
			if (entity == null)
			{
				// A null bill is rejected before any connection is opened.
				throw new NullReferenceException("entity");
			}

			this.expenseBillEntity = entity;
			var auditingprovider = IocInstance.Resolve<IBillAuditingProvider>();
			// Opening bills (IsIni) skip the approval lookup and the post-save check, so they keep
			// this NoNeedAudit value when they are written.
			expenseBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
			if (!this.expenseBillEntity.IsIni)
			{
				// The status is read on its own connection, before the save transaction starts.
				using (var conn = this.DbContextFacotry.Create())
				{
					var querybillstatus = new QueryBillStatusDto
											  {
												  BillnumberID = this.expenseBillEntity.BillNumberID,
												  BillType = this.expenseBillEntity.BillType
											  };
					var result = auditingprovider.QueryBillStatus(conn, querybillstatus);
					expenseBillEntity.IfAudit = result;
					// These two statuses are stored on the bill as the enum's zero value rather
					// than as themselves; every other status is stored as returned.
					if (result == IfAuditStatus.NoNeedAudit || result == IfAuditStatus.NoFirstAudit)
					{
						expenseBillEntity.IfAudit = 0;
					}

					// Bills that are under review or have a pending later update cannot be saved.
					// Nothing has been written at this point.
					if (result == IfAuditStatus.Auditing || result == IfAuditStatus.HasLaterUpdate)
					{
						return new BillHandleResult
									   {
										   BillNumberid = expenseBillEntity.BillNumberID,
										   Type = MsgType.NormalError,
										   Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", expenseBillEntity.BillCode)
									   };
					}

					if (result == IfAuditStatus.HasAudit)
					{
						return new BillHandleResult
									   {
										   BillNumberid = expenseBillEntity.BillNumberID,
										   Type = MsgType.NormalError,
										   Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", expenseBillEntity.BillCode)
									   };
					}
				}
			}

			// All index, detail, attachment, account, custom-column and seed writes commit or roll
			// back together. A BillHandleResultException becomes the returned result, and any
			// other exception is rethrown after rollback.
			using (this.DbContext = DbContextFacotry.Create())
			{
				this.DbContext.BeginTransaction();

				try
				{
					this.SaveCore();
					this.DbContext.Commit();
				}
				catch (BillHandleResultException ex)
				{
					this.DbContext.Rollback();
					return ex.HandleResult;
				}
				catch (Exception)
				{
					this.DbContext.Rollback();
					throw;
				}
			}

			//走审核
			if (!this.expenseBillEntity.IsIni)
			{
				// A new AutoMapper configuration is built on each call. It copies the bill and its
				// detail lines into the parameter types that Verify expects.
				var reasonparams = new MapperConfiguration(configExpression =>
				{
					//没有找到字属性字段就尝试去掉Details
					configExpression.CreateMap<ExpenseBillEntity, AuditingReasonParams>();
					configExpression.CreateMap<ExpenseBillDetailEntity, AuditingReasonDetailsParams>();
				}).CreateMapper().Map<AuditingReasonParams>(expenseBillEntity);
				var verifyresult = auditingprovider.Verify(reasonparams);
				if (verifyresult.Result(AuditingResult.AuditingError))
				{
					return new BillHandleResult
								   {
									   BillNumberid = expenseBillEntity.BillNumberID,
									   State = BillHandleState.Erro,
									   Type = MsgType.NormalError,
									   Message = verifyresult.Msg
								   };
				}
				else if (verifyresult.Result(AuditingResult.NoFirstAuditor))
				{
					return new BillHandleResult
								   {
									   BillNumberid = expenseBillEntity.BillNumberID,
									   State = BillHandleState.Success,
									   Type = MsgType.BoolTip,
									   MetaData = verifyresult.Msg,
									   Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
								   };
				}
				else if (verifyresult.Result(AuditingResult.NoNeedAudit) || (verifyresult.Result(AuditingResult.NoExtraOperation)))
				{
					using (var conn = this.DbContextFacotry.Create())
					{
						var updatebillifaudit = new BillAuditUpdateDto
													{
														BillnumberID = expenseBillEntity.BillNumberID,
														BillType = expenseBillEntity.BillType,
														UpdateStatus = IfAuditStatus.NoNeedAudit
													};
						auditingprovider.UpdateBillIfAudit(conn, updatebillifaudit);
					}
				}

			}

			return new BillHandleResult
						   {
							   BillNumberid = expenseBillEntity.BillNumberID,
							   Type = MsgType.Normal,
							   Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode),
						   };
		}


		/// <summary>
		/// 过账
		/// </summary>
		/// <param name="entity"> </param>
		/// <returns> </returns>
		public BillHandleResult Pass(ExpenseBillEntity entity)
		{
			if (entity == null)
			{
				throw new NullReferenceException("entity");
			}

			this.expenseBillEntity = entity;
			// Starts at the enum's zero value and is then set from the status query. Only the
			// HasAudit value changes the flow further down.
			IfAuditStatus auditstatus = 0;
			var auditingprovider = IocInstance.Resolve<IBillAuditingProvider>();
			using (var conn = this.DbContextFacotry.Create())
			{
				var querybillstatus = new QueryBillStatusDto
										  {
											  BillnumberID = this.expenseBillEntity.BillNumberID,
											  BillType = this.expenseBillEntity.BillType
										  };
				auditstatus = auditingprovider.QueryBillStatus(conn, querybillstatus);
				expenseBillEntity.IfAudit = auditstatus;
				if (auditstatus == IfAuditStatus.NoNeedAudit || auditstatus == IfAuditStatus.NoFirstAudit)
				{
					expenseBillEntity.IfAudit = 0;
				}

				// Unlike Save, Pass does not reject bills that are already approved here. An
				// approved bill goes on to posting and only skips the approval check.
				if (auditstatus == IfAuditStatus.Auditing || auditstatus == IfAuditStatus.HasLaterUpdate)
				{
					return new BillHandleResult
								   {
									   BillNumberid = expenseBillEntity.BillNumberID,
									   Type = MsgType.NormalError,
									   Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", expenseBillEntity.BillCode)
								   };
				}
			}

			using (this.DbContext = DbContextFacotry.Create())
			{
				this.DbContext.BeginTransaction();

				try
				{
					// The bill is saved again inside the posting transaction only when one of
					// these settings is on. Otherwise posting works on the bill as it is already
					// stored.
					if (LimitSetting.LIMIT_EXPENSE_BILL || LimitSetting.LIMIT_EXPENSE_MODIFY)
					{
						this.SaveCore();
					}

					// Already approved bills go straight to PassCore. All other bills must pass
					// Verify first, inside the same transaction.
					if (auditstatus != IfAuditStatus.HasAudit)
					{
						//走审核
						var reasonparams = new MapperConfiguration(configExpression =>
						{
							//没有找到字属性字段就尝试去掉Details
							configExpression.CreateMap<ExpenseBillEntity, AuditingReasonParams>();
							configExpression.CreateMap<ExpenseBillDetailEntity, AuditingReasonDetailsParams>();
						}).CreateMapper().Map<AuditingReasonParams>(expenseBillEntity);
						var verifyresult = auditingprovider.Verify(reasonparams);
						if (verifyresult.Result(AuditingResult.AuditingError))
						{
							// Throwing here instead of returning makes the catch below roll back
							// the save made in this transaction.
							throw new BillHandleResultException(new BillHandleResult
																	{
																		BillNumberid = expenseBillEntity.BillNumberID,
																		Message = verifyresult.Msg,
																		Type = MsgType.NormalError
																	});
						}
						else if (verifyresult.Result(AuditingResult.NoFirstAuditor))
						{
							// When there is no first approver, the save made here is committed,
							// but the bill is not posted. The caller gets a save-success result,
							// not a post-success one.
							this.DbContext.Commit();
							return new BillHandleResult
										   {
											   BillNumberid = expenseBillEntity.BillNumberID,
											   State = BillHandleState.Success,
											   Type = MsgType.BoolTip,
											   MetaData = verifyresult.Msg,
											   Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
										   };
						}

						var updatebillifaudit = new BillAuditUpdateDto
													{
														BillnumberID = expenseBillEntity.BillNumberID,
														BillType = expenseBillEntity.BillType,
														UpdateStatus = IfAuditStatus.NoNeedAudit
													};
						// This flag update goes through the open transaction, unlike the one in
						// Save, so it rolls back if posting fails.
						auditingprovider.UpdateBillIfAudit(this.DbContext, updatebillifaudit);
					}

					this.PassCore();
					this.DbContext.Commit();
				}
				catch (BillHandleResultException ex)
				{
					this.DbContext.Rollback();
					return ex.HandleResult;
				}
				catch (Exception)
				{
					this.DbContext.Rollback();
					throw;
				}
			}

			return new BillHandleResult
						   {
							   BillNumberid = expenseBillEntity.BillNumberID,
							   Type = MsgType.Normal,
							   Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
						   };
		}


		/// <summary>
		/// 装载单据
		/// </summary>
		/// <param name="billNumberID"> </param>
		/// <returns> </returns>
		public ExpenseBillOutputEntity LoadBill(long billNumberID)
		{
			// This empty instance is replaced by the row read from the index; it is returned only
			// if the code below fails to reach that assignment.
			var result = new ExpenseBillOutputEntity();
			using (var conn = this.DbContextFacotry.Create())
			{
				var p = new SqlDbParameters();
				p.Add("@BillNumberID", billNumberID);
				p.Add("@BillType", BillType.ExpenseBill);
				// Reads the bill's header row. If no row comes back, a MessageException is thrown
				// and nothing further is loaded.
				var main = conn.Query<ExpenseBillOutputEntity>("[Web_Query_ExpenseBillIndex]", p, commandType: CommandType.StoredProcedure).FirstOrDefault();
				if (main == null)
				{
					throw new MessageException("单据不存在");
				}

				// IfMulAccount is a bool on the header but is passed as 1 or 0 to the account
				// query.
				var qparam = new MultipleAccountQueryParams
								 {
									 AId = main.AID,
									 BillnumberId = main.BillNumberID,
									 BillType = (int)main.BillType,
									 IfMulAccount = main.IfMulAccount ? 1 : 0
								 };
				main.MultAType = this.multAccountAsBillService.GetAtypeDetails(conn, qparam);
				result = main;
				// The same parameter set (bill id and expense bill type) is reused for the detail
				// procedure.
				var List = conn.Query<ExpenseBillDetailOutputEntity>("[Web_Query_ExpenseBillDetail]", p, commandType: CommandType.StoredProcedure).ToList();
				result.Details = List;
				//加载动态列
				this.BaseUtil = new BaseDomainService(conn);
				this.BaseUtil.GetCustomColumns(billNumberID, BillType.ExpenseBill, result);
			}

			// A stored AlertDay of 9999 is returned as null; any other value is returned
			// unchanged.
			result.AlertDay = result.AlertDay == 9999 ? null : result.AlertDay;
			return result;
		}

		/// <summary>
		/// 保存
		/// </summary>
		private void SaveCore()
		{
			//对象初始化
			this.BaseUtil = new BaseDomainService(this.DbContext);
			// The helper and the validator are rebuilt on each call so that they share the current
			// transaction and bill.
			this.Validator = new ExpenseBillDomainValidator(this.DbContext, this.expenseBillEntity);

			//如果是期初单据，需要先删除之前的期初单据产生的影响，包括单据索引、单据明细和附件生成的余额数据
			if (this.expenseBillEntity.IsIni && this.expenseBillEntity.BillNumberID != -1)
			{
				// An opening bill that already exists has the effects of its earlier version
				// removed before validation and rewriting. A new opening bill (id -1) has no
				// earlier version to remove.
				this.BaseUtil.DelIniBillEffect(this.expenseBillEntity.BillNumberID, expenseBillEntity.BillType);
			}

			//处理验证器
			this.Validator.ProcessValidation();

			//单据保存
			this.BillIndexSave();
			// Must run after BillIndexSave, because a new bill has no real BillNumberID until the
			// index insert returns one.
			this.BillDetailDTSave();

			//附件保存
			this.BaseUtil.SaveAnnex(expenseBillEntity.BillType, this.expenseBillEntity.FileIDList, this.expenseBillEntity.BillNumberID);
			this.BaseUtil.SaveMultAtype(this.expenseBillEntity.MultAType, this.expenseBillEntity.BillNumberID, this.expenseBillEntity.BillType);
			//自定义列
			this.BaseUtil.CustomColumnsSave(this.expenseBillEntity.BillNumberID, (int)this.expenseBillEntity.BillType, this.expenseBillEntity.UserDefineIndex, this.expenseBillEntity.UserDefineDetail);

			//序列保存
			if (UserConfigSetting.BillCodeCreateTime == "0")
			{
				this.BaseUtil.SaveSeed(expenseBillEntity.BillNumberID, expenseBillEntity.BillDate, expenseBillEntity.BillType, expenseBillEntity.BillCode);
			}

			//保存期初单据影响
			if (this.expenseBillEntity.IsIni)
			{
				// Runs last, after the index, details and attachments for the new version have
				// been written.
				this.BaseUtil.SaveIniBillEffect(expenseBillEntity.BillNumberID, expenseBillEntity.BillType);
			}
		}

		/// <summary>
		/// 过账
		/// </summary>
		private void PassCore()
		{
			// Posting checks are run through a newly built validator, separate from the save-time
			// validation.
			this.Validator = new ExpenseBillDomainValidator(this.DbContext, this.expenseBillEntity);
			this.Validator.PassProcessValidation();
			this.BaseUtil = new BaseDomainService(DbContext);

			var returnvalue = 0;
			var returnmsg = string.Empty;
			try
			{
				var param = new SqlDbParameters();
				param.Add("@Poster", SessionManager.EID);
				param.Add("@intBillNumberID", expenseBillEntity.BillNumberID);
				param.Add("@intBillType", (int)expenseBillEntity.BillType);
				param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
				param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
				// The posting procedure reports its outcome through the @intReturn and @strMsg
				// output parameters, which are read after it returns.
				this.DbContext.Execute("GP_Post_Expense_Fund", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
				returnvalue = param.Get<int>("@intReturn");
				returnmsg = param.Get<string>("@strMsg");
			}
			catch (Exception ex)
			{
				// A failure while calling the procedure is reported as an SQL error through
				// BillHandleResultException, so the caller's catch rolls back the transaction.
				BillHandleResultException.ThrowError(true, ErrorType.SqlError, ex);
			}

			// A negative return code means posting failed. The first call reports the procedure's
			// own message when it sent one; otherwise the second reports the numeric code, for
			// example "【-3】".
			if (returnvalue < 0)
			{
				BillHandleResultException.ThrowError(!string.IsNullOrEmpty(returnmsg), returnmsg);
				BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnvalue));
			}

			//序列保存
			if (UserConfigSetting.BillCodeCreateTime == "2")
			{
				this.BaseUtil.SaveSeed(expenseBillEntity.BillNumberID, expenseBillEntity.BillDate, expenseBillEntity.BillType, expenseBillEntity.BillCode);
			}
		}

		/// <summary>
		/// 保存主单据
		/// </summary>
		private void BillIndexSave()
		{
			// A BillNumberID of -1 marks a new bill, which gets an index row inserted. Any other
			// id updates the existing row.
			if (this.expenseBillEntity.BillNumberID == -1)
			{
				var newbillnumberidretuenvalue = 0;
				try
				{
					var param = new SqlDbParameters();
					param.Add("BillDate", expenseBillEntity.BillDate);
					param.Add("BillCode", expenseBillEntity.BillCode);
					param.Add("BillType", expenseBillEntity.BillType);
					param.Add("BID", expenseBillEntity.BID);
					// The bill counts as multi-account only with more than one account row. One
					// row gives false, and two give true.
					param.Add("IfMulAccount", expenseBillEntity.MultAType.Count > 1);
					param.Add("AlertDay", expenseBillEntity.AlertDay);
					param.Add("AID", expenseBillEntity.AID);
					param.Add("DealBID", expenseBillEntity.DealBID);
					param.Add("EID", expenseBillEntity.EID);
					param.Add("DID", expenseBillEntity.DID);
					param.Add("SID", expenseBillEntity.SID);
					param.Add("CID", expenseBillEntity.CID);
					param.Add("Rate", expenseBillEntity.Rate);
					param.Add("Maker", expenseBillEntity.Maker);
					param.Add("TotalMoney", expenseBillEntity.TotalMoney);
					param.Add("NTotalMoney", expenseBillEntity.NTotalMoney);
					param.Add("TotalInMoney", expenseBillEntity.TotalInMoney);
					param.Add("NTotalInMoney", expenseBillEntity.NTotalInMoney);
					param.Add("PreferenceMoney", expenseBillEntity.PreferenceMoney);
					param.Add("NPreferenceMoney", expenseBillEntity.NPreferenceMoney);
					param.Add("CompleteTotal", expenseBillEntity.CompleteTotal);
					param.Add("NCompleteTotal", expenseBillEntity.NCompleteTotal);
					param.Add("ChargeOffBID", expenseBillEntity.ChargeOffBID);
					param.Add("ChargeOffType", expenseBillEntity.ChargeOffType);
					param.Add("ChargeOffTotal", expenseBillEntity.ChargeOffTotal);
					param.Add("NChargeOffTotal", expenseBillEntity.NChargeOffTotal);
					param.Add("Period", expenseBillEntity.Period);
					param.Add("Explain", expenseBillEntity.Explain);
					param.Add("Comment", expenseBillEntity.Comment);
					// A new index row is always written as a draft. The update path instead sets
					// this from ModifyAuditBill.
					param.Add("Draft", true);
					param.Add("IfStopMoney", expenseBillEntity.IfStopMoney);
					param.Add("IfAudit", expenseBillEntity.IfAudit);
					param.Add("IfYearBill", expenseBillEntity.IfYearBill);
					param.Add("IsIni", expenseBillEntity.IsIni);
					param.Add("@SettleStyle", expenseBillEntity.SettleStyle);
					param.Add("@SettleState", expenseBillEntity.SettleState);
					param.Add("ImportType", expenseBillEntity.ImportType);
					param.Add("ATID", expenseBillEntity.Atid);
					param.Add("ARAPACID", expenseBillEntity.ARAPACID);
					param.Add("IsCheckAccount", expenseBillEntity.IsCheckAccount);
					param.Add("Reconciliation", expenseBillEntity.Reconciliation);
					param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
					this.DbContext.Execute("Gp_InsertFundIndex", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
					// On success the procedure returns the new bill id. A negative value is an
					// error code.
					newbillnumberidretuenvalue = param.Get<int>("@returnValue");
				}
				catch (SqlException ex)
				{
					this.Logger.Error(ex);
					// SQL Server errors of severity class 16 that carry a message are shown to the
					// user as sent. Any other SQL error gets the generic index-creation message.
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

				if (newbillnumberidretuenvalue < 0)
				{
					BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", newbillnumberidretuenvalue));
				}

				// From here on, details, attachments, accounts and seeds are keyed to the id
				// assigned by the database.
				this.expenseBillEntity.BillNumberID = newbillnumberidretuenvalue;
			}
			else
			{
				var updatebillnumberidretuenvalue = 0;
				var returnErrMsg = string.Empty;
				try
				{
					var param = new SqlDbParameters();
					param.Add("BillNumberId", this.expenseBillEntity.BillNumberID);
					param.Add("BillDate", expenseBillEntity.BillDate);
					param.Add("BillCode", expenseBillEntity.BillCode);
					param.Add("BillType", expenseBillEntity.BillType);
					param.Add("BID", expenseBillEntity.BID);
					param.Add("IfMulAccount", expenseBillEntity.MultAType.Count > 1);
					param.Add("AlertDay", expenseBillEntity.AlertDay);
					param.Add("AID", expenseBillEntity.AID);
					param.Add("DealBID", expenseBillEntity.DealBID);
					param.Add("EID", expenseBillEntity.EID);
					param.Add("DID", expenseBillEntity.DID);
					param.Add("SID", expenseBillEntity.SID);
					param.Add("CID", expenseBillEntity.CID);
					param.Add("Rate", expenseBillEntity.Rate);
					// The update records the current session user as the reviser; the insert path
					// records the bill's Maker instead.
					param.Add("Reviser", SessionManager.EID);
					param.Add("TotalMoney", expenseBillEntity.TotalMoney);
					param.Add("NTotalMoney", expenseBillEntity.NTotalMoney);
					param.Add("TotalInMoney", expenseBillEntity.TotalInMoney);
					param.Add("NTotalInMoney", expenseBillEntity.NTotalInMoney);
					param.Add("PreferenceMoney", expenseBillEntity.PreferenceMoney);
					param.Add("NPreferenceMoney", expenseBillEntity.NPreferenceMoney);
					param.Add("CompleteTotal", expenseBillEntity.CompleteTotal);
					param.Add("NCompleteTotal", expenseBillEntity.NCompleteTotal);
					param.Add("ChargeOffBID", expenseBillEntity.ChargeOffBID);
					param.Add("ChargeOffType", expenseBillEntity.ChargeOffType);
					param.Add("ChargeOffTotal", expenseBillEntity.ChargeOffTotal);
					param.Add("NChargeOffTotal", expenseBillEntity.NChargeOffTotal);
					param.Add("Period", expenseBillEntity.Period);
					param.Add("Explain", expenseBillEntity.Explain);
					param.Add("Comment", expenseBillEntity.Comment);
					// The row stays a draft unless ModifyAuditBill is 1. For example, 1 gives
					// Draft false, and 0 or 2 gives true.
					param.Add("Draft", expenseBillEntity.ModifyAuditBill == 1 ? false : true);
					param.Add("IfStopMoney", expenseBillEntity.IfStopMoney);
					param.Add("IfAudit", expenseBillEntity.IfAudit);
					param.Add("IfYearBill", expenseBillEntity.IfYearBill);
					param.Add("IsIni", expenseBillEntity.IsIni);
					param.Add("@SettleStyle", expenseBillEntity.SettleStyle);
					param.Add("@SettleState", expenseBillEntity.SettleState);
					param.Add("ImportType", expenseBillEntity.ImportType);
					param.Add("ATID", expenseBillEntity.Atid);
					param.Add("ARAPACID", expenseBillEntity.ARAPACID);
					param.Add("IsCheckAccount", expenseBillEntity.IsCheckAccount);
					param.Add("Reconciliation", expenseBillEntity.Reconciliation);
					param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
					param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
					this.DbContext.Execute("Gp_UpdateFundIndex", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
					updatebillnumberidretuenvalue = param.Get<int>("@intReturn");
					returnErrMsg = param.Get<string>("@strMsg");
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

				if (updatebillnumberidretuenvalue < 0)
				{
					// A return of -1 is reported as an invalid or deleted draft. Any other
					// negative code falls through to the generic message with the code attached.
					BillHandleResultException.ThrowError(updatebillnumberidretuenvalue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
					BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", updatebillnumberidretuenvalue));
				}
			}
		}

		/// <summary>
		/// 保存单据明细
		/// </summary>
		private void BillDetailDTSave()
		{
			// The column names must match what GP_InsertMoneyBillDT expects in the @details table.
			// The columns are untyped, so each value is stored as the DataTable's default string
			// type.
			var columnstemp = new[] { "BillNumberID", "BillType", "AID", "Total", "Remarks", "TeamNo", "SID", "NTotal", "DID", "EID", "ShowOrder", "Draft", "IsIni", "RedWord" };
			// Lines are numbered in the order they appear in Details. Three lines get ShowOrder 1,
			// 2 and 3.
			var showOrder = 1;
			var dt = new DataTable();
			foreach (var column in columnstemp)
			{
				dt.Columns.Add(column);
			}

			foreach (ExpenseBillDetailEntity detail in this.expenseBillEntity.Details)
			{
				var dr = dt.NewRow();
				dr["BillNumberID"] = this.expenseBillEntity.BillNumberID;
				dr["BillType"] = (int)this.expenseBillEntity.BillType;
				dr["AID"] = detail.AID;
				dr["Total"] = detail.Total;
				dr["Remarks"] = detail.Remarks;
				dr["TeamNo"] = detail.TeamNo;
				// SID, DID, EID, IsIni, the bill id and the bill type come from the bill header
				// and are copied onto every line; only AID, Total, NTotal, Remarks, TeamNo and
				// RedWord come from each detail.
				dr["SID"] = this.expenseBillEntity.SID;
				dr["NTotal"] = detail.NTotal;
				dr["DID"] = this.expenseBillEntity.DID;
				dr["EID"] = this.expenseBillEntity.EID;
				dr["ShowOrder"] = showOrder++;
				// Every detail line is written as a draft, even when the bill's index row is
				// updated as non-draft.
				dr["Draft"] = true;
				dr["IsIni"] = this.expenseBillEntity.IsIni;
				dr["RedWord"] = detail.RedWord;
				dt.Rows.Add(dr);
			}

			try
			{
				var param = new SqlDbParameters();
				// The whole table goes to the procedure in a single call, so an empty Details list
				// still makes the call with no rows.
				param.Add("@details", dt);
				this.DbContext.Execute("GP_InsertMoneyBillDT", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
			}
			catch (SqlException ex)
			{
				this.Logger.Error(ex);
				// Same error mapping as the index save: severity class 16 errors with a message
				// pass through, and all other errors get the generic detail-creation message.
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
	}
}
