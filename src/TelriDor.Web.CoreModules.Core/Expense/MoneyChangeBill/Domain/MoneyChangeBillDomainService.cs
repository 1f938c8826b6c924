/*
 * Saves and posts money-change bills inside one database transaction. Save and Pass both open a
 * context and store it with the entity in properties. They then call SaveCore, and Pass also calls
 * PassCore. SaveCore validates the bill, then writes the header through a stored procedure, the
 * details as a DataTable, the multi-account list and custom columns, and possibly the bill-code
 * seed. Any BillHandleResultException rolls everything back and is returned as a result, while
 * other exceptions roll back and propagate.
 */
using System;
using System.Data;
using Galbenia.Dependency;
using TelriDor.Common.MultipleAccount;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.DataBaseAccess;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Common.Constants.ItemName;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Module.BillPublic.BillCode.Factory;
using TelriDor.Web.Module.BillPublic.BillCode.UIShower;
using TelriDor.Web.Models;
using IocInstance = TelriDor.Web.FrameWorks.IocInstance;

namespace TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain
{
    public class MoneyChangeBillDomainService : IMoneyChangeBillDomainService, ITransientDependency
    {
        #region Fields & Properties

        /// <summary>
        /// Set by the using statement in Save or Pass and read by every core step, so each call
        /// replaces the previous context.
        /// </summary>
        protected DbContext DbContext { get; set; }

        protected MoneyChangeBillEntity MoneyChangeBillEntity { get; set; }

        /// <summary>
        /// Source of a new context for each Save or Pass call.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Created anew inside SaveCore for the current entity and context.
        /// </summary>
        protected IMoneyChangeBillDomainValidator Validator { get; set; }

        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        #endregion

        #region Ctor

        public MoneyChangeBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        #endregion

        #region Implement of IMoneyChangeBillDomainService

