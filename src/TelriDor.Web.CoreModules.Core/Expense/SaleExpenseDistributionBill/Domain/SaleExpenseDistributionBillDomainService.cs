/*
 * Saves, posts and reloads expense-distribution bills through stored procedures, and defines the
 * input and output entity classes they use. Save and Pass each open a context from the factory and
 * store it in DbContext, store the entity in SaleExpenseDistributionBillEntity, and run all work
 * inside one transaction. SaveCore, PassCore and the detail writers read that shared state, so
 * they only work when called from inside those two methods. A BillHandleResultException rolls back
 * and becomes the returned result, while any other exception rolls back and is rethrown.
 */
#region
using System;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Validation;
using TelriDor.Web.Models;

#endregion

namespace TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain
{
   public class SaleExpenseDistributionBillDomainService : ISaleExpenseDistributionBillDomainService, ITransientDependency
   {

        /// <summary>
        /// Set only by Save and Pass for the length of their using block. The private helpers run
        /// every command on this context and its Transaction.
        /// </summary>
        protected DbContext DbContext { get; set; }

        protected SaleExpenseDistributionBillEntity SaleExpenseDistributionBillEntity { get; set; }

        /// <summary>
        /// Each public call creates its own context from this factory.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt over the current context each time SaveCore, PassCore or LoadBill needs it.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        protected ISaleExpenseDistributionBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to the container's shared log and can be replaced. The save helpers log a
        /// caught exception before turning it into a bill error.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;


        public SaleExpenseDistributionBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Validates and writes the header, both detail tables and custom columns in one
        /// transaction. It returns either a success result or the BillHandleResult carried by a
        /// BillHandleResultException.
        /// </summary>
        public BillHandleResult Save(SaleExpenseDistributionBillEntity entity)
        {
            if (entity == null)
            {
                // Thrown before any context is opened, so no transaction is started for a null
                // entity.
                throw new NullReferenceException("entity");
            }
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    // The entity must be stored before SaveCore runs, because every helper reads
                    // it from this property.
                    this.SaleExpenseDistributionBillEntity = entity;
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException sp)
                {
                    DbContext.Rollback();
                    return sp.HandleResult;
                }
                catch
                {
                    // Any other exception, such as one thrown while building the detail tables,
                    // undoes all writes and is rethrown unchanged.
                    DbContext.Rollback();
                    throw;
                }
                // The id is read from the entity after SaveCore, so a new bill reports the id that
                // BillIndexSave assigned rather than -1.
                return new BillHandleResult()
                {
                    BillNumberid = this.SaleExpenseDistributionBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// Same flow as Save, but the posting procedure runs after SaveCore in the same
        /// transaction. A posting failure therefore also undoes the save.
        /// </summary>
        public BillHandleResult Pass(SaleExpenseDistributionBillEntity entity)
        {

            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    this.SaleExpenseDistributionBillEntity = entity;
                    SaveCore();
                    PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException sp)
                {
                    DbContext.Rollback();
                    return sp.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
                return new BillHandleResult()
                {
                    BillNumberid = this.SaleExpenseDistributionBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };
            }
        }

