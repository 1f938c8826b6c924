/*
 * Saves and loads a discount promotion bill whose header and detail lists are spread over several
 * tables. Save creates a context, keeps it and the entity in properties, and opens one
 * transaction. SaveCore then writes the header through a stored procedure: it inserts when ID is
 * 0, and otherwise updates and deletes every detail table. After that, each detail list goes to
 * its own procedure as a DataTable, using the ID the header step fixed. Failures are logged and
 * passed to BillHandleResultException.ThrowError; Save catches that exception type, rolls back and
 * returns its HandleResult. LoadBill opens its own context, reads the header and every detail
 * list, and fills one output entity.
 */
using System;
using System.Linq;
using Galbenia.Dependency;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;
using TelriDor;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill
{
    /// <summary>
    /// Save and its private helpers share the open context and the bill being saved through
    /// properties instead of parameters, so the helpers only work during a Save call and an
    /// instance should run one Save at a time.
    /// </summary>
    public class DiscountPromoRuleBillDomainService : IDiscountPromoRuleBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Set by Save from the factory and read by SaveCore and every helper; LoadBill does not
        /// touch it and creates its own context instead.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 单据实体
        /// </summary>
        protected DiscountPromoRuleBillEntity PromoRuleBillEntity { get; set; }

        /// <summary>
        /// 连接上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 通用model
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DiscountPromoRuleBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Each Save and LoadBill call asks this factory for a fresh context, so the class
            // holds no connection between calls.
            DbContextFacotry = dbContextFacotry;
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity">实体</param>
        public BillHandleResult Save(DiscountPromoRuleBillEntity entity)
        {
            //验证参数
            if (entity == null)
                throw new NullReferenceException("entity");

            // Stored in the property before the using block because the parameterless helpers
            // reach the connection and its transaction only through this property.
            IDbContext = DbContextFacotry.Create();
            // The using block disposes the context after commit or rollback; the property still
            // points at that disposed context afterwards, so helpers must not be called outside
            // Save.
            using (var dbc = IDbContext)
            {

                // Every write below passes IDbContext.Transaction, so the header, the detail
                // deletes and the detail inserts commit or roll back as one unit.
                dbc.BeginTransaction();
                try
                {
                    // Helpers read the bill from this property, and BillIndexSave writes a new ID
                    // back onto this same object, so the caller's entity also carries the new ID
                    // after an insert.
                    PromoRuleBillEntity = entity;
                    SaveCore();
                    dbc.Commit();
                }
                catch (BillHandleResultException bre)
                {
                    // A failure reported through BillHandleResultException undoes the header write
                    // as well, so no header is left without its details, and the exception's
                    // result is returned to the caller instead of being thrown.
                    dbc.Rollback();
                    return bre.HandleResult;
                }
                catch (Exception ex)
                {
                    dbc.Rollback();
                    // Any other exception also undoes the whole transaction before it reaches the
                    // caller.
                    throw ex;
                }

                // On an insert this ID is the value returned by the stored procedure; on an update
                // it is the caller's unchanged ID, and both BillNumberid and MetaData carry it.
                return new BillHandleResult()
                {
                    BillNumberid = PromoRuleBillEntity.ID,
                    Type = MsgType.WithOk,
                    Message = "促销方案保存成功！",
                    MetaData = PromoRuleBillEntity.ID
                };
            }
        }

        /// <summary>
        /// 读取单据
        /// </summary>
        /// <param name="ID">ID</param>
        /// <param name="PromotionType">类型</param>
        /// <returns></returns>
        public DiscountPromoRuleBillOutputEntity LoadBill(int ID, int PromotionType)
        {
            // This starting object is replaced at the SetDataCkbValue call by the header row that
            // the procedure returns.
            var result = new DiscountPromoRuleBillOutputEntity();
            using (var dbc = DbContextFacotry.Create())
            {
                // One parameter set serves every query; the text queries below use only @ID and
                // filter on a literal PromotionType of 2, while only the header procedure receives
                // @PromotionType.
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@ID", ID);
                p.Add("@PromotionType", PromotionType);
                // Only the first row returned by the header procedure is used.
                var indexData = dbc.Query<DiscountPromoRuleBillOutputEntity>(
                                                                           "[Web_Stat_PromoRuleBillIndexDraftQuery]", p,
                                                                           commandType: CommandType.StoredProcedure)
                                                          .FirstOrDefault();

                // Turns the stored PromoType into the radio-button flags the edit form reads.
                result = SetDataCkbValue(indexData);

                //取出VIP信息
                var vipdata = dbc.Query<PromoRuleBill_VipOutputEntity>(
                                                                           "SELECT * FROM Bas_Promotion_VIPConfig WHERE PromotionID=@ID AND PromotionType =2 ORDER BY ID", p)
                                                          .ToList();
                //取出KType信息
                var ktypedata = dbc.Query<PromoRuleBill_KTypeOutputEntity>(
                                                                           "SELECT a.*,k.UserCode AS KUserCode,k.FullName AS KFullName,k.sonnum FROM Bas_Promotion_KConfig a LEFT JOIN Bas_Stock k ON a.KID=k.KID WHERE a.PromotionID=@ID AND PromotionType =2 ORDER BY a.ID", p)
                                                              .ToList();
                //取出EType信息
                var etypedata = dbc.Query<PromoRuleBill_ETypeOutputEntity>(
                                                                            "SELECT a.*,e.UserCode AS EUserCode,e.FullName AS EFullName,e.sonnum FROM Bas_Promotion_EConfig a LEFT JOIN Bas_Employee e ON a.EID=e.EID WHERE PromotionID=@ID AND PromotionType =2 ORDER BY a.ID", p)
                                                                .ToList();
                //取出PType信息
                var ptypedata = dbc.Query<PromotionDiscount_PTypeOutputEntity>(
                                    @"SELECT  a.* ,
                                                                                                p.UserCode AS UserCode ,
                                                                                                p.FullName AS FullName ,
                                                                                                p.sonnum
                                                                                        FROM    dbo.Bas_PromotionDiscount_PConfig a
                                                                                                LEFT JOIN Bas_PType p ON a.PTypeID = p.typeId
                                                                                        WHERE   PromotionID = @ID ORDER BY a.ShowOrder", p)
                    .ToList();
                //取出BType信息
                var btypedata = dbc.Query<PromoRuleBill_BTypeOutputEntity>(
                                                                            "SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_BConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =2 ORDER BY a.ID", p)
                                                                .ToList();
                //取出SType信息
                var stypedata = dbc.Query<PromoRuleBill_STypeOutputEntity>(
                                                                            "SELECT a.*,s.UserCode AS SUserCode,s.FullName AS SFullName,s.sonnum FROM Bas_Promotion_SConfig a LEFT JOIN Bas_SType s ON a.SID=s.SID WHERE PromotionID=@ID AND PromotionType =2 ORDER BY a.ID", p)
                                                                .ToList();

                //取出越促销执行类型信息
                var dbtypedata = dbc.Query<PromoRuleBill_BTypeOutputEntity>(
                                                                            "SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_DealBConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =2 ORDER BY a.ID", p)
                                                                .ToList();

                // When UserConfigSetting.IfSType is false, the branch fields are replaced by Sid 2
                // and a fixed name, the same SID that PromoRule_Detail_STypeConfigDetailSave
                // inserts when no branch rows are supplied.
                if (!UserConfigSetting.IfSType)
                {
                    result.Sid = 2;
                    result.SFullName = "默认分支机构";
                }
                // ToList never returns null, so every detail list is assigned, even when no rows
                // match, and callers receive empty lists.
                result.VipDetails = vipdata;
                result.KTypeDetails = ktypedata;
                result.ETypeDetails = etypedata;
                result.BTypeDetails = btypedata;
                result.STypeDetails = stypedata;
                result.DBTypeDetails = dbtypedata;
                result.PTypeDetails = ptypedata;
            }
            return result;
        }

        /// <summary>
        /// 保存核心代码
        /// </summary>
        private void SaveCore()
        {
            // The header must be saved first because BillIndexSave assigns PromoRuleBillEntity.ID
            // on an insert, and every detail row takes its PromoRuleID from that value.
            BaseUtil = new BaseDomainService(IDbContext);
            //保存单据索引
            BillIndexSave();
            //保存单据明细
            BillDetailDTSave();

        }

        /// <summary>
        /// 保存单据索引
        /// </summary>
        private void BillIndexSave()
        {
            // An ID of 0 marks a new bill, which is inserted and gets its ID from an output
            // parameter; any other ID is updated in place, and then all of its detail rows are
            // deleted so the detail saves can rewrite them.
            if (PromoRuleBillEntity.ID == 0)
            {
                int returnValue = 0;
                try
                {
                    //调用存储过程
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@BillCode", PromoRuleBillEntity.BillCode);
                    p.Add("@FullName", PromoRuleBillEntity.FullName);
                    p.Add("@VIPConfig", PromoRuleBillEntity.VIPConfig);
                    p.Add("@KConfig", PromoRuleBillEntity.KConfig);
                    p.Add("@EConfig", PromoRuleBillEntity.EConfig);
                    p.Add("@BConfig", PromoRuleBillEntity.BConfig);
                    p.Add("@DBConfig", PromoRuleBillEntity.DBConfig);
                    // A negative BillStatus is sent as 0 on insert, so -1 becomes 0 and 1 stays 1;
                    // the update path passes the status unchanged.
                    p.Add("@BillStatus", PromoRuleBillEntity.BillStatus < 0 ? 0 : PromoRuleBillEntity.BillStatus);
                    // Maker and EID both come from the session's employee, not from the entity.
                    p.Add("@Maker", SessionManager.EID);
                    p.Add("@Auditor", PromoRuleBillEntity.Auditor);
                    p.Add("@StartDate", PromoRuleBillEntity.StartDate);
                    p.Add("@EndDate", PromoRuleBillEntity.EndDate);
                    p.Add("@StartTime", PromoRuleBillEntity.StartTime);
                    p.Add("@EndTime", PromoRuleBillEntity.EndTime);
                    p.Add("@PromoType", PromoRuleBillEntity.PromoType);
                    p.Add("@EveryMon", PromoRuleBillEntity.EveryMon);
                    p.Add("@EveryTue", PromoRuleBillEntity.EveryTue);
                    p.Add("@EveryWed", PromoRuleBillEntity.EveryWed);
                    p.Add("@EveryThur", PromoRuleBillEntity.EveryThur);
                    p.Add("@EveryFri", PromoRuleBillEntity.EveryFri);
                    p.Add("@EverySat", PromoRuleBillEntity.EverySat);
                    p.Add("@EverySun", PromoRuleBillEntity.EverySun);
                    p.Add("@WhichDay", PromoRuleBillEntity.WhichDay);
                    p.Add("@WhichDayOfWeek", PromoRuleBillEntity.WhichDayOfWeek);
                    p.Add("@Discount", PromoRuleBillEntity.Discount);
                    p.Add("@NotIncludeBargains", PromoRuleBillEntity.NotIncludeBargains);
                    // PConfig is inverted for the procedure: 1 is sent as 0, and 0 or any other
                    // value is sent as 1; BillDetailDTSave still tests the entity's own PConfig.
                    p.Add("@PConfig", PromoRuleBillEntity.PConfig == 1 ? 0 : 1);
                    p.Add("@Comment", PromoRuleBillEntity.Comment);
                    p.Add("@WhichWeek", PromoRuleBillEntity.WhichWeek);
                    p.Add("@EID",SessionManager.EID);
                    // The output parameter starts at 0 and is read back after Execute returns.
                    p.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_PromotionIndex_Discount", p, transaction: IDbContext.Transaction,
                        commandType: CommandType.StoredProcedure);
                    returnValue = p.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // Any failure of the procedure is logged, and its message is handed to
                    // ThrowError so Save can roll back and return a result.
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                // Only a negative return counts as failure, and its value is appended to the
                // message, for example -1 produces a message ending in " -1"; any other value
                // becomes the bill's ID.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true,
                                                         string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }
                // Written back so the detail saves and Save's result use the same ID.
                PromoRuleBillEntity.ID = returnValue;
            }
            else
            {
                try
                {
                    //调用存储过程
                    SqlDbParameters p = new SqlDbParameters();
                    // The update sends the same fields as the insert, keyed by @ID and without the
                    // output parameter.
                    p.Add("@ID", PromoRuleBillEntity.ID);
                    p.Add("@BillCode", PromoRuleBillEntity.BillCode);
                    p.Add("@FullName", PromoRuleBillEntity.FullName);
                    p.Add("@VIPConfig", PromoRuleBillEntity.VIPConfig);
                    p.Add("@KConfig", PromoRuleBillEntity.KConfig);
                    p.Add("@EConfig", PromoRuleBillEntity.EConfig);
                    p.Add("@BConfig", PromoRuleBillEntity.BConfig);
                    p.Add("@DBConfig", PromoRuleBillEntity.DBConfig);
                    p.Add("@BillStatus", PromoRuleBillEntity.BillStatus);
                    p.Add("@Maker", SessionManager.EID);
                    p.Add("@Auditor", PromoRuleBillEntity.Auditor);
                    p.Add("@StartDate", PromoRuleBillEntity.StartDate);
                    p.Add("@EndDate", PromoRuleBillEntity.EndDate);
                    p.Add("@StartTime", PromoRuleBillEntity.StartTime);
                    p.Add("@EndTime", PromoRuleBillEntity.EndTime);
                    p.Add("@PromoType", PromoRuleBillEntity.PromoType);
                    p.Add("@EveryMon", PromoRuleBillEntity.EveryMon);
                    p.Add("@EveryTue", PromoRuleBillEntity.EveryTue);
                    p.Add("@EveryWed", PromoRuleBillEntity.EveryWed);
                    p.Add("@EveryThur", PromoRuleBillEntity.EveryThur);
                    p.Add("@EveryFri", PromoRuleBillEntity.EveryFri);
                    p.Add("@EverySat", PromoRuleBillEntity.EverySat);
                    p.Add("@EverySun", PromoRuleBillEntity.EverySun);
                    p.Add("@WhichDay", PromoRuleBillEntity.WhichDay);
                    p.Add("@WhichDayOfWeek", PromoRuleBillEntity.WhichDayOfWeek);
                    p.Add("@WhichWeek", PromoRuleBillEntity.WhichWeek);
                    p.Add("@Discount", PromoRuleBillEntity.Discount);
                    p.Add("@NotIncludeBargains", PromoRuleBillEntity.NotIncludeBargains);
                    // Applies the same inversion as the insert: 1 goes out as 0, and anything else
                    // goes out as 1.
                    p.Add("@PConfig", PromoRuleBillEntity.PConfig == 1 ? 0 : 1);
                    p.Add("@Comment", PromoRuleBillEntity.Comment);
                    p.Add("@EID", SessionManager.EID);
                    IDbContext.Execute("Gp_UpdatePromoIndex_Discount", p, transaction: IDbContext.Transaction,
                        commandType: CommandType.StoredProcedure);

                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                //删除明细表
                try
                {
                    // Every detail table for this bill is cleared, including lists whose flags are
                    // now off, so an update replaces the details rather than merging them; the
                    // goods table is deleted by PromotionID alone, matching how LoadBill reads it.
                    SqlDbParameters dp = new SqlDbParameters();
                    dp.Add("@PromoRuleID", PromoRuleBillEntity.ID);
                    IDbContext.Execute("DELETE Bas_Promotion_BConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", dp, transaction: IDbContext.Transaction, commandType: CommandType.Text);
                    IDbContext.Execute("DELETE Bas_Promotion_EConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", dp, transaction: IDbContext.Transaction, commandType: CommandType.Text);
                    IDbContext.Execute("DELETE Bas_Promotion_KConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", dp, transaction: IDbContext.Transaction, commandType: CommandType.Text);
                    IDbContext.Execute("DELETE Bas_PromotionDiscount_PConfig WHERE PromotionID=@PromoRuleID", dp, transaction: IDbContext.Transaction, commandType: CommandType.Text);
                    IDbContext.Execute("DELETE Bas_Promotion_DealBConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", dp, transaction: IDbContext.Transaction, commandType: CommandType.Text);
                    IDbContext.Execute("DELETE Bas_Promotion_SConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", dp, transaction: IDbContext.Transaction, commandType: CommandType.Text);
                    IDbContext.Execute("DELETE Bas_Promotion_VIPConfig WHERE PromotionID=@PromoRuleID AND PromotionType =2", dp, transaction: IDbContext.Transaction, commandType: CommandType.Text);
                }
                catch (Exception ex)
                {
                    // Logged at Fatal level with the exception message, while the caller gets a
                    // fixed message rather than the database error text.
                    this.Logger.Log(LogLevel.Fatal, ex.Message, ex);
                    BillHandleResultException.ThrowError(true, "系统修改明细失败，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 保存单据明细
        /// </summary>
        private void BillDetailDTSave()
        {
            // Goods discount rows are written only when the entity's PConfig is 0 and rows exist;
            // branch rows are always written next, even when the list is empty.
            if (PromoRuleBillEntity.PConfig == 0 && PromoRuleBillEntity.PTypeDetails.Count > 0)
            {
                PromoRule_Detail_Discount_PConfigSave();
            }


            //保存门店
            PromoRule_Detail_STypeConfigDetailSave();
            // Each remaining list is saved only when it has rows and its flag is exactly 1; on an
            // update, a list with rows but a flag of 0 is lost, because its old rows were already
            // deleted.
            if (PromoRuleBillEntity.VipDetails.Count > 0&&PromoRuleBillEntity.VIPConfig==1)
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

        /// <summary>
        /// 保存促销执行明细
        /// </summary>
        private void PromoRule_Detail_BTypeConfigDetailSave()
        {
            // Columns are added by name only, in the order the stored procedure's table parameter
            // receives them, so renaming or reordering them here must match that table type.
            var dt = new DataTable();
            var cols = new[] { "PromoRuleID", "BID", "Comment", "PromotionType" };
            foreach (var col in cols)
                dt.Columns.Add(col);
            foreach (var pd in PromoRuleBillEntity.BTypeDetails)
            {
                var dr = dt.NewRow();
                // Every row takes PromoRuleID and PromotionType from the bill header; only BID and
                // Comment come from the detail row.
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["BID"] = pd.BID;
                dr["Comment"] = pd.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@details", dt);
                // One call inserts all rows through the @details table parameter, inside the
                // shared transaction.
                IDbContext.Execute("GP_InsertPromotion_BConfigDT", p, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存越促销执行明细
        /// </summary>
        private void PromoRule_Detail_DBTypeConfigDetailSave()
        {
            // Builds the same four-column layout as the unit save, but from DBTypeDetails and for
            // a different procedure; LoadBill reads these rows back from
            // Bas_Promotion_DealBConfig.
            var dt = new DataTable();
            var cols = new[] { "PromoRuleID", "BID", "Comment", "PromotionType" };
            foreach (var col in cols)
                dt.Columns.Add(col);
            foreach (var pd in PromoRuleBillEntity.DBTypeDetails)
            {
                var dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["BID"] = pd.BID;
                dr["Comment"] = pd.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@details", dt);
                IDbContext.Execute("GP_InsertPromotion_DBConfigDT", p, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存执行人员明细
        /// </summary>
        private void PromoRule_Detail_ETypeConfigDetailSave()
        {
            // Builds the same four-column layout as the other config saves, carrying EID as the
            // key column.
            var dt = new DataTable();
            var cols = new[] { "PromoRuleID", "EID", "Comment", "PromotionType" };
            foreach (var col in cols)
                dt.Columns.Add(col);
            foreach (var pd in PromoRuleBillEntity.ETypeDetails)
            {
                var dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["EID"] = pd.EID;
                dr["Comment"] = pd.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@details", dt);
                IDbContext.Execute("Gp_InsertPromotion_EConfigDT", p, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存执行仓库明细
        /// </summary>
        private void PromoRule_Detail_KTypeConfigDetailSave()
        {
            // Builds the same four-column layout, carrying KID as the key column.
            var dt = new DataTable();
            var cols = new[] { "PromoRuleID", "KID", "Comment", "PromotionType" };
            foreach (var col in cols)
                dt.Columns.Add(col);
            foreach (var pd in PromoRuleBillEntity.KTypeDetails)
            {
                var dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["KID"] = pd.KID;
                dr["Comment"] = pd.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@details", dt);
                IDbContext.Execute("Gp_InsertPromotion_KConfigDT", p, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存执行门店明细
        /// </summary>
        private void PromoRule_Detail_STypeConfigDetailSave()
        {
            // Builds branch rows with SID as the key column; unlike the other lists, this one is
            // saved on every Save call.
            var dt = new DataTable();
            var cols = new[] { "PromoRuleID", "SID", "Comment", "PromotionType" };
            foreach (var col in cols)
                dt.Columns.Add(col);
            foreach (var pd in PromoRuleBillEntity.STypeDetails)
            {
                var dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["SID"] = pd.SID;
                dr["Comment"] = pd.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }

            // An empty branch list becomes one row with SID 2 and an empty comment, so every saved
            // bill has at least one branch row; LoadBill falls back to that same SID when
            // UserConfigSetting.IfSType is false.
            if (dt.Rows.Count == 0)
            {
                var dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["SID"] = 2;
                dr["Comment"] = "";
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@details", dt);
                IDbContext.Execute("GP_InsertPromotion_SConfigDT", p, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 促销活动设置的商品打折信息
        /// </summary>
        private void PromoRule_Detail_Discount_PConfigSave()
        {
            var dt = new DataTable();
            // ShowOrder stores the row's position on the form, which LoadBill uses to sort the
            // goods list.
            var cols = new[] { "PromoRuleID", "Comment", "PromotionType", "PTypeid", "Discount", "ShowOrder" };
            foreach (var col in cols)
                dt.Columns.Add(col);
            foreach (var pd in PromoRuleBillEntity.PTypeDetails)
            {
                var dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["Comment"] = pd.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dr["PTypeid"] = pd.PTypeID;
                dr["Discount"] = pd.Discount;
                // For example, rows at __RowIndex 0, 1 and 2 get ShowOrder 0, 1 and 2 and come
                // back from LoadBill in that order.
                dr["ShowOrder"] = pd.__RowIndex;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@details", dt);
                // Among the detail procedures, only this one also receives the session employee's
                // EID.
                p.Add("@EID", SessionManager.EID);
                IDbContext.Execute("GP_InsertPromotionDiscount_PConfig", p, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存VIP会员明细
        /// </summary>
        private void PromoRule_Detail_VIPConfigDetailSave()
        {
            // Builds the same four-column layout, carrying VipTypeID as the key column.
            var dt = new DataTable();
            var cols = new[] { "PromoRuleID", "VipTypeID", "Comment", "PromotionType" };
            foreach (var col in cols)
                dt.Columns.Add(col);
            foreach (var pd in PromoRuleBillEntity.VipDetails)
            {
                var dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["VipTypeID"] = pd.VipTypeID;
                dr["Comment"] = pd.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@details", dt);
                IDbContext.Execute("Gp_InsertPromotion_VIPConfigDT", p, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 设置界面单选按钮值
        /// </summary>
        /// <param name="entity"></param>
        private DiscountPromoRuleBillOutputEntity SetDataCkbValue(DiscountPromoRuleBillOutputEntity entity)
        {
            // PromoType 2 sets rad31; PromoType 3 is changed to 2 and sets rad32, so a stored 3
            // leaves as 2 with rad32 marking the difference; any other type leaves both the flags
            // and the type unchanged.
            switch (entity.PromoType)
            {
                case 2:
                    entity.rad31 = true;
                    break;
                case 3:
                    entity.PromoType = 2;
                    entity.rad32 = true;
                    break;
            }
            // Returns the instance it was given, now modified.
            return entity;
        }
    }
}