        /// <summary>
        /// The result's BillNumberid is the entity's ID after the save, which is the newly assigned
        /// ID for a new bill.
        /// </summary>
        public BillHandleResult Save(MoneyChangeBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            // The context is disposed when the block ends, although the property still holds the
            // reference afterwards.
            using (DbContext = DbContextFacotry.Create(""))
            {
                DbContext.BeginTransaction();
                try
                {
                    this.MoneyChangeBillEntity = entity;
                    this.SaveCore();
                    // Commit happens only after every save step has succeeded, so the header and
                    // details persist together or not at all.
                    DbContext.Commit();
                }
                catch (BillHandleResultException exception)
                {
                    // Validation and stored-procedure failures end up here, and the caller
                    // receives their result instead of an exception.
                    DbContext.Rollback();
                    return exception.HandleResult;
                }
                catch (Exception)
                {
                    // Any other error undoes the transaction and reaches the caller unchanged.
                    DbContext.Rollback();
                    throw;
                }
                return new BillHandleResult()
                {
                    BillNumberid = MoneyChangeBillEntity.BillNumberID,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// Saves and posts in a single transaction, so a failed post also undoes the save.
        /// </summary>
        public BillHandleResult Pass(MoneyChangeBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            using (DbContext = DbContextFacotry.Create(""))
            {
                DbContext.BeginTransaction();
                try
                {
                    this.MoneyChangeBillEntity = entity;
                    this.SaveCore();
                    // PassCore relies on SaveCore having set BillNumberID, because it posts by
                    // that ID.
                    this.PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException exception)
                {
                    DbContext.Rollback();
                    return exception.HandleResult;
                }
                catch (Exception)
                {
                    DbContext.Rollback();
                    throw;
                }
                return new BillHandleResult()
                {
                    BillNumberid = MoneyChangeBillEntity.BillNumberID,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };
            }
        }

        #endregion

        #region core
        /// <summary>
        /// Validation comes first, before any writes. BillIndexSave must precede the other writes
        /// because it assigns BillNumberID to a new bill, and the detail, multi-account,
        /// custom-column and seed writes all use that ID.
        /// </summary>
        private void SaveCore()
        {
            // Init
            this.BaseUtil = new BaseDomainService(DbContext);
            // Validate
            this.Validator = new MoneyChangeBillDomainValidator(DbContext, this.MoneyChangeBillEntity);
            // A failing check throws here, before any row is written.
            this.Validator.ProcessValidation();
            // BillIndex
            this.BillIndexSave();
            // BillDetailDT
            this.BillDetailDTSave();
            // MultAType
            BaseUtil.SaveMultAtype(MoneyChangeBillEntity.MultAType, MoneyChangeBillEntity.BillNumberID,
    MoneyChangeBillEntity.BillType);
            // UserDefined
            BaseUtil.CustomColumnsSave(MoneyChangeBillEntity.BillNumberID, (int)MoneyChangeBillEntity.BillType,
              MoneyChangeBillEntity.UserDefineIndex, MoneyChangeBillEntity.UserDefineDetail);
            
            // With setting "0" the code seed is stored on every save; with "2" PassCore stores it
            // after a successful post instead.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                //单据号在单据开始维护，在这里就生成
                BaseUtil.SaveSeed(MoneyChangeBillEntity.BillNumberID, MoneyChangeBillEntity.BillDate,MoneyChangeBillEntity.BillType, this.MoneyChangeBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Posts the saved bill through GP_Post_Expense_Fee, with the current session user as
        /// poster.
        /// </summary>
        private void PassCore()
        {
            BaseUtil = new BaseDomainService(DbContext);

            int resultValue = 0;

            string strMsg = string.Empty;

            try
            {
                var dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@Poster", SessionManager.EID);
                dynamicParameters.Add("@intBillNumberID", MoneyChangeBillEntity.BillNumberID);
                dynamicParameters.Add("@intBillType", (int)MoneyChangeBillEntity.BillType);

                // The procedure reports its status through these two output parameters, which are
                // read back after the call.
                dynamicParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                dynamicParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                DbContext.Execute("GP_Post_Expense_Fee", dynamicParameters, DbContext.Transaction, null, CommandType.StoredProcedure);

                resultValue = dynamicParameters.Get<int>("@intReturn");
                strMsg = dynamicParameters.Get<string>("@strMsg");
            }
            catch (Exception exception)
            {
                // An exception from the call is converted into a Failure bill error, so the outer
                // handler rolls back and returns a result.
                BillHandleResultException.ThrowError(true, ErrorType.Failure, exception);
            }

            // A negative return shows the procedure's own message when it supplies one. Otherwise
            // a generic message with the code is shown, for example "…【-3】".
            if (resultValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);

                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", resultValue));
            }
				// Runs only after a successful post.
				if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(MoneyChangeBillEntity.BillNumberID, MoneyChangeBillEntity.BillDate,MoneyChangeBillEntity.BillType, this.MoneyChangeBillEntity.BillCode);
            }
        }

        /// <summary>
        /// BillNumberID −1 means a new bill, which inserts a header and takes the ID returned by
        /// the procedure. Any other value updates the existing header in place.
        /// </summary>
        private void BillIndexSave()
        {
            if (this.MoneyChangeBillEntity.BillNumberID == -1)
            {
                int createBillIndexResult = 0;
                //新建                
                try
                {
                    var dynamicParameters = new SqlDbParameters();
                    dynamicParameters.Add("BillDate", MoneyChangeBillEntity.BillDate);
                    dynamicParameters.Add("BillCode", MoneyChangeBillEntity.BillCode);
                    dynamicParameters.Add("BillType", MoneyChangeBillEntity.BillType);
                    // MultAType must be non-null because its Count is read. More than one entry
                    // marks the bill as multi-account.
                    dynamicParameters.Add("IfMulAccount", (MoneyChangeBillEntity.MultAType.Count > 1));
                    dynamicParameters.Add("TotalInMoney", MoneyChangeBillEntity.TotalInMoney);
                    dynamicParameters.Add("NTotalInMoney", MoneyChangeBillEntity.NTotalInMoney);
                    dynamicParameters.Add("EID", MoneyChangeBillEntity.EID);
                    dynamicParameters.Add("DID", MoneyChangeBillEntity.DID);
                    dynamicParameters.Add("SID", MoneyChangeBillEntity.SID);
                    dynamicParameters.Add("AID", MoneyChangeBillEntity.AID);
                    dynamicParameters.Add("CID", MoneyChangeBillEntity.CID);
                    dynamicParameters.Add("Rate", MoneyChangeBillEntity.Rate);
                    dynamicParameters.Add("Maker", MoneyChangeBillEntity.Maker);
                    dynamicParameters.Add("TotalMoney", MoneyChangeBillEntity.TotalMoney);
                    dynamicParameters.Add("NTotalMoney", MoneyChangeBillEntity.NTotalMoney);
                    dynamicParameters.Add("Period", MoneyChangeBillEntity.Period);
                    dynamicParameters.Add("Explain", MoneyChangeBillEntity.Explain);
                    dynamicParameters.Add("Comment", MoneyChangeBillEntity.Comment);
                    // A new header is always inserted as a draft, whatever the entity's Draft
                    // says.
                    dynamicParameters.Add("Draft", true);
                    dynamicParameters.Add("IfAudit", MoneyChangeBillEntity.IfAudit);
                    dynamicParameters.Add("ImportType", MoneyChangeBillEntity.ImportType);
                    dynamicParameters.Add("ATID", MoneyChangeBillEntity.ATID);
                    dynamicParameters.Add("ARAPACID", MoneyChangeBillEntity.ARAPACID);
                    dynamicParameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    // On success, @returnValue holds the new header ID; a negative value is an
                    // error code.
                    DbContext.Execute("Gp_InsertFeeIndex", dynamicParameters, DbContext.Transaction, null, CommandType.StoredProcedure);

                    createBillIndexResult = dynamicParameters.Get<int>("@returnValue");
                }
                catch (Exception exception)
                {
                    this.Logger.Error(exception);
                    // Logs the exception and replaces it with a bill error.
                    BillHandleResultException.ThrowError(true,"系统创建单据索引失败，请确认后重试！");
                }
                // Codes −1, −8 and −102 each map to a specific message. Any other negative code
                // gets a generic message that includes the code.
                if (createBillIndexResult < 0)
                {
                    BillHandleResultException.ThrowError(createBillIndexResult == -1, "您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！");
                    BillHandleResultException.ThrowError(createBillIndexResult == -8, "期初单据录单日期大于本期开始日期，不能保存！");
                    BillHandleResultException.ThrowError(createBillIndexResult == -102, "您的激活账套总数已超出限制,请与您的系统管理员联系！");
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}",
                        createBillIndexResult));
                }
                // Later steps in SaveCore read the new ID from the entity.
                MoneyChangeBillEntity.BillNumberID = createBillIndexResult;
            }
            else
            {
                //修改
                var _resultIndex = 0;
                string _strMsg = string.Empty;

                try
                {
                    var dynamicParameters = new SqlDbParameters();
                    dynamicParameters.Add("BillNumberId", MoneyChangeBillEntity.BillNumberID);
                    dynamicParameters.Add("BillDate", MoneyChangeBillEntity.BillDate);
                    dynamicParameters.Add("BillCode", MoneyChangeBillEntity.BillCode);
                    dynamicParameters.Add("BillType", MoneyChangeBillEntity.BillType);
                    dynamicParameters.Add("IfMulAccount", (MoneyChangeBillEntity.MultAType.Count > 1));
                    dynamicParameters.Add("TotalInMoney", MoneyChangeBillEntity.TotalInMoney);
                    dynamicParameters.Add("NTotalInMoney", MoneyChangeBillEntity.NTotalInMoney);
                    dynamicParameters.Add("EID", MoneyChangeBillEntity.EID);
                    dynamicParameters.Add("DID", MoneyChangeBillEntity.DID);
                    dynamicParameters.Add("SID", MoneyChangeBillEntity.SID);
                    dynamicParameters.Add("AID", MoneyChangeBillEntity.AID);
                    dynamicParameters.Add("CID", MoneyChangeBillEntity.CID);
                    dynamicParameters.Add("Rate", MoneyChangeBillEntity.Rate);
                    // The reviser is taken from the session, not from the entity's Reviser
                    // property.
                    dynamicParameters.Add("Reviser", SessionManager.EID);
                    dynamicParameters.Add("TotalMoney", MoneyChangeBillEntity.TotalMoney);
                    dynamicParameters.Add("NTotalMoney", MoneyChangeBillEntity.NTotalMoney);
                    dynamicParameters.Add("Period", MoneyChangeBillEntity.Period);
                    dynamicParameters.Add("Explain", MoneyChangeBillEntity.Explain);
                    dynamicParameters.Add("Comment", MoneyChangeBillEntity.Comment);
                    // An update stays a draft unless ModifyAuditBill is 1.
                    dynamicParameters.Add("Draft", (MoneyChangeBillEntity.ModifyAuditBill == 1 ? false : true));
                    dynamicParameters.Add("IfAudit", MoneyChangeBillEntity.IfAudit);
                    dynamicParameters.Add("ImportType", MoneyChangeBillEntity.ImportType);
                    dynamicParameters.Add("ATID", MoneyChangeBillEntity.ATID);
                    dynamicParameters.Add("ARAPACID", MoneyChangeBillEntity.ARAPACID);
                    // The update always sends isini as 0.
                    dynamicParameters.Add("isini", 0);

                    dynamicParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    dynamicParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    DbContext.Execute("Gp_UpdateFeeIndex", dynamicParameters, DbContext.Transaction, null, CommandType.StoredProcedure);

                    _resultIndex = dynamicParameters.Get<int>("@intReturn");
                    _strMsg = dynamicParameters.Get<string>("@strMsg");
                }
                catch (Exception exception)
                {
                    this.Logger.Error( exception);
                    BillHandleResultException.ThrowError(true,"系统创建单据索引失败，请确认后重试！");
                }

                if (_resultIndex < 0)
                {
                    // The procedure's own message is shown when it gives one; otherwise a generic
                    // message carrying the return code is thrown.
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(_strMsg), _strMsg);
                    BillHandleResultException.ThrowError(true, string.Format("修改单据索引失败，请确认后重试！【{0}】", _resultIndex));
                }
            }
        }