        /// <summary>
        /// Loads one bill for display using a separate context and no transaction. The same
        /// parameter set, holding the id and a fixed bill type, feeds the header query and both
        /// detail queries.
        /// </summary>
        public SaleExpenseDistributionBillOutputEntity LoadBill(long billNumberID)
        {
            SaleExpenseDistributionBillOutputEntity entity = new SaleExpenseDistributionBillOutputEntity();
            using (var dbContext = DbContextFacotry.Create())
            {
                SqlDbParameters parametrs = new SqlDbParameters();
                parametrs.Add("@BillNumberID", billNumberID);
                // The type is always ExpenseDistributionBill here. It is not read from the stored
                // bill.
                parametrs.Add("@BillType", BillType.ExpenseDistributionBill);
                var q = dbContext.Query<SaleExpenseDistributionBillOutputEntity>("[Web_Query_ExpenseDistributionBillIndex]", parametrs, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                // Only the first header row is used. When there is none, a MessageException leaves
                // this method before either detail list is queried.
                if (q == null)
                {
                    throw new MessageException("单据不存在");
                }
                else
                {
                    entity = q;
                }
                //费用分摊发票商品明细:
                List<SaleExpenseDistributionBillFeeDetailOutputEntity> testf = dbContext.Query<SaleExpenseDistributionBillFeeDetailOutputEntity>("[Web_Query_ShareFeeBillDetail]", parametrs, null, true, null, CommandType.StoredProcedure).ToList();
                entity.detailsin = testf;

                //费用分摊待摊来源单据明细:
                List<SaleExpenseDistributionBillBuyOrDerDetailOutputEntity> testb = dbContext.Query<SaleExpenseDistributionBillBuyOrDerDetailOutputEntity>("[Web_Query_ShareSourceBillDetail]", parametrs, null, true, null, CommandType.StoredProcedure).ToList();
                entity.detailsout = testb;
                this.BaseUtil = new BaseDomainService(dbContext);
                // Custom column values are written into the returned entity over the local
                // context.
                BaseUtil.GetCustomColumns(billNumberID, BillType.ExpenseDistributionBill, entity);
            }
           
            return entity;
        }

        /// <summary>
        /// Order matters: validation runs before any write, and the header is saved before the
        /// details so that the detail rows carry the final BillNumberId. The code seed is saved
        /// only when BillCodeCreateTime is "0"; PassCore saves it for "2".
        /// </summary>
        private void SaveCore()
        {
            BaseUtil = new BaseDomainService(DbContext);
            Validator = new SaleExpenseDistributionBillDomainValidator(DbContext, this.SaleExpenseDistributionBillEntity);
            Validator.ProcessValidation();
            BillIndexSave();
            BillDetailDTSave();
            // Custom columns are saved after BillIndexSave, so a new bill passes its newly
            // assigned id here.
            BaseUtil.CustomColumnsSave(this.SaleExpenseDistributionBillEntity.BillNumberId, (int)this.SaleExpenseDistributionBillEntity.BillType, this.SaleExpenseDistributionBillEntity.UserDefineIndex, this.SaleExpenseDistributionBillEntity.UserDefineDetail);
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(this.SaleExpenseDistributionBillEntity.BillNumberId, this.SaleExpenseDistributionBillEntity.BillDate, this.SaleExpenseDistributionBillEntity.BillType, this.SaleExpenseDistributionBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Calls the posting procedure inside the current transaction and turns a negative return
        /// code into a bill error.
        /// </summary>
        private void PassCore()
        {
            BaseUtil = new BaseDomainService(DbContext);

            int intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                //过账
                SqlDbParameters parms = new SqlDbParameters();
                // The poster comes from the current session, not from the entity's Poster field.
                parms.Add("@Poster", SessionManager.EID);
                parms.Add("@intBillNumberID", this.SaleExpenseDistributionBillEntity.BillNumberId);
                parms.Add("@intBillType", (int)this.SaleExpenseDistributionBillEntity.BillType);
                parms.Add("@intReturn", 0, direction: ParameterDirection.Output); parms.Add("@strMsg", string.Empty, direction: ParameterDirection.Output);
                DbContext.Execute("GP_Post_ShareFee", parms, DbContext.Transaction, null, CommandType.StoredProcedure);
                intReturn = parms.Get<int>("@intReturn");
                strMsg = parms.Get<string>("@strMsg");
            }
            catch (Exception e)
            {
                // Database failures are reported with the DbExecption error type. intReturn then
                // stays 0, so the negative-code checks below do not apply.
                BillHandleResultException.ThrowError(true, ErrorType.DbExecption, e);
            }
        

            // The procedure's message is used when it is not empty. Otherwise the generic text
            // carries the code: -3 with an empty message gives a text ending in 【-3】.
            if (intReturn < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true,
                    $"单据过账失败，请确认后重试！【{intReturn}】");
            }
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(this.SaleExpenseDistributionBillEntity.BillNumberId, this.SaleExpenseDistributionBillEntity.BillDate, this.SaleExpenseDistributionBillEntity.BillType, this.SaleExpenseDistributionBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Writes the bill header. A BillNumberId of -1 marks a new bill that is inserted; any
        /// other value updates the existing header.
        /// </summary>
        private void BillIndexSave()
        {
            //单据索引表的处理
            //判断是新增还是修改
            if (this.SaleExpenseDistributionBillEntity.BillNumberId == -1)
            {
                //创建单据头
                int intReturn = 0;
                try
                {
                    SqlDbParameters parms = new SqlDbParameters();
                    parms.Add("BillDate", this.SaleExpenseDistributionBillEntity.BillDate);
                    parms.Add("BillCode", this.SaleExpenseDistributionBillEntity.BillCode);
                    parms.Add("BillType", this.SaleExpenseDistributionBillEntity.BillType);
                    parms.Add("EID", this.SaleExpenseDistributionBillEntity.EID);
                    parms.Add("DID", this.SaleExpenseDistributionBillEntity.DID);
                    parms.Add("SID", this.SaleExpenseDistributionBillEntity.SID);
                    parms.Add("Maker", this.SaleExpenseDistributionBillEntity.Maker);
                    parms.Add("Reviser", this.SaleExpenseDistributionBillEntity.Reviser);
                    parms.Add("Poster", this.SaleExpenseDistributionBillEntity.Poster);
                    parms.Add("TotalMoney", this.SaleExpenseDistributionBillEntity.TotalMoney);
                    parms.Add("Period", this.SaleExpenseDistributionBillEntity.Period);
                    parms.Add("Explain", this.SaleExpenseDistributionBillEntity.Explain);
                    parms.Add("Comment", this.SaleExpenseDistributionBillEntity.Comment);
                    parms.Add("RedReason", this.SaleExpenseDistributionBillEntity.RedReason);
                    // New headers are always written as drafts, whatever the entity's Draft value
                    // is.
                    parms.Add("Draft", true);
                    parms.Add("IfAudit", this.SaleExpenseDistributionBillEntity.IfAudit);
                    parms.Add("RedWord", this.SaleExpenseDistributionBillEntity.RedWord);
                    parms.Add("ShareMode", this.SaleExpenseDistributionBillEntity.ShareMode);
                    parms.Add("WriteOff", this.SaleExpenseDistributionBillEntity.WriteOff);
                    parms.Add("IsRevisedAfterChecked", this.SaleExpenseDistributionBillEntity.IsRevisedAfterChecked);
                    parms.Add("IsAppended", this.SaleExpenseDistributionBillEntity.IsAppended);
                    // The insert procedure reports either the new bill id or a negative error code
                    // through this output.
                    parms.Add("@returnValue", 0, direction: ParameterDirection.Output);
                    DbContext.Execute("Gp_InsertShareFeeIndex", parms, DbContext.Transaction, null,
                        CommandType.StoredProcedure);
                    intReturn = parms.Get<int>("@returnValue");
                }
                catch (Exception e)
                {
                    // The original exception is only logged; the caller receives a fixed message.
                    Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }


                // Codes -1 (trial limit), -8 (opening-bill date) and -102 (too many active account
                // sets) each get their own message. Any other negative code, such as -5, gets the
                // generic text ending in " -5".
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(intReturn == -1,
                        "您现在正在使用的是试用版，只被允许做200张演示单据，请向星河软件公司或其当地代理商申请升级更换正版！");
                    BillHandleResultException.ThrowError(intReturn == -8, "期初单据录单日期大于本期开始日期，不能保存！");
                    BillHandleResultException.ThrowError(intReturn == -102, "您的激活账套总数已超出限制,请与您的系统管理员联系！");
                    BillHandleResultException.ThrowError(true,
                        $"创建单据索引失败，请确认后重试！ {intReturn}");
                }
                else
                {
                    // Any value of zero or more is taken as the new id. A return of 57 makes the
                    // detail rows and custom columns use 57.
                    this.SaleExpenseDistributionBillEntity.BillNumberId = intReturn;
                }
            }
            else
            {
                //修改

                int intReturn = 0;
                string strMsg = string.Empty;
                try
                {
                    //修改单据头
                    SqlDbParameters parms = new SqlDbParameters();
                    // The update sends the existing id. It does not send Maker, Poster, RedWord,
                    // WriteOff or IsAppended, so the insert-only fields cannot be changed here.
                    parms.Add("BillNumberId", this.SaleExpenseDistributionBillEntity.BillNumberId);
                    parms.Add("BillDate", this.SaleExpenseDistributionBillEntity.BillDate);
                    parms.Add("BillCode", this.SaleExpenseDistributionBillEntity.BillCode);
                    parms.Add("BillType", this.SaleExpenseDistributionBillEntity.BillType);
                    parms.Add("EID", this.SaleExpenseDistributionBillEntity.EID);
                    parms.Add("DID", this.SaleExpenseDistributionBillEntity.DID);
                    parms.Add("SID", this.SaleExpenseDistributionBillEntity.SID);
                    // The reviser is the session user, not the entity's Reviser value.
                    parms.Add("Reviser", SessionManager.EID);
                    parms.Add("TotalMoney", this.SaleExpenseDistributionBillEntity.TotalMoney);
                    parms.Add("Period", this.SaleExpenseDistributionBillEntity.Period);
                    parms.Add("Explain", this.SaleExpenseDistributionBillEntity.Explain);
                    parms.Add("Comment", this.SaleExpenseDistributionBillEntity.Comment);
                    parms.Add("RedReason", this.SaleExpenseDistributionBillEntity.RedReason);
                    parms.Add("Draft", true);
                    parms.Add("IfAudit", this.SaleExpenseDistributionBillEntity.IfAudit);
                    parms.Add("ShareMode", this.SaleExpenseDistributionBillEntity.ShareMode);
                    parms.Add("IsRevisedAfterChecked", this.SaleExpenseDistributionBillEntity.IsRevisedAfterChecked);
                    parms.Add("@intReturn", 0, direction: ParameterDirection.Output); parms.Add("@strMsg", string.Empty, direction: ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateShareFeeIndex", parms, DbContext.Transaction, null,
                        CommandType.StoredProcedure);
                    intReturn = parms.Get<int>("@intReturn");
                    strMsg = parms.Get<string>("@strMsg");

                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }


                // Same mapping as in PassCore: the procedure's message wins when it is not empty,
                // and otherwise a generic text carries the code.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                    BillHandleResultException.ThrowError(true,
                        $"修改单据索引失败，请确认后重试！ {intReturn}");
                }
            }

        }



