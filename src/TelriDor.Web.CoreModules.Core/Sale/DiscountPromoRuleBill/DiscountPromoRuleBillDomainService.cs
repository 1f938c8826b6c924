/*
 * Saves and loads a discount promotion rule bill: a header row plus detail lists for the VIP, K,
 * E, B, DB and S configurations, and a product list that carries a discount per item. Save opens
 * one context and transaction and stores the incoming entity in instance properties. SaveCore then
 * inserts or updates the header through a stored procedure. After that, it writes each enabled
 * detail list as a DataTable passed to its own stored procedure. On update, every existing detail
 * row is deleted before the lists are rewritten, so the header step must run first and supply the
 * ID each detail row refers to. LoadBill reads the header through a stored procedure and each
 * detail list with a separate query.
 */
using System;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;
using GalbeniaWeb = Galbenia.Dependency;
using TelriDor.Web.CoreModules.Core.Sale.BillManage.Queries.Outputs;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain.CommonDetail.Queries.Outputs;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Queries.Inputs;
using TelriDor.Web.CoreModules.Core.Common.Domain.GoodsDetail.Commands.Inputs;

namespace TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill
{
    /// <summary>
    /// DiscountPromoRuleDomainService
    /// </summary>
    public class DiscountPromoRuleBillDomainService : IDiscountPromoRuleBillDomainService, GalbeniaWeb.ITransientDependency
    {
        #region 属性

        /// <summary>
        /// DbContext实例
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 贸易单据实例
        /// </summary>
        protected DiscountPromoRuleBillEntity PromoRuleBillEntity { get; set; }

        /// <summary>
        /// IocInstance
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// TelriDor.DbConnection.IDbContextFactory
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 基础业务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public DiscountPromoRuleBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is kept; each Save and LoadBill call creates and disposes its own
            // context from it.
            this.DbContextFacotry = dbContextFacotry;
        }
        #region 保存单据

        /// <summary>
        ///  保存单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(DiscountPromoRuleBillEntity entity)
        {
            // The check runs before any connection is opened, so a null entity costs no database
            // work.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The context goes into the DbContext property so the private steps can reach it and
            // its Transaction. The using block disposes it when Save ends. Per-call state
            // (DbContext, PromoRuleBillEntity, BaseUtil) lives on the instance, so overlapping
            // Save calls on one instance would share it.
            using (this.DbContext = DbContextFacotry.Create(""))
            {
                // The transaction begins before any write so the header, the detail deletes and
                // the detail inserts commit or roll back as one unit.
                this.DbContext.BeginTransaction();
                try
                {
                    // This must be set before SaveCore, because every private step reads this
                    // property and BillIndexSave writes the new header ID back into it.
                    this.PromoRuleBillEntity = entity;
                    SaveCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // The private steps report failures through
                    // BillHandleResultException.ThrowError. The rollback undoes whatever header or
                    // detail writes were already made, and the result carried by the exception is
                    // returned instead of being thrown.
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception also rolls back all writes made in this call, then
                    // propagates to the caller.
                    this.DbContext.Rollback();
                    throw ex;
                }


                // This point is reached only after a successful commit. For a new bill, the ID
                // here is the value the insert procedure returned in BillIndexSave.
                BillHandleResult handleResult = new BillHandleResult();

                // BillNumberid and MetaData both carry the header ID, so a caller can read it from
                // either field.
                handleResult.BillNumberid = PromoRuleBillEntity.ID;
                handleResult.Type = MsgType.Success;
                handleResult.Message = "促销方案保存成功！";
                handleResult.MetaData = PromoRuleBillEntity.ID;

                return handleResult;
            }
        }
        #endregion

        #region 加载单据详情

