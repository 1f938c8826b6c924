/*
 * Saves a self-made plan bill, meaning a header row plus its detail rows, inside the transaction
 * carried by the caller's context. Save checks that the context has a database context and an
 * entity. It then runs the licence and account checks and the bill code check in CheckBillIndex
 * before writing anything. SaveCore inserts the header when BillNumberID is zero or less and
 * updates it otherwise, then hands every detail row to a stored procedure. Every write uses
 * dbContext.Transaction, so committing or rolling back is left to the caller.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Entitys;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadePlan
{
    /// <summary>
    /// Domain service for the self-made plan bill; the dog service goes to the base class and is
    /// used below as the inherited dog field.
    /// </summary>
    public class SelfMadePlanDoMainService : BillBaseDominService, ISelfMadePlanDoMainService
    {
        /// <summary>
        /// Supplies TenantId for the account check and UserId, which is written as Reviser and
        /// Auditor on updates.
        /// </summary>
        private readonly ITelriDorSession session;

        public SelfMadePlanDoMainService(ITelriDorSession session, IDogsAppService dog) : base(dog)
        {
            this.session = session;
        }

        #region 保存前验证

        /// <summary>
        /// 验证单据主表
        /// </summary>
        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;

            // Each check throws BillHandleResultException with the returned Msg when Code is not
            // "SUCCESS", so a check runs only after the ones before it pass.
            var result = dog.ValidateDogInfo(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            result = dog.ValidateToken(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            // The account is validated against the master database name taken from
            // ConnectionUtils.
            result = dog.ValidateAccount(dbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            CommonDomainValidator commonValidator = new CommonDomainValidator(context.dbContext);

            // Save has already run this same check just before calling here, so it runs twice per
            // save.
            commonValidator.CheckAccountActived(session.TenantId);
            // The user setting IfBillCode chooses between CheckBillCode and
            // CheckBillCodeWithConfirm; both receive the bill type, code and id.
            if (!UserConfigSetting.IfBillCode)

                commonValidator.CheckBillCode((Models.BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            else
                commonValidator.CheckBillCodeWithConfirm((Models.BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
        }

        /// <summary>
        /// 验证单据明细
        /// </summary>
        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeOrderIndex_Entity> context)
        {
        }
        #endregion

        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeOrderIndex_Entity> context)
        {


            var dbContext = context.dbContext;
            var entity = context.Entity;

            // A null context itself would already fail above when its members are read; this only
            // covers a missing database context or entity.
            if (dbContext == null || entity == null)
            {
                throw new NullReferenceException("Save");
            }

            CommonDomainValidator commonValidator = new CommonDomainValidator(context.dbContext);
            commonValidator.CheckAccountActived(session.TenantId);

            // Validation comes before SaveCore so that nothing is written when a check throws.
            CheckBillIndex(context);
            CheckBillDetails(context);

            SaveCore(context);

            string msg = string.Format("编号为：{0}的单据保存成功！", entity.BillCode);
            // After an insert, BillNumberid carries the id just assigned by the database.
            return new BillHandleResult() { BillNumberid = entity.BillNumberID, Type = MsgType.WithOk, Message = msg };
        }

        #region 保存单据

        private void SaveCore(DomainEntityContext<Bill_SelfMadeOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;

            // For example, BillNumberID 0 leads to an insert, with Reviser reset to 0 and the id
            // replaced by the one Insert returns; BillNumberID 57 updates the existing row
            // instead.
            if (entity.BillNumberID <= 0)
            {
                entity.Reviser = 0;
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }

            // Details are saved after the header so that a newly inserted header's BillNumberID is
            // already set on the entity.
            BillDetailDTSave(context);
        }

        /// <summary>
        /// 保存单据主表
        /// </summary>
        /// <returns>单据ID</returns>
        private long BillIndexSave(DomainEntityContext<Bill_SelfMadeOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;

            // CreateDate is set only here, on insert; BillTime takes the day of BillDate with the
            // current time appended.
            entity.CreateDate = DateTime.Now;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();

            return dbContext.Insert<Bill_SelfMadeOrderIndex_Entity>(entity, dbContext.Transaction);
        }
        /// <summary>
        /// 修改单据主表
        /// </summary>
        private void BillIndexUpdate(DomainEntityContext<Bill_SelfMadeOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;

            StringBuilder updateSql = new StringBuilder();

            // CreateDate is not in the SET list, so an update keeps the original creation time.
            updateSql.AppendLine("UPDATE Bill_SelfMadeOrderIndex SET ");
            // BillTime is built in SQL from the date part of @BillDate (style 23) followed by the
            // server's current time (style 14).
            updateSql.AppendLine(@"[BillType] =@BillType
                            ,[BillDate] =@BillDate
                            ,[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[WID] =@WID
                            ,[EID] =@EID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[TotalQty] =@TotalQty
                            ,[ImportType] =@ImportType
                            ,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)
                            ,[Maker] =@Maker 
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[IfAudit] =@IfAudit
                            ,[AuditTime] =@AuditTime
                            ,[Auditor] =@Auditor
                            ,[DID] =@DID ");

            // The row must match both id and type; the result of Execute is not checked, so a
            // match of zero rows raises no error here.
            updateSql.AppendLine("WHERE BillnumberID=@billnumberid and billtype=@BillType");

            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@billnumberid", entity.BillNumberID);
            parameter.Add("@BillType", entity.BillType);
            parameter.Add("@BillDate", entity.BillDate);
            parameter.Add("@BillCode", entity.BillCode);
            parameter.Add("@SID", entity.SID);
            parameter.Add("@WID", entity.WID);
            parameter.Add("@EID", entity.EID);
            parameter.AddString("@Explain", entity.Explain, "");
            parameter.AddString("@Comment", entity.Comment, "");
            parameter.Add("@TotalQty", entity.TotalQty.ToQty());
            parameter.AddInt("@ImportType", entity.ImportType);
            parameter.Add("@BillTime", entity.BillTime);
            parameter.Add("@Maker", entity.Maker);
            // Reviser is always the current session user on update, whatever the entity holds;
            // LastUpdateTime is the local time now.
            parameter.Add("@Reviser", session.UserId);
            parameter.Add("@LastUpdateTime", DateTime.Now);
            string auditTime = null;
            // When IfAudit is 1, AuditTime becomes the formatted current time and Auditor the
            // session user; any other value writes a null AuditTime and Auditor 0, which clears an
            // earlier audit.
            if (entity.IfAudit == 1)
            {
                auditTime = DateTime.Now.LongDateFormatCN();
            }
            parameter.Add("@AuditTime", auditTime);//若审核则将当前时间写入数据库
            parameter.Add("@IfAudit", entity.IfAudit);
            var auditor = entity.IfAudit == 1 ? session.UserId : 0;
            parameter.Add("@Auditor", auditor);
            parameter.Add("@DID", entity.DID);

            dbContext.Execute(updateSql.ToString(), parameter, transaction: dbContext.Transaction);

        }

        /// <summary>
        /// 保存单据明细
        /// </summary>
        private void BillDetailDTSave(DomainEntityContext<Bill_SelfMadeOrderIndex_Entity> context)
        {
            try
            {
                var dbContext = context.dbContext;
                var entity = context.Entity;

                var details = entity.Details;

                // The detail list is turned into a table shaped for the TB_Bill_SelfMadePlanBill
                // table type and passed as a structured parameter, along with the bill id and
                // type.
                var detailsTable = dbContext.ToTbTable<Bill_SelfMadePlanBill_Entity>("TB_Bill_SelfMadePlanBill", details);

                SqlDbParameters parameter = new SqlDbParameters();
                parameter.Add("@billNumberID", entity.BillNumberID);
                parameter.Add("@billType", entity.BillType);

                parameter.Add("@details", detailsTable, "dbo.TB_Bill_SelfMadePlanBill");


                dbContext.Execute("GP_Save_SelfMadePlanBill", parameter, transaction: dbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                // Only a SqlException from the procedure is wrapped, keeping its message; other
                // exceptions propagate unchanged.
                throw new BillHandleResultException(ex.Message);
            }

        }
        #endregion

    }
}
