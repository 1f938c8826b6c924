/*
 * Saves, posts and loads fee-sharing bills through stored procedures. Save and Pass each open one
 * context and transaction and store both the entity and the context in instance properties. Both
 * then run SaveCore, which validates, writes the header, writes both detail tables, saves custom
 * columns and may save the code seed; Pass then runs PassCore inside the same transaction. A
 * BillHandleResultException is rolled back and returned as its result object, while any other
 * exception is rolled back and rethrown. LoadBill reads the header, both detail lists and custom
 * columns on its own context, without a transaction.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor;

namespace TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain
{
    /// <summary>
    /// 业务摊分单 领域服务
    /// </summary>
    public class SaleExpenseDistributionBillDomainService : ISaleExpenseDistributionBillDomainService, ITransientDependency
    {
        public SaleExpenseDistributionBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }
        #region MyRegion
        /// <summary>
        /// Save and Pass set this in their using statement, and every helper that touches the
        /// database reads it, so those helpers work only while one of those calls has it open. It
        /// is disposed when that call ends.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill being saved. BillIndexSave writes a new BillNumberId back into it, and the
        /// detail saves, custom columns and result message then read that id.
        /// </summary>
        protected SaleExpenseDistributionBillEntity SaleExpenseDistributionBillEntity { get; set; }
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Replaced by a new instance in each SaveCore, PassCore and LoadBill call, bound to that
        /// call's context.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        protected ISaleExpenseDistributionBillDomainValidator Validator { get; set; }
        public ILogger Logger { get; set; } = IocInstance.Log;

        #endregion

        public BillHandleResult Save(SaleExpenseDistributionBillEntity entity)
        {
            // A null entity fails before any context or transaction is opened.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            // The context goes into the property rather than a local so SaveCore and its helpers
            // share this context and transaction.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    this.SaleExpenseDistributionBillEntity = entity;
                    SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Rolling back undoes the header and any detail rows already written. The
                    // handle result carried by the exception is returned, not thrown.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other exception is rolled back and rethrown unchanged, including a
                    // NullReferenceException from a null detail list.
                    IDbContext.Rollback();
                    throw;
                }
                // For an entity that came in with BillNumberId -1, this is the id assigned during
                // this save.
                return new BillHandleResult
                {
                    BillNumberid = this.SaleExpenseDistributionBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }

        public BillHandleResult Pass(SaleExpenseDistributionBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    this.SaleExpenseDistributionBillEntity = entity;
                    // Saving and posting share one transaction, so a posting failure also discards
                    // the save that preceded it.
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
                return new BillHandleResult
                {
                    BillNumberid = this.SaleExpenseDistributionBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };
            }
        }

        /// <summary>
        /// 加载业务摊分单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public SaleExpenseDistributionBillOutputEntity LoadBill(long billNumberID)
        {
            SaleExpenseDistributionBillOutputEntity masterEntity = new SaleExpenseDistributionBillOutputEntity();
            // Uses a local context with no transaction, independent of the IDbContext property.
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                var dbParameters = new SqlDbParameters();
                // The same two parameters feed all three procedures below.
                dbParameters.Add("@BillNumberID", billNumberID);
                dbParameters.Add("@BillType", BillType.SALESHAREFEEBILL_VCHTYPE);
                var _index = dbContext.Query<SaleExpenseDistributionBillOutputEntity>("[Web_Query_ExpenseDistributionBillIndex]", dbParameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                // A missing header raises MessageException, and the detail queries never run.
                if (_index == null) throw new MessageException("单据不存在");
                masterEntity = _index;
                var detailsData = dbContext.Query<SaleExpenseDistributionBillFeeDetailOutputEntity>("[Web_Query_ShareFeeBillDetail]", dbParameters, null, true, null, CommandType.StoredProcedure).ToList();
                masterEntity.detailsin = detailsData;

                var details_ADTdata = dbContext.Query<SaleExpenseDistributionBillBuyOrDerDetailOutputEntity>("[Web_Query_ShareSourceBillDetail]", dbParameters, null, true, null, CommandType.StoredProcedure).ToList();
                masterEntity.detailsout = details_ADTdata;

                BaseUtil = new BaseDomainService(dbContext);
                // Hands masterEntity to the shared helper, together with the bill id and type, for
                // this bill's custom columns.
                BaseUtil.GetCustomColumns(billNumberID, BillType.SALESHAREFEEBILL_VCHTYPE, masterEntity);
            }
            return masterEntity;
        }

        private void SaveCore()
        {
            BaseUtil = new BaseDomainService(IDbContext);
            // The validator is bound to the current transaction's context and to the entity set by
            // Save or Pass.
            Validator = new SaleExpenseDistributionBillDomainValidator(IDbContext, this.SaleExpenseDistributionBillEntity);
            Validator.ProcessValidation(true, false);

            // The header must be written first: for a new bill it assigns BillNumberId, which both
            // detail tables and the custom columns use.
            BillIndexSave();
            BillDetailDTSave();

            BaseUtil.CustomColumnsSave(this.SaleExpenseDistributionBillEntity.BillNumberId, (int)this.SaleExpenseDistributionBillEntity.BillType, this.SaleExpenseDistributionBillEntity.UserDefineIndex, this.SaleExpenseDistributionBillEntity.UserDefineDetail);
            // The seed is stored here only when BillCodeCreateTime is "0". PassCore stores it when
            // the setting is "2", and any other value stores no seed in this class.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(this.SaleExpenseDistributionBillEntity.BillNumberId, this.SaleExpenseDistributionBillEntity.BillDate,
                    this.SaleExpenseDistributionBillEntity.BillType, this.SaleExpenseDistributionBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 摊分单过账
        /// </summary>
        private void PassCore()
        {
            BaseUtil = new BaseDomainService(IDbContext);
            var intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                var ps = new SqlDbParameters();
                // The poster is the session's EID, not the entity's Poster field.
                ps.Add("@Poster", SessionManager.EID);
                ps.Add("@intBillNumberID", this.SaleExpenseDistributionBillEntity.BillNumberId);
                ps.Add("@intBillType", (int)this.SaleExpenseDistributionBillEntity.BillType);
                ps.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                ps.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // This runs on the Save or Pass transaction, so the procedure works on the
                // uncommitted rows that SaveCore wrote.
                IDbContext.Execute("GP_Post_ShareFee", ps, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                intReturn = ps.Get<int>("@intReturn");
                strMsg = ps.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // A database exception from the call is passed on as a PassError bill failure,
                // with the original exception attached.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // A negative code fails the post. The procedure's own message is used when present;
            // otherwise a generic text carries the code, so -3 with no message ends in 【-3】.
            if (intReturn < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{intReturn}】");
            }
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(this.SaleExpenseDistributionBillEntity.BillNumberId, this.SaleExpenseDistributionBillEntity.BillDate, this.SaleExpenseDistributionBillEntity.BillType, this.SaleExpenseDistributionBillEntity.BillCode);
            }
        }

        private void BillIndexSave()//创建单据索引
        {
            // -1 marks a bill with no header yet, which is inserted. Any other id updates the
            // existing header.
            if (this.SaleExpenseDistributionBillEntity.BillNumberId == -1)
            {
                var billNumberId = 0;
                try
                {
                    var ps = new SqlDbParameters();
                    ps.Add("BillDate", this.SaleExpenseDistributionBillEntity.BillDate);
                    ps.Add("BillCode", this.SaleExpenseDistributionBillEntity.BillCode);
                    ps.Add("BillType", this.SaleExpenseDistributionBillEntity.BillType);
                    ps.Add("EID", this.SaleExpenseDistributionBillEntity.EID);
                    ps.Add("DID", this.SaleExpenseDistributionBillEntity.DID);
                    ps.Add("SID", this.SaleExpenseDistributionBillEntity.SID);
                    ps.Add("Maker", this.SaleExpenseDistributionBillEntity.Maker);
                    ps.Add("Reviser", this.SaleExpenseDistributionBillEntity.Reviser);
                    ps.Add("Poster", this.SaleExpenseDistributionBillEntity.Poster);
                    ps.Add("TotalMoney", this.SaleExpenseDistributionBillEntity.TotalMoney);
                    ps.Add("Period", this.SaleExpenseDistributionBillEntity.Period);
                    ps.Add("Explain", this.SaleExpenseDistributionBillEntity.Explain);
                    ps.Add("Comment", this.SaleExpenseDistributionBillEntity.Comment);
                    ps.Add("RedReason", this.SaleExpenseDistributionBillEntity.RedReason);
                    // The header is always written as a draft; the entity's Draft value is not
                    // sent.
                    ps.Add("Draft", true);
                    ps.Add("IfAudit", this.SaleExpenseDistributionBillEntity.IfAudit);
                    ps.Add("RedWord", this.SaleExpenseDistributionBillEntity.RedWord);
                    ps.Add("ShareMode", this.SaleExpenseDistributionBillEntity.ShareMode);
                    ps.Add("WriteOff", this.SaleExpenseDistributionBillEntity.WriteOff);
                    ps.Add("IsRevisedAfterChecked", this.SaleExpenseDistributionBillEntity.IsRevisedAfterChecked);
                    ps.Add("IsAppended", this.SaleExpenseDistributionBillEntity.IsAppended);
                    ps.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    IDbContext.Execute("Gp_InsertShareFeeIndex", ps, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    // A non-negative output becomes the bill id, and negative values are error
                    // codes.
                    billNumberId = ps.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // -1, -8 and -102 each get their own message. Any other negative, such as -5,
                // reaches the generic message, which shows -5.
                if (billNumberId < 0)
                {
                    BillHandleResultException.ThrowError(billNumberId == -1, "您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！");
                    BillHandleResultException.ThrowError(billNumberId == -8, "期初单据录单日期大于本期开始日期，不能保存！");
                    BillHandleResultException.ThrowError(billNumberId == -102, "您的激活账套总数已超出限制,请与您的系统管理员联系！");
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {billNumberId}");
                }
                // The int result widens into the long BillNumberId, and every later step reads it
                // from there.
                this.SaleExpenseDistributionBillEntity.BillNumberId = billNumberId;
            }
            else
            {
                // The update sends fewer fields than the insert: Maker, Poster, RedWord, WriteOff
                // and IsAppended are not passed.
                var intReturn = 0;
                string strMsg = string.Empty;
                try
                {
                    var ps = new SqlDbParameters();
                    ps.Add("BillNumberId", this.SaleExpenseDistributionBillEntity.BillNumberId);
                    ps.Add("BillDate", this.SaleExpenseDistributionBillEntity.BillDate);
                    ps.Add("BillCode", this.SaleExpenseDistributionBillEntity.BillCode);
                    ps.Add("BillType", this.SaleExpenseDistributionBillEntity.BillType);
                    ps.Add("EID", this.SaleExpenseDistributionBillEntity.EID);
                    ps.Add("DID", this.SaleExpenseDistributionBillEntity.DID);
                    ps.Add("SID", this.SaleExpenseDistributionBillEntity.SID);
                    // On update the reviser comes from the session; on insert it comes from the
                    // entity.
                    ps.Add("Reviser", SessionManager.EID);
                    ps.Add("TotalMoney", this.SaleExpenseDistributionBillEntity.TotalMoney);
                    ps.Add("Period", this.SaleExpenseDistributionBillEntity.Period);
                    ps.Add("Explain", this.SaleExpenseDistributionBillEntity.Explain);
                    ps.Add("Comment", this.SaleExpenseDistributionBillEntity.Comment);
                    ps.Add("RedReason", this.SaleExpenseDistributionBillEntity.RedReason);
                    ps.Add("Draft", true);
                    ps.Add("IfAudit", this.SaleExpenseDistributionBillEntity.IfAudit);
                    ps.Add("ShareMode", this.SaleExpenseDistributionBillEntity.ShareMode);
                    ps.Add("IsRevisedAfterChecked", this.SaleExpenseDistributionBillEntity.IsRevisedAfterChecked);
                    ps.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    ps.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateShareFeeIndex", ps, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    intReturn = ps.Get<int>("@intReturn");
                    strMsg = ps.Get<string>("@strMsg");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative code fails the save, with a generic message when @strMsg is empty.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                    BillHandleResultException.ThrowError(true, $"修改单据索引失败，请确认后重试！【{intReturn}】");
                }
            }
        }
        private void BillDetailDTSave()
        {
            // The upper fee table is written first, then the lower source table. Both are stamped
            // with the header's BillNumberId, so they must run after BillIndexSave.
            BillDetail_A_DTSave();
            BillDetail_B_DTSave();
        }
        private void BillDetail_A_DTSave()
        {
            // DataColumnCollection.Add(string) creates string-typed columns, so every value below
            // is stored in its string form. These names define the table passed as @details.
            string[] columnNames = { "BillNumberID", "BillType", "FromBillNumberID", "FromBillID", "RedWord", "Comment", "ShowOrder" };
            var dt = new DataTable();
            foreach (string columnName in columnNames)
            { dt.Columns.Add(columnName); }
            // This loop runs outside the try, so a null detailsin throws a NullReferenceException
            // straight to Save or Pass instead of the logged failure below. An empty list sends an
            // empty table.
            foreach (var item in SaleExpenseDistributionBillEntity.detailsin)
            {
                var dr = dt.NewRow();
                dr["BillNumberID"] = this.SaleExpenseDistributionBillEntity.BillNumberId;
                dr["BillType"] = (int)this.SaleExpenseDistributionBillEntity.BillType;
                // The row's own BillNumberId and ID fill the From columns, while the header id
                // fills BillNumberID.
                dr["FromBillNumberID"] = item.BillNumberId;
                dr["FromBillID"] = item.ID;
                dr["RedWord"] = item.RedWord;
                dr["Comment"] = item.Comment;
                // Display order comes from the row index, not from the item's ShowOrder.
                dr["ShowOrder"] = item.__RowIndex;
                dt.Rows.Add(dr);
            }
            try
            {
                var ps = new SqlDbParameters();
                ps.Add("@details", dt);
                // All rows go in one call. Any failure is logged and turned into a bill failure
                // naming the upper detail table.
                IDbContext.Execute("Gp_InsertShareFeeBillDT", ps, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据上表体明细失败，请确认后重试！");
            }
        }
        private void BillDetail_B_DTSave()
        {

            // Same scheme as the upper table: string columns whose names shape the @details table
            // for the source-detail procedure.
            string[] columnNames = { "BillNumberID", "BillType", "FromBillNumberID", "FromBillID", "FromBillType", "ShareFee", "Remarks", "ShowOrder", "Draft", "RedWord", "IsIni" };
            var dt = new DataTable();
            foreach (string columnName in columnNames)
            { dt.Columns.Add(columnName); }
            // As with detailsin, a null detailsout throws before the try, and an empty list sends
            // an empty table.
            foreach (var item in SaleExpenseDistributionBillEntity.detailsout)
            {
                var dr = dt.NewRow();
                dr["BillNumberID"] = this.SaleExpenseDistributionBillEntity.BillNumberId;
                dr["BillType"] = (int)this.SaleExpenseDistributionBillEntity.BillType;
                // The source row's BillNumberID and ID become the From columns, and FromBillType
                // is copied as given.
                dr["FromBillNumberID"] = item.BillNumberID;
                dr["FromBillID"] = item.ID;
                dr["FromBillType"] = item.FromBillType;
                dr["ShareFee"] = item.ShareFee;
                dr["Remarks"] = item.Remarks;
                dr["ShowOrder"] = item.__RowIndex;
                // Draft is forced to true for every row, whatever the item's Draft holds.
                dr["Draft"] = true;
                dr["RedWord"] = item.RedWord;
                dr["IsIni"] = item.IsIni;
                dt.Rows.Add(dr);
            }
            try
            {
                var ps = new SqlDbParameters();
                ps.Add("@details", dt);
                IDbContext.Execute("Gp_InsertShareSourceBillDT", ps, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Any failure from the procedure is logged and turned into a bill failure naming
                // the lower detail table, which rolls back the header and upper rows as well.
                BillHandleResultException.ThrowError(true, "创建单据下表体明细失败，请确认后重试！");
            }

        }
    }
}
