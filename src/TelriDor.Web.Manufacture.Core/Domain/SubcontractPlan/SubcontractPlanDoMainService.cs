/*
 * Saves a subcontract order header and its detail lines through the caller's IDbContext and its
 * open transaction. Save first checks that the tenant account is active. CheckBillIndex then runs
 * the IDogsAppService checks, repeats the account check and validates the bill code.
 * CheckBillDetails runs next, and SaveCore writes the data last. SaveCore inserts the header when
 * BillNumberID is not positive, or updates it otherwise. It then passes every detail line to a
 * stored procedure as one table-valued parameter. The header must be written before the details so
 * that a new bill's identity is already on the entity when the lines are sent.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractPlan
{
    /// <summary>
    /// Registered as a transient dependency. The IDogsAppService goes to the base class, and the
    /// session is kept for tenant and user ids.
    /// </summary>
    public class SubcontractPlanDoMainService : BillBaseDominService, ISubcontractPlanDoMainService, ISaveBillDomainProvider<Bill_SubcontractOrderIndex_Entity>, ITransientDependency
    {
        #region 私有变量

        /// <summary>
        /// Supplies TenantId for the account checks and UserId, which the update writes as Reviser
        /// and, for audited bills, as Auditor.
        /// </summary>
        private readonly ITelriDorSession session;

        #endregion 私有变量

        #region 实现构造函数

        public SubcontractPlanDoMainService(ITelriDorSession session, IDogsAppService dog)
            : base(dog)
        {
            this.session = session;
        }

        #endregion 实现构造函数

        #region 检查单据头

        /// <summary>
        /// Runs its checks in a fixed order: dog info, then token, then account against the master
        /// database name, then the account-active and bill-code checks. ThrowError raises
        /// BillHandleResultException with the service's message whenever Code is not "SUCCESS", so
        /// the first failing check stops the save before any data is written.
        /// </summary>
        private void CheckBillIndex(DomainEntityContext<Bill_SubcontractOrderIndex_Entity> context)
        {
            IDbContext dbContext = context.dbContext;
            Bill_SubcontractOrderIndex_Entity bill = context.Entity;

            #region 狗牌验证

            ResultInfo resultInfo = base.dog.ValidateDogInfo(dbContext);
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);

            resultInfo = base.dog.ValidateToken(dbContext);
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);

            resultInfo = base.dog.ValidateAccount(dbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);
           
            #endregion 狗牌验证

            #region 判断账户是否有效
            // Repeats the tenant check that Save already ran before calling this method.
            CommonDomainValidator domainValidator = new CommonDomainValidator(context.dbContext);
            domainValidator.CheckAccountActived(session.TenantId);
            #endregion

            #region 校验单据编号

            // The global IfBillCode setting picks the validator. When it is false, CheckBillCode
            // is used; when it is true, CheckBillCodeWithConfirm is used. Both receive the bill's
            // own BillNumberID together with its code.
            if (!UserConfigSetting.IfBillCode)
            {
                domainValidator.CheckBillCode((BillType)bill.BillType, bill.BillCode, bill.BillNumberID);
            }
            else
            {
                domainValidator.CheckBillCodeWithConfirm((BillType)bill.BillType, bill.BillCode, bill.BillNumberID);
            }

            #endregion 校验单据编号
        }

        #endregion 检查单据头

        #region 检查业务数据

        /// <summary>
        /// Performs no checks, so detail rows reach the stored procedure exactly as the caller
        /// supplied them.
        /// </summary>
        private void CheckBillDetails(DomainEntityContext<Bill_SubcontractOrderIndex_Entity> context)
        {
        }

        #endregion 检查业务数据

        #region 保存单据

        /// <summary>
        /// Only dbContext and Entity are null-checked; a null context fails earlier with the
        /// runtime's own exception. Nothing is committed here, because all writes use
        /// dbContext.Transaction. The returned BillNumberid is the entity's id after SaveCore,
        /// which for a new bill is the freshly inserted identity.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SubcontractOrderIndex_Entity> context)
        {
            IDbContext dbContext = context.dbContext;
            Bill_SubcontractOrderIndex_Entity entity = context.Entity;
            if (dbContext == null || entity == null)
            {
                throw new NullReferenceException("Save");
            }
            //检查账户是否有效
            CommonDomainValidator domainValidator = new CommonDomainValidator(context.dbContext);
            domainValidator.CheckAccountActived(session.TenantId);

            //1检查单据头
            CheckBillIndex(context);
            //2检查单据体
            CheckBillDetails(context);

            //3保存数据
            SaveCore(context);

            // The success message embeds the bill's code.
            string message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode);
            return new BillHandleResult() { BillNumberid = entity.BillNumberID, Type = MsgType.WithOk, Message = message };
        }

        #region 保存表

        /// <summary>
        /// BillNumberID is the only test for new versus existing. For example, 0 or -1 leads to an
        /// insert, and the value Insert returns replaces BillNumberID. Any positive value leads to
        /// the UPDATE, which matches on that id and BillType. In both cases BillDetailDTSave runs
        /// afterwards and uses the resulting id.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SubcontractOrderIndex_Entity> context)
        {
            Bill_SubcontractOrderIndex_Entity entity = context.Entity;

            if (entity.BillNumberID <= 0)
            {
                entity.CreateDate = DateTime.Now;
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }

            BillDetailDTSave(context);
        }

        #region 保存单据信息

        /// <summary>
        /// Stamps CreateDate, derives BillTime from BillDate through ToDayAppendNowTime, and
        /// returns the long produced by Insert, which the caller stores as the bill's BillNumberID.
        /// </summary>
        private long BillIndexSave(DomainEntityContext<Bill_SubcontractOrderIndex_Entity> context)
        {
            IDbContext dbContext = context.dbContext;
            Bill_SubcontractOrderIndex_Entity item = context.Entity;
            item.CreateDate = DateTime.Now;
            item.BillTime = item.BillDate.ToDayAppendNowTime();
            return dbContext.Insert<Bill_SubcontractOrderIndex_Entity>(item, transaction: dbContext.Transaction);
        }

        #endregion 保存单据信息

        #region 修改单据信息

        /// <summary>
        /// Rewrites a fixed set of header columns for the row matching both BillNumberID and
        /// BillType. Reviser is always the session user and LastUpdateTime is always the current
        /// time. Columns outside the SET list keep their stored values.
        /// </summary>
        private void BillIndexUpdate(DomainEntityContext<Bill_SubcontractOrderIndex_Entity> context)
        {
            IDbContext dbContext = context.dbContext;
            Bill_SubcontractOrderIndex_Entity item = context.Entity;

            #region SQL

            StringBuilder sql = new StringBuilder();

            sql.AppendLine("UPDATE Bill_SubcontractOrderIndex SET ");
            // In SQL, BillTime combines the date part of @BillDate (style 23 gives yyyy-mm-dd)
            // with the database server's current time of day (style 14 gives hh:mi:ss:mmm). The
            // result is converted back to datetime.
            sql.AppendLine(@"[BillType] =@BillType
                            ,[BillDate] =@BillDate
                            ,[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[DealBID] =@DealBID
                            ,[EID] =@EID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[TotalQty] =@TotalQty
                            ,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)
                            ,[Maker] =@Maker 
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[IfAudit] =@IfAudit
                            ,[AuditTime] =@AuditTime
                            ,[Auditor] =@Auditor
                            ,[DID] =@DID ");
            // SET and WHERE both take the entity's BillType, so this update can never move a bill
            // to another type.
            sql.AppendLine("WHERE BillnumberID=@billnumberid  AND billtype=@billtype");

            #endregion SQL

            #region 参数

            SqlDbParameters sqlParams = new SqlDbParameters();
            sqlParams.Add("@billnumberid", item.BillNumberID);
            sqlParams.Add("@billtype", item.BillType);

            sqlParams.Add("@BillType", item.BillType);
            sqlParams.Add("@BillDate", item.BillDate);
            sqlParams.Add("@BillCode", item.BillCode);
            sqlParams.Add("@SID", item.SID);
            sqlParams.Add("@DealBID", item.DealBID);
            sqlParams.Add("@EID", item.EID);
            sqlParams.AddString("@Explain", item.Explain, "");
            sqlParams.AddString("@Comment", item.Comment, "");
            sqlParams.Add("@TotalQty", item.TotalQty.ToQty());
            sqlParams.Add("@BillTime", item.BillTime);
            sqlParams.Add("@Maker", item.Maker);
            sqlParams.Add("@Reviser", session.UserId);
            sqlParams.Add("@LastUpdateTime", DateTime.Now);
            // Audit data is derived from IfAudit alone. With IfAudit == 1, AuditTime becomes the
            // current time formatted by LongDateFormatCN and Auditor becomes the session user. Any
            // other value writes a null AuditTime and Auditor 0, which clears earlier audit
            // information.
            string atime = null;
            if (item.IfAudit == 1)
            {
                atime = DateTime.Now.LongDateFormatCN();
            }
            sqlParams.Add("@AuditTime", atime);
            sqlParams.Add("@IfAudit", item.IfAudit);
            int auditor = item.IfAudit == 1 ? session.UserId : 0;
            sqlParams.Add("@Auditor", auditor);
            sqlParams.Add("@DID", item.DID);

            #endregion 参数

            dbContext.Execute(sql.ToString(), sqlParams, transaction: dbContext.Transaction);
        }

        #endregion 修改单据信息

        #region 保存业务数据

        /// <summary>
        /// Converts the Details list into a DataTable shaped as TB_Bill_SubcontractPlanBill and
        /// sends it with the header's keys to GP_Save_SubcontractPlanBill. A SqlException is
        /// rethrown as a BillHandleResultException carrying the same message. Other exception types
        /// pass through unchanged.
        /// </summary>
        private void BillDetailDTSave(DomainEntityContext<Bill_SubcontractOrderIndex_Entity> context)
        {
            try
            {
                IDbContext dbContext = context.dbContext;
                Bill_SubcontractOrderIndex_Entity entity = context.Entity;
                var details = entity.Details;
                DataTable table = dbContext.ToTbTable("TB_Bill_SubcontractPlanBill", details);
                SqlDbParameters parameters = new SqlDbParameters();
                // SaveCore calls this after the header write, so for a new bill this id is the
                // inserted identity.
                parameters.Add("@billNumberID", entity.BillNumberID);
                parameters.Add("@billType", entity.BillType);
                parameters.Add("@details", table, "dbo.TB_Bill_SubcontractPlanBill");
                dbContext.Execute("GP_Save_SubcontractPlanBill", parameters, transaction: dbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                throw new BillHandleResultException(ex.Message);
            }
        }

        #endregion 保存业务数据

        #endregion 保存表

        #endregion 保存单据
    }
}