        /// <summary>
        /// Writes all detail lines as one DataTable in a single stored-procedure call.
        /// </summary>
        private void BillDetailDTSave()
        {
            #region Datatable

            var columns = new[]
            {
                "BillNumberID",
                "Remarks",
                "AID",
                "Total",
                "SID",
                "NTotal",
                "ShowOrder",
                "Draft",
                "RedWord",
                "IsIni",
                "BillType"
            };

            int NO = 1;

            // Columns are added by name only, so every column has the default string type and
            // values are stored in that form.
            var dt = new DataTable();

            foreach (var column in columns)
            {
                dt.Columns.Add(column);
            }

            // Details must be non-null. An empty list sends an empty table.
            foreach (var d in MoneyChangeBillEntity.Details)
            {
                var row = dt.NewRow();
                row["BillNumberID"] = MoneyChangeBillEntity.BillNumberID;
                row["Remarks"] = d.Remarks;
                row["AID"] = d.AID;
                row["Total"] = d.Total;
                row["SID"] = d.SID;
                row["NTotal"] = d.NTotal;
                // Rows are numbered from 1 in list order. For three details, ShowOrder is 1, 2 and
                // 3, regardless of each line's own ShowOrder.
                row["ShowOrder"] = NO++;
                row["Draft"] = d.Draft;
                row["RedWord"] = d.RedWord;
                row["IsIni"] = d.IsIni;
                // BillNumberID and BillType come from the header for every row; the detail's own
                // values are not used.
                row["BillType"] = (int)MoneyChangeBillEntity.BillType;
                dt.Rows.Add(row);
            }
            #endregion

            try
            {
                var dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@details", dt);

                DbContext.Execute("Gp_InsertMoveMoneyBillDT", dynamicParameters, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception exception)
            {
                this.Logger.Error( exception);
                // Logs the exception and replaces it with a bill error, so the whole save rolls
                // back.
                BillHandleResultException.ThrowError(true,"创建单据明细失败，请确认后重试！");
            }
        }
        #endregion
    }
}
