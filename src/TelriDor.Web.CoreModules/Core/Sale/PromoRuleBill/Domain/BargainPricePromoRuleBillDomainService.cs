/*
 * Saves, activates and loads bargain-price promotion bills. Save and Pass each open one database
 * context and transaction from the factory and keep it, with the incoming bill, in instance
 * properties. The private steps then run in order: validation, header insert or update, then
 * detail rows; Pass then validates again and sets the header status. The header step must come
 * first, because a new bill only gets its ID from the header procedure and every detail row
 * carries that ID. On edit, the header step also deletes the old detail rows, so the detail step
 * replaces them. LoadBill reads the header and each detail list with separate queries and no
 * transaction.
 */
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Validation;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain
{
    /// <summary>
    /// 采购指定价促销方案单的领域服务类
    /// </summary>
    public class BargainPricePromoRuleBillDomainService : IBargainPricePromoRuleBillDomainService, ITransientDependency
    {
        #region IOC属性注入

        /// <summary>
        /// Context shared by every private save step; Save and Pass assign it inside their using
        /// block, so the helpers only have a live context and transaction while one of those calls
        /// runs.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 当前处理的单据实体
        /// </summary>
        protected BargainPricePromoRuleBillEntity PromoRuleBillEntity { get; set; }

        /// <summary>
        /// 工作单元工厂对象
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// 基础的领域服务
        /// </summary>
        /// <value>The base util.</value>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// 完整性和逻辑性校验器
        /// </summary>
        /// <value>The validator.</value>
        protected IBargainPricePromoRuleBillDomainValidator Validator { get; set; }
        /// <summary>
        /// 日志记录对象
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        #endregion

        /// <summary>
        /// Only the context factory comes through the constructor; the bill, context, base service
        /// and validator properties are set per call by Save, Pass and their helpers. Because
        /// per-call state lives in properties, calls on one instance must not overlap.
        /// </summary>
        public BargainPricePromoRuleBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存采购促销方案单
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(BargainPricePromoRuleBillEntity entity)
        {
            //验证输入的参数
            if (entity == null)
            {
                // A null bill is rejected before any context or transaction is created, so nothing
                // needs rolling back.
                throw new NullReferenceException("entity");//抛出异常
            }

            //使用IOC的属性注入方式获得工作单元对象
            using (var dbContext = IDbContext = DbContextFacotry.Create())
            {
                // The transaction is started before the try so both catch blocks can always roll
                // it back.
                dbContext.BeginTransaction();
                // The steps run in order: validation with ProcessValidation(true, false), header
                // save, then detail save. For a new bill the header step writes the generated ID
                // back into the entity, and the detail rows and the result below read that ID.
                try
                {
                    // Stored in the property so the private helpers, which take no parameters, can
                    // read the bill.
                    PromoRuleBillEntity = entity;
                    //执行逻辑校验  主要是单据头的合法性校验
                    this.SaveCore();

                    //提交工作单元
                    dbContext.Commit();
                }
                catch (BillHandleResultException bre)
                {
                    //进行回滚事务
                    dbContext.Rollback();
                    // Expected business failures end as a returned result, not an exception; the
                    // caller receives the HandleResult carried by the exception, after all writes
                    // made so far are rolled back.
                    return bre.HandleResult;
                }
                catch (Exception ex)
                {
                    //进行回滚事务
                    dbContext.Rollback();
                    // Any other failure is rolled back and passed on to the caller.
                    throw ex;
                }

                //返回处理完成的结果
                return new BillHandleResult()
                {
                    BillNumberid = PromoRuleBillEntity.ID,
                    Type = MsgType.WithOk,
                    Message = "促销方案保存成功！",
                    MetaData = PromoRuleBillEntity.ID,
                };
            }
        }

        /// <summary>
        /// Returns a bill for display, never null: if the header query finds no row, a blank entity
        /// is still returned with the detail lists filled by whatever rows match the ID.
        /// </summary>
        public BargainPricePromoRuleBillOutputEntity LoadBill(int ID, int PromotionType)
        {
            // One parameter set serves every query below; the header procedure receives both
            // values, while the detail queries reference only @ID.
            var spstatus = new SqlDbParameters();
            spstatus.Add("@ID", ID);
            spstatus.Add("@PromotionType", PromotionType);
            // Read-only work, so no transaction is begun on this context.
            using (var dbContext = DbContextFacotry.Create())
            {
                //主表信息
                BargainPricePromoRuleBillOutputEntity entity = new BargainPricePromoRuleBillOutputEntity();

                // Only the first header row is used; any further rows the procedure returns are
                // ignored.
                BargainPricePromoRuleBillOutputEntity bpEntity = dbContext.Query<BargainPricePromoRuleBillOutputEntity>("[Web_Stat_PromoRuleBillIndexDraftQuery]", spstatus, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // When a header row is found, it is mapped through SetDataCkbValue, which replaces
                // the blank entity created above.
                if (bpEntity != null)
                {
                    // Mapping converts stored PromoType values into the form the screen expects,
                    // as traced in SetDataCkbValue.
                    entity = SetDataCkbValue(bpEntity);
                }
                //促销对象表
                List<PromoRuleBill_VipOutputEntity> vipEntity = dbContext.Query<PromoRuleBill_VipOutputEntity>("SELECT * FROM Bas_Promotion_VIPConfig WHERE PromotionID=@ID AND PromotionType =1 ORDER BY ID", spstatus).ToList();
                //仓库配置表
                List<PromoRuleBill_KTypeOutputEntity> kEntity = dbContext.Query<PromoRuleBill_KTypeOutputEntity>("SELECT a.*,k.UserCode AS KUserCode,k.FullName AS KFullName,k.sonnum FROM Bas_Promotion_KConfig a LEFT JOIN Bas_Stock k ON a.KID=k.KID WHERE a.PromotionID=@ID AND PromotionType =1 ORDER BY a.ID", spstatus).ToList();
                //员工配置表
                List<PromoRuleBill_ETypeOutputEntity> eEntity = dbContext.Query<PromoRuleBill_ETypeOutputEntity>("SELECT a.*,e.UserCode AS EUserCode,e.FullName AS EFullName,e.sonnum FROM Bas_Promotion_EConfig a LEFT JOIN Bas_Employee e ON a.EID=e.EID WHERE PromotionID=@ID AND PromotionType =1 ORDER BY a.ID", spstatus).ToList();
                //商品配置表
                List<PromoRuleBill_PTypeOutputEntity> pvEntity = dbContext.Query<PromoRuleBill_PTypeOutputEntity>(@"SELECT a.*,PR.RetailPrice, p.UserCode AS UserCode,p.FullName AS FullName,U.FullName AS UNIT,u.UId,p.sonnum FROM Bas_PromotionBargainPrice_PConfig a LEFT JOIN Bas_PType p ON a.PTypeID=p.typeId
                LEFT JOIN dbo.Bas_PType_Unit U ON U.UId = a.UID
                LEFT JOIN dbo.Bas_PType_Price PR ON P.PID = PR.PID AND PR.UID = A.UID  WHERE PromotionID =@ID ORDER BY a.showorder", spstatus).ToList();
                //往来单位城市配置表
                List<PromoRuleBill_BTypeOutputEntity> bvEntity = dbContext.Query<PromoRuleBill_BTypeOutputEntity>("SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_BConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =1 ORDER BY a.ID", spstatus).ToList();
                //分支机构配置单
                List<PromoRuleBill_STypeOutputEntity> sEntity = dbContext.Query<PromoRuleBill_STypeOutputEntity>("SELECT a.*,s.UserCode AS SUserCode,s.FullName AS SFullName,s.sonnum FROM Bas_Promotion_SConfig a LEFT JOIN Bas_SType s ON a.SID=s.SID WHERE PromotionID=@ID AND PromotionType =1 ORDER BY a.ID", spstatus).ToList();
                //往来单位配置表
                List<PromoRuleBill_BTypeOutputEntity> dbEntity = dbContext.Query<PromoRuleBill_BTypeOutputEntity>("SELECT a.*,b.UserCode AS BUserCode,b.FullName AS BFullName,b.sonnum FROM Bas_Promotion_DealBConfig a LEFT JOIN Bas_BType b ON a.BID=b.BID WHERE PromotionID=@ID AND PromotionType =1 ORDER BY a.ID", spstatus).ToList();

                // When the branch setting is off, the branch shown is fixed to ID 2 with the
                // default branch name, whatever the header row held. This matches the SType save
                // step, which writes SID 2 when no branch rows are supplied.
                if (!TelriDor.Web.Config.UserConfigSetting.IfSType)
                {
                    // Overrides any Sid loaded from the header row.
                    entity.Sid = 2; entity.SFullName = "默认分支机构";
                }

                // The seven lists are attached even when empty, so consumers see empty lists
                // rather than nulls. The product list is the only one whose query does not filter
                // on PromotionType, and it is ordered by showorder, which the product save step
                // fills from the row index.
                entity.VipDetails = vipEntity;
                entity.KTypeDetails = kEntity;
                entity.ETypeDetails = eEntity;
                entity.PTypeDetails = pvEntity;
                entity.BTypeDetails = bvEntity;
                entity.STypeDetails = sEntity;
                entity.DBTypeDetails = dbEntity;

                return entity;
            }
        }

        /// <summary>
        /// Saves the core.
        /// </summary>
        private void SaveCore()
        {
            //创建公用的领域服务对象
            this.BaseUtil = new BaseDomainService(this.IDbContext);

            //创建完整性和逻辑性校验器
            this.Validator = new BargainPricePromoRuleBillDomainValidator(this.IDbContext, PromoRuleBillEntity);

            //执行完整性和逻辑性校验
            this.Validator.ProcessValidation(true, false);

            //保存单据头信息
            this.BillIndexSave();

            //保存单据明细信息
            this.BillDetailDTSave();
        }
        /// <summary>
        /// Saves and activates a bill in one transaction: the same save steps as Save run first,
        /// then the activation steps. If activation fails, the header and detail writes are rolled
        /// back as well.
        /// </summary>
        public BillHandleResult Pass(BargainPricePromoRuleBillEntity entity)
        {
            //验证输入的参数
            if (entity == null)
            {
                throw new NullReferenceException("entity");//抛出异常
            }

            //使用IOC的属性注入方式获得工作单元对象
            using (var dbContext = IDbContext = DbContextFacotry.Create())
            {
                // Begun before the try so both catch blocks can roll back every step, including
                // the earlier save.
                dbContext.BeginTransaction();
                try
                {
                    // Set before SaveCore and PassCore, which both read the bill from this
                    // property; after SaveCore a new bill's ID is already filled when PassCore
                    // uses it.
                    PromoRuleBillEntity = entity;
                    //执行逻辑校验  主要是单据头的合法性校验
                    this.SaveCore();
                    //激活
                    this.PassCore();

                    //提交工作单元
                    dbContext.Commit();
                }
                catch (BillHandleResultException bre)
                {
                    //进行回滚事务
                    dbContext.Rollback();
                    // As in Save, a business failure becomes the returned result after rollback.
                    return bre.HandleResult;
                }
                catch (Exception ex)
                {
                    //进行回滚事务
                    dbContext.Rollback();
                    // Unexpected failures undo the whole save-and-activate transaction before
                    // reaching the caller.
                    throw ex;
                }

                //返回处理完成的结果
                return new BillHandleResult()
                {
                    BillNumberid = PromoRuleBillEntity.ID,
                    Type = MsgType.WithOk,
                    Message = "促销方案新增成功！",
                    ID = PromoRuleBillEntity.ID
                };
            }
        }

        /// <summary>
        /// Passes the core.
        /// </summary>
        private void PassCore()
        {
            //创建完整性和逻辑性校验器
            this.Validator = new BargainPricePromoRuleBillDomainValidator(this.IDbContext, PromoRuleBillEntity);
            // A second, activation-specific validation runs on a freshly built validator against
            // the bill as just saved, inside the same transaction.
            this.Validator.PassProcessValidation();

            //创建公用的领域服务对象
            this.BaseUtil = new BaseDomainService(this.IDbContext);

            //执行转换单据状态的处理
            int totalresults = 0;
            // This value and the count checked below are not changed by the update; only the catch
            // block reports a failed update.
            string errorMsg = string.Empty;
            // The status update runs on the shared transaction, so it commits or rolls back
            // together with the save steps that ran before it.
            try
            {
                var spstatus = new SqlDbParameters();
                spstatus.Add("@ID", PromoRuleBillEntity.ID);
                // Sets BillStatus to 1 for this bill's ID only; with ID 57 only row 57 changes.
                IDbContext.Execute("UPDATE Bas_PromoRule SET BillStatus=1 WHERE ID=@ID", spstatus, commandType: CommandType.Text, transaction: IDbContext.Transaction);
            }
            catch (Exception ex)
            {
                // The full exception is logged, but the caller only receives the generic failure
                // message.
                this.Logger.Error(ex);
                // Converts the database failure into a bill error so Pass can roll back and return
                // a result.
                BillHandleResultException.ThrowError(true, "促销方案新增失败，请确认后重试！");
            }

            if (totalresults < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(errorMsg), errorMsg);
                BillHandleResultException.ThrowError(true, string.Format("促销方案新增失败，请确认后重试！【{0}】", totalresults));
            }
        }


        /// <summary>
        /// 保存单据主表信息
        /// </summary>
        private void BillIndexSave()
        {
            //新增操作
            if (PromoRuleBillEntity.ID == 0)
            {
                // Holds the procedure's output; it stays 0 if the call throws before the output is
                // read.
                int returnvalue = 0;
                // A bill whose ID is 0 is treated as new and inserted through the insert
                // procedure; any other ID takes the update branch.
                try
                {
                    var spstatus = new SqlDbParameters();
                    spstatus.Add("@BillCode", PromoRuleBillEntity.BillCode);
                    spstatus.Add("@FullName", PromoRuleBillEntity.FullName);
                    spstatus.Add("@VIPConfig", PromoRuleBillEntity.VIPConfig);
                    spstatus.Add("@KConfig", PromoRuleBillEntity.KConfig);
                    spstatus.Add("@EConfig", PromoRuleBillEntity.EConfig);
                    spstatus.Add("@BConfig", PromoRuleBillEntity.BConfig);
                    spstatus.Add("@DBConfig", PromoRuleBillEntity.DBConfig);
                    // A negative status is stored as 0 on insert, e.g. -1 becomes 0; values 0 and
                    // above pass through. The update branch passes the status unchanged.
                    spstatus.Add("@BillStatus", PromoRuleBillEntity.BillStatus < 0 ? 0 : PromoRuleBillEntity.BillStatus);
                    // The maker always comes from the session employee, not from the bill, on both
                    // insert and update.
                    spstatus.Add("@Maker", SessionManager.EID);
                    spstatus.Add("@Auditor", PromoRuleBillEntity.Auditor);
                    spstatus.Add("@StartDate", PromoRuleBillEntity.StartDate);
                    spstatus.Add("@EndDate", PromoRuleBillEntity.EndDate);
                    spstatus.Add("@StartTime", PromoRuleBillEntity.StartTime);
                    spstatus.Add("@EndTime", PromoRuleBillEntity.EndTime);
                    spstatus.Add("@PromoType", PromoRuleBillEntity.PromoType);
                    spstatus.Add("@EveryMon", PromoRuleBillEntity.EveryMon);
                    spstatus.Add("@EveryTue", PromoRuleBillEntity.EveryTue);
                    spstatus.Add("@EveryWed", PromoRuleBillEntity.EveryWed);
                    spstatus.Add("@EveryThur", PromoRuleBillEntity.EveryThur);
                    spstatus.Add("@EveryFri", PromoRuleBillEntity.EveryFri);
                    spstatus.Add("@EverySat", PromoRuleBillEntity.EverySat);
                    spstatus.Add("@EverySun", PromoRuleBillEntity.EverySun);
                    spstatus.Add("@WhichDay", PromoRuleBillEntity.WhichDay);
                    spstatus.Add("@WhichDayOfWeek", PromoRuleBillEntity.WhichDayOfWeek);
                    spstatus.Add("@Comment", PromoRuleBillEntity.Comment);
                    spstatus.Add("@IsTaxPrice", PromoRuleBillEntity.IsTaxPrice);
                    spstatus.Add("@UIDType", PromoRuleBillEntity.UIDType);
                    spstatus.Add("@WhichWeek", PromoRuleBillEntity.WhichWeek);
                    // Output parameter through which the procedure returns the new header ID, or a
                    // negative value on failure.
                    spstatus.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    // Runs on the shared transaction, so the new header is rolled back if any
                    // later detail step fails.
                    IDbContext.Execute("Gp_PromotionIndex_BargainPrice", spstatus, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // Read only after Execute returns, since the output value is available only
                    // once the call has completed.
                    returnvalue = spstatus.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // Any insert failure is logged, then reported as a bill error with a message.
                    this.Logger.Error(ex);
                    if (returnvalue < 0)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnvalue));
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                }
                // A negative return without an exception is also a failure: e.g. -3 produces the
                // index-creation message ending with -3, and the ID is left unchanged.
                if (returnvalue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnvalue));
                }
                // A non-negative result, e.g. 57, becomes the bill's ID; every detail row written
                // afterwards and the result returned by Save or Pass use 57.
                PromoRuleBillEntity.ID = returnvalue;
            }
            else
            {
                // Edit branch: the header is updated in place and its ID is kept. The parameters
                // match the insert set, plus @ID and without the output parameter.
                try
                {
                    //编辑操作
                    var spstatus = new SqlDbParameters();
                    spstatus.Add("@ID", PromoRuleBillEntity.ID);
                    spstatus.Add("@BillCode", PromoRuleBillEntity.BillCode);
                    spstatus.Add("@FullName", PromoRuleBillEntity.FullName);
                    spstatus.Add("@VIPConfig", PromoRuleBillEntity.VIPConfig);
                    spstatus.Add("@KConfig", PromoRuleBillEntity.KConfig);
                    spstatus.Add("@EConfig", PromoRuleBillEntity.EConfig);
                    spstatus.Add("@BConfig", PromoRuleBillEntity.BConfig);
                    spstatus.Add("@DBConfig", PromoRuleBillEntity.DBConfig);
                    spstatus.Add("@BillStatus", PromoRuleBillEntity.BillStatus);
                    spstatus.Add("@Maker", SessionManager.EID);
                    spstatus.Add("@Auditor", PromoRuleBillEntity.Auditor);
                    spstatus.Add("@StartDate", PromoRuleBillEntity.StartDate);
                    spstatus.Add("@EndDate", PromoRuleBillEntity.EndDate);
                    spstatus.Add("@StartTime", PromoRuleBillEntity.StartTime);
                    spstatus.Add("@EndTime", PromoRuleBillEntity.EndTime);
                    spstatus.Add("@PromoType", PromoRuleBillEntity.PromoType);
                    spstatus.Add("@EveryMon", PromoRuleBillEntity.EveryMon);
                    spstatus.Add("@EveryTue", PromoRuleBillEntity.EveryTue);
                    spstatus.Add("@EveryWed", PromoRuleBillEntity.EveryWed);
                    spstatus.Add("@EveryThur", PromoRuleBillEntity.EveryThur);
                    spstatus.Add("@EveryFri", PromoRuleBillEntity.EveryFri);
                    spstatus.Add("@EverySat", PromoRuleBillEntity.EverySat);
                    spstatus.Add("@EverySun", PromoRuleBillEntity.EverySun);
                    spstatus.Add("@WhichDay", PromoRuleBillEntity.WhichDay);
                    spstatus.Add("@WhichDayOfWeek", PromoRuleBillEntity.WhichDayOfWeek);
                    spstatus.Add("@IsTaxPrice", PromoRuleBillEntity.IsTaxPrice);
                    spstatus.Add("@UIDType", PromoRuleBillEntity.UIDType);
                    spstatus.Add("@WhichWeek", PromoRuleBillEntity.WhichWeek);
                    spstatus.Add("@Comment", PromoRuleBillEntity.Comment);

                    // Header update on the shared transaction; a failure here stops the save
                    // before any detail rows are removed.
                    IDbContext.Execute("Gp_UpdatePromoIndex_Bargain", spstatus, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    // The exception's own message is passed on to the caller as the bill error
                    // text.
                    this.Logger.Error(ex);

                    BillHandleResultException.ThrowError(true, ex.Message);
                }

                //清除原始数据
                try
                {
                    // All seven detail sets of this bill are deleted so the detail save can
                    // rewrite them from the submitted lists. A set whose flag is now off, or whose
                    // list is empty, ends up with no rows.
                    var spstatus = new SqlDbParameters();
                    spstatus.Add("@PromoRuleID", PromoRuleBillEntity.ID);
                    // The config deletes are limited to PromotionType 1 rows for this ID.
                    IDbContext.Execute("DELETE Bas_Promotion_BConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", spstatus, commandType: CommandType.Text, transaction: IDbContext.Transaction);
                    IDbContext.Execute("DELETE Bas_Promotion_EConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", spstatus, commandType: CommandType.Text, transaction: IDbContext.Transaction);
                    IDbContext.Execute("DELETE Bas_Promotion_KConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", spstatus, commandType: CommandType.Text, transaction: IDbContext.Transaction);
                    // The product table is cleared by ID alone, matching the LoadBill product
                    // query, which also does not filter on PromotionType.
                    IDbContext.Execute("DELETE Bas_PromotionBargainPrice_PConfig WHERE PromotionID=@PromoRuleID", spstatus, commandType: CommandType.Text, transaction: IDbContext.Transaction);
                    IDbContext.Execute("DELETE Bas_Promotion_DealBConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", spstatus, commandType: CommandType.Text, transaction: IDbContext.Transaction);
                    IDbContext.Execute("DELETE Bas_Promotion_SConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", spstatus, commandType: CommandType.Text, transaction: IDbContext.Transaction);
                    IDbContext.Execute("DELETE Bas_Promotion_VIPConfig WHERE PromotionID=@PromoRuleID AND PromotionType =1", spstatus, commandType: CommandType.Text, transaction: IDbContext.Transaction);
                }
                catch (Exception ex)
                {
                    // Any delete failure is logged and reported with a fixed message; because the
                    // deletes share the transaction, rollback also restores the rows already
                    // deleted.
                    this.Logger.Log(LogLevel.Error, ex.Message, ex);
                    BillHandleResultException.ThrowError(true, "系统修改明细失败，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 保存明细单据
        /// </summary>
        private void BillDetailDTSave()
        {
            //保存采购指定价促销方案促销商品信息
            if (PromoRuleBillEntity.PConfig == 0 && PromoRuleBillEntity.PTypeDetails.Count > 0)
            {
                // Products are written only when PConfig is 0 and at least one product row exists;
                // for any other PConfig the product table stays empty after an edit.
                this.PromoRule_Detail_BargainPrice_PConfigSave();
            }
            //保存分支机构信息
            this.PromoRule_Detail_STypeConfigDetailSave();
            //保存指定会员信息
            if (PromoRuleBillEntity.VipDetails.Count > 0 && PromoRuleBillEntity.VIPConfig == 1)
            {
                // Each remaining set is written only when its flag is 1 and its list has rows.
                // Every list is read with Count, so none may be null; branches are always written.
                this.PromoRule_Detail_VIPConfigDetailSave();
            }
            //保存指定仓库信息
            if (PromoRuleBillEntity.KTypeDetails.Count > 0 && PromoRuleBillEntity.KConfig == 1)
            {
                this.PromoRule_Detail_KTypeConfigDetailSave();
            }
            //保存指定员工信息
            if (PromoRuleBillEntity.ETypeDetails.Count > 0 && PromoRuleBillEntity.EConfig == 1)
            {
                this.PromoRule_Detail_ETypeConfigDetailSave();
            }
            //保存往来单位城市信息
            if (PromoRuleBillEntity.BTypeDetails.Count > 0 && PromoRuleBillEntity.BConfig == 1)
            {
                this.PromoRule_Detail_BTypeConfigDetailSave();
            }
            //保存往来单位信息
            if (PromoRuleBillEntity.DBTypeDetails.Count > 0 && PromoRuleBillEntity.DBConfig == 1)
            {
                this.PromoRule_Detail_DBTypeConfigDetailSave();
            }
        }

        /// <summary>
        /// 保存往来单位城市配置单
        /// </summary>
        private void PromoRule_Detail_BTypeConfigDetailSave()
        {
            // Each detail save builds an in-memory table from the bill and passes it to a stored
            // procedure as one @details parameter, so the whole list is written in one call.
            DataTable detailTable = new DataTable();

            string[] columns = new string[]{
                "PromoRuleID",
                "BID",
                "Comment",
                "PromotionType",
            };
            // Columns added by name alone are string-typed, so ID and flag values are stored as
            // text in the table handed to the procedure.
            foreach (string c in columns)
            {
                detailTable.Columns.Add(c);
            }

            foreach (var d in PromoRuleBillEntity.BTypeDetails)
            {
                DataRow newrow = detailTable.NewRow();
                // Every row carries the bill's ID, which for a new bill was set by the header save
                // just before.
                newrow["PromoRuleID"] = PromoRuleBillEntity.ID;
                newrow["BID"] = d.BID;
                newrow["Comment"] = d.Comment;
                // PromotionType comes from the bill header, not from the detail row, so all rows
                // of one save share it.
                newrow["PromotionType"] = PromoRuleBillEntity.PromotionType;

                detailTable.Rows.Add(newrow);
            }

            try
            {
                var spstatus = new SqlDbParameters();
                spstatus.Add("@details", detailTable);
                // Runs on the shared transaction; a failure here undoes the header save as well.
                IDbContext.Execute("GP_InsertPromotion_BConfigDT", spstatus, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                // Failures are logged and returned to the caller with the database exception's
                // message.
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存往来单位配置单
        /// </summary>
        private void PromoRule_Detail_DBTypeConfigDetailSave()
        {
            // Writes the second company list to its own procedure and table, though its columns
            // match the city list.
            DataTable detailTable = new DataTable();

            string[] columns = new string[]{
                "PromoRuleID",
                "BID",
                "Comment",
                "PromotionType",
            };
            foreach (string c in columns)
            {
                detailTable.Columns.Add(c);
            }

            foreach (var d in PromoRuleBillEntity.DBTypeDetails)
            {
                DataRow newrow = detailTable.NewRow();
                newrow["PromoRuleID"] = PromoRuleBillEntity.ID;
                newrow["BID"] = d.BID;
                newrow["Comment"] = d.Comment;
                newrow["PromotionType"] = PromoRuleBillEntity.PromotionType;

                detailTable.Rows.Add(newrow);
            }

            try
            {
                var spstatus = new SqlDbParameters();
                spstatus.Add("@details", detailTable);
                // Shares the transaction with the header save, so a failed insert rolls back the
                // whole save.
                IDbContext.Execute("GP_InsertPromotion_DBConfigDT", spstatus, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存指定员工配置单
        /// </summary>
        private void PromoRule_Detail_ETypeConfigDetailSave()
        {
            // Employee rows, built the same way as the other config tables and keyed by EID.
            DataTable detailTable = new DataTable();

            string[] columns = new string[]{
                "PromoRuleID",
                "EID",
                "Comment",
                "PromotionType",
            };
            foreach (string c in columns)
            {
                detailTable.Columns.Add(c);
            }

            foreach (var d in PromoRuleBillEntity.ETypeDetails)
            {
                DataRow newrow = detailTable.NewRow();
                newrow["PromoRuleID"] = PromoRuleBillEntity.ID;
                newrow["EID"] = d.EID;
                newrow["Comment"] = d.Comment;
                newrow["PromotionType"] = PromoRuleBillEntity.PromotionType;

                detailTable.Rows.Add(newrow);
            }

            try
            {
                var spstatus = new SqlDbParameters();
                spstatus.Add("@details", detailTable);
                // A failure is reported with the exception message, and Save or Pass rolls the
                // transaction back.
                IDbContext.Execute("Gp_InsertPromotion_EConfigDT", spstatus, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存指定仓库配置单
        /// </summary>
        private void PromoRule_Detail_KTypeConfigDetailSave()
        {
            // Warehouse rows, keyed by KID; written only when KConfig is 1 and the list has rows.
            DataTable detailTable = new DataTable();

            string[] columns = new string[]{
                "PromoRuleID",
                "KID",
                "Comment",
                "PromotionType",
            };
            foreach (string c in columns)
            {
                detailTable.Columns.Add(c);
            }

            foreach (var d in PromoRuleBillEntity.KTypeDetails)
            {
                DataRow newrow = detailTable.NewRow();
                newrow["PromoRuleID"] = PromoRuleBillEntity.ID;
                newrow["KID"] = d.KID;
                newrow["Comment"] = d.Comment;
                newrow["PromotionType"] = PromoRuleBillEntity.PromotionType;

                detailTable.Rows.Add(newrow);
            }

            try
            {
                var spstatus = new SqlDbParameters();
                spstatus.Add("@details", detailTable);
                // Inserted on the shared transaction, like the other detail sets.
                IDbContext.Execute("Gp_InsertPromotion_KConfigDT", spstatus, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存分支机构配置单
        /// </summary>
        private void PromoRule_Detail_STypeConfigDetailSave()
        {
            // Branch rows are always saved, unlike the other sets, so every bill ends with at
            // least one branch row.
            DataTable detailTable = new DataTable();

            string[] columns = new string[]{
                "PromoRuleID",
                "SID",
                "Comment",
                "PromotionType",
            };
            foreach (string c in columns)
            {
                detailTable.Columns.Add(c);
            }

            foreach (var d in PromoRuleBillEntity.STypeDetails)
            {
                DataRow newrow = detailTable.NewRow();
                newrow["PromoRuleID"] = PromoRuleBillEntity.ID;
                newrow["SID"] = d.SID;
                newrow["Comment"] = d.Comment;
                newrow["PromotionType"] = PromoRuleBillEntity.PromotionType;

                detailTable.Rows.Add(newrow);
            }

            // With no branches supplied, one row with SID 2 and an empty comment is written. This
            // is the same branch that LoadBill shows when the branch setting is off.
            if (detailTable.Rows.Count == 0)
            {
                DataRow newrow = detailTable.NewRow();
                newrow["PromoRuleID"] = PromoRuleBillEntity.ID;
                newrow["SID"] = 2;
                newrow["Comment"] = "";
                newrow["PromotionType"] = PromoRuleBillEntity.PromotionType;
                detailTable.Rows.Add(newrow);
            }

            try
            {
                var spstatus = new SqlDbParameters();
                spstatus.Add("@details", detailTable);
                // Runs whether the rows came from the bill or from the fallback above.
                IDbContext.Execute("GP_InsertPromotion_SConfigDT", spstatus, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存采购指定价促销方案配置单
        /// </summary>
        private void PromoRule_Detail_BargainPrice_PConfigSave()
        {
            // Product price rows carry unit, product and bargain price as well as the common
            // columns.
            DataTable detailTable = new DataTable();

            string[] columns = new string[]{
                "PromoRuleID",
                "UID",
                "Comment",
                "PromotionType",
                "PTypeid",
                "BargainPrice",
                "ShowOrder",
            };
            foreach (string c in columns)
            {
                detailTable.Columns.Add(c);
            }

            foreach (var d in PromoRuleBillEntity.PTypeDetails)
            {
                DataRow newrow = detailTable.NewRow();
                newrow["PromoRuleID"] = PromoRuleBillEntity.ID;
                newrow["UID"] = d.UID;
                newrow["Comment"] = d.Comment;
                newrow["PromotionType"] = PromoRuleBillEntity.PromotionType;
                newrow["PTypeid"] = d.PTypeID;
                newrow["BargainPrice"] = d.BargainPrice;
                // The row index becomes ShowOrder, and LoadBill sorts products by showorder, so
                // the submitted order is kept between saves and loads.
                newrow["ShowOrder"] = d.__RowIndex;
                detailTable.Rows.Add(newrow);
            }

            try
            {
                var spstatus = new SqlDbParameters();
                spstatus.Add("@details", detailTable);
                // Failures are logged and reported with the exception message, and the whole save
                // rolls back.
                IDbContext.Execute("GP_InsertPromotionBargainPrice_PConfig", spstatus, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存指定会员配置单
        /// </summary>
        private void PromoRule_Detail_VIPConfigDetailSave()
        {
            // Member-type rows; written only when VIPConfig is 1 and the list has rows.
            DataTable detailTable = new DataTable();

            string[] columns = new string[]{
                "PromoRuleID",
                "VipTypeID",
                "Comment",
                "PromotionType"
            };
            foreach (string c in columns)
            {
                detailTable.Columns.Add(c);
            }

            foreach (var d in PromoRuleBillEntity.VipDetails)
            {
                DataRow newrow = detailTable.NewRow();
                newrow["PromoRuleID"] = PromoRuleBillEntity.ID;
                newrow["VipTypeID"] = d.VipTypeID;
                newrow["Comment"] = d.Comment;
                newrow["PromotionType"] = PromoRuleBillEntity.PromotionType;

                detailTable.Rows.Add(newrow);
            }

            try
            {
                var spstatus = new SqlDbParameters();
                spstatus.Add("@details", detailTable);
                // Runs on the shared transaction, so a failure also undoes the header and earlier
                // detail rows.
                IDbContext.Execute("Gp_InsertPromotion_VIPConfigDT", spstatus, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// 加载数据之后对未保存的数据进行设置
        /// </summary>
        /// <returns></returns>
        private BargainPricePromoRuleBillOutputEntity SetDataCkbValue(BargainPricePromoRuleBillOutputEntity entity)
        {
            //赋值复选框
            switch (entity.PromoType)
            {
                // PromoType 2 only sets rad31 and keeps the type as it is.
                case 2:
                    entity.rad31 = true;
                    break;
                // A stored PromoType of 3 is returned as 2 with rad32 set instead. For example, a
                // header loaded with PromoType 3 comes back with PromoType 2, rad32 true and rad31
                // unchanged. Any other value passes through with neither flag touched.
                case 3:
                    entity.PromoType = 2;
                    entity.rad32 = true;
                    break;
            }
            // The same instance is returned after being changed in place.
            return entity;
        }
    }
}
