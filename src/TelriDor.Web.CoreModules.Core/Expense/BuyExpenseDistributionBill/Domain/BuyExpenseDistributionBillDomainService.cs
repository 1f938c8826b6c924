/*
 * Saves and posts freight-sharing bills through stored procedures, and loads them back. Save and
 * Pass each open one database context and transaction, store the incoming entity in properties,
 * and run SaveCore: validation, the index row, both detail tables, custom columns and an optional
 * code-seed update. Pass then runs PassCore in the same transaction, so the save and the post
 * commit or roll back together. A failure meant for the user travels as a
 * BillHandleResultException and comes back as a BillHandleResult after rollback; any other
 * exception is rolled back and rethrown. LoadBill uses its own context without a transaction and
 * assembles the header, fee rows, source-bill rows and custom columns.
 */
using System;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using Exceptions = TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    /// <summary>
    /// Per-call state lives in the properties below (context, entity, helper, validator), so one
    /// instance must not run two operations at the same time.
    /// </summary>
    public class BuyExpenseDistributionBillDomainService : IBuyExpenseDistributionBillDomainService, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// Set by the using statement in Save and Pass and disposed when that block ends. The
        /// private save and post steps read it and its Transaction, so they only work while that
        /// block is running.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being written. BillIndexSave writes a new BillNumberId back into it, and the
        /// detail writers and the success message read that value afterwards.
        /// </summary>
        protected BuyExpenseDistributionBillEntity BuyExpenseDistributionBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt from the current context by SaveCore, PassCore and LoadBill before each use.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        protected IBuyExpenseDistributionBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry">数据库连接工场</param>
        public BuyExpenseDistributionBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 运费分摊单据-保存
        /// </summary>
        /// <param name="entity">操作模型</param>
        /// <returns>响应</returns>
        public BillHandleResult Save(BuyExpenseDistributionBillEntity entity)
        {
            // A null entity is rejected before any context or transaction is opened.
            if (entity == null) { throw new NullReferenceException(nameof(entity)); }

            using (DbContext = this.DbContextFacotry.Create())
            {
                //开启事务
                DbContext.BeginTransaction();

                // Everything in this block runs on one transaction, and every exit other than
                // Commit rolls it back first.
                try
                {
                    this.BuyExpenseDistributionBillEntity = entity;
                    SaveCore();

                    //提交事务
                    DbContext.Commit();
                }
                //全局异常处理
                catch (Exceptions.BillHandleResultException ex)
                {
                    DbContext.Rollback();
                    // User-facing failures return their prepared result instead of propagating, so
                    // callers must check the result Type rather than wait for an exception.
                    return ex.HandleResult;
                }
                //系统异常信息处理
                catch
                {
                    // Any other exception is rolled back and rethrown unchanged, including a
                    // NullReferenceException from a null detail list.
                    DbContext.Rollback();
                    throw;
                }

                // BillNumberid comes from the stored entity. For a new bill it is therefore the id
                // assigned in BillIndexSave, not the -1 that was sent in.
                return new BillHandleResult()
                {
                    BillNumberid = this.BuyExpenseDistributionBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// 运费分摊单据-审核
        /// </summary>
        /// <param name="entity">操作模型</param>
        /// <returns>响应</returns>
        public BillHandleResult Pass(BuyExpenseDistributionBillEntity entity)
        {
            if (entity == null) { throw new NullReferenceException(nameof(entity)); }

            using (DbContext = this.DbContextFacotry.Create())
            {
                //开启事务
                DbContext.BeginTransaction();

                try
                {
                    this.BuyExpenseDistributionBillEntity = entity;

                    // Saving first means posting always runs against the bill exactly as just
                    // written, and a post failure also undoes that save.
                    SaveCore();

                    PassCore();

                    //提交事务
                    DbContext.Commit();
                }
                //全局异常处理
                catch (Exceptions.BillHandleResultException ex)
                {
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                //系统异常信息处理
                catch
                {
                    DbContext.Rollback();
                    throw;
                }

                return new BillHandleResult()
                {
                    BillNumberid = this.BuyExpenseDistributionBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };

            }
        }

        /// <summary>
        /// Writes the bill inside the caller's open transaction. It assumes Save or Pass has
        /// already set DbContext and BuyExpenseDistributionBillEntity.
        /// </summary>
        private void SaveCore()
        {

            BaseUtil = new BaseDomainService(DbContext);

            Validator = new BuyExpenseDistributionBillDomainValidator(DbContext, this.BuyExpenseDistributionBillEntity);

            // Validation runs before anything is written, so a rejected bill leaves nothing to
            // roll back from this method.
            Validator.ProcessValidation();

            // Must come before BillDetailDTSave. For a new bill (BillNumberId -1) this call
            // replaces the id with the one the insert procedure returns, and the detail rows and
            // custom columns are keyed by that id.
            BillIndexSave();

            BillDetailDTSave();

            //保存自定义字段
            BaseUtil.CustomColumnsSave(this.BuyExpenseDistributionBillEntity.BillNumberId, (int)this.BuyExpenseDistributionBillEntity.BillType, this.BuyExpenseDistributionBillEntity.UserDefineIndex, this.BuyExpenseDistributionBillEntity.UserDefineDetail);

            //单据保存的时候编码并用
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                //更新流程种子表
                BaseUtil.SaveSeed(this.BuyExpenseDistributionBillEntity.BillNumberId, this.BuyExpenseDistributionBillEntity.BillDate,
                    this.BuyExpenseDistributionBillEntity.BillType, this.BuyExpenseDistributionBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Posts the bill just saved, in the same transaction. The seed update at the end runs only
        /// when the code-creation setting is "2", the counterpart of the "0" branch in SaveCore, so
        /// for a given setting at most one of the two writes the seed.
        /// </summary>
        private void PassCore()
        {
            Validator = new BuyExpenseDistributionBillDomainValidator(DbContext, this.BuyExpenseDistributionBillEntity);
            Validator.PassProcessValidation();

            BaseUtil = new BaseDomainService(DbContext);

            int ret = 0;
            string resultMessage = string.Empty;

            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", this.BuyExpenseDistributionBillEntity.BillNumberId);
                param.Add("@intBillType", (int)this.BuyExpenseDistributionBillEntity.BillType);

                // The procedure reports success or a negative failure code in @intReturn and a
                // reason in @strMsg.
                param.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);


                // Runs on the open transaction, so the posting changes commit or roll back
                // together with the save.
                this.DbContext.Execute("GP_Post_ShareFee", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);

                ret = param.Get<int>("@intReturn");

                resultMessage = param.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // A database error becomes a system-error BillHandleResultException, which Pass
                // catches after rolling back.
                Exceptions.BillHandleResultException.ThrowError(true, Exceptions.ErrorType.SystemError, ex);
            }

            // Example: a return of -3 with message text reports that text; -3 with an empty
            // message reports the generic text ending in 【-3】.
            if (ret < 0)
            {
                Exceptions.BillHandleResultException.ThrowError(!string.IsNullOrEmpty(resultMessage), resultMessage);//防止过账存储返回ret不正确

                Exceptions.BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", ret));
            }
            //单据过账的时候编码并用
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                //更新流程种子表
                BaseUtil.SaveSeed(this.BuyExpenseDistributionBillEntity.BillNumberId, this.BuyExpenseDistributionBillEntity.BillDate,
                    this.BuyExpenseDistributionBillEntity.BillType, this.BuyExpenseDistributionBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns>单据信息</returns>
        public BuyExpenseDistributionBillOutputEntity LoadBill(long billNumberID)
        {
            // Opens its own context rather than the shared DbContext property and uses no
            // transaction, since it only reads.
            var output = new BuyExpenseDistributionBillOutputEntity();
                using (var dbContext= this.DbContextFacotry.Create())
                {
                    // One parameter set, holding the bill id and a fixed bill type, is reused for
                    // all three queries.
                    var parameter = new TelriDor.DbConnection.SqlDbParameters();
                    parameter.Add("@BillNumberID", billNumberID);
                    parameter.Add("@BillType", BillType.BuyExpenseDistributionBill);


                    // Only the first header row is used; if there is none, the bill does not
                    // exist.
                    output = dbContext.Query<BuyExpenseDistributionBillOutputEntity>("[Web_Query_ExpenseDistributionBillIndex]", parameter, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // Thrown directly, not turned into a BillHandleResult as in Save and Pass.
                if (output == null)
                    throw new MessageException("单据不存在");

                // 运费订单
                var list = dbContext.Query<BuyExpenseDistributionBillFeeDetailOutputEntity>("[Web_Query_ShareFeeBillDetail]", parameter, commandType: CommandType.StoredProcedure).ToList();
                    // Fee rows fill detailsin, the upper body.
                    output.detailsin = list;

                    // 采购单
                    var defaut = dbContext.Query<BuyExpenseDistributionBillBuyOrDerDetailOutputEntity>("[Web_Query_ShareSourceBillDetail]", parameter, commandType: CommandType.StoredProcedure).ToList();
                    // Source-bill goods rows fill detailsout, the lower body.
                    output.detailsout = defaut;


                //获取自定义字段
                BaseUtil = new BaseDomainService(dbContext);
                    // Custom fields are filled onto output in place before it is returned.
                    this.BaseUtil.GetCustomColumns(billNumberID, BillType.BuyExpenseDistributionBill, output);
                }

                return output;
        }

        #region 单据索引保存

        /// <summary>
        /// 单据索引保存
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 marks a new bill, which is inserted and gets its id from the
            // procedure. Any other value updates the existing index row.
            if (this.BuyExpenseDistributionBillEntity.BillNumberId == -1)
            {
                int ret = 0;

                try
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("BillDate", this.BuyExpenseDistributionBillEntity.BillDate);
                    parameter.Add("BillCode", this.BuyExpenseDistributionBillEntity.BillCode);
                    parameter.Add("BillType", this.BuyExpenseDistributionBillEntity.BillType);
                    parameter.Add("EID", this.BuyExpenseDistributionBillEntity.EID);
                    parameter.Add("DID", this.BuyExpenseDistributionBillEntity.DID);
                    parameter.Add("SID", this.BuyExpenseDistributionBillEntity.SID);
                    parameter.Add("Maker", this.BuyExpenseDistributionBillEntity.Maker);
                    parameter.Add("Reviser", this.BuyExpenseDistributionBillEntity.Reviser);
                    parameter.Add("Poster", this.BuyExpenseDistributionBillEntity.Poster);
                    parameter.Add("TotalMoney", this.BuyExpenseDistributionBillEntity.TotalMoney);
                    parameter.Add("Period", this.BuyExpenseDistributionBillEntity.Period);
                    parameter.Add("Explain", this.BuyExpenseDistributionBillEntity.Explain);
                    parameter.Add("Comment", this.BuyExpenseDistributionBillEntity.Comment);
                    parameter.Add("RedReason", this.BuyExpenseDistributionBillEntity.RedReason);
                    // The index row is always written as a draft here; posting is a separate step.
                    parameter.Add("Draft", true);
                    parameter.Add("IfAudit", this.BuyExpenseDistributionBillEntity.IfAudit);
                    parameter.Add("RedWord", this.BuyExpenseDistributionBillEntity.RedWord);
                    parameter.Add("ShareMode", this.BuyExpenseDistributionBillEntity.ShareMode);
                    parameter.Add("WriteOff", this.BuyExpenseDistributionBillEntity.WriteOff);
                    parameter.Add("IsRevisedAfterChecked", this.BuyExpenseDistributionBillEntity.IsRevisedAfterChecked);
                    parameter.Add("IsAppended", this.BuyExpenseDistributionBillEntity.IsAppended);
                    // On success the procedure returns the new bill id here; negative values are
                    // failure codes.
                    parameter.Add("@returnValue", 0, System.Data.DbType.Int32, ParameterDirection.Output);
                    
                    this.DbContext.Execute("Gp_InsertShareFeeIndex", parameter, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);

                    ret = parameter.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    // The original exception is only logged, and the caller sees a generic
                    // message.
                    Exceptions.BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // Codes -1, -8 and -102 get specific messages. Any other negative code, say -5,
                // falls through to the generic message with the code appended.
                if (ret < 0)
                {
                    Exceptions.BillHandleResultException.ThrowError(ret == -1, "您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！");

                    Exceptions.BillHandleResultException.ThrowError(ret == -8, "期初单据录单日期大于本期开始日期，不能保存！");

                    Exceptions.BillHandleResultException.ThrowError(ret == -102, "您的激活账套总数已超出限制,请与您的系统管理员联系！");

                    Exceptions.BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", ret));
                }

                // Example: a return of 1532 replaces the -1 placeholder with 1532, which the
                // detail rows and the success result then use.
                this.BuyExpenseDistributionBillEntity.BillNumberId = ret;

            }
            else
            {
                int ret = 0;
                string resultMessage = string.Empty;

                try
                {
                    var parameter = new SqlDbParameters();
                    // The update sends fewer fields than the insert. Maker, Poster, RedWord,
                    // WriteOff and IsAppended are not passed, and Reviser is the current session
                    // user rather than the entity's value.
                    parameter.Add("BillNumberId", this.BuyExpenseDistributionBillEntity.BillNumberId);
                    parameter.Add("BillDate", this.BuyExpenseDistributionBillEntity.BillDate);
                    parameter.Add("BillCode", this.BuyExpenseDistributionBillEntity.BillCode);
                    parameter.Add("BillType", this.BuyExpenseDistributionBillEntity.BillType);
                    parameter.Add("EID", this.BuyExpenseDistributionBillEntity.EID);
                    parameter.Add("DID", this.BuyExpenseDistributionBillEntity.DID);
                    parameter.Add("SID", this.BuyExpenseDistributionBillEntity.SID);
                    parameter.Add("Reviser", SessionManager.EID);
                    parameter.Add("TotalMoney", this.BuyExpenseDistributionBillEntity.TotalMoney);
                    parameter.Add("Period", this.BuyExpenseDistributionBillEntity.Period);
                    parameter.Add("Explain", this.BuyExpenseDistributionBillEntity.Explain);
                    parameter.Add("Comment", this.BuyExpenseDistributionBillEntity.Comment);
                    parameter.Add("RedReason", this.BuyExpenseDistributionBillEntity.RedReason);
                    parameter.Add("Draft", true);
                    parameter.Add("IfAudit", this.BuyExpenseDistributionBillEntity.IfAudit);
                    parameter.Add("ShareMode", this.BuyExpenseDistributionBillEntity.ShareMode);
                    parameter.Add("IsRevisedAfterChecked", this.BuyExpenseDistributionBillEntity.IsRevisedAfterChecked);
                    parameter.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
                    parameter.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);

                    this.DbContext.Execute("Gp_UpdateShareFeeIndex", parameter, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);

                    ret = parameter.Get<int>("@intReturn");

                    resultMessage = parameter.Get<string>("@strMsg");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    Exceptions.BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative return is always a failure. The procedure's message is preferred,
                // and if it is empty, a generic message with the code is used.
                if (ret < 0)
                {
                    Exceptions.BillHandleResultException.ThrowError(!string.IsNullOrEmpty(resultMessage), resultMessage);

                    Exceptions.BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！【{0}】", ret));
                }
            }
        }

        #endregion
        #region 单据明细保存 

        /// <summary>
        /// 单据明细保存
        /// </summary>
        private void BillDetailDTSave()
        {
            // The upper body is written first, then the lower body. A failure in either aborts the
            // whole save through the caller's transaction.
            this.BillDetail_A_DTSave();
            this.BillDetail_B_DTSave();
        }


        /// <summary>
        /// 单据明细保存-表体上
        /// </summary>
        private void BillDetail_A_DTSave()
        {
            // Columns added by name alone default to the string type, so every value below is
            // stored as text in the table passed to the procedure.
            string[] cols = { "BillNumberID", "BillType", "FromBillNumberID", "FromBillID", "RedWord", "Comment", "ShowOrder" };
            // ShowOrder is renumbered 1, 2, 3 in list order; any ShowOrder on the incoming rows is
            // ignored.
            int showOrder = 1;
            var table = new DataTable();

            foreach (var item in cols)
            {
                table.Columns.Add(item);
            }

            // A null detailsin fails here, outside the try below, so it surfaces as an ordinary
            // exception rather than a bill result. An empty list still sends an empty table.
            foreach (var item in this.BuyExpenseDistributionBillEntity.detailsin)
            {
                DataRow row = table.NewRow();

                row["BillNumberID"] = this.BuyExpenseDistributionBillEntity.BillNumberId;
                row["BillType"] = (int)this.BuyExpenseDistributionBillEntity.BillType;
                // The fee row's own BillNumberId and ID become the source references, not its
                // FromBillNumberID or FromBillID.
                row["FromBillNumberID"] = item.BillNumberId;
                row["FromBillID"] = item.ID;
                row["RedWord"] = item.RedWord;
                row["Comment"] = item.Comment;
                row["ShowOrder"] = showOrder++;

                table.Rows.Add(row);
            }

            try
            {
                SqlDbParameters param = new SqlDbParameters();
                // The whole table goes in one parameter, so all rows are inserted by a single
                // procedure call.
                param.Add("@details", table);

                this.DbContext.Execute("Gp_InsertShareFeeBillDT", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Exceptions.BillHandleResultException.ThrowError(true, "创建单据上表体明细失败，请确认后重试！");
            }
        }


        /// <summary>
        /// 单据明细保存-表体下
        /// </summary>
        private void BillDetail_B_DTSave()
        {
            // Eleven columns, all string-typed for the same reason as in the upper body.
            string[] cols = { "BillNumberID", "BillType", "FromBillNumberID", "FromBillID", "FromBillType", "ShareFee",
                "Remarks", "ShowOrder", "Draft", "RedWord", "IsIni" };
            int showOrder = 1;
            DataTable table = new DataTable();

            foreach (var item in cols)
            {
                table.Columns.Add(item);
            }

            // The same null and empty-list behaviour as the upper body applies to detailsout.
            foreach (var item in this.BuyExpenseDistributionBillEntity.detailsout)
            {
                DataRow row = table.NewRow();

                row["BillNumberID"] = this.BuyExpenseDistributionBillEntity.BillNumberId;
                row["BillType"] = (int)this.BuyExpenseDistributionBillEntity.BillType;
                // As in the upper body, the row's BillNumberID and ID become the source
                // references, while FromBillType is copied as it is.
                row["FromBillNumberID"] = item.BillNumberID;
                row["FromBillID"] = item.ID;
                row["FromBillType"] = item.FromBillType;
                row["ShareFee"] = item.ShareFee;
                row["Remarks"] = item.Remarks;
                row["ShowOrder"] = showOrder++;
                // Draft is forced to true whatever the incoming row holds, matching the draft
                // index row.
                row["Draft"] = true;
                row["RedWord"] = item.RedWord;
                row["IsIni"] = item.IsIni;


                table.Rows.Add(row);
            }

            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@details", table);
                this.DbContext.Execute("Gp_InsertShareSourceBillDT", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Exceptions.BillHandleResultException.ThrowError(true, "创建单据下表体明细失败，请确认后重试！");
            }
        }

        #endregion
    }
}
