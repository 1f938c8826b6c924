/*
 * Saves and posts money-change expense bills, using one database transaction per call. Save and
 * Pass each open a context from the factory and store it and the bill in instance properties. They
 * then run SaveCore, which validates the bill, inserts or updates its header through a stored
 * procedure, sends all detail rows as one table, and saves account entries and custom columns;
 * Pass also runs PassCore to post the bill. The private steps read only those shared properties,
 * so they work only after Save or Pass has set them. A BillHandleResultException rolls back and
 * becomes the returned result; any other exception rolls back and is rethrown.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain
{
    using System;
    using System.Data;
    using DbConnection;
    using Galbenia.Dependency;
    using Core.Common.Domain;
    using Expense.MoneyChangeBill.Validation;
    using Web.Core.Billings;
    using Web.Core.Billings.Exceptions;
    using Web.Config;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web;
    using AutoMapper;
    /// <summary>
    /// MoneyChangeBill domain service
    /// </summary>
    public class MoneyChangeBillDomainService : IMoneyChangeBillDomainService, ITransientDependency
    {
        /// <summary>
        /// IDbContext
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// MoneyChangeBillEntity
        /// </summary>
        protected MoneyChangeBillEntity MoneyChangeBillEntity { get; set; }

        /// <summary>
        /// DbContextFacotry
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Domain Util
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Validator
        /// </summary>
        protected IMoneyChangeBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Logger
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="dbContextFacotry">IDbContextFactory</param>
        public MoneyChangeBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is kept, and each Save or Pass call creates its own context from
            // it, so no connection lives on between calls.
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="entity">MoneyChangeBillEntity</param>
        /// <returns></returns>
        public BillHandleResult Save(MoneyChangeBillEntity entity)
        {
            // A null bill is rejected before any context or transaction is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The context goes into the property rather than a local because SaveCore and the
            // helpers it calls read it from there; the using block disposes it after commit or
            // rollback.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();

                try
                {
                    // The bill must be stored before SaveCore runs, since every step reads it
                    // through this property, and BillIndexSave may write a new BillNumberID back
                    // into it.
                    MoneyChangeBillEntity = entity;

                    SaveCore();

                    // Commit happens only after every step has finished, so a failure in the
                    // header, details, account entries or custom columns leaves nothing written.
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Expected bill errors roll back and are handed to the caller as a result
                    // value instead of an exception.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other error also rolls back but is rethrown; a null Details list, for
                    // example, fails in the detail loop outside its try block and ends up here.
                    IDbContext.Rollback();
                    throw;
                }

                // BillNumberID is read from the stored bill, so for a new bill it holds the ID
                // returned by the insert procedure, not the -1 it came in with.
                return new BillHandleResult()
                {
                    BillNumberid = MoneyChangeBillEntity.BillNumberID,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// Pass
        /// </summary>
        /// <param name="entity">MoneyChangeBillEntity</param>
        /// <returns></returns>
        public BillHandleResult Pass(MoneyChangeBillEntity entity)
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
                    MoneyChangeBillEntity = entity;

                    SaveCore();

                    // Saving runs first so a new bill has its ID before posting, and both share
                    // one transaction, so a failed post also undoes the save.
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

                // Same shape as the Save result, with a posting message and the bill's current ID.
                return new BillHandleResult()
                {
                    BillNumberid = MoneyChangeBillEntity.BillNumberID,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };
            }
        }

        /// <summary>
        /// save core
        /// </summary>
        private void SaveCore()
        {
            //初始化
            this.BaseUtil = new BaseDomainService(IDbContext);

            //校验
            Validator = new MoneyChangeBillDomainValidator(IDbContext, MoneyChangeBillEntity);
            // Validation runs before any write, with the key-data flag set to true and the
            // pre-save flag set to false.
            Validator.ProcessValidation(true, false);

            // The header must be saved first: for a new bill it sets BillNumberID, which the
            // detail rows, account entries, custom columns and code seed all use.
            BillIndexSave();

            BillDetailDTSave();

            //保存账期
            BaseUtil.SaveMultAtype(MoneyChangeBillEntity.MultAType, MoneyChangeBillEntity.BillNumberID, MoneyChangeBillEntity.BillType);

            //保存自定义数据
            BaseUtil.CustomColumnsSave(MoneyChangeBillEntity.BillNumberID, (int)MoneyChangeBillEntity.BillType, MoneyChangeBillEntity.UserDefineIndex, MoneyChangeBillEntity.UserDefineDetail);
            // The code seed is saved here only when the setting is "0"; PassCore saves it when the
            // setting is "2", and neither step saves it for any other value.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(MoneyChangeBillEntity.BillNumberID, MoneyChangeBillEntity.BillDate, MoneyChangeBillEntity.BillType, MoneyChangeBillEntity.BillCode);
            }
        }

        /// <summary>
        /// pass core
        /// </summary>
        private void PassCore()
        {

            //初始化
            this.BaseUtil = new BaseDomainService(IDbContext);

            // These defaults stay in place if the call throws, and the catch then reports a
            // posting error before the code checks below are reached.
            int intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                // The poster is the current session's user, not a field of the bill.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", MoneyChangeBillEntity.BillNumberID);
                param.Add("@intBillType", (int)MoneyChangeBillEntity.BillType);
                param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // The call joins the open transaction, so the posting can still be rolled back
                // together with the save.
                IDbContext.Execute("GP_Post_Expense_Fee", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturn = param.Get<int>("@intReturn");
                strMsg = param.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // A negative code fails the post. The procedure's own message is used when it returns
            // one; otherwise a generic message carries the code, for example 【-3】.
            if (intReturn < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intReturn));
            }
            // With the setting "2", the code seed is saved only after posting has succeeded.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(MoneyChangeBillEntity.BillNumberID, MoneyChangeBillEntity.BillDate, MoneyChangeBillEntity.BillType, MoneyChangeBillEntity.BillCode);
            }
        }

        /// <summary>
        /// BillIndexSave
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberID of -1 marks a new bill and takes the insert path; any other value
            // updates the existing header.
            if (MoneyChangeBillEntity.BillNumberID == -1)
            {
                //add
                int returnValue = 0;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("BillDate", MoneyChangeBillEntity.BillDate);
                    param.Add("BillCode", MoneyChangeBillEntity.BillCode);
                    param.Add("BillType", MoneyChangeBillEntity.BillType);
                    // More than one account entry marks the bill as multi-account: 2 entries give
                    // true, and 1 or 0 give false. A null list throws here, and the failure is
                    // reported as an index creation error.
                    param.Add("IfMulAccount", MoneyChangeBillEntity.MultAType.Count > 1);
                    param.Add("TotalInMoney", MoneyChangeBillEntity.TotalInMoney);
                    param.Add("NTotalInMoney", MoneyChangeBillEntity.NTotalInMoney);
                    param.Add("EID", MoneyChangeBillEntity.EID);
                    param.Add("DID", MoneyChangeBillEntity.DID);
                    param.Add("SID", MoneyChangeBillEntity.SID);
                    param.Add("AID", MoneyChangeBillEntity.AID);
                    param.Add("CID", MoneyChangeBillEntity.CID);
                    param.Add("Rate", MoneyChangeBillEntity.Rate);
                    param.Add("Maker", MoneyChangeBillEntity.Maker);
                    param.Add("TotalMoney", MoneyChangeBillEntity.TotalMoney);
                    param.Add("NTotalMoney", MoneyChangeBillEntity.NTotalMoney);
                    param.Add("Period", MoneyChangeBillEntity.Period);
                    param.Add("Explain", MoneyChangeBillEntity.Explain);
                    param.Add("Comment", MoneyChangeBillEntity.Comment);
                    // New headers are always saved as drafts; posting is a separate step.
                    param.Add("Draft", true);
                    param.Add("IfAudit", MoneyChangeBillEntity.IfAudit);
                    param.Add("ImportType", MoneyChangeBillEntity.ImportType);
                    param.Add("ATID", MoneyChangeBillEntity.ATID);
                    param.Add("ARAPACID", MoneyChangeBillEntity.ARAPACID);
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    IDbContext.Execute("Gp_InsertFeeIndex", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // The output holds either the new bill ID or a negative error code.
                    returnValue = param.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // Known codes map to specific messages. A code of -1 means the trial-version limit
                // of 200 demo bills, -8 means an opening bill dated after the current period
                // start, and -102 means too many activated account sets. Any other negative code
                // gets a generic message that includes the code.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, "您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！");
                    BillHandleResultException.ThrowError(returnValue == -8, "期初单据录单日期大于本期开始日期，不能保存！");
                    BillHandleResultException.ThrowError(returnValue == -102, "您的激活账套总数已超出限制,请与您的系统管理员联系！");
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }

                // For example, a return value of 1205 becomes the bill's ID, and the detail rows,
                // account entries and seed then use that ID.
                MoneyChangeBillEntity.BillNumberID = returnValue;
            }
            else
            {
                int intReturn = 0;
                string strMsg = string.Empty;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("BillNumberId", MoneyChangeBillEntity.BillNumberID);
                    param.Add("BillDate", MoneyChangeBillEntity.BillDate);
                    param.Add("BillCode", MoneyChangeBillEntity.BillCode);
                    param.Add("BillType", MoneyChangeBillEntity.BillType);
                    param.Add("IfMulAccount", MoneyChangeBillEntity.MultAType.Count > 1);
                    param.Add("TotalInMoney", MoneyChangeBillEntity.TotalInMoney);
                    param.Add("NTotalInMoney", MoneyChangeBillEntity.NTotalInMoney);
                    param.Add("EID", MoneyChangeBillEntity.EID);
                    param.Add("DID", MoneyChangeBillEntity.DID);
                    param.Add("SID", MoneyChangeBillEntity.SID);
                    param.Add("AID", MoneyChangeBillEntity.AID);
                    param.Add("CID", MoneyChangeBillEntity.CID);
                    param.Add("Rate", MoneyChangeBillEntity.Rate);
                    // On update the session user is recorded as reviser, while the insert records
                    // the bill's own Maker.
                    param.Add("Reviser", SessionManager.EID);
                    param.Add("TotalMoney", MoneyChangeBillEntity.TotalMoney);
                    param.Add("NTotalMoney", MoneyChangeBillEntity.NTotalMoney);
                    param.Add("Period", MoneyChangeBillEntity.Period);
                    param.Add("Explain", MoneyChangeBillEntity.Explain);
                    param.Add("Comment", MoneyChangeBillEntity.Comment);
                    // The header stays a draft unless ModifyAuditBill is 1, in which case it is
                    // saved as a non-draft.
                    param.Add("Draft", MoneyChangeBillEntity.ModifyAuditBill == 1 ? false : true);
                    param.Add("IfAudit", MoneyChangeBillEntity.IfAudit);
                    param.Add("ImportType", MoneyChangeBillEntity.ImportType);
                    param.Add("ATID", MoneyChangeBillEntity.ATID);
                    param.Add("ARAPACID", MoneyChangeBillEntity.ARAPACID);
                    param.Add("isini", 0);

                    param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    IDbContext.Execute("Gp_UpdateFeeIndex", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    intReturn = param.Get<int>("@intReturn");
                    strMsg = param.Get<string>("@strMsg");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative code fails the save: the procedure's message is shown, or a generic
                // one with the code when it gives none.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                    BillHandleResultException.ThrowError(true, string.Format("修改单据索引失败，请确认后重试！【{0}】", intReturn));
                }
            }
        }

        /// <summary>
        /// BillDetailDTSave
        /// </summary>
        private void BillDetailDTSave()
        {
            // These column names must match what the procedure expects for @details; the columns
            // are added without a type, so every value is stored as a string.
            string[] params1 = { "BillNumberID", "Remarks", "AID", "Total", "SID", "NTotal", "ShowOrder", "Draft", "RedWord", "IsIni", "BillType" };

            DataTable dtBill = new DataTable();

            foreach (string currentField in params1)
            {
                dtBill.Columns.Add(currentField);
            }
            // An empty Details list still sends an empty table, while a null list throws here,
            // outside the try block below.
            foreach (MoneyChangeBillDetailEntity ent in MoneyChangeBillEntity.Details)
            {
                DataRow dr = dtBill.NewRow();
                // The bill ID and type come from the header rather than the detail, so every row
                // carries the ID just set by BillIndexSave.
                dr["BillNumberID"] = MoneyChangeBillEntity.BillNumberID;
                dr["Remarks"] = ent.Remarks;
                dr["AID"] = ent.AID;
                dr["Total"] = ent.Total;
                dr["SID"] = ent.SID;
                dr["NTotal"] = ent.NTotal;
                // ShowOrder is taken from the row index, not from the detail's own ShowOrder
                // property.
                dr["ShowOrder"] = ent.__RowIndex;
                dr["Draft"] = ent.Draft;
                dr["RedWord"] = ent.RedWord;
                dr["IsIni"] = ent.IsIni;
                dr["BillType"] = (int)MoneyChangeBillEntity.BillType;

                dtBill.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters param = new SqlDbParameters();
                // All rows go to the database in a single procedure call inside the open
                // transaction.
                param.Add("@details", dtBill);
                IDbContext.Execute("Gp_InsertMoveMoneyBillDT", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