        /// <summary>
        /// Writes the upper table first and then the lower one. Both run after BillIndexSave has
        /// fixed BillNumberId.
        /// </summary>
        private void BillDetailDTSave()
        {

            BillDetail_A_DTSave();
            BillDetail_B_DTSave();
        }

        /// <summary>
        /// Sends every detailsin row to the insert procedure as one table-valued parameter.
        /// </summary>
        private void BillDetail_A_DTSave()
        {
            // The columns are added without a type, so the DataTable gives each one the string
            // type and stores each value in its text form.
            string[] columns = new[] { "BillNumberID", "BillType", "FromBillNumberID", "FromBillID", "RedWord", "Comment", "ShowOrder" };
            int billRow = 1;
            var dt = new DataTable();
            foreach (var c in columns)
            {
                dt.Columns.Add(c);
            }

            // A null detailsin throws here, outside the try, so Save rolls back and rethrows. An
            // empty list sends an empty table.
            foreach (var detail in this.SaleExpenseDistributionBillEntity.detailsin)
            {
                DataRow dr = dt.NewRow();
                dr["BillNumberID"] = this.SaleExpenseDistributionBillEntity.BillNumberId;
                dr["BillType"] = (int)this.SaleExpenseDistributionBillEntity.BillType;
                // The source ids come from the detail's BillNumberId and ID properties. Its
                // FromBillNumberID and FromBillID values are not used.
                dr["FromBillNumberID"] = detail.BillNumberId;
                dr["FromBillID"] = detail.ID;
                dr["RedWord"] = detail.RedWord;
                dr["Comment"] = detail.Comment;
                // ShowOrder follows list order from 1: three details get 1, 2 and 3. Any ShowOrder
                // value sent by the client is ignored.
                dr["ShowOrder"] = billRow++;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@details", dt);
                DbContext.Execute("Gp_InsertShareFeeBillDT", parms, DbContext.Transaction, null,
                    CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, "创建单据上表体明细失败，请确认后重试！");
            }
            

        }

