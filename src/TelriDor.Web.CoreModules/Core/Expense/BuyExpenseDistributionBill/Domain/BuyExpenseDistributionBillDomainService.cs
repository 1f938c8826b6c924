/*
 * Saves and posts expense distribution bills and loads them back, doing all database work through
 * stored procedures. Save and Pass each open one context and one transaction. They keep the
 * context and the bill in properties that the private steps read, then run SaveCore: validation,
 * header, both detail tables, custom columns and the optional code seed. Pass also runs PassCore
 * in the same transaction. A BillHandleResultException rolls back and becomes the returned result;
 * any other exception rolls back and propagates. LoadBill opens its own context and reads the
 * header, both detail lists and the custom columns.
 */
using System;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using System.Data;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
	public class BuyExpenseDistributionBillDomainService : IBuyExpenseDistributionBillDomainService, ITransientDependency
	{
        /// <summary>
        /// Defaults to the shared IocInstance.Log. It records database exceptions just before they
        /// are turned into bill errors.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
		/// <summary>
		/// Context of the call in progress. Save and Pass assign it; SaveCore, PassCore and the
		/// save helpers read it and its Transaction, so those helpers work only inside one of those
		/// calls.
		/// </summary>
		protected IDbContext IDbContext { get; set; }
		/// <summary>
		/// Bill being saved or posted, set once the transaction has begun. For a new bill,
		/// BillIndexSave writes the new BillNumberId back into it, and the detail rows and the
		/// returned result then use that id.
		/// </summary>
		protected BuyExpenseDistributionBillEntity BuyExpenseDistributionBillEntity { get; set; }
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Both this and Validator are recreated by the step that uses them, bound to that step's
        /// context; calls on one instance overwrite them.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        protected IBuyExpenseDistributionBillDomainValidator Validator { get; set; }

		public BuyExpenseDistributionBillDomainService(
			IDbContextFactory dbContextFacotry)
		{
			DbContextFacotry = dbContextFacotry;
		}

		/// <summary>
		/// Returns a success result carrying the bill's id; for a new bill this is the id the
		/// insert procedure produced. Bill errors come back as a returned result after rollback,
		/// not as an exception, so callers must check the result's Type.
		/// </summary>
		public BillHandleResult Save(BuyExpenseDistributionBillEntity entity)
		{
			if (entity == null)
			{
				// A null bill is rejected before any context or transaction is opened.
				throw new NullReferenceException("entity");
			}
			// The context is stored in the property as well as in the using variable, so the
			// private steps share it; the using disposes it when the call ends.
			using (var dbContext = IDbContext = DbContextFacotry.Create())
			{
			    IDbContext.BeginTransaction();
				try
				{
					// SaveCore reads the bill only through this property, so it must be set before
					// that call.
					BuyExpenseDistributionBillEntity = entity;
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
				return new BillHandleResult()
				{
					BillNumberid = BuyExpenseDistributionBillEntity.BillNumberId,
					Type = MsgType.WithOk,
					Message = "编号为：" + entity.BillCode + "的单据保存成功！"
				};
			}
		}

		/// <summary>
		/// Same flow as Save, but the save and the posting share one transaction. Posting therefore
		/// sees the just-saved rows, and a posting failure also undoes the save.
		/// </summary>
		public BillHandleResult Pass(BuyExpenseDistributionBillEntity entity)
		{
			if (entity == null)
			{
				throw new NullReferenceException("entity");
			}
            using (var dbContext = IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
					BuyExpenseDistributionBillEntity = entity;
                    SaveCore();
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
                return new BillHandleResult()
                {
					BillNumberid = BuyExpenseDistributionBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };
            }
		}

		/// <summary>
		/// Validation runs before any write. The header is written before the details because a new
		/// bill gets its BillNumberId only in BillIndexSave, and every detail row and the custom
		/// columns use that id.
		/// </summary>
		private void SaveCore()
		{
			BaseUtil = new BaseDomainService(this.IDbContext);
			Validator = new BuyExpenseDistributionBillDomainValidator(IDbContext, this.BuyExpenseDistributionBillEntity);
			Validator.ProcessValidation(true, false);
			BillIndexSave();
			BillDetailDTSave();
			BaseUtil.CustomColumnsSave(this.BuyExpenseDistributionBillEntity.BillNumberId, (int)this.BuyExpenseDistributionBillEntity.BillType, this.BuyExpenseDistributionBillEntity.UserDefineIndex, this.BuyExpenseDistributionBillEntity.UserDefineDetail);
			// With setting "0" the code seed is saved here at save time; PassCore saves it under
			// "2", and any other value saves no seed in this service.
			if (UserConfigSetting.BillCodeCreateTime == "0")
			{
				BaseUtil.SaveSeed(this.BuyExpenseDistributionBillEntity.BillNumberId, this.BuyExpenseDistributionBillEntity.BillDate, this.BuyExpenseDistributionBillEntity.BillType, this.BuyExpenseDistributionBillEntity.BillCode);
			}
		}

		/// <summary>
		/// Runs its own posting validation, then posts the saved bill through GP_Post_ShareFee
		/// inside the current transaction.
		/// </summary>
		private void PassCore()
		{
			Validator = new BuyExpenseDistributionBillDomainValidator(IDbContext, this.BuyExpenseDistributionBillEntity);
			Validator.PassProcessValidation();
			BaseUtil = new BaseDomainService(this.IDbContext);
			int intRes = 0;
			string strmsg = string.Empty;
			try
			{
				var para = new SqlDbParameters();
				// The poster is the session user, not the bill's Poster field.
				para.Add("@Poster", SessionManager.EID);
				para.Add("@intBillNumberID", this.BuyExpenseDistributionBillEntity.BillNumberId);
				para.Add("@intBillType", (int)this.BuyExpenseDistributionBillEntity.BillType);
				para.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
				para.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
				this.IDbContext.Execute("GP_Post_ShareFee", param: para, transaction: this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
				intRes = para.Get<int>("@intReturn");
				strmsg = para.Get<string>("@strMsg");
			}
			catch (Exception ex)
			{
				// Any exception from the procedure call becomes a PassError bill error, so Pass
				// returns it as a result instead of rethrowing.
				BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
			}
			// Zero or a positive return means success. A negative return raises the procedure's
			// message if it gave one; otherwise it raises the generic text with the code, so -3
			// shows 【-3】.
			if (intRes < 0)
			{
				BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strmsg), strmsg);
				BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intRes));
			}
			if (UserConfigSetting.BillCodeCreateTime == "2")
			{
				BaseUtil.SaveSeed(this.BuyExpenseDistributionBillEntity.BillNumberId, this.BuyExpenseDistributionBillEntity.BillDate, this.BuyExpenseDistributionBillEntity.BillType, this.BuyExpenseDistributionBillEntity.BillCode);
			}
		}

		/// <summary>
		/// Uses a fresh context with no transaction and leaves IDbContext untouched, though it
		/// replaces BaseUtil. The bill type is fixed to BUYSHAREFEEBILL_VCHTYPE whatever the stored
		/// bill is.
		/// </summary>
		public BuyExpenseDistributionBillOutputEntity LoadBill(long billNumberID)
		{
			BuyExpenseDistributionBillOutputEntity entity = new BuyExpenseDistributionBillOutputEntity();

			using (var dbContext = DbContextFacotry.Create())
			{
				// 分摊费用索引信息
				var para = new SqlDbParameters();
				// One parameter set serves all three queries, so each procedure receives the same
				// id and the same fixed type.
				para.Add("@BillNumberID", billNumberID);
                para.Add("@BillType", BillType.BUYSHAREFEEBILL_VCHTYPE);
                var LoadIndex = dbContext.Query<BuyExpenseDistributionBillOutputEntity>("[Web_Query_ExpenseDistributionBillIndex]", para, commandType: CommandType.StoredProcedure).FirstOrDefault();
				// A missing header stops the load with a MessageException before the details are
				// queried.
				if (LoadIndex == null)
					throw new MessageException("单据不存在");
				// The query result replaces the empty instance created above, so only the fields
				// the procedure returns are filled.
				entity = LoadIndex;
				// 分摊费用表体信息
				var LoadDetailsin = dbContext.Query<BuyExpenseDistributionBillFeeDetailOutputEntity>("[Web_Query_ShareFeeBillDetail]", para, commandType: CommandType.StoredProcedure).ToList();
				entity.detailsin = LoadDetailsin;
				// 分摊费用源单表体信息
				var LoadDetailsout = dbContext.Query<BuyExpenseDistributionBillBuyOrDerDetailOutputEntity>("[Web_Query_ShareSourceBillDetail]", para, commandType: CommandType.StoredProcedure).ToList();
				entity.detailsout = LoadDetailsout;
				// 自定义项信息
				this.BaseUtil = new BaseDomainService(dbContext);
				// Writes the custom-column values into the entity that is returned.
				this.BaseUtil.GetCustomColumns<BuyExpenseDistributionBillOutputEntity>(billNumberID, BillType.BUYSHAREFEEBILL_VCHTYPE, entity);
			}
			return entity;
		}

		#region 分摊设置
		/// <summary>
		/// A BillNumberId of -1 marks a new bill: Gp_InsertShareFeeIndex creates the header, and
		/// its output value becomes the id. Any other id updates the existing header through
		/// Gp_UpdateShareFeeIndex. Both paths send Draft as true.
		/// </summary>
		private void BillIndexSave()
		{
			if (this.BuyExpenseDistributionBillEntity.BillNumberId == -1)
			{
				int intRes = 0;
				try
				{
                    var para = new SqlDbParameters();
					para.Add("BillDate", this.BuyExpenseDistributionBillEntity.BillDate);
					para.Add("BillCode", this.BuyExpenseDistributionBillEntity.BillCode);
					para.Add("BillType", this.BuyExpenseDistributionBillEntity.BillType);
					para.Add("EID", this.BuyExpenseDistributionBillEntity.EID);
					para.Add("DID", this.BuyExpenseDistributionBillEntity.DID);
					para.Add("SID", this.BuyExpenseDistributionBillEntity.SID);
					para.Add("Maker", this.BuyExpenseDistributionBillEntity.Maker);
					para.Add("Reviser", this.BuyExpenseDistributionBillEntity.Reviser);
					para.Add("Poster", this.BuyExpenseDistributionBillEntity.Poster);
					para.Add("TotalMoney", this.BuyExpenseDistributionBillEntity.TotalMoney);
					para.Add("Period", this.BuyExpenseDistributionBillEntity.Period);
					para.Add("Explain", this.BuyExpenseDistributionBillEntity.Explain);
					para.Add("Comment", this.BuyExpenseDistributionBillEntity.Comment);
					para.Add("RedReason", this.BuyExpenseDistributionBillEntity.RedReason);
					para.Add("Draft", true);
					para.Add("IfAudit", this.BuyExpenseDistributionBillEntity.IfAudit);
					para.Add("RedWord", this.BuyExpenseDistributionBillEntity.RedWord);
					para.Add("ShareMode", this.BuyExpenseDistributionBillEntity.ShareMode);
					para.Add("WriteOff", this.BuyExpenseDistributionBillEntity.WriteOff);
					para.Add("IsRevisedAfterChecked", this.BuyExpenseDistributionBillEntity.IsRevisedAfterChecked);
					para.Add("IsAppended", this.BuyExpenseDistributionBillEntity.IsAppended);
					para.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
					string exec = @"Gp_InsertShareFeeIndex";
					IDbContext.Execute(exec, param: para, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
					intRes = para.Get<int>("@returnValue");
				}
				catch (Exception SQLex)
				{
					// The database error is only logged. The user gets a generic bill error, which
					// makes Save or Pass roll back and return it.
					Logger.Error(SQLex);
					BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
				}

				// Codes -1, -8 and -102 each have their own message. Any other negative code, such
				// as -5, gets the generic text with the code appended.
				if (intRes < 0)
				{
					BillHandleResultException.ThrowError((intRes == -1), "您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！");
					BillHandleResultException.ThrowError((intRes == -8), "期初单据录单日期大于本期开始日期，不能保存！");
					BillHandleResultException.ThrowError((intRes == -102), "您的激活账套总数已超出限制,请与您的系统管理员联系！");
					BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", intRes));
				}

				// Reached only for a non-negative return, which becomes the new bill's id used by
				// the detail saves.
				this.BuyExpenseDistributionBillEntity.BillNumberId = intRes;
			}
			else
			{
				int intRes = 0;
				string strRes = string.Empty;
				try
				{
                    var para = new SqlDbParameters();
					para.Add("BillNumberId", this.BuyExpenseDistributionBillEntity.BillNumberId);
					para.Add("BillDate", this.BuyExpenseDistributionBillEntity.BillDate);
					para.Add("BillCode", this.BuyExpenseDistributionBillEntity.BillCode);
					para.Add("BillType", this.BuyExpenseDistributionBillEntity.BillType);
					para.Add("EID", this.BuyExpenseDistributionBillEntity.EID);
					para.Add("DID", this.BuyExpenseDistributionBillEntity.DID);
					para.Add("SID", this.BuyExpenseDistributionBillEntity.SID);
					// On update the reviser is the session user, not the bill's Reviser. Maker,
					// Poster, RedWord, WriteOff and IsAppended are not sent.
					para.Add("Reviser", SessionManager.EID);
					para.Add("TotalMoney", this.BuyExpenseDistributionBillEntity.TotalMoney);
					para.Add("Period", this.BuyExpenseDistributionBillEntity.Period);
					para.Add("Explain", this.BuyExpenseDistributionBillEntity.Explain);
					para.Add("Comment", this.BuyExpenseDistributionBillEntity.Comment);
					para.Add("RedReason", this.BuyExpenseDistributionBillEntity.RedReason);
					para.Add("Draft", true);
					para.Add("IfAudit", this.BuyExpenseDistributionBillEntity.IfAudit);
					para.Add("ShareMode", this.BuyExpenseDistributionBillEntity.ShareMode);
					para.Add("IsRevisedAfterChecked", this.BuyExpenseDistributionBillEntity.IsRevisedAfterChecked);
					para.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
					para.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
					string exec = @"Gp_UpdateShareFeeIndex";
					IDbContext.Execute(exec, param: para, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
					intRes = para.Get<int>("@intReturn");
					strRes = para.Get<string>("@strMsg");
				}
				catch (Exception SQLex)
				{
					Logger.Error(SQLex);
					BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
				}

				// A negative result fails the save: the procedure's message is shown, or a generic
				// one with the code when it gives none.
				if (intRes < 0)
				{
					BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strRes), strRes);
					BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！【{0}】", intRes));
				}
			}
		}

		/// <summary>
		/// Writes the upper table from detailsin, then the lower table from detailsout, both inside
		/// the caller's transaction.
		/// </summary>
		private void BillDetailDTSave()
		{
			BillDetail_A_DTSave();
			BillDetail_B_DTSave();
		}
        /// <summary>
        /// Builds one DataTable from detailsin and passes it whole to Gp_InsertShareFeeBillDT. A
        /// null detailsin throws outside the try, so it reaches the general catch in Save or Pass
        /// and is rethrown after rollback. An empty list still calls the procedure, with no rows.
        /// </summary>
        private void BillDetail_A_DTSave()
		{
			string[] strColumnName = { "BillNumberID", "BillType", "FromBillNumberID", "FromBillID", "RedWord", "Comment", "ShowOrder" };
			DataTable dtDetails = new DataTable();
			foreach (string columnName in strColumnName)
			{
				// Columns are added by name only, with no DataType given.
				dtDetails.Columns.Add(columnName);
			}
            foreach (var detail in this.BuyExpenseDistributionBillEntity.detailsin){
                DataRow dr = dtDetails.NewRow();
                // Every row takes the header's id and type. The detail's own BillNumberId and ID
                // are sent as the source bill and source row, and __RowIndex becomes ShowOrder.
                dr["BillNumberID"] = this.BuyExpenseDistributionBillEntity.BillNumberId;
                dr["BillType"] = (int)this.BuyExpenseDistributionBillEntity.BillType;
                dr["FromBillNumberID"] = detail.BillNumberId;
                dr["FromBillID"] = detail.ID;
                dr["RedWord"] = detail.RedWord;
                dr["Comment"] = detail.Comment;
                dr["ShowOrder"] = detail.__RowIndex;
                dtDetails.Rows.Add(dr);
            }
			try
			{
                var para = new SqlDbParameters();
                para.Add("@details", dtDetails);
				string execSql = @"Gp_InsertShareFeeBillDT";
				this.IDbContext.Execute(execSql, param: para, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
			}
			catch (Exception content)
			{
				Logger.Error(content);
				BillHandleResultException.ThrowError(true, "创建单据上表体明细失败，请确认后重试！");
			}
		}
		/// <summary>
		/// Same pattern for detailsout, sent to Gp_InsertShareSourceBillDT, with the same behaviour
		/// on null or empty lists.
		/// </summary>
		private void BillDetail_B_DTSave()
		{
			string[] strColumnName = { "BillNumberID", "BillType", "FromBillNumberID", "FromBillID", "FromBillType", "ShareFee", "Remarks", "ShowOrder", "Draft", "RedWord", "IsIni" };
			DataTable dtDetails = new DataTable();
			foreach (string columnName in strColumnName)
			{
				dtDetails.Columns.Add(columnName);
			}
			foreach (var detail in this.BuyExpenseDistributionBillEntity.detailsout)
			{
				DataRow dr = dtDetails.NewRow();
				dr["BillNumberID"] = this.BuyExpenseDistributionBillEntity.BillNumberId;
				dr["BillType"] = (int)this.BuyExpenseDistributionBillEntity.BillType;
				dr["FromBillNumberID"] = detail.BillNumberID;
				dr["FromBillID"] = detail.ID;
				dr["FromBillType"] = detail.FromBillType;
				dr["ShareFee"] = detail.ShareFee;
				dr["Remarks"] = detail.Remarks;
				dr["ShowOrder"] = detail.__RowIndex;
				// Every row is written as a draft, whatever the detail holds, to match the draft
				// header.
				dr["Draft"] = true;
				dr["RedWord"] = detail.RedWord;
				dr["IsIni"] = detail.IsIni;
				dtDetails.Rows.Add(dr);
			}
			try
			{
                var para = new SqlDbParameters();
                para.Add("@details", dtDetails);
				string execSql = @"Gp_InsertShareSourceBillDT";
                this.IDbContext.Execute(execSql, param: para, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
			}
			catch (Exception content)
			{
				Logger.Error(content);
				BillHandleResultException.ThrowError(true, "创建单据下表体明细失败，请确认后重试！");
			}
		}
		#endregion
	}
}