        /// <summary>
        /// 加载单据详情
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="PromotionType"></param>
        /// <returns></returns>
        public DiscountPromoRuleBillOutputEntity LoadBill(int ID, int PromotionType)
        {
            // This instance is replaced a few lines down by whatever SetDataCkbValue returns for
            // the queried header row.
            DiscountPromoRuleBillOutputEntity entity = new DiscountPromoRuleBillOutputEntity();
            using (var db = DbContextFacotry.Create(""))
            {
                // One parameter set serves the header procedure and all detail queries. The detail
                // queries use only @ID and compare PromotionType with a fixed 2 rather than with
                // the passed value.
                var param = new SqlDbParameters();
                param.Add("@ID", ID);
                param.Add("@PromotionType", PromotionType);

                // The procedure's first row becomes the header; any further rows are ignored.
                var list = db.Query<DiscountPromoRuleBillOutputEntity>("[Web_Stat_PromoRuleBillIndexDraftQuery]", param, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // PromoType is mapped onto the rad31/rad32 flags before the detail lists are
                // attached.
                entity = SetDataCkbValue(list);

                // Each configuration list is ordered by its row ID. The joined lists use LEFT
                // JOIN, so a configuration row is still returned when its referenced record is
                // missing, with the joined code and name left null.
                entity.VipDetails = db.Query<PromoRuleBill_VipOutputEntity>(@"SELECT * FROM Bas_Promotion_VIPConfig WHERE PromotionID=@ID AND PromotionType =2 ORDER BY ID", param).ToList();
                entity.KTypeDetails = db.Query<PromoRuleBill_KTypeOutputEntity>(@"SELECT a.*,k.UserCode AS KUserCode,k.FullName AS KFullName,k.sonnum FROM Bas_Promotion_KConfig a LEFT JOIN Bas_Stock k ON a.KID=k.KID WHERE a.PromotionID=@ID AND PromotionType =2 ORDER BY a.ID", param).ToList();
                entity.ETypeDetails = db.Query<PromoRuleBill_ETypeOutputEntity>(@"SELECT a.*,e.UserCode AS EUserCode,e.FullName AS EFullName,e.sonnum FROM Bas_Promotion_EConfig a LEFT JOIN Bas_Employee e ON a.EID=e.EID WHERE PromotionID=@ID AND PromotionType =2 ORDER BY a.ID", param).ToList();
                // Unlike the other lists, the product list is filtered by PromotionID alone and
                // ordered by ShowOrder. The save path numbers ShowOrder from 1 in list order, so
                // products come back in the order they were saved.
                entity.PTypeDetails = db.Query<PromotionDiscount_PTypeOutputEntity>(@"SELECT  a.* ,
                                                                                                p.UserCode AS UserCode ,
                                                                                                p.FullName AS FullName ,
                                                                                                p.sonnum
                                                                                        FROM    dbo.Bas_PromotionDiscount_PConfig a
                                                                                                LEFT JOIN Bas_PType p ON a.PTypeID = p.typeId
                                                                                        WHERE   PromotionID = @ID ORDER BY a.ShowOrder", param).ToList();
                entity.BTypeDetails = db.Query<PromoRuleBill_BTypeOutputEntity>(@"SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_BConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =2 ORDER BY a.ID", param).ToList();
                entity.STypeDetails = db.Query<PromoRuleBill_STypeOutputEntity>(@"SELECT a.*,s.UserCode AS SUserCode,s.FullName AS SFullName,s.sonnum FROM Bas_Promotion_SConfig a LEFT JOIN Bas_SType s ON a.SID=s.SID WHERE PromotionID=@ID AND PromotionType =2 ORDER BY a.ID", param).ToList();
                // The DB list reuses the B output type and the Bas_BType join but reads
                // Bas_Promotion_DealBConfig, so it gets the same B-prefixed code and name columns.
                entity.DBTypeDetails = db.Query<PromoRuleBill_BTypeOutputEntity>(@"SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_DealBConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =2 ORDER BY a.ID", param).ToList();
            }

            // With the IfSType setting off, the loaded branch fields are overwritten with Sid 2
            // and the fixed name "默认分支机构", whatever the header row held.
            if (UserConfigSetting.IfSType == false)
            {
                entity.Sid = 2;
                entity.SFullName = "默认分支机构";
            }

            return entity;

        }
        #endregion


        #region 保存单据私有方法

        /// <summary>
        /// 单据主处理方法
        /// </summary>
        private void SaveCore()
        {
            // BaseUtil is built over the context of the current Save. The header is saved before
            // the details because detail rows need the header ID and, on update, the header step
            // clears the old detail rows.
            this.BaseUtil = new BaseDomainService(this.DbContext);
            this.BillIndexSave();
            this.BillDetailDTSave();
        }

        /// <summary>
        /// 单据主表
        /// </summary>
        private void BillIndexSave()
        {
            // An ID of 0 marks a new bill, which goes through the insert procedure. Any other ID
            // updates the existing header and clears its detail rows.
            if (this.PromoRuleBillEntity.ID == 0)
            {
                int number = 0;
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillCode", PromoRuleBillEntity.BillCode);
                    param.Add("@FullName", PromoRuleBillEntity.FullName);
                    param.Add("@VIPConfig", PromoRuleBillEntity.VIPConfig);
                    param.Add("@KConfig", PromoRuleBillEntity.KConfig);
                    param.Add("@EConfig", PromoRuleBillEntity.EConfig);
                    param.Add("@BConfig", PromoRuleBillEntity.BConfig);
                    param.Add("@DBConfig", PromoRuleBillEntity.DBConfig);
                    // On insert, a negative BillStatus is clamped to 0 (for example -1 is sent as
                    // 0). The update branch passes BillStatus unchanged.
                    param.Add("@BillStatus", PromoRuleBillEntity.BillStatus < 0 ? 0 : PromoRuleBillEntity.BillStatus);
                    // Maker, and later @EID, come from the session's EID rather than from the
                    // entity.
                    param.Add("@Maker", SessionManager.EID);
                    param.Add("@Auditor", PromoRuleBillEntity.Auditor);
                    param.Add("@StartDate", PromoRuleBillEntity.StartDate);
                    param.Add("@EndDate", PromoRuleBillEntity.EndDate);
                    param.Add("@StartTime", PromoRuleBillEntity.StartTime);
                    param.Add("@EndTime", PromoRuleBillEntity.EndTime);
                    param.Add("@PromoType", PromoRuleBillEntity.PromoType);
                    param.Add("@EveryMon", PromoRuleBillEntity.EveryMon);
                    param.Add("@EveryTue", PromoRuleBillEntity.EveryTue);
                    param.Add("@EveryWed", PromoRuleBillEntity.EveryWed);
                    param.Add("@EveryThur", PromoRuleBillEntity.EveryThur);
                    param.Add("@EveryFri", PromoRuleBillEntity.EveryFri);
                    param.Add("@EverySat", PromoRuleBillEntity.EverySat);
                    param.Add("@EverySun", PromoRuleBillEntity.EverySun);

                    param.Add("@WhichDay", PromoRuleBillEntity.WhichDay);
                    param.Add("@WhichDayOfWeek", PromoRuleBillEntity.WhichDayOfWeek);
                    param.Add("@Discount", PromoRuleBillEntity.Discount);
                    param.Add("@NotIncludeBargains", PromoRuleBillEntity.NotIncludeBargains);
                    // PConfig is inverted on the way to the procedure: an entity value of 1 is
                    // sent as 0, and any other value (0, 2, …) is sent as 1. BillDetailDTSave
                    // writes product rows only when the entity value is 0, which is sent as 1.
                    param.Add("@PConfig", PromoRuleBillEntity.PConfig == 1 ? 0 : 1);
                    param.Add("@Comment", PromoRuleBillEntity.Comment);
                    param.Add("@WhichWeek", PromoRuleBillEntity.WhichWeek);
                    param.Add("@EID", SessionManager.EID);
                    // This output parameter receives the procedure's result, which is read back as
                    // the new header ID.
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    DbContext.Execute("Gp_PromotionIndex_Discount", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // The output value can only be read after Execute has returned.
                    number = param.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // Any failure is logged and converted into a BillHandleResultException
                    // carrying the original message, so Save rolls back and returns a result
                    // instead of throwing.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                // A negative return value is treated as a failure of the insert, and the value is
                // appended to the message shown to the user.
                if (number < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", number));
                }

                // The ID is written back so every detail step stamps its rows with it and Save
                // returns it to the caller.
                PromoRuleBillEntity.ID = number;
            }
            else
            {
                // This update call sends the same fields as the insert, plus @ID, and no output
                // parameter, since the ID is already known.
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@ID", PromoRuleBillEntity.ID);
                    param.Add("@BillCode", PromoRuleBillEntity.BillCode);
                    param.Add("@FullName", PromoRuleBillEntity.FullName);
                    param.Add("@VIPConfig", PromoRuleBillEntity.VIPConfig);
                    param.Add("@KConfig", PromoRuleBillEntity.KConfig);
                    param.Add("@EConfig", PromoRuleBillEntity.EConfig);
                    param.Add("@BConfig", PromoRuleBillEntity.BConfig);
                    param.Add("@DBConfig", PromoRuleBillEntity.DBConfig);
                    param.Add("@BillStatus", PromoRuleBillEntity.BillStatus);
                    param.Add("@Maker", SessionManager.EID);
                    param.Add("@Auditor", PromoRuleBillEntity.Auditor);
                    param.Add("@StartDate", PromoRuleBillEntity.StartDate);
                    param.Add("@EndDate", PromoRuleBillEntity.EndDate);
                    param.Add("@StartTime", PromoRuleBillEntity.StartTime);
                    param.Add("@EndTime", PromoRuleBillEntity.EndTime);
                    param.Add("@PromoType", PromoRuleBillEntity.PromoType);
                    param.Add("@EveryMon", PromoRuleBillEntity.EveryMon);
                    param.Add("@EveryTue", PromoRuleBillEntity.EveryTue);
                    param.Add("@EveryWed", PromoRuleBillEntity.EveryWed);
                    param.Add("@EveryThur", PromoRuleBillEntity.EveryThur);
                    param.Add("@EveryFri", PromoRuleBillEntity.EveryFri);
                    param.Add("@EverySat", PromoRuleBillEntity.EverySat);
                    param.Add("@EverySun", PromoRuleBillEntity.EverySun);
                    param.Add("@WhichDay", PromoRuleBillEntity.WhichDay);
                    param.Add("@WhichDayOfWeek", PromoRuleBillEntity.WhichDayOfWeek);
                    param.Add("@WhichWeek", PromoRuleBillEntity.WhichWeek);
                    param.Add("@Discount", PromoRuleBillEntity.Discount);
                    param.Add("@NotIncludeBargains", PromoRuleBillEntity.NotIncludeBargains);
                    param.Add("@PConfig", PromoRuleBillEntity.PConfig == 1 ? 0 : 1);
                    param.Add("@Comment", PromoRuleBillEntity.Comment);
                    param.Add("@EID", SessionManager.EID);
                    DbContext.Execute("Gp_UpdatePromoIndex_Discount", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }

                //清掉从表
                try
                {
                    // All seven detail sets are deleted so BillDetailDTSave can rewrite them from
                    // scratch. Any list that step skips (flag off or list empty) ends up with no
                    // rows. The product rows are deleted by PromotionID alone, matching the load
                    // query. A failure here reports a fixed message and is not logged.
                    var param = new SqlDbParameters();
                    param.Add("@PromoRuleID", PromoRuleBillEntity.ID);
                    DbContext.Execute("DELETE Bas_Promotion_BConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", param, DbContext.Transaction);
                    DbContext.Execute("DELETE Bas_Promotion_EConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", param, DbContext.Transaction);
                    DbContext.Execute("DELETE Bas_Promotion_KConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", param, DbContext.Transaction);
                    DbContext.Execute("DELETE Bas_PromotionDiscount_PConfig WHERE PromotionID=@PromoRuleID", param, DbContext.Transaction);
                    DbContext.Execute("DELETE Bas_Promotion_DealBConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", param, DbContext.Transaction);
                    DbContext.Execute("DELETE Bas_Promotion_SConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", param, DbContext.Transaction);
                    DbContext.Execute("DELETE Bas_Promotion_VIPConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", param, DbContext.Transaction);
                }
                catch (Exception)
                {
                    BillHandleResultException.ThrowError(true, "系统修改明细失败，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 单据从表
        /// </summary>
        private void BillDetailDTSave()
        {
            // Each list is written only when it has items. The VIP, K, E, B and DB lists also need
            // their flag equal to 1, and the product list needs PConfig equal to 0. The S list
            // depends only on having items.
            if (this.PromoRuleBillEntity.PConfig == 0 && this.PromoRuleBillEntity.PTypeDetails.Count > 0)
            {
                PromoRule_Detail_Discount_PConfigSave();
            }
            if (this.PromoRuleBillEntity.STypeDetails.Count > 0)
            {
                PromoRule_Detail_STypeConfigDetailSave();
            }
            if (this.PromoRuleBillEntity.VipDetails.Count > 0 && this.PromoRuleBillEntity.VIPConfig == 1)
            {
                PromoRule_Detail_VIPConfigDetailSave();
            }
            if (this.PromoRuleBillEntity.KTypeDetails.Count > 0 && this.PromoRuleBillEntity.KConfig == 1)
            {
                PromoRule_Detail_KTypeConfigDetailSave();
            }
            if (this.PromoRuleBillEntity.ETypeDetails.Count > 0 && this.PromoRuleBillEntity.EConfig == 1)
            {
                PromoRule_Detail_ETypeConfigDetailSave();
            }
            if (this.PromoRuleBillEntity.BTypeDetails.Count > 0 && this.PromoRuleBillEntity.BConfig == 1)
            {
                PromoRule_Detail_BTypeConfigDetailSave();
            }
            if (this.PromoRuleBillEntity.DBTypeDetails.Count > 0 && this.PromoRuleBillEntity.DBConfig == 1)
            {
                PromoRule_Detail_DBTypeConfigDetailSave();
            }
        }
        /// <summary>
        /// BconfigDT
        /// </summary>
        private void PromoRule_Detail_BTypeConfigDetailSave()
        {
            // The columns are added by name only, so DataTable gives each one the string type and
            // each value is stored as text. The procedure receives the whole table through one
            // @details parameter.
            DataTable configtable = new DataTable();
            string[] cols = { "PromoRuleID", "BID", "Comment", "PromotionType" };
            foreach (var item in cols) configtable.Columns.Add(item);

            foreach (var item in PromoRuleBillEntity.BTypeDetails)
            {
                DataRow row = configtable.NewRow();
                // Every row takes the header ID set by BillIndexSave and the entity's
                // PromotionType, not a per-item value.
                row["PromoRuleID"] = PromoRuleBillEntity.ID;
                row["BID"] = item.BID;
                row["Comment"] = item.Comment;
                row["PromotionType"] = PromoRuleBillEntity.PromotionType;
                configtable.Rows.Add(row);
            }

            try
            {
                var parames = new SqlDbParameters();
                parames.Add("@details", configtable);
                // This runs inside the Save transaction, so a failure here also undoes the header
                // write.
                DbContext.Execute("GP_InsertPromotion_BConfigDT", parames, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// DBconfigDT
        /// </summary>
        private void PromoRule_Detail_DBTypeConfigDetailSave()
        {
            // This has the same shape as the B list and uses the same column names, but it reads
            // DBTypeDetails and calls its own insert procedure.
            DataTable configtable = new DataTable();
            string[] cols = { "PromoRuleID", "BID", "Comment", "PromotionType" };
            foreach (var item in cols) configtable.Columns.Add(item);

            foreach (var item in PromoRuleBillEntity.DBTypeDetails)
            {
                DataRow row = configtable.NewRow();
                row["PromoRuleID"] = PromoRuleBillEntity.ID;
                row["BID"] = item.BID;
                row["Comment"] = item.Comment;
                row["PromotionType"] = PromoRuleBillEntity.PromotionType;
                configtable.Rows.Add(row);
            }

            try
            {

                var parames = new SqlDbParameters();
                parames.Add("@details", configtable);
                DbContext.Execute("GP_InsertPromotion_DBConfigDT", parames, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// EconfigDT
        /// </summary>
        private void PromoRule_Detail_ETypeConfigDetailSave()
        {
            // This builds the E list with EID as the key column. It is written only when EConfig
            // is 1.
            DataTable configtable = new DataTable();
            string[] cols = { "PromoRuleID", "EID", "Comment", "PromotionType" };
            foreach (var item in cols) configtable.Columns.Add(item);

            foreach (var item in PromoRuleBillEntity.ETypeDetails)
            {
                DataRow row = configtable.NewRow();
                row["PromoRuleID"] = PromoRuleBillEntity.ID;
                row["EID"] = item.EID;
                row["Comment"] = item.Comment;
                row["PromotionType"] = PromoRuleBillEntity.PromotionType;
                configtable.Rows.Add(row);
            }

            try
            {
                var parames = new SqlDbParameters();
                parames.Add("@details", configtable);
                DbContext.Execute("Gp_InsertPromotion_EConfigDT", parames, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        ///  KconfigDT
        /// </summary>
        private void PromoRule_Detail_KTypeConfigDetailSave()
        {
            // This builds the K list with KID as the key column. It is written only when KConfig
            // is 1.
            DataTable configtable = new DataTable();
            string[] cols = { "PromoRuleID", "KID", "Comment", "PromotionType" };
            foreach (var item in cols) configtable.Columns.Add(item);

            foreach (var item in PromoRuleBillEntity.KTypeDetails)
            {
                DataRow row = configtable.NewRow();
                row["PromoRuleID"] = PromoRuleBillEntity.ID;
                row["KID"] = item.KID;
                row["Comment"] = item.Comment;
                row["PromotionType"] = PromoRuleBillEntity.PromotionType;
                configtable.Rows.Add(row);
            }

            try
            {
                var parames = new SqlDbParameters();
                parames.Add("@details", configtable);
                DbContext.Execute("Gp_InsertPromotion_KConfigDT", parames, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// SconfigDT
        /// </summary>
        private void PromoRule_Detail_STypeConfigDetailSave()
        {
            // This builds the S list with SID as the key column. Unlike the flagged lists, it is
            // written whenever STypeDetails has items.
            DataTable configtable = new DataTable();
            string[] cols = { "PromoRuleID", "SID", "Comment", "PromotionType" };
            foreach (var item in cols) configtable.Columns.Add(item);

            foreach (var item in PromoRuleBillEntity.STypeDetails)
            {
                DataRow row = configtable.NewRow();
                row["PromoRuleID"] = PromoRuleBillEntity.ID;
                row["SID"] = item.SID;
                row["Comment"] = item.Comment;
                row["PromotionType"] = PromoRuleBillEntity.PromotionType;
                configtable.Rows.Add(row);
            }

            if (configtable.Rows.Count == 0)
            {
                DataRow row = configtable.NewRow();
                row["PromoRuleID"] = PromoRuleBillEntity.ID;
                row["SID"] = 2;
                row["Comment"] = "";
                row["PromotionType"] = PromoRuleBillEntity.PromotionType;
                configtable.Rows.Add(row);
            }

            try
            {
                var parames = new SqlDbParameters();
                parames.Add("@details", configtable);
                DbContext.Execute("GP_InsertPromotion_SConfigDT", parames, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        ///<summary>
        ///GP_InsertPromotionDiscount_PConfig
        /// </summary>
        private void PromoRule_Detail_Discount_PConfigSave()
        {
            // Besides the common columns, this table carries each product's PTypeid and Discount,
            // plus a ShowOrder that LoadBill sorts by.
            DataTable configtable = new DataTable();
            string[] cols = { "PromoRuleID", "Comment", "PromotionType", "PTypeid", "Discount", "ShowOrder" };
            foreach (var item in cols) configtable.Columns.Add(item);

            // ShowOrder is numbered from 1 in list order. For example, three products get 1, 2 and
            // 3, which reproduces their order on load.
            int i = 1;
            foreach (var item in PromoRuleBillEntity.PTypeDetails)
            {
                DataRow row = configtable.NewRow();
                row["PromoRuleID"] = PromoRuleBillEntity.ID;
                row["Comment"] = item.Comment;
                row["PromotionType"] = PromoRuleBillEntity.PromotionType;
                row["PTypeid"] = item.PTypeID;
                row["Discount"] = item.Discount;
                row["ShowOrder"] = i;
                configtable.Rows.Add(row);
                i++;
            }

            try
            {
                var parames = new SqlDbParameters();
                parames.Add("@details", configtable);
                // Among the detail procedures, only this one also receives the session EID.
                parames.Add("@EID", SessionManager.EID);
                DbContext.Execute("GP_InsertPromotionDiscount_PConfig", parames, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// VIPconfigDT
        /// </summary>
        private void PromoRule_Detail_VIPConfigDetailSave()
        {
            // This builds the VIP list with VipTypeID as the key column. It is written only when
            // VIPConfig is 1.
            DataTable configtable = new DataTable();
            string[] cols = { "PromoRuleID", "VipTypeID", "Comment", "PromotionType" };
            foreach (var item in cols) configtable.Columns.Add(item);

            foreach (var item in PromoRuleBillEntity.VipDetails)
            {
                DataRow row = configtable.NewRow();
                row["PromoRuleID"] = PromoRuleBillEntity.ID;
                row["VipTypeID"] = item.VipTypeID;
                row["Comment"] = item.Comment;
                row["PromotionType"] = PromoRuleBillEntity.PromotionType;
                configtable.Rows.Add(row);
            }

            try
            {
                var parames = new SqlDbParameters();
                parames.Add("@details", configtable);
                DbContext.Execute("Gp_InsertPromotion_VIPConfigDT", parames, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }

        }
        #endregion

        /// <summary>
        /// PromoType 2 sets rad31 and keeps PromoType at 2. PromoType 3 is rewritten to 2 and sets
        /// rad32, so both cases reach the caller as 2 and only the flag tells them apart. Any other
        /// value leaves PromoType and both flags as loaded.
        /// </summary>
        private DiscountPromoRuleBillOutputEntity SetDataCkbValue(DiscountPromoRuleBillOutputEntity entity)
        {
            switch (entity.PromoType)
            {
                case 2: entity.rad31 = true; break;
                case 3:
                    entity.PromoType = 2;
                    entity.rad32 = true;
                    break;
            }
            return entity;
        }
    }
}