        /// <summary>
        /// Sends every detailsout row to the lower-table procedure as one table-valued parameter.
        /// It numbers rows from 1 in the same way as the upper table.
        /// </summary>
        private void BillDetail_B_DTSave()
        {
            string[] columns = new[] {
                "BillNumberID"
                ,"BillType"
                ,"FromBillNumberID"
                ,"FromBillID"
                ,"FromBillType"
                ,"ShareFee"
                ,"Remarks"
                ,"ShowOrder"
                ,"Draft"
                ,"RedWord"
                ,"IsIni"
            };
            int billRow = 1;
            var dt = new DataTable();
            foreach (var c in columns)
            {
                dt.Columns.Add(c);
            }

            foreach (var detail in this.SaleExpenseDistributionBillEntity.detailsout)
            {
                DataRow dr = dt.NewRow();
                dr["BillNumberID"] = this.SaleExpenseDistributionBillEntity.BillNumberId;
                dr["BillType"] = (int)this.SaleExpenseDistributionBillEntity.BillType;
                // The source ids come from the detail's BillNumberID and ID, not from its
                // FromBill* fields. FromBillType, however, is copied directly.
                dr["FromBillNumberID"] = detail.BillNumberID;
                dr["FromBillID"] = detail.ID;
                dr["FromBillType"] = detail.FromBillType;
                dr["ShareFee"] = detail.ShareFee;
                dr["Remarks"] = detail.Remarks;
                dr["ShowOrder"] = billRow++;
                // Every lower row is written as a draft, whatever the detail's own Draft value is.
                dr["Draft"] = true;
                dr["RedWord"] = detail.RedWord;
                dr["IsIni"] = detail.IsIni;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@details", dt);
                DbContext.Execute("Gp_InsertShareSourceBillDT", parms, DbContext.Transaction, null,
                    CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, "创建单据下表体明细失败，请确认后重试！");
            }
        }
    }

