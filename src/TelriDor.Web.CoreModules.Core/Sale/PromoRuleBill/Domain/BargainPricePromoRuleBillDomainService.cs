/*
 * Saves, approves and reloads a bargain-price promotion rule: one index row plus detail lists
 * keyed by product, VIP type, KID, EID, BID (two lists) and SID. Save and Pass each open a context
 * and a transaction and put the context and the entity into instance properties. They then run
 * SaveCore, which validates the bill, writes the index and reinserts every detail list under the
 * bill's ID. An insert takes its ID from a stored procedure; an update first deletes all old
 * detail rows. Pass then runs PassCore, which validates again and sets BillStatus to 1 in the same
 * transaction. LoadBill works on its own context, reading the index through a stored procedure and
 * each detail list through its own query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;

using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Validation;
using TelriDor.Web.CoreModules.Core.Storages.Stocks.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor;
using System.Data;
using TelriDor.Web.CoreModules.Core.Sale.PromoRule.Domain;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain
{
    /// <summary>
    /// Marked ITransientDependency. The protected properties below carry state for one Save or Pass
    /// call and are read by the private helpers, so a second call on the same instance overwrites
    /// them.
    /// </summary>
    public class BargainPricePromoRuleBillDomainService : IBargainPricePromoRuleBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Defaults to IocInstance.Log and can be replaced through the public setter. Every helper
        /// logs each caught database exception here before turning it into a bill error, except the
        /// detail-delete step.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Assigned by the using statements in Save and Pass and disposed when that block ends.
        /// Helpers read it and its Transaction, so they only work while one of those calls is
        /// running. LoadBill declares a local of the same name and leaves this property untouched.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being written. It is set before SaveCore and changed in place: BillIndexSave
        /// writes a new ID into it, and every detail row then reads that ID.
        /// </summary>
        protected BargainPricePromoRuleBillEntity PromoRuleBillEntity { get; set; }
        /// <summary>
        /// Set only by the constructor. Every Create call in this class passes an empty string.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Rebuilt by SaveCore and again by PassCore on the current context.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Rebuilt by SaveCore and again by PassCore from the current context and entity, so each
        /// phase validates what is held at that moment.
        /// </summary>
        protected IBargainPricePromoRuleBillDomainValidator Validator { get; set; }
        public BargainPricePromoRuleBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Writes the index and details in one transaction. On success, BillNumberid and MetaData
        /// both carry the bill ID; for a new bill this is the ID the insert procedure just
        /// assigned. A BillHandleResultException from validation or a helper is not rethrown: the
        /// transaction is rolled back and the exception's HandleResult is returned instead.
        /// </summary>
        public BillHandleResult Save(BargainPricePromoRuleBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            using (DbContext = DbContextFacotry.Create(""))
            {
                // Every write below passes DbContext.Transaction, so the index, the deletes and
                // the detail inserts commit or roll back together.
                DbContext.BeginTransaction();
                try
                {
                    // Must be set before SaveCore, which builds the validator and feeds all
                    // helpers from this property.
                    PromoRuleBillEntity = entity;
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    // Rolling back here also undoes the index write when a later detail insert
                    // raises the error.
                    DbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception is rolled back and then rethrown to the caller.
                    DbContext.Rollback();
                    throw ex;
                }
                // Built after the commit and after SaveCore has run, so a new bill reports the ID
                // it was just given.
                return new BillHandleResult { BillNumberid = PromoRuleBillEntity.ID, Type = MsgType.Success, Message = "促销方案保存成功！", MetaData = PromoRuleBillEntity.ID };
            }
        }

        public BargainPricePromoRuleBillOutputEntity LoadBill(int ID, int PromotionType)
        {
            BargainPricePromoRuleBillOutputEntity entity = new BargainPricePromoRuleBillOutputEntity();
            // A local context with no transaction; it shadows the DbContext property rather than
            // replacing it.
            using (DbContext DbContext = DbContextFacotry.Create(""))
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ID", ID);
                parameters.Add("@PromotionType", PromotionType);
                BargainPricePromoRuleBillOutputEntity m = DbContext.Query<BargainPricePromoRuleBillOutputEntity>("[Web_Stat_PromoRuleBillIndexDraftQuery]", parameters, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // Converts the stored PromoType into the rad31 and rad32 flags before the detail
                // lists are attached.
                entity = SetDataCkbValue(m);

                //会员
                List<PromoRuleBill_VipOutputEntity> vipEntities = DbContext.Query<PromoRuleBill_VipOutputEntity>("SELECT * FROM Bas_Promotion_VIPConfig WHERE PromotionID=@ID AND PromotionType =1 ORDER BY ID", parameters: parameters, commandType: CommandType.Text).ToList();

                List<PromoRuleBill_KTypeOutputEntity> ktypeEntities = DbContext.Query<PromoRuleBill_KTypeOutputEntity>(@"SELECT a.*,k.UserCode AS KUserCode,k.FullName AS KFullName,k.sonnum FROM Bas_Promotion_KConfig a LEFT JOIN Bas_Stock k ON a.KID=k.KID WHERE a.PromotionID=@ID AND PromotionType =1 ORDER BY a.ID", parameters: parameters, commandType: CommandType.Text).ToList();

                List<PromoRuleBill_ETypeOutputEntity> etypeEntities = DbContext.Query<PromoRuleBill_ETypeOutputEntity>(@"SELECT a.*,e.UserCode AS EUserCode,e.FullName AS EFullName,e.sonnum FROM Bas_Promotion_EConfig a LEFT JOIN Bas_Employee e ON a.EID=e.EID WHERE PromotionID=@ID AND PromotionType =1 ORDER BY a.ID", parameters: parameters, commandType: CommandType.Text).ToList();

                // Unlike the other lists, this query filters only by PromotionID. It joins the
                // unit name and the retail price for the row's own UID. Rows are ordered by
                // showorder, which the save numbers 1..n, so products come back in the order they
                // were saved.
                List<PromoRuleBill_PTypeOutputEntity> ptypeEntities = DbContext.Query<PromoRuleBill_PTypeOutputEntity>(@"SELECT a.*,PR.RetailPrice, p.UserCode AS UserCode,p.FullName AS FullName,U.FullName AS UNIT,u.UId,p.sonnum FROM Bas_PromotionBargainPrice_PConfig a LEFT JOIN Bas_PType p ON a.PTypeID=p.typeId
                LEFT JOIN dbo.Bas_PType_Unit U ON U.UId = a.UID
                LEFT JOIN dbo.Bas_PType_Price PR ON P.PID = PR.PID AND PR.UID = A.UID  WHERE PromotionID =@ID ORDER BY a.showorder", parameters: parameters, commandType: CommandType.Text).ToList();

                List<PromoRuleBill_BTypeOutputEntity> btypeEntities = DbContext.Query<PromoRuleBill_BTypeOutputEntity>(@"SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_BConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =1 ORDER BY a.ID", parameters: parameters, commandType: CommandType.Text).ToList();

                List<PromoRuleBill_STypeOutputEntity> stypeEntities = DbContext.Query<PromoRuleBill_STypeOutputEntity>(@"SELECT a.*,s.UserCode AS SUserCode,s.FullName AS SFullName,s.sonnum FROM Bas_Promotion_SConfig a LEFT JOIN Bas_SType s ON a.SID=s.SID WHERE PromotionID=@ID AND PromotionType =1 ORDER BY a.ID", parameters: parameters, commandType: CommandType.Text).ToList();

                // Deal B-type rows reuse the B-type output entity, so both lists have the same
                // shape.
                List<PromoRuleBill_BTypeOutputEntity> dbtypeEntities = DbContext.Query<PromoRuleBill_BTypeOutputEntity>(@"SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_DealBConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =1 ORDER BY a.ID", parameters: parameters, commandType: CommandType.Text).ToList();

                // When IfSType is off, Sid and SFullName are overwritten with fixed values,
                // whatever the index query returned.
                if (!UserConfigSetting.IfSType)
                {
                    entity.Sid = 2;
                    entity.SFullName = "默认分支机构";
                }

                // Each list is assigned even when empty, so callers get empty lists rather than
                // missing ones when a rule has no rows of that kind.
                entity.VipDetails = vipEntities;
                entity.KTypeDetails = ktypeEntities;
                entity.ETypeDetails = etypeEntities;
                entity.PTypeDetails = ptypeEntities;
                entity.BTypeDetails = btypeEntities;
                entity.STypeDetails = stypeEntities;
                entity.DBTypeDetails = dbtypeEntities;
            }
            return entity;
        }

        /// <summary>
        /// The order is required. Validation runs before anything is written. The index comes next
        /// because every detail row needs the bill ID. For an existing bill, the index step also
        /// deletes the old details, so the inserts that follow do not duplicate rows.
        /// </summary>
        private void SaveCore()
        {
            BaseUtil = new BaseDomainService(DbContext);
            Validator = new BargainPricePromoRuleBillDomainValidator(DbContext, PromoRuleBillEntity);
            // Runs inside the open transaction; a validation failure is expected to surface as a
            // BillHandleResultException that Save or Pass turns into a rollback.
            Validator.ProcessValidation();
            BillIndexSave();
            BillDetailDTSave();
        }
        /// <summary>
        /// Does everything Save does, then sets BillStatus to 1 in the same transaction, so a
        /// failed status update also undoes the save. The success result carries the ID in
        /// BillNumberid and ID instead of MetaData.
        /// </summary>
        public BillHandleResult Pass(BargainPricePromoRuleBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            using (DbContext = DbContextFacotry.Create(""))
            {
                DbContext.BeginTransaction();
                try
                {
                    PromoRuleBillEntity = entity;
                    // SaveCore runs first so that a new bill already has its ID when PassCore
                    // updates it.
                    SaveCore();
                    PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    DbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception ex)
                {
                    DbContext.Rollback();
                    throw ex;
                }
                return new BillHandleResult { BillNumberid = PromoRuleBillEntity.ID, Type = MsgType.Success, Message = "促销方案新增成功！", ID = PromoRuleBillEntity.ID };
            }
        }

        /// <summary>
        /// Runs only after SaveCore, so PromoRuleBillEntity.ID is the bill just written. It uses a
        /// fresh validator with PassProcessValidation, then marks the row with BillStatus 1.
        /// </summary>
        private void PassCore()
        {
            Validator = new BargainPricePromoRuleBillDomainValidator(DbContext, PromoRuleBillEntity);
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(DbContext);
            int returnvalue = 0;
            string ss = string.Empty;
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ID", PromoRuleBillEntity.ID);
                // The update joins the open transaction. A database error here is logged and
                // replaced by a fixed failure message.
                DbContext.Execute("UPDATE Bas_PromoRule SET BillStatus=1 WHERE ID=@ID", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.Text);
            }
            catch (Exception e)
            {
                this.Logger.Error(e);
                BillHandleResultException.ThrowError(true, $"促销方案新增失败，请确认后重试！");
            }
            if (returnvalue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(ss), ss);
                BillHandleResultException.ThrowError(true, $"促销方案新增失败，请确认后重试！【{returnvalue}】");
            }
        }
        /// <summary>
        /// An ID of 0 marks a new bill: the insert procedure returns its ID through an output
        /// parameter. Any other ID updates the existing index and clears all of its detail tables
        /// so they can be rewritten.
        /// </summary>
        private void BillIndexSave()
        {
            if (PromoRuleBillEntity.ID == 0)
            {
                int returnvalue = 0;
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BillCode", PromoRuleBillEntity.BillCode);
                    parameters.Add("@FullName", PromoRuleBillEntity.FullName);
                    parameters.Add("@VIPConfig", PromoRuleBillEntity.VIPConfig);
                    parameters.Add("@KConfig", PromoRuleBillEntity.KConfig);
                    parameters.Add("@EConfig", PromoRuleBillEntity.EConfig);
                    parameters.Add("@BConfig", PromoRuleBillEntity.BConfig);
                    parameters.Add("@DBConfig", PromoRuleBillEntity.DBConfig);
                    // A negative status is clamped to 0 on insert; for example, -1 becomes 0 and 1
                    // stays 1. The update path passes the value unchanged.
                    parameters.Add("@BillStatus", PromoRuleBillEntity.BillStatus < 0 ? 0 : PromoRuleBillEntity.BillStatus);
                    // The maker is always the current session's EID, not a value from the entity,
                    // on both insert and update.
                    parameters.Add("@Maker", SessionManager.EID);
                    parameters.Add("@Auditor", PromoRuleBillEntity.Auditor);
                    parameters.Add("@StartDate", PromoRuleBillEntity.StartDate);
                    parameters.Add("@EndDate", PromoRuleBillEntity.EndDate);
                    parameters.Add("@StartTime", PromoRuleBillEntity.StartTime);
                    parameters.Add("@EndTime", PromoRuleBillEntity.EndTime);
                    parameters.Add("@PromoType", PromoRuleBillEntity.PromoType);
                    parameters.Add("@EveryMon", PromoRuleBillEntity.EveryMon);
                    parameters.Add("@EveryTue", PromoRuleBillEntity.EveryTue);
                    parameters.Add("@EveryWed", PromoRuleBillEntity.EveryWed);
                    parameters.Add("@EveryThur", PromoRuleBillEntity.EveryThur);
                    parameters.Add("@EveryFri", PromoRuleBillEntity.EveryFri);
                    parameters.Add("@EverySat", PromoRuleBillEntity.EverySat);
                    parameters.Add("@EverySun", PromoRuleBillEntity.EverySun);
                    parameters.Add("@WhichDay", PromoRuleBillEntity.WhichDay);
                    parameters.Add("@WhichDayOfWeek", PromoRuleBillEntity.WhichDayOfWeek);
                    parameters.Add("@Comment", PromoRuleBillEntity.Comment);
                    parameters.Add("@IsTaxPrice", PromoRuleBillEntity.IsTaxPrice);
                    parameters.Add("@UIDType", PromoRuleBillEntity.UIDType);
                    parameters.Add("@WhichWeek", PromoRuleBillEntity.WhichWeek);
                    // Output parameter seeded with 0; the procedure's result is read back into
                    // returnvalue after Execute.
                    parameters.Add("@returnValue", returnvalue, DbType.Int32, ParameterDirection.Output);
                    DbContext.Execute("Gp_PromotionIndex_BargainPrice", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // For example, a returned 57 becomes the bill ID on the next lines. A returned
                    // -2 fails the check below, producing an error message ending in " -2", and
                    // the ID stays 0.
                    returnvalue = parameters.Get<int>("@returnValue");
                }
                catch (Exception e)
                {
                    this.Logger.Error(e);
                    // When Execute throws, the output has not been read and returnvalue is still
                    // 0, so the exception's own message is what gets passed on.
                    if (returnvalue < 0)
                    {
                        BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnvalue}");
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, e.Message);
                    }
                }
                BillHandleResultException.ThrowError(returnvalue < 0, $"创建单据索引失败，请确认后重试！ {returnvalue}");
                // Written back into the shared entity; every detail save and the success result
                // read this ID.
                PromoRuleBillEntity.ID = returnvalue;
            }
            else
            {
                // The update procedure returns no output. Its parameters are named, so the order
                // in which they are added does not matter.
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@ID", PromoRuleBillEntity.ID);
                    parameters.Add("@BillCode", PromoRuleBillEntity.BillCode);
                    parameters.Add("@FullName", PromoRuleBillEntity.FullName);
                    parameters.Add("@VIPConfig", PromoRuleBillEntity.VIPConfig);
                    parameters.Add("@KConfig", PromoRuleBillEntity.KConfig);
                    parameters.Add("@EConfig", PromoRuleBillEntity.EConfig);
                    parameters.Add("@BConfig", PromoRuleBillEntity.BConfig);
                    parameters.Add("@DBConfig", PromoRuleBillEntity.DBConfig);
                    parameters.Add("@BillStatus", PromoRuleBillEntity.BillStatus);
                    parameters.Add("@Maker", SessionManager.EID);
                    parameters.Add("@Auditor", PromoRuleBillEntity.Auditor);
                    parameters.Add("@StartDate", PromoRuleBillEntity.StartDate);
                    parameters.Add("@EndDate", PromoRuleBillEntity.EndDate);
                    parameters.Add("@StartTime", PromoRuleBillEntity.StartTime);
                    parameters.Add("@EndTime", PromoRuleBillEntity.EndTime);
                    parameters.Add("@PromoType", PromoRuleBillEntity.PromoType);
                    parameters.Add("@EveryMon", PromoRuleBillEntity.EveryMon);
                    parameters.Add("@EveryTue", PromoRuleBillEntity.EveryTue);
                    parameters.Add("@EveryWed", PromoRuleBillEntity.EveryWed);
                    parameters.Add("@EveryThur", PromoRuleBillEntity.EveryThur);
                    parameters.Add("@EveryFri", PromoRuleBillEntity.EveryFri);
                    parameters.Add("@EverySat", PromoRuleBillEntity.EverySat);
                    parameters.Add("@EverySun", PromoRuleBillEntity.EverySun);
                    parameters.Add("@WhichDay", PromoRuleBillEntity.WhichDay);
                    parameters.Add("@WhichDayOfWeek", PromoRuleBillEntity.WhichDayOfWeek);
                    parameters.Add("@IsTaxPrice", PromoRuleBillEntity.IsTaxPrice);
                    parameters.Add("@UIDType", PromoRuleBillEntity.UIDType);
                    parameters.Add("@WhichWeek", PromoRuleBillEntity.WhichWeek);
                    parameters.Add("@Comment", PromoRuleBillEntity.Comment);
                    DbContext.Execute("Gp_UpdatePromoIndex_Bargain", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception e)
                {
                    this.Logger.Error(e);
                    BillHandleResultException.ThrowError(true, e.Message);
                }

                // Removes every old detail row for this bill: six tables are filtered by
                // PromotionType 1, and the product table by PromotionID alone. BillDetailDTSave
                // then reinserts the current lists in the same transaction. A list that is now
                // empty, or whose flag is off, stays deleted.
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@PromoRuleID", PromoRuleBillEntity.ID);
                    DbContext.Execute($"DELETE Bas_Promotion_BConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.Text);
                    DbContext.Execute($"DELETE Bas_Promotion_EConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.Text);
                    DbContext.Execute($"DELETE Bas_Promotion_KConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.Text);
                    DbContext.Execute($"DELETE Bas_PromotionBargainPrice_PConfig WHERE PromotionID=@PromoRuleID", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.Text);
                    DbContext.Execute($"DELETE Bas_Promotion_DealBConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.Text);
                    DbContext.Execute($"DELETE Bas_Promotion_SConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.Text);
                    DbContext.Execute($"DELETE Bas_Promotion_VIPConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.Text);
                }
                catch (Exception)
                {
                    // This catch does not log; any delete failure becomes this fixed message.
                    BillHandleResultException.ThrowError(true, "系统修改明细失败，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// Each list is written only when it has items and its flag allows it. The product list
        /// needs PConfig equal to 0, while the VIP, K, E, B and deal B lists need their flag equal
        /// to 1. The S list is written whenever it has items.
        /// </summary>
        private void BillDetailDTSave()
        {
            if (PromoRuleBillEntity.PConfig == 0 && PromoRuleBillEntity.PTypeDetails.Count > 0)
            {
                PromoRule_Detail_BargainPrice_PConfigSave();
            }
            if (PromoRuleBillEntity.STypeDetails.Count > 0)
            {
                PromoRule_Detail_STypeConfigDetailSave();
            }
            if (PromoRuleBillEntity.VipDetails.Count > 0 && PromoRuleBillEntity.VIPConfig == 1)
            {
                PromoRule_Detail_VIPConfigDetailSave();
            }
            if (PromoRuleBillEntity.KTypeDetails.Count > 0 && PromoRuleBillEntity.KConfig == 1)
            {
                PromoRule_Detail_KTypeConfigDetailSave();
            }
            if (PromoRuleBillEntity.ETypeDetails.Count > 0 && PromoRuleBillEntity.EConfig == 1)
            {
                PromoRule_Detail_ETypeConfigDetailSave();
            }
            if (PromoRuleBillEntity.BTypeDetails.Count > 0 && PromoRuleBillEntity.BConfig == 1)
            {
                PromoRule_Detail_BTypeConfigDetailSave();
            }
            if (PromoRuleBillEntity.DBTypeDetails.Count > 0 && PromoRuleBillEntity.DBConfig == 1)
            {
                PromoRule_Detail_DBTypeConfigDetailSave();
            }
        }

        private void PromoRule_Detail_BTypeConfigDetailSave()
        {
            DataTable dt = new DataTable();
            new string[] { "PromoRuleID", "BID", "Comment", "PromotionType" }.ToList().ForEach(s => dt.Columns.Add(s));
            foreach (var item in PromoRuleBillEntity.BTypeDetails)
            {
                DataRow dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["BID"] = item.BID;
                dr["Comment"] = item.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                DbContext.Execute("GP_InsertPromotion_BConfigDT", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// Same shape as the B-type save, but it reads DBTypeDetails and calls the deal B-type
        /// procedure.
        /// </summary>
        private void PromoRule_Detail_DBTypeConfigDetailSave()
        {
            DataTable dt = new DataTable();
            new string[] { "PromoRuleID", "BID", "Comment", "PromotionType" }.ToList().ForEach(s => dt.Columns.Add(s));
            foreach (var item in PromoRuleBillEntity.DBTypeDetails)
            {
                DataRow dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["BID"] = item.BID;
                dr["Comment"] = item.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                DbContext.Execute("GP_InsertPromotion_DBConfigDT", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        private void PromoRule_Detail_ETypeConfigDetailSave()
        {
            DataTable dt = new DataTable();
            new string[] { "PromoRuleID", "EID", "Comment", "PromotionType" }.ToList().ForEach(s => dt.Columns.Add(s));
            foreach (var item in PromoRuleBillEntity.ETypeDetails)
            {
                DataRow dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["EID"] = item.EID;
                dr["Comment"] = item.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                DbContext.Execute("Gp_InsertPromotion_EConfigDT", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        private void PromoRule_Detail_KTypeConfigDetailSave()
        {
            DataTable dt = new DataTable();
            new string[] { "PromoRuleID", "KID", "Comment", "PromotionType" }.ToList().ForEach(s => dt.Columns.Add(s));
            foreach (var item in PromoRuleBillEntity.KTypeDetails)
            {
                DataRow dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["KID"] = item.KID;
                dr["Comment"] = item.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                DbContext.Execute("Gp_InsertPromotion_KConfigDT", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// One row per SID item with the bill ID and PromotionType, sent to the S config procedure.
        /// </summary>
        private void PromoRule_Detail_STypeConfigDetailSave()
        {
            DataTable dt = new DataTable();
            new string[] { "PromoRuleID", "SID", "Comment", "PromotionType" }.ToList().ForEach(s => dt.Columns.Add(s));
            foreach (var item in PromoRuleBillEntity.STypeDetails)
            {
                DataRow dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["SID"] = item.SID;
                dr["Comment"] = item.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }
            // If no rows were built, a single row with SID 2 and an empty comment is added, so the
            // procedure always receives at least one row.
            if (dt.Rows.Count == 0)
            {
                DataRow dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["SID"] = 2;
                dr["Comment"] = "";
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                DbContext.Execute("GP_InsertPromotion_SConfigDT", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// Product rows also carry the unit, the bargain price and a display order, and they are
        /// sent to the bargain-price product procedure.
        /// </summary>
        private void PromoRule_Detail_BargainPrice_PConfigSave()
        {
            DataTable dt = new DataTable();
            new string[] { "PromoRuleID", "UID", "Comment", "PromotionType", "PTypeid", "BargainPrice", "ShowOrder" }.ToList().ForEach(s => dt.Columns.Add(s));
            // ShowOrder counts from 1 in list order; for example, three products get 1, 2 and 3.
            // LoadBill sorts by this value.
            int i = 1;
            foreach (var item in PromoRuleBillEntity.PTypeDetails)
            {
                DataRow dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["UID"] = item.UID;
                dr["Comment"] = item.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dr["PTypeid"] = item.PTypeID;
                dr["BargainPrice"] = item.BargainPrice;
                dr["ShowOrder"] = i;
                dt.Rows.Add(dr);
                i++;
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                DbContext.Execute("GP_InsertPromotionBargainPrice_PConfig", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        private void PromoRule_Detail_VIPConfigDetailSave()
        {
            DataTable dt = new DataTable();
            new string[] { "PromoRuleID", "VipTypeID", "Comment", "PromotionType" }.ToList().ForEach(s => dt.Columns.Add(s));
            foreach (var item in PromoRuleBillEntity.VipDetails)
            {
                DataRow dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["VipTypeID"] = item.VipTypeID;
                dr["Comment"] = item.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                DbContext.Execute("Gp_InsertPromotion_VIPConfigDT", parameters: parameters, transaction: DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// Maps the stored PromoType to UI flags. 2 sets rad31. 3 is rewritten to 2 and sets rad32,
        /// so the two are told apart only by the flags afterwards. Other values pass through
        /// unchanged.
        /// </summary>
        private BargainPricePromoRuleBillOutputEntity SetDataCkbValue(BargainPricePromoRuleBillOutputEntity entity)
        {
            switch (entity.PromoType)
            {
                case 2: entity.rad31 = true; break;
                // Example: a stored PromoType of 3 is returned as PromoType 2 with rad32 true and
                // rad31 left at its default.
                case 3: entity.PromoType = 2; entity.rad32 = true; break;
            }
            return entity;
        }
    }
}
