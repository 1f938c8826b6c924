/*
 * Saves and loads a cut-off-price promotion bill: a header row plus optional lists of products,
 * stores, VIP types, customers, salespeople, brands and counters that the promotion is limited to.
 * Save opens one context and transaction and keeps both the context and the incoming entity on the
 * instance. SaveCore then writes the header through BillIndexSave before BillDetailDTSave writes
 * the lists, because the lists need the header ID, which a new bill only gets from the insert
 * procedure. On an edit, the existing list rows are deleted first so every list is rewritten in
 * full. LoadBill reads everything back through its own context and maps the stored promotion type
 * onto two radio flags.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using JalviTec.ORM;
using TelriDor.Web.Logger;
using TelriDor.Web.BillPublicService;
namespace TelriDor.Web.CoreModules.Core.Sale.CutOffPromoRuleBill
{
    /// <summary>
    /// Description:商品促销
    /// </summary>
    public class CutOffPromoRuleBillDomainService : ICutOffPromoRuleBillDomainService, ITransientDependency
    {


        /// <summary>
        /// 数据库上下文
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 商品促销单据信息
        /// </summary>
        protected CutOffPromoRuleBillEntity PromoRuleBillEntity { get; set; }

        /// <summary>
        /// 数据库上下文
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }


        //调用基础领域服务
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// 日志记录
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Only the factory is kept here; the context, the entity being saved and BaseUtil are all
        /// set later inside Save and SaveCore, so the private save methods depend on Save having
        /// run first.
        /// </summary>
        public CutOffPromoRuleBillDomainService(IDbContextFactory dbContextFacotry)
        {

            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存单据数据
        /// </summary>
        public BillHandleResult Save(CutOffPromoRuleBillEntity entity)
        {
            // A null entity is rejected before any context or transaction is opened, so there is
            // nothing to roll back.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            BillHandleResult _handlerResult;
            // The context is stored on the instance rather than in a local because every private
            // save method reads IDbContext and its Transaction; the using block disposes it when
            // Save returns or throws.
            this.IDbContext = this.DbContextFacotry.Create();
            using (this.IDbContext)
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    // The entity must be assigned before SaveCore, since all save helpers read
                    // PromoRuleBillEntity, and BillIndexSave writes the new ID back into it.
                    PromoRuleBillEntity = entity;
                    this.SaveCore();
                    // Commit runs only after the header and all lists are written, so a failure in
                    // any list also undoes the header insert or update.
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Errors raised as BillHandleResultException are treated as expected outcomes:
                    // everything written so far is rolled back and the exception's own result is
                    // returned instead of thrown.
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception also undoes the whole transaction and then propagates to
                    // the caller.
                    this.IDbContext.Rollback();
                    throw ex;
                }

                //创建成功
                _handlerResult = new BillHandleResult()
                {
                    BillNumberid = PromoRuleBillEntity.ID,
                    Type = MsgType.WithOk,
                    //已保存
                    Message = "促销方案保存成功！",
                    MetaData = PromoRuleBillEntity.ID
                };
            }

            // The result carries the bill ID both as BillNumberid and as MetaData; for a new bill
            // this is the value produced by the index procedure, so an input ID of 0 comes back as
            // the stored key, for example 15.
            return _handlerResult;
        }

        /// <summary>
        /// ID selects the promotion; PromotionType is used only by the header stored procedure,
        /// while the list queries below apply their own fixed type filter.
        /// </summary>
        public CutOffPromoRuleBillOutputEntity LoadBill(int ID, int PromotionType)
        {
            var _output = new CutOffPromoRuleBillOutputEntity();
            using (var DBContext = this.DbContextFacotry.Create())
            {
                var parms = new SqlDbParameters();
                parms.Add("@ID", ID);
                parms.Add("@PromotionType", PromotionType);
                // The header comes from a stored procedure and only its first row is kept;
                // SetDataCkbValue reads that row's PromoType, so ID is expected to match an
                // existing promotion.
                var query = DBContext.Query<CutOffPromoRuleBillOutputEntity>("[Web_Stat_PromoRuleBillIndexDraftQuery]", parms, commandType: CommandType.StoredProcedure).FirstOrDefault();
                _output = SetDataCkbValue(query);

                // All seven list queries share one parameter set, so @ID is available to each; the
                // shared configuration tables are filtered by PromotionType = 3 as well as by
                // PromotionID.
                _output.VipDetails = DBContext.Query<PromoRuleBill_VipOutputEntity>(@"SELECT * FROM Bas_Promotion_VIPConfig WHERE PromotionID=@ID AND PromotionType =3 ORDER BY ID", parms).ToList();
                // Left joins keep a configuration row even when its store, employee, brand or
                // store-branch record is missing; the joined code, name and sonnum columns are
                // then null.
                _output.KTypeDetails = DBContext.Query<PromoRuleBill_KTypeOutputEntity>(@"SELECT a.*,k.UserCode AS KUserCode,k.FullName AS KFullName,k.sonnum FROM Bas_Promotion_KConfig a LEFT JOIN Bas_Stock k ON a.KID=k.KID WHERE a.PromotionID=@ID AND PromotionType =3 ORDER BY a.ID", parms).ToList();
                _output.ETypeDetails = DBContext.Query<PromoRuleBill_ETypeOutputEntity>(@"SELECT a.*,e.UserCode AS EUserCode,e.FullName AS EFullName,e.sonnum FROM Bas_Promotion_EConfig a LEFT JOIN Bas_Employee e ON a.EID=e.EID WHERE PromotionID=@ID AND PromotionType =3 ORDER BY a.ID", parms).ToList();
                _output.BTypeDetails = DBContext.Query<PromoRuleBill_BTypeOutputEntity>(@"SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_BConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =3 ORDER BY a.ID", parms).ToList();
                _output.STypeDetails = DBContext.Query<PromoRuleBill_STypeOutputEntity>(@"SELECT a.*,s.UserCode AS SUserCode,s.FullName AS SFullName,s.sonnum FROM Bas_Promotion_SConfig a LEFT JOIN Bas_SType s ON a.SID=s.SID WHERE PromotionID=@ID AND PromotionType =3 ORDER BY a.ID", parms).ToList();
                // Counters come from the DealBConfig table but reuse the brand output type and the
                // same join to Bas_BType.
                _output.DBTypeDetails = DBContext.Query<PromoRuleBill_BTypeOutputEntity>(@"SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_DealBConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =3 ORDER BY a.ID", parms).ToList();
                // Products come from the cut-off table, which is filtered by PromotionID alone.
                // They are ordered by showorder, the row index written at save time, so the grid
                // reloads in the order it was entered. The unit join supplies the unit name and
                // UId.
                _output.PTypeDetails = DBContext.Query<CutOffPromotion_PTypeOutputEntity>(@"  SELECT  a.* ,
                                                                                                p.UserCode AS UserCode ,
                                                                                                p.FullName AS FullName ,
                                                                                                U.FullName AS UNIT,
                                                                                                u.UId AS UID,
                                                                                                p.sonnum
                                                                                        FROM    dbo.Bas_PromotionCutOff_PConfig a
                                                                                                LEFT JOIN Bas_PType p ON a.PTypeID = p.typeId
                                                                                                LEFT JOIN dbo.Bas_PType_Unit U ON U.UId = a.UID
                                                                                        WHERE   PromotionID = @ID
                                                                                        ORDER BY a.showorder", parms).ToList();
                // When store selection is switched off in the user settings, the returned bill
                // always shows store 2 with the default branch name. This is the same store ID
                // that the store save writes when no store was chosen.
                if (!UserConfigSetting.IfSType)
                {
                    _output.Sid = 2;
                    _output.SFullName = "默认分支机构";
                }
            }
            return _output;
        }





        /// <summary>
        /// 保存单据
        /// </summary>
        private void SaveCore()
        {
            //创建基础服务对象
            BaseUtil = new BaseDomainService(this.IDbContext);

            //保存单据索引
            this.BillIndexSave();

            //保存单据明细
            this.BillDetailDTSave();

        }

        /// <summary>
        /// 保存单据索引
        /// </summary>
        private void BillIndexSave()
        {
            // ID 0 marks a bill that has not been stored yet; any other value is treated as an
            // existing bill to update.
            if (PromoRuleBillEntity.ID == 0)
            {
                //新增
                int returnValue = 0;
                try
                {
                    var parms = new SqlDbParameters();
                    parms.Add("@BillCode", PromoRuleBillEntity.BillCode);
                    parms.Add("@FullName", PromoRuleBillEntity.FullName);
                    parms.Add("@VIPConfig", PromoRuleBillEntity.VIPConfig);
                    parms.Add("@KConfig", PromoRuleBillEntity.KConfig);
                    parms.Add("@EConfig", PromoRuleBillEntity.EConfig);
                    parms.Add("@BConfig", PromoRuleBillEntity.BConfig);
                    parms.Add("@DBConfig", PromoRuleBillEntity.DBConfig);
                    // Negative statuses are stored as 0, so -1 becomes 0, while 0 and positive
                    // values pass through unchanged; the update branch passes BillStatus without
                    // this clamp.
                    parms.Add("@BillStatus", (PromoRuleBillEntity.BillStatus < 0 ? 0 : PromoRuleBillEntity.BillStatus));
                    parms.Add("@Maker", SessionManager.EID);
                    parms.Add("@Auditor", PromoRuleBillEntity.Auditor);
                    
                    parms.Add("@StartDate", PromoRuleBillEntity.StartDate);
                    parms.Add("@EndDate", PromoRuleBillEntity.EndDate);
                    parms.Add("@StartTime", PromoRuleBillEntity.StartTime);
                    parms.Add("@EndTime", PromoRuleBillEntity.EndTime);
                    parms.Add("@PromoType", (PromoRuleBillEntity.PromoType));
                    parms.Add("@EveryMon", PromoRuleBillEntity.EveryMon);
                    parms.Add("@EveryTue", PromoRuleBillEntity.EveryTue);
                    parms.Add("@EveryWed", PromoRuleBillEntity.EveryWed);
                    parms.Add("@EveryThur", PromoRuleBillEntity.EveryThur);
                    parms.Add("@EveryFri", PromoRuleBillEntity.EveryFri);
                    parms.Add("@EverySat", PromoRuleBillEntity.EverySat);
                    parms.Add("@EverySun", PromoRuleBillEntity.EverySun);
                    parms.Add("@WhichDay", PromoRuleBillEntity.WhichDay);
                    parms.Add("@WhichDayOfWeek", PromoRuleBillEntity.WhichDayOfWeek);
                    parms.Add("@CutOffPrice", PromoRuleBillEntity.CutOffPrice);
                    parms.Add("@UidType", PromoRuleBillEntity.UidType);

                    // The product flag is stored inverted: an entity PConfig of 1 is written as 0,
                    // and any other value, such as 0, is written as 1. BillDetailDTSave tests the
                    // uninverted entity value and saves product rows only when it is 0.
                    parms.Add("@PConfig", (PromoRuleBillEntity.PConfig == 1 ? 0 : 1));
                  
                    parms.Add("@Comment", PromoRuleBillEntity.Comment);
                    parms.Add("@WhichWeek", PromoRuleBillEntity.WhichWeek);
                    // The procedure reports the new promotion ID, or a negative code on failure,
                    // through this output parameter.
                    parms.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    //生成BillIndex


                    IDbContext.Execute("Gp_PromotionIndex_CutOff", parms, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // The output value can only be read after Execute returns, because output
                    // parameters are filled in by the call.
                    returnValue = parms.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // The full exception is logged, and then only its message is passed on to
                    // BillHandleResultException.ThrowError.
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }

                // A negative result is a failure code from the procedure and is appended to the
                // message, so -2 gives a message ending in -2. On success, the value becomes the
                // entity ID that every detail row uses as PromoRuleID.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }

                //设置自增字段
                PromoRuleBillEntity.ID = returnValue;
            }
            else //修改
            {
                //单据索引
                try
                {
                    // The update sends the same fields as the insert plus @ID, except that
                    // BillStatus is passed unclamped and no output value is read back.
                    var parms = new SqlDbParameters();
                    parms.Add("@ID", PromoRuleBillEntity.ID);
                    parms.Add("@BillCode", PromoRuleBillEntity.BillCode);
                    parms.Add("@FullName", PromoRuleBillEntity.FullName);
                    parms.Add("@VIPConfig", PromoRuleBillEntity.VIPConfig);
                    parms.Add("@KConfig", PromoRuleBillEntity.KConfig);
                    parms.Add("@EConfig", PromoRuleBillEntity.EConfig);
                    parms.Add("@BConfig", PromoRuleBillEntity.BConfig);
                    parms.Add("@DBConfig", PromoRuleBillEntity.DBConfig);
                    parms.Add("@BillStatus", PromoRuleBillEntity.BillStatus);
                    parms.Add("@Maker", SessionManager.EID);
                    parms.Add("@Auditor", PromoRuleBillEntity.Auditor);
                    
                    parms.Add("@StartDate", PromoRuleBillEntity.StartDate);
                    parms.Add("@EndDate", PromoRuleBillEntity.EndDate);
                    parms.Add("@StartTime", PromoRuleBillEntity.StartTime);
                    parms.Add("@EndTime", PromoRuleBillEntity.EndTime);
                    parms.Add("@PromoType", (PromoRuleBillEntity.PromoType));
                    parms.Add("@EveryMon", PromoRuleBillEntity.EveryMon);
                    parms.Add("@EveryTue", PromoRuleBillEntity.EveryTue);
                    parms.Add("@EveryWed", PromoRuleBillEntity.EveryWed);
                    parms.Add("@EveryThur", PromoRuleBillEntity.EveryThur);
                    parms.Add("@EveryFri", PromoRuleBillEntity.EveryFri);
                    parms.Add("@EverySat", PromoRuleBillEntity.EverySat);
                    parms.Add("@EverySun", PromoRuleBillEntity.EverySun);
                    parms.Add("@WhichDay", PromoRuleBillEntity.WhichDay);
                    parms.Add("@WhichDayOfWeek", PromoRuleBillEntity.WhichDayOfWeek);
                    parms.Add("@WhichWeek", PromoRuleBillEntity.WhichWeek);
                    

                    parms.Add("@CutOffPrice", PromoRuleBillEntity.CutOffPrice);
                    // This uses the same inversion as the insert: an entity PConfig of 1 is stored
                    // as 0, and anything else as 1.
                    parms.Add("@PConfig", (PromoRuleBillEntity.PConfig == 1 ? 0 : 1));
                    parms.Add("@UidType", PromoRuleBillEntity.UidType);

                    parms.Add("@Comment", PromoRuleBillEntity.Comment);


                    // Nothing is read back from the update procedure; only an exception counts as
                    // failure here.
                    IDbContext.Execute("Gp_UpdatePromoIndex_CutOff", parms, IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                  
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }

                //先删除相应详情

                try
                {
                    // All existing list rows for this promotion are removed inside the same
                    // transaction, so BillDetailDTSave can insert the submitted lists from
                    // scratch. A list that is now switched off or empty simply stays deleted. The
                    // product table is cleared by PromotionID only, and the shared tables are also
                    // filtered by PromotionType = 3.
                    var parms = new SqlDbParameters();
                    parms.Add("@PromoRuleID", PromoRuleBillEntity.ID);
                    //商品品牌
                    IDbContext.Execute("DELETE Bas_Promotion_BConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3 ", parms, IDbContext.Transaction, commandType: CommandType.Text);
                    //销售员
                    IDbContext.Execute("DELETE Bas_Promotion_EConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3", parms, IDbContext.Transaction, commandType: CommandType.Text);
                    //客户 
                    IDbContext.Execute("DELETE Bas_Promotion_KConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3", parms, IDbContext.Transaction, commandType: CommandType.Text);
                    //商品
                    IDbContext.Execute("DELETE Bas_PromotionCutOff_PConfig WHERE PromotionID=@PromoRuleID", parms, IDbContext.Transaction, commandType: CommandType.Text);
                    //专柜
                    IDbContext.Execute("DELETE Bas_Promotion_DealBConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3", parms, IDbContext.Transaction, commandType: CommandType.Text);
                    //门店
                    IDbContext.Execute("DELETE Bas_Promotion_SConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3", parms, IDbContext.Transaction, commandType: CommandType.Text);
                    //VIP
                    IDbContext.Execute("DELETE Bas_Promotion_VIPConfig WHERE PromotionID=@PromoRuleID AND PromotionType =3", parms, IDbContext.Transaction, commandType: CommandType.Text);


                }
                catch (Exception ex)
                {
                    // Delete failures are passed to ThrowError without being logged first.
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
            }



        }


        /// <summary>
        /// 保存单据明细
        /// </summary>
        private void BillDetailDTSave()
        {


            //商品
            if (PromoRuleBillEntity.PConfig == 0 && PromoRuleBillEntity.PTypeDetails.Count > 0)
            {
                // Products are written only when the entity's PConfig is 0 and at least one
                // product row was submitted.
                PromoRule_Detail_CutOff_PConfigSave();
            }
            //门店
            PromoRule_Detail_STypeConfigDetailSave();
            //VIP
            if (PromoRuleBillEntity.VipDetails.Count > 0 && PromoRuleBillEntity.VIPConfig == 1)
            {
                // This list and those below are written only when their switch is 1 and they have
                // at least one row; with the switch at 0, the submitted rows are ignored.
                PromoRule_Detail_VIPConfigDetailSave();
            }
            //客户
            if (PromoRuleBillEntity.KTypeDetails.Count > 0 && PromoRuleBillEntity.KConfig == 1)
            {
                PromoRule_Detail_KTypeConfigDetailSave();
            }
            //销售员
            if (PromoRuleBillEntity.ETypeDetails.Count > 0 && PromoRuleBillEntity.EConfig == 1)
            {
                PromoRule_Detail_ETypeConfigDetailSave();
            }
            //品牌
            if (PromoRuleBillEntity.BTypeDetails.Count > 0 && PromoRuleBillEntity.BConfig == 1)
            {
                PromoRule_Detail_BTypeConfigDetailSave();
            }
            //专柜
            if (PromoRuleBillEntity.DBTypeDetails.Count > 0 && PromoRuleBillEntity.DBConfig == 1)
            {
                PromoRule_Detail_DBTypeConfigDetailSave();
            }
        }





        /// <summary>
        /// 保存品牌促销设置
        /// </summary>
        private void PromoRule_Detail_BTypeConfigDetailSave()
        {

            // Each list helper builds a DataTable with these columns and fills one row per item,
            // carrying the header ID and the entity's PromotionType. It then passes the whole
            // table as @details in a single call inside the current transaction. Columns added by
            // name alone are string typed, so the values are converted when they are placed in the
            // rows.
            DataTable dt = new DataTable();
            string[] columnName = { "PromoRuleID", "BID", "Comment", "PromotionType" };
            foreach (var item in columnName)
            {
                dt.Columns.Add(item);
            }
            foreach (var item in PromoRuleBillEntity.BTypeDetails)
            {
                DataRow dr = dt.NewRow();
                // At this point the entity ID is already final; for a new bill, it is the ID just
                // returned by the insert procedure in BillIndexSave.
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["BID"] = item.BID;
                dr["Comment"] = item.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }
            try
            {
                var parm = new SqlDbParameters();
                parm.Add("@details", dt);
                IDbContext.Execute("GP_InsertPromotion_BConfigDT", parm, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存专柜促销设置
        /// </summary>
        private void PromoRule_Detail_DBTypeConfigDetailSave()
        {

            // Counters are built like brands, with a BID column, but are sent to the DealBConfig
            // insert procedure.
            DataTable dt = new DataTable();
            string[] columnName = { "PromoRuleID", "BID", "Comment", "PromotionType" };
            foreach (var item in columnName)
            {
                dt.Columns.Add(item);
            }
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
                var parm = new SqlDbParameters();
                parm.Add("@details", dt);
                IDbContext.Execute("GP_InsertPromotion_DBConfigDT", parm, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }


        /// <summary>
        /// 保存销售员促销设置
        /// </summary>
        private void PromoRule_Detail_ETypeConfigDetailSave()
        {

            // Salesperson rows carry EID in place of BID; otherwise the table is built as it is
            // for brands.
            DataTable dt = new DataTable();
            string[] columnName = { "PromoRuleID", "EID", "Comment", "PromotionType" };
            foreach (var item in columnName)
            {
                dt.Columns.Add(item);
            }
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
                var parm = new SqlDbParameters();
                parm.Add("@details", dt);
                IDbContext.Execute("Gp_InsertPromotion_EConfigDT", parm, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存客户促销设置
        /// </summary>
        private void PromoRule_Detail_KTypeConfigDetailSave()
        {

            // Customer rows carry KID; the column set and the call otherwise match the other list
            // helpers.
            DataTable dt = new DataTable();
            string[] columnName = { "PromoRuleID", "KID", "Comment", "PromotionType" };
            foreach (var item in columnName)
            {
                dt.Columns.Add(item);
            }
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
                var parm = new SqlDbParameters();
                parm.Add("@details", dt);
                IDbContext.Execute("Gp_InsertPromotion_KConfigDT", parm, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存门店促销设置
        /// </summary>
        private void PromoRule_Detail_STypeConfigDetailSave()
        {

            // Store rows carry SID and are built in the same way as the other lists.
            DataTable dt = new DataTable();
            string[] columnName = { "PromoRuleID", "SID", "Comment", "PromotionType" };
            foreach (var item in columnName)
            {
                dt.Columns.Add(item);
            }
            foreach (var item in PromoRuleBillEntity.STypeDetails)
            {
                DataRow dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["SID"] = item.SID;
                dr["Comment"] = item.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dt.Rows.Add(dr);
            }

            // When no store was selected, one row for store 2 with an empty comment is written
            // instead, so a saved promotion always has at least one store row.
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
                var parm = new SqlDbParameters();
                parm.Add("@details", dt);
                IDbContext.Execute("GP_InsertPromotion_SConfigDT", parm, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存商品促销设置
        /// </summary>
        private void PromoRule_Detail_CutOff_PConfigSave()
        {

            // Product rows have their own layout: besides the product ID, each carries its own
            // cut-off price and unit, and the procedure also receives the current user's EID.
            DataTable dt = new DataTable();
            string[] columnName = { "PromoRuleID", "Comment","PromotionType", "PTypeid", "CutOffPrice", "Uid","ShowOrder" };
            foreach (var item in columnName)
            {
                dt.Columns.Add(item);
            }
            foreach (var item in PromoRuleBillEntity.PTypeDetails)
            {
                DataRow dr = dt.NewRow();
                dr["PromoRuleID"] = PromoRuleBillEntity.ID;
                dr["Comment"] = item.Comment;
                dr["PromotionType"] = PromoRuleBillEntity.PromotionType;
                dr["PTypeid"] = item.PTypeID;
                dr["CutOffPrice"] = item.CutOffPrice;
                dr["Uid"] = item.Uid;
                // ShowOrder stores the item's row index so that LoadBill's ORDER BY returns
                // products in the order they were entered; rows 0, 1 and 2 reload as 0, 1 and 2.
                dr["ShowOrder"] = item.__RowIndex;
               
                dt.Rows.Add(dr);
            }
            try
            {
                var parm = new SqlDbParameters();
                parm.Add("@details", dt);
                parm.Add("@EID", SessionManager.EID);
                IDbContext.Execute("GP_InsertPromotionCutOff_PConfig", parm, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// VIP客户设置
        /// </summary>
        private void PromoRule_Detail_VIPConfigDetailSave()
        {

            // VIP rows carry VipTypeID in place of a store or person ID.
            DataTable dt = new DataTable();
            string[] columnName = { "PromoRuleID", "VipTypeID", "Comment", "PromotionType" };
            foreach (var item in columnName)
            {
                dt.Columns.Add(item);
            }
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
                var parm = new SqlDbParameters();
                parm.Add("@details", dt);
                IDbContext.Execute("Gp_InsertPromotion_VIPConfigDT", parm, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// Maps the stored promotion type onto two radio flags. Type 2 sets rad31. Type 3 is shown
        /// as type 2 with rad32 set, so a stored 3 becomes PromoType 2 with rad32 true. Any other
        /// type sets neither flag and keeps its PromoType. The same entity is changed in place and
        /// returned.
        /// </summary>
        private CutOffPromoRuleBillOutputEntity SetDataCkbValue(CutOffPromoRuleBillOutputEntity entity)
        {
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

            return entity;
        }
    }
}