    /// <summary>
    /// Header shape returned by LoadBill, filled from the first row of the index query. detailsin
    /// and detailsout are then set from the two detail queries, and the custom column members by
    /// GetCustomColumns.
    /// </summary>
    public class SaleExpenseDistributionBillOutputEntity
    {
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }

        public int Maker { get; set; }
        public string makername { get; set; }

        public int Reviser { get; set; }

        public int Poster { get; set; }

        public string ReviserName { get; set; }

        public string PosterName { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime Posttime { get; set; }

        public decimal TotalMoney { get; set; }

        public int Period { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        public int IfAudit { get; set; }

        public int RedWord { get; set; }

        public int ShareMode { get; set; }


        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public bool IsRevisedAfterChecked { get; set; }

        public bool IsAppended { get; set; }

        public DateTime BillTime { get; set; }
        public List<SaleExpenseDistributionBillFeeDetailOutputEntity> detailsin { get; set; }
        public List<SaleExpenseDistributionBillBuyOrDerDetailOutputEntity> detailsout { get; set; }

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

    }

    /// <summary>
    /// One row of the upper-table detail query. It includes display fields such as names and Total
    /// that the input form does not carry back.
    /// </summary>
    public class SaleExpenseDistributionBillFeeDetailOutputEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberId { get; set; }

        public BillType BillType { get; set; }

        public int FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int ID { get; set; }

        public int RedWord { get; set; }

        public string Comment { get; set; }

        public int ShowOrder { get; set; }

        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public int DealBID { get; set; }

        public string DealBName { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int AID { get; set; }
        public string AFullName { get; set; }

        public decimal Total { get; set; }


    }
    /// <summary>
    /// One row of the lower-table query that LoadBill puts into detailsout. It carries item and
    /// quantity display data next to the share amount.
    /// </summary>
    public class SaleExpenseDistributionBillBuyOrDerDetailOutputEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }

        public BillType BillType { get; set; }

        public int FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int FromBillType { get; set; }


        public int ID { get; set; }

        public decimal ShareFee { get; set; }

        public decimal Qty { get; set; }
        public string Remarks { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        public int RedWord { get; set; }

        public bool IsIni { get; set; }

        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public int PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Unit { get; set; }

        public decimal BillTotal { get; set; }

    }

    /// <summary>
    /// Input to Save and Pass. BillNumberId is -1 for a new bill and holds the assigned id after
    /// SaveCore. detailsin and detailsout feed the upper and lower detail tables.
    /// </summary>
    public class SaleExpenseDistributionBillEntity
    {
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }

        public int Maker { get; set; }
        public string makername { get; set; }

        public int Reviser { get; set; }

        public int Poster { get; set; }

        public string ReviserName { get; set; }

        public string PosterName { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime Posttime { get; set; }

        public decimal TotalMoney { get; set; }

        public int Period { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        public int IfAudit { get; set; }

        public int RedWord { get; set; }

        public int ShareMode { get; set; }


        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public bool IsRevisedAfterChecked { get; set; }

        public bool IsAppended { get; set; }

        public DateTime BillTime { get; set; }
        public List<SaleExpenseDistributionBillFeeDetailEntity> detailsin { get; set; }
        public List<SaleExpenseDistributionBillSaleDetailEntity> detailsout { get; set; }

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

    }

    /// <summary>
    /// Upper-table input row. Only BillNumberId, ID, RedWord and Comment reach the database; Total
    /// is not sent.
    /// </summary>
    public class SaleExpenseDistributionBillFeeDetailEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberId { get; set; }

        public BillType BillType { get; set; }

        public int FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int ID { get; set; }

        public int RedWord { get; set; }

        public string Comment { get; set; }

        public int ShowOrder { get; set; }

        public decimal? Total { get; set; }


    }
    /// <summary>
    /// Lower-table input row. BillNumberID, ID, FromBillType, ShareFee, Remarks, RedWord and IsIni
    /// are written, while Draft and ShowOrder are replaced by the service.
    /// </summary>
    public class SaleExpenseDistributionBillSaleDetailEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }

        public BillType BillType { get; set; }

        public int FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int FromBillType { get; set; }


        public int ID { get; set; }

        public decimal ShareFee { get; set; }
        public string Remarks { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        public int RedWord { get; set; }

        public bool IsIni { get; set; }
    }
}
