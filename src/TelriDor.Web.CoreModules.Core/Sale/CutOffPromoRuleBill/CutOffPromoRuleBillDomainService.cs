/*
 * Saves and loads cut-off price promotion bills against the database through stored procedures and
 * direct SQL. Save opens a context and a transaction, stores the incoming entity in instance
 * properties, and runs SaveCore. SaveCore writes the header row first, through BillIndexSave, and
 * then the detail rows, through BillDetailDTSave; each detail helper ships its rows as a DataTable
 * parameter to its own procedure. The detail helpers need the ID that the header step fills in,
 * and they read the shared DbContext and PromoRuleBillEntity rather than taking arguments.
 * LoadBill does the reverse: it reads the header through a procedure, normalises its promotion
 * type through SetDataCkbValue, and attaches seven detail lists read with plain queries.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BillPublicService;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.CommonQuery;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;
using TelriDor.Web.FrameWorks;
using System;
using System.Linq;
using System.Data;
using TelriDor;
using TelriDor.Web.Core.Billings.Numbers;

namespace TelriDor.Web.CoreModules.Core.Sale.CutOffPromoRuleBill
{
    public class CutOffPromoRuleBillDomainService : ICutOffPromoRuleBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Set by Save's using block and read by every save helper for Execute and Transaction, so
        /// those helpers only work while Save is running; after Save returns it still holds the
        /// disposed context.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being saved, handed over from Save; BillIndexSave writes the new ID back into
        /// it, and the detail helpers read that ID for their PromoRuleID column.
        /// </summary>
        protected CutOffPromoRuleBillEntity PromoRuleBillEntity { get; set; }

        /// <summary>
        /// Creates a new context per call; both Save and LoadBill call Create with an empty string.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt over the current DbContext at the start of each SaveCore.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        public CutOffPromoRuleBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Used by the save helpers to record an exception before converting it to a bill error.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Returns a BillHandleResult instead of throwing for expected bill errors, so callers
        /// check Type and Message; any other exception is rethrown after rollback.
        /// </summary>
        public BillHandleResult Save(CutOffPromoRuleBillEntity entity)
        {
            // A null entity is rejected before any connection is opened, so nothing is rolled
            // back.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // The using statement assigns the property itself, which is how the private save
            // helpers reach the connection and transaction without parameters.
            using (DbContext = DbContextFacotry.Create(""))
            {
                // Everything from the header write to the last detail insert runs in this one
                // transaction, so on an edit the detail deletes and the reinserts commit or roll
                // back together.
                DbContext.BeginTransaction();
                try
                {
                    // Must be assigned before SaveCore, because every helper reads the bill from
                    // this property.
                    PromoRuleBillEntity = entity;
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    // A BillHandleResultException is how the helpers report failures, since each
                    // one passes its error message to ThrowError; after rolling back, its
                    // HandleResult becomes the return value.
                    DbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception ex)
                {
                    // Unexpected errors also roll back, so a half-written header never survives,
                    // and are then rethrown to the caller.
                    DbContext.Rollback();
                    throw ex;
                }
                // By now PromoRuleBillEntity.ID holds the key, either the one passed in for an
                // edit or the one the create procedure returned, so the caller gets the stored
                // bill's key in both BillNumberid and MetaData.
                return new BillHandleResult { Type = MsgType.Success, Message = "促销方案保存成功！", BillNumberid = this.PromoRuleBillEntity.ID, MetaData = this.PromoRuleBillEntity.ID };
            }
        }


        /// <summary>
        /// Builds the output model for one bill: header fields come from the draft query procedure
        /// and each detail list comes from its own query, all on one connection without a
        /// transaction.
        /// </summary>
        public CutOffPromoRuleBillOutputEntity LoadBill(int ID, int PromotionType)
        {
            var test = new CutOffPromoRuleBillOutputEntity();
            using (var db = DbContextFacotry.Create(""))
            {
                // One parameter set serves every query below; each query uses only @ID, while the
                // procedure receives @PromotionType as well.
                var queryParam = new SqlDbParameters();
                queryParam.Add("@ID", ID);
                queryParam.Add("@PromotionType", PromotionType);
                // FirstOrDefault takes the first header row; the result is passed straight to
                // SetDataCkbValue, which reads its PromoType.
                var entity = db.Query<CutOffPromoRuleBillOutputEntity>("[Web_Stat_PromoRuleBillIndexDraftQuery]", queryParam, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                // The adjusted header becomes the object that is returned, and the detail lists
                // are attached to it below.
                test = SetDataCkbValue(entity);
                // These detail queries filter on PromotionType 3 as a literal, whatever
                // PromotionType was passed in, and order by ID so rows come back in insert order.
                var vipDetailsModel = db.Query<PromoRuleBill_VipOutputEntity>("SELECT * FROM Bas_Promotion_VIPConfig WHERE PromotionID=@ID AND PromotionType =3 ORDER BY ID", queryParam).ToList();

                var kDetailsModel = db.Query<PromoRuleBill_KTypeOutputEntity>("SELECT a.*,k.UserCode AS KUserCode,k.FullName AS KFullName,k.sonnum FROM Bas_Promotion_KConfig a LEFT JOIN Bas_Stock k ON a.KID=k.KID WHERE a.PromotionID=@ID AND PromotionType =3 ORDER BY a.ID", queryParam).ToList();

                var eDetailsModel = db.Query<PromoRuleBill_ETypeOutputEntity>("SELECT a.*,e.UserCode AS EUserCode,e.FullName AS EFullName,e.sonnum FROM Bas_Promotion_EConfig a LEFT JOIN Bas_Employee e ON a.EID=e.EID WHERE PromotionID=@ID AND PromotionType =3 ORDER BY a.ID", queryParam).ToList();

                // Product rows live in a table of their own, which is queried without a
                // PromotionType filter and sorted by showorder, the sequence that
                // PromoRule_Detail_CutOff_PConfigSave numbers from 1.
                var PDetailsModel = db.Query<CutOffPromotion_PTypeOutputEntity>(@"  SELECT  a.* ,
                                                                                                p.UserCode AS UserCode ,
                                                                                                p.FullName AS FullName ,
                                                                                                U.FullName AS UNIT,
                                                                                                u.UId AS UID,
                                                                                                p.sonnum
                                                                                        FROM    dbo.Bas_PromotionCutOff_PConfig a
                                                                                                LEFT JOIN Bas_PType p ON a.PTypeID = p.typeId
                                                                                                LEFT JOIN dbo.Bas_PType_Unit U ON U.UId = a.UID
                                                                                        WHERE   PromotionID = @ID
                                                                                        ORDER BY a.showorder", queryParam).ToList();
                var bDetailsModel = db.Query<PromoRuleBill_BTypeOutputEntity>("SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_BConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =3 ORDER BY a.ID", queryParam).ToList();

                var sDetailsModel = db.Query<PromoRuleBill_STypeOutputEntity>("SELECT a.*,s.UserCode AS SUserCode,s.FullName AS SFullName,s.sonnum FROM Bas_Promotion_SConfig a LEFT JOIN Bas_SType s ON a.SID=s.SID WHERE PromotionID=@ID AND PromotionType =3 ORDER BY a.ID", queryParam).ToList();

                var dbDetailsModel = db.Query<PromoRuleBill_BTypeOutputEntity>("SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_DealBConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =3 ORDER BY a.ID", queryParam).ToList();

                // When the branch setting is off, the loaded branch is replaced with Sid 2 and a
                // fixed default branch name, whatever was stored, which matches the SID 2 row that
                // the branch save writes into an empty table.
                if (!UserConfigSetting.IfSType)
                {
                    test.Sid = 2;
                    test.SFullName = "默认分支机构";
                }
                // Each list is assigned even when its query returned no rows, so the caller gets
                // empty lists rather than nulls from these queries.
                test.VipDetails = vipDetailsModel;
                test.KTypeDetails = kDetailsModel;
                test.ETypeDetails = eDetailsModel;
                test.BTypeDetails = bDetailsModel;
                test.STypeDetails = sDetailsModel;
                test.DBTypeDetails = dbDetailsModel;
                test.PTypeDetails = PDetailsModel;
            }
            return test;
        }






        #region 保存功能
        /// <summary>
        /// The order is required: the header save sets or keeps the bill ID, and on an edit clears
        /// the old details, before any detail rows are inserted with that ID.
        /// </summary>
        void SaveCore()
        {
            this.BaseUtil = new BaseDomainService(this.DbContext);

            this.BillIndexSave();

            this.BillDetailDTSave();
        }

        /// <summary>
        /// Branches on ID: 0 means a new bill whose header is created by a procedure that returns
        /// the new key, and any other value means an existing bill whose header is updated and
        /// whose detail rows are deleted so that BillDetailDTSave can write them again.
        /// </summary>
        void BillIndexSave()
        {
            // Only the create branch gets an ID back; the edit branch keeps the ID the caller
            // supplied.
            if (this.PromoRuleBillEntity.ID == 0)
            {
                int ID = 0;
                try
                {
                    //创建单据索引
                    var param = new SqlDbParameters();
                    #region 参数
                    param.Add("@BillCode", this.PromoRuleBillEntity.BillCode);
                    param.Add("@FullName", this.PromoRuleBillEntity.FullName);
                    param.Add("@VIPConfig", this.PromoRuleBillEntity.VIPConfig);
                    param.Add("@KConfig", this.PromoRuleBillEntity.KConfig);
                    param.Add("@EConfig", this.PromoRuleBillEntity.EConfig);
                    param.Add("@BConfig", this.PromoRuleBillEntity.BConfig);
                    param.Add("@DBConfig", this.PromoRuleBillEntity.DBConfig);
                    // A negative status is clamped to 0 for new bills; for example, -1 is stored
                    // as 0 and 2 stays 2. The edit branch passes the status through as given.
                    param.Add("@BillStatus", this.PromoRuleBillEntity.BillStatus < 0 ? 0 : this.PromoRuleBillEntity.BillStatus);
                    // Maker is always the current session's employee, on create and on edit alike,
                    // not a value taken from the entity.
                    param.Add("@Maker", SessionManager.EID);
                    param.Add("@Auditor", this.PromoRuleBillEntity.Auditor);
                    param.Add("@StartDate", this.PromoRuleBillEntity.StartDate);
                    param.Add("@EndDate", this.PromoRuleBillEntity.EndDate);
                    param.Add("@StartTime", this.PromoRuleBillEntity.StartTime);
                    param.Add("@EndTime", this.PromoRuleBillEntity.EndTime);
                    param.Add("@PromoType", this.PromoRuleBillEntity.PromoType);
                    param.Add("@EveryMon", this.PromoRuleBillEntity.EveryMon);
                    param.Add("@EveryTue", this.PromoRuleBillEntity.EveryTue);
                    param.Add("@EveryWed", this.PromoRuleBillEntity.EveryWed);
                    param.Add("@EveryThur", this.PromoRuleBillEntity.EveryThur);
                    param.Add("@EveryFri", this.PromoRuleBillEntity.EveryFri);
                    param.Add("@EverySat", this.PromoRuleBillEntity.EverySat);
                    param.Add("@EverySun", this.PromoRuleBillEntity.EverySun);
                    param.Add("@WhichDay", this.PromoRuleBillEntity.WhichDay);
                    param.Add("@WhichDayOfWeek", this.PromoRuleBillEntity.WhichDayOfWeek);
                    param.Add("@CutOffPrice", this.PromoRuleBillEntity.CutOffPrice);
                    param.Add("@UidType", this.PromoRuleBillEntity.UidType);
                    // The flag is stored inverted, so an entity PConfig of 1 is written as 0 and
                    // any other value, 0 included, is written as 1. BillDetailDTSave reads the
                    // un-inverted entity value.
                    param.Add("@PConfig", this.PromoRuleBillEntity.PConfig == 1 ? 0 : 1);
                    param.Add("@Comment", this.PromoRuleBillEntity.Comment);
                    param.Add("@WhichWeek", this.PromoRuleBillEntity.WhichWeek);
                    // The procedure reports the new key through this output parameter, which is
                    // read after Execute.
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    #endregion
                    this.DbContext.Execute("Gp_PromotionIndex_CutOff", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // If Execute throws, ID stays 0 and ThrowError is reached in the catch below,
                    // so this line is the only place a real key comes from.
                    ID = param.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                // A negative return value is treated as failure, and the value is put into the
                // message; a return of 0 passes this check unchanged.
                if (ID < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", ID));
                }
                // Writing the key back is what lets the detail helpers fill PromoRuleID and lets
                // Save return the key.
                this.PromoRuleBillEntity.ID = ID;
            }
            else
            {
                // The edit branch sends the same fields as the create branch plus @ID, but gets no
                // output value back.
                try
                {
                    //编辑单据索引
                    var param = new SqlDbParameters();
                    param.Add("@ID", this.PromoRuleBillEntity.ID);
                    param.Add("@BillCode", this.PromoRuleBillEntity.BillCode);
                    param.Add("@FullName", this.PromoRuleBillEntity.FullName);
                    param.Add("@VIPConfig", this.PromoRuleBillEntity.VIPConfig);
                    param.Add("@KConfig", this.PromoRuleBillEntity.KConfig);
                    param.Add("@EConfig", this.PromoRuleBillEntity.EConfig);
                    param.Add("@BConfig", this.PromoRuleBillEntity.BConfig);
                    param.Add("@DBConfig", this.PromoRuleBillEntity.DBConfig);
                    // Unlike the create branch, the status is not clamped here.
                    param.Add("@BillStatus", this.PromoRuleBillEntity.BillStatus);
                    param.Add("@Maker", SessionManager.EID);
                    param.Add("@Auditor", this.PromoRuleBillEntity.Auditor);
                    param.Add("@StartDate", this.PromoRuleBillEntity.StartDate);
                    param.Add("@EndDate", this.PromoRuleBillEntity.EndDate);
                    param.Add("@StartTime", this.PromoRuleBillEntity.StartTime);
                    param.Add("@EndTime", this.PromoRuleBillEntity.EndTime);
                    param.Add("@PromoType", this.PromoRuleBillEntity.PromoType);
                    param.Add("@EveryMon", this.PromoRuleBillEntity.EveryMon);
                    param.Add("@EveryTue", this.PromoRuleBillEntity.EveryTue);
                    param.Add("@EveryWed", this.PromoRuleBillEntity.EveryWed);
                    param.Add("@EveryThur", this.PromoRuleBillEntity.EveryThur);
                    param.Add("@EveryFri", this.PromoRuleBillEntity.EveryFri);
                    param.Add("@EverySat", this.PromoRuleBillEntity.EverySat);
                    param.Add("@EverySun", this.PromoRuleBillEntity.EverySun);
                    param.Add("@WhichDay", this.PromoRuleBillEntity.WhichDay);
                    param.Add("@WhichDayOfWeek", this.PromoRuleBillEntity.WhichDayOfWeek);
                    param.Add("@WhichWeek", this.PromoRuleBillEntity.WhichWeek);
                    param.Add("@CutOffPrice", this.PromoRuleBillEntity.CutOffPrice);
                    param.Add("@PConfig", this.PromoRuleBillEntity.PConfig == 1 ? 0 : 1);
                    param.Add("@UidType", this.PromoRuleBillEntity.UidType);
                    param.Add("@Comment", this.PromoRuleBillEntity.Comment);
                    // The update and the delete step have separate try blocks; the update failing
                    // stops the save before any detail row is removed.
                    this.DbContext.Execute("Gp_UpdatePromoIndex_CutOff", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception e)
                {
                    this.Logger.Error(e);
                    BillHandleResultException.ThrowError(true, e.Message);
                }
                // The old details have to go before BillDetailDTSave inserts the new set; without
                // this, an edit would add duplicate rows next to the old ones.
                try
                {
                    //清除原有明细
                    var delParam = new SqlDbParameters();
                    delParam.Add("@PromoRuleID", this.PromoRuleBillEntity.ID);
                    // Six shared config tables are cleared only for PromotionType 3, so rows of
                    // other promotion types with the same PromotionID are left in place.
                    this.DbContext.Execute("DELETE Bas_Promotion_BConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3 ", delParam, this.DbContext.Transaction);
                    this.DbContext.Execute("DELETE Bas_Promotion_EConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3", delParam, this.DbContext.Transaction);
                    this.DbContext.Execute("DELETE Bas_Promotion_KConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3", delParam, this.DbContext.Transaction);
                    // The cut-off product table is deleted by PromotionID alone, matching the load
                    // query, which also does not filter it by type.
                    this.DbContext.Execute("DELETE Bas_PromotionCutOff_PConfig WHERE PromotionID=@PromoRuleID", delParam, this.DbContext.Transaction);
                    this.DbContext.Execute("DELETE Bas_Promotion_DealBConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3", delParam, this.DbContext.Transaction);
                    this.DbContext.Execute("DELETE Bas_Promotion_SConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3", delParam, this.DbContext.Transaction);
                    this.DbContext.Execute("DELETE Bas_Promotion_VIPConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3", delParam, this.DbContext.Transaction);
                }
                catch (Exception e)
                {
                    BillHandleResultException.ThrowError(true, e.Message);
                }
            }
        }

        /// <summary>
        /// Each detail group is inserted only when it has rows and, for most groups, when its
        /// header flag is on, so turning a flag off on an edit leaves that group empty after the
        /// deletes above.
        /// </summary>
        void BillDetailDTSave()
        {
            // Products are written when the entity's PConfig is 0, which BillIndexSave stored as 1
            // through its inversion.
            if (this.PromoRuleBillEntity.PConfig == 0 && this.PromoRuleBillEntity.PTypeDetails.Count > 0)
            {
                this.PromoRule_Detail_CutOff_PConfigSave();
            }
            // Branch rows depend only on the list having entries and have no header flag.
            if (this.PromoRuleBillEntity.STypeDetails.Count > 0)
            {
                this.PromoRule_Detail_STypeConfigDetailSave();
            }
            // VIP, warehouse, employee, unit and deal unit groups need both rows and their config
            // flag equal to 1.
            if (this.PromoRuleBillEntity.VipDetails.Count > 0 && this.PromoRuleBillEntity.VIPConfig == 1)
            {
                this.PromoRule_Detail_VIPConfigDetailSave();
            }
            if (this.PromoRuleBillEntity.KTypeDetails.Count > 0 && this.PromoRuleBillEntity.KConfig == 1)
            {
                this.PromoRule_Detail_KTypeConfigDetailSave();
            }
            if (this.PromoRuleBillEntity.ETypeDetails.Count > 0 && this.PromoRuleBillEntity.EConfig == 1)
            {
                this.PromoRule_Detail_ETypeConfigDetailSave();
            }
            if (this.PromoRuleBillEntity.BTypeDetails.Count > 0 && this.PromoRuleBillEntity.BConfig == 1)
            {
                this.PromoRule_Detail_BTypeConfigDetailSave();
            }
            if (this.PromoRuleBillEntity.DBTypeDetails.Count > 0 && this.PromoRuleBillEntity.DBConfig == 1)
            {
                this.PromoRule_Detail_DBTypeConfigDetailSave();
            }
        }


        /// <summary>
        /// Every detail helper here follows one pattern: build an untyped DataTable whose column
        /// names must match what the target procedure expects, add one row per entity detail
        /// stamped with the bill ID and the bill's PromotionType, then send the whole table in one
        /// Execute on the open transaction.
        /// </summary>
        void PromoRule_Detail_BTypeConfigDetailSave()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            foreach (var item in new string[] { "PromoRuleID", "BID", "Comment", "PromotionType" })
            {
                dt.Columns.Add(item);
            };
            // The bill ID put on each row comes from BillIndexSave, which is why this runs only
            // after the header is written.
            foreach (var entity in this.PromoRuleBillEntity.BTypeDetails)
            {
                System.Data.DataRow model = dt.NewRow();
                model["PromoRuleID"] = this.PromoRuleBillEntity.ID;
                model["BID"] = entity.BID;
                model["Comment"] = entity.Comment;
                // PromotionType comes from the bill for every row, not from the individual detail.
                model["PromotionType"] = this.PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(model);
            }
            try
            {
                var param = new SqlDbParameters();
                // The table goes in as the single @details parameter, so the rows are inserted in
                // one call rather than one statement per row.
                param.Add("@details", dt);
                this.DbContext.Execute("GP_InsertPromotion_BConfigDT", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// Same row layout as the unit table, but it sends the deal unit list to its own procedure,
        /// so the two lists are stored apart.
        /// </summary>
        void PromoRule_Detail_DBTypeConfigDetailSave()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            foreach (var item in new string[] { "PromoRuleID", "BID", "Comment", "PromotionType" })
            {
                dt.Columns.Add(item);
            };
            foreach (var entity in this.PromoRuleBillEntity.DBTypeDetails)
            {
                System.Data.DataRow model = dt.NewRow();
                model["PromoRuleID"] = this.PromoRuleBillEntity.ID;
                model["BID"] = entity.BID;
                model["Comment"] = entity.Comment;
                model["PromotionType"] = this.PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(model);
            }
            try
            {
                var param = new SqlDbParameters();
                param.Add("@details", dt);
                this.DbContext.Execute("GP_InsertPromotion_DBConfigDT", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// Employee rows carry EID in the second column and otherwise follow the same pattern.
        /// </summary>
        void PromoRule_Detail_ETypeConfigDetailSave()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            foreach (var item in new string[] { "PromoRuleID", "EID", "Comment", "PromotionType" })
            {
                dt.Columns.Add(item);
            };
            foreach (var entity in this.PromoRuleBillEntity.ETypeDetails)
            {
                System.Data.DataRow model = dt.NewRow();
                model["PromoRuleID"] = this.PromoRuleBillEntity.ID;
                model["EID"] = entity.EID;
                model["Comment"] = entity.Comment;
                model["PromotionType"] = this.PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(model);
            }
            try
            {
                var param = new SqlDbParameters();
                param.Add("@details", dt);
                this.DbContext.Execute("Gp_InsertPromotion_EConfigDT", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// Warehouse rows carry KID in the second column and otherwise follow the same pattern.
        /// </summary>
        void PromoRule_Detail_KTypeConfigDetailSave()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            foreach (var item in new string[] { "PromoRuleID", "KID", "Comment", "PromotionType" })
            {
                dt.Columns.Add(item);
            };
            foreach (var entity in this.PromoRuleBillEntity.KTypeDetails)
            {
                System.Data.DataRow model = dt.NewRow();
                model["PromoRuleID"] = this.PromoRuleBillEntity.ID;
                model["KID"] = entity.KID;
                model["Comment"] = entity.Comment;
                model["PromotionType"] = this.PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(model);
            }
            try
            {
                var param = new SqlDbParameters();
                param.Add("@details", dt);
                this.DbContext.Execute("Gp_InsertPromotion_KConfigDT", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// Branch rows carry SID; unlike the other helpers, an empty table is given one default row
        /// so that at least one branch row is sent.
        /// </summary>
        void PromoRule_Detail_STypeConfigDetailSave()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            foreach (var item in new string[] { "PromoRuleID", "SID", "Comment", "PromotionType" })
            {
                dt.Columns.Add(item);
            };
            foreach (var entity in this.PromoRuleBillEntity.STypeDetails)
            {
                System.Data.DataRow model = dt.NewRow();
                model["PromoRuleID"] = this.PromoRuleBillEntity.ID;
                model["SID"] = entity.SID;
                model["Comment"] = entity.Comment;
                model["PromotionType"] = this.PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(model);
            }

            // The default row uses SID 2 with an empty comment, the same default branch id that
            // LoadBill shows when the branch setting is off.
            if (dt.Rows.Count == 0)
            {
                System.Data.DataRow model = dt.NewRow();
                model["PromoRuleID"] = this.PromoRuleBillEntity.ID;
                model["SID"] = 2;
                model["Comment"] = "";
                model["PromotionType"] = this.PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(model);
            }
            try
            {
                var param = new SqlDbParameters();
                param.Add("@details", dt);
                this.DbContext.Execute("GP_InsertPromotion_SConfigDT", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }


        /// <summary>
        /// Product rows carry their own cut-off price and unit, plus a ShowOrder that records list
        /// position so LoadBill can return them in the same order.
        /// </summary>
        void PromoRule_Detail_CutOff_PConfigSave()
        {
            var dt1 = new System.Data.DataTable();
            // Counts from 1 and goes up by one per row; for three products in list order, A, B and
            // C get ShowOrder 1, 2 and 3.
            var ShowOrder = 1;
            foreach (var item in new string[] { "PromoRuleID", "Comment", "PromotionType", "PTypeid", "CutOffPrice", "Uid", "ShowOrder" })
            {
                dt1.Columns.Add(item);
            };
            foreach (var entity in this.PromoRuleBillEntity.PTypeDetails)
            {
                var model = dt1.NewRow();
                model["PromoRuleID"] = this.PromoRuleBillEntity.ID;
                model["Comment"] = entity.Comment;
                model["PromotionType"] = this.PromoRuleBillEntity.PromotionType;
                model["PTypeid"] = entity.PTypeID;
                model["CutOffPrice"] = entity.CutOffPrice;
                model["Uid"] = entity.Uid;
                // The counter is bumped only after the row is added, so the first row gets 1.
                model["ShowOrder"] = ShowOrder;
                dt1.Rows.Add(model);
                ShowOrder++;
            }
            try
            {
                var param = new SqlDbParameters();
                param.Add("@details", dt1);
                // Unlike the other detail procedures, this one also receives the current session
                // employee alongside the table.
                param.Add("@EID", SessionManager.EID);
                this.DbContext.Execute("GP_InsertPromotionCutOff_PConfig", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// VIP rows carry VipTypeID in the second column; they are saved only when VIPConfig is 1.
        /// </summary>
        void PromoRule_Detail_VIPConfigDetailSave()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            foreach (var item in new string[] { "PromoRuleID", "VipTypeID", "Comment", "PromotionType" })
            {
                dt.Columns.Add(item);
            };
            foreach (var entity in this.PromoRuleBillEntity.VipDetails)
            {
                System.Data.DataRow model = dt.NewRow();
                model["PromoRuleID"] = this.PromoRuleBillEntity.ID;
                model["VipTypeID"] = entity.VipTypeID;
                model["Comment"] = entity.Comment;
                model["PromotionType"] = this.PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(model);
            }
            try
            {
                var param = new SqlDbParameters();
                param.Add("@details", dt);
                this.DbContext.Execute("Gp_InsertPromotion_VIPConfigDT", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }


        #endregion
        #region 读单


        /// <summary>
        /// Maps the stored PromoType onto the two flags the output model uses: type 2 sets rad31
        /// and keeps 2, type 3 sets rad32 and rewrites PromoType to 2, and any other value leaves
        /// both flags unset and the type as it was.
        /// </summary>
        private CutOffPromoRuleBillOutputEntity SetDataCkbValue(CutOffPromoRuleBillOutputEntity entity)
        {
            switch (entity.PromoType)
            {
                case 2:
                    entity.rad31 = true;
                    break;
                // For example, a header read with PromoType 3 comes back with PromoType 2 and
                // rad32 true, so both choices report type 2 and only the flag tells them apart.
                case 3:
                    entity.PromoType = 2;
                    entity.rad32 = true;
                    break;
                default:
                    break;
            }
            return entity;
        }
        #endregion
    }
}
