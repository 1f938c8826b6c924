/*
 * Saves, posts and loads combination sale bills, and stores pre-promotion snapshots of them. Pass,
 * Save and SaveBeforePromoteData each open a database context from the factory and keep it in the
 * IDbContext property. Each then begins a transaction and stores the incoming entity in
 * CombinationSaleBillEntity, where every private step reads it. The work commits only when every
 * step returns; otherwise it rolls back. SaveCore writes the index first, which sets BillNumberId
 * for a new bill, and then writes the combination rows and detail rows that GetBillDetailDT builds
 * from that id. PassCore then runs GP_Post_Sale in the same transaction, so a failed post also
 * undoes the save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain
{
    /// <summary>
    /// 组合销售单据的领域服务
    /// </summary>
    public class CombinationSaleBillDomainService : ICombinationSaleBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Context for the call in progress. Pass, Save and SaveBeforePromoteData assign it inside
        /// a using block, so it is disposed when that method returns. The private helpers run their
        /// procedures on it and on its Transaction.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 当前操作的组合销售单据实体对象
        /// </summary>
        protected CombinationSaleBillEntity CombinationSaleBillEntity { get; set; }

        /// <summary>
        /// 数据库上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// 当前单据的基础领域服务对象
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 审核和验证
        /// </summary>
        protected ICombinationSaleBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Used only by LoadBill, to fill the multi-account lines on a loaded bill, and always with
        /// LoadBill's own context.
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// Defaults to the container's shared log. The save helpers log the raw exception here
        /// before replacing it with a general bill error message.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Keeps only the factory and the multi-account service. The context, entity, BaseUtil and
        /// Validator are set again on every call, so each call overwrites what the previous call
        /// left in them.
        /// </summary>
        public CombinationSaleBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {

            this.DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// 保存单据的核心方法
        /// </summary>
        private void SaveCore()
        {
            //1.实例化基础领域
            BaseUtil = new BaseDomainService(this.IDbContext);

            //2.条码重复性验证
            Validator = new CombinationSaleBillDomainValidator(IDbContext, CombinationSaleBillEntity);
            // The validator is built from the current context and entity and runs before the first
            // write. Nothing below it runs if it throws.
            Validator.ProcessValidation(true, false);
            
            //3.保存（更新）单据索引
            BillIndexSave();

            //3.保存（更新）单据明细
            BillDetailDTSave();

            //4.保存多账户核算
            BaseUtil.SaveMultAtype(CombinationSaleBillEntity.MultAType, CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType);
            //5.处理辅助单位数量
            BaseUtil.BillDealQTY(CombinationSaleBillEntity.IsIni, CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType);
            
            //6.保存单据自定义列
            BaseUtil.CustomColumnsSave(CombinationSaleBillEntity.BillNumberId, (int)CombinationSaleBillEntity.BillType,
                CombinationSaleBillEntity.UserDefineIndex, CombinationSaleBillEntity.UserDefineDetail);

            //7.单据生成编号修改为在编的时候生成
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The code seed is saved only when codes are set to be created on save ("0").
                // PassCore handles the "2" setting. At this point a new bill already carries the
                // id that BillIndexSave returned, not -1.
                BaseUtil.SaveSeed(this.CombinationSaleBillEntity.BillNumberId,this.CombinationSaleBillEntity.BillDate, this.CombinationSaleBillEntity.BillType, this.CombinationSaleBillEntity.BillCode);
            }
            
            //开票批生成批进库销单
            if (CombinationSaleBillEntity.IsIni)
            {
                // Runs only for IsIni bills, after the index, details and multi-account rows
                // exist, because it works from the stored bill id.
                BaseUtil.SaveIniBillEffect(CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType);
            }

            //保存后再次验证恶意负库存
            Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// 过账单据的核心方法
        /// </summary>
        /// <param name="okResultMsg"></param>
        private void PassCore(ref string okResultMsg)
        {
            //1.条码重复性验证
            Validator = new CombinationSaleBillDomainValidator(IDbContext, CombinationSaleBillEntity);
            // Posting validation replaces any validator that SaveCore left. BaseUtil is rebuilt
            // next on the same context, so this method also works when Pass skipped SaveCore and
            // BaseUtil was never set in this call.
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(this.IDbContext);

            #region 处理单据过账
            // Both outputs keep these defaults if the procedure call fails, but the catch below
            // turns that case into an error before the defaults are used.
            int resultValue = 0;
            string spRetMsg = string.Empty;
            try
            {
                SqlDbParameters parms = new SqlDbParameters();
                // The poster is the session's employee, not the bill's EID. The bill is identified
                // by id and by type cast to int.
                parms.Add("@Poster", SessionManager.EID);
                parms.Add("@intBillNumberID", CombinationSaleBillEntity.BillNumberId);
                parms.Add("@intBillType", (int)CombinationSaleBillEntity.BillType);
                // Output parameters. @intReturn carries the status and @strMsg carries a message
                // that the procedure may fill on failure or on success.
                parms.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parms.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // The call joins the open transaction, so the post is undone together with the
                // save when a later step in Pass fails.
                this.IDbContext.Execute("GP_Post_Sale", parms, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                // Output values can be read only after Execute returns. A negative @intReturn is
                // treated as failure below.
                resultValue = parms.Get<int>("@intReturn");
                spRetMsg = parms.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any database or driver exception from the post is reported as a PassError bill
                // result, with the original exception passed along.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // Only a negative status fails. Zero or positive continues, and a non-empty @strMsg is
            // kept for the VIP message below.
            if (resultValue < 0)
            {
                // If the procedure returned a message, that message is raised. Otherwise the next
                // line raises a generic message with the code. For example, -3 with an empty
                // message gives "…【-3】".
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(spRetMsg), spRetMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", resultValue));
            }
            #endregion

            //7.单据生成编号修改为在过账的时候生成
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // Code seed for the "2" setting, saved after the post has succeeded, mirroring the
                // "0" case in SaveCore.
                BaseUtil.SaveSeed(this.CombinationSaleBillEntity.BillNumberId,this.CombinationSaleBillEntity.BillDate, this.CombinationSaleBillEntity.BillType, this.CombinationSaleBillEntity.BillCode);
            }

            //8.处理固定促销单
            if (!CombinationSaleBillEntity.Details.Exists(i => i.IfPromotion == true) &&
                !CombinationSaleBillEntity.DetailsCombination.Exists(i => i.IfPromotion == true) && CombinationSaleBillEntity.VipId <= 0)
            {
                // Promotion pricing runs only when no combination row and no detail row is flagged
                // IfPromotion and the bill has no VIP (VipId <= 0). One flagged row, or VipId 5,
                // skips this call.
                BaseUtil.DealPromotePrice((int)CombinationSaleBillEntity.BillType,
                    CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillDate,
                    CombinationSaleBillEntity.BID, CombinationSaleBillEntity.DealBID, CombinationSaleBillEntity.KOutID,
                    CombinationSaleBillEntity.CID, this.CombinationSaleBillEntity.SID, CombinationSaleBillEntity.EID);
            }

            //9.会员和固定返利重算
            if (CombinationSaleBillEntity.VipId > 0)
            {
                // The procedure's success message is added only on the VIP path. For example,
                // okResultMsg "" and spRetMsg "X" become "\nX". CheckVipJF may then extend the
                // text further through ref. On non-VIP bills spRetMsg is not shown.
                if (spRetMsg != "") okResultMsg = okResultMsg + "\n" + spRetMsg;
                BaseUtil.CheckVipJF(CombinationSaleBillEntity.VipId,
                    CombinationSaleBillEntity.MultAType, ref okResultMsg);
            }
        }

        /// <summary>
        /// 做促销条件检测过滤
        /// </summary>
        /// <param name="entity">单据实体对象</param>
        /// <returns>操作结果对象</returns>
        public BillHandleResult DoPromoCheckFilter(CombinationSaleBillEntity entity)
        {
            // This path does not create a context or a transaction. It uses whatever IDbContext
            // currently holds.
            try
            {
                //1.先实现通用一步处理后的差异化处理
                CombinationSaleBillEntity = entity;

                // The entity is stored first, so the validator and the success result both read
                // the same bill.
                Validator = new CombinationSaleBillDomainValidator(IDbContext, CombinationSaleBillEntity);
                //开作判断
                Validator.DoPromoCheckFilter();
            }
            catch (BillHandleResultException ex)
            {
                // A validation failure is returned to the caller as its result object, not thrown.
                return ex.HandleResult;
            }
            catch (Exception ex)
            {
                IDbContext.Rollback();
                throw ex;
            }

            // Reached only when the check raised nothing. It reports the entity's current
            // BillNumberId, which may still be -1 for an unsaved bill.
            return new BillHandleResult()
            {
                BillNumberid = this.CombinationSaleBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = "验证通过！"
            };
        }


        /// <summary>
        /// 执行单据的保存与过账
        /// </summary>
        /// <param name="entity">单据实体对象</param>
        /// <returns>操作结果对象</returns>
        public BillHandleResult Pass(CombinationSaleBillEntity entity)
        {
            // A null entity is rejected before any context or transaction is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The new context is held both in a local variable and in the property, so the private
            // helpers use the same connection. The using block disposes it on every exit,
            // including the early returns below.
            using (IDbContext dbc = this.IDbContext = DbContextFacotry.Create())
            {
                // One transaction covers the optional save and the post, so either both take
                // effect or neither does.
                dbc.BeginTransaction();
                string okResultMsg = string.Empty;
                try
                {
                    //1.先实现通用一步处理后的差异化处理
                    CombinationSaleBillEntity = entity;
                    // The bill is re-saved before posting only when one of the two limit settings
                    // is on. Otherwise PassCore posts the bill already stored under the entity's
                    // BillNumberId.
                    if (LimitSetting.LIMIT_COMBINATION_SALE_BILL || LimitSetting.LIMIT_COMBINATION_SALE_MODIFY)
                    {
                        SaveCore();
                    }
                    //2.执行过账
                    PassCore(ref okResultMsg);

                    // Commit happens only after both the save and the post have returned without
                    // an exception.
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Bill-level failures from any step are undone and returned as a result
                    // object, so callers get a message and not an exception.
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception is undone and then passed on to the caller.
                    this.IDbContext.Rollback();
                    throw ex;
                }

                // For a new bill, BillNumberid is the id assigned during the save. okResultMsg is
                // appended, so VIP messages from PassCore appear after the success text.
                return new BillHandleResult()
                {
                    BillNumberid = this.CombinationSaleBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！" + okResultMsg
                };
            }
        }

        /// <summary>
        /// 执行单据的保存
        /// </summary>
        /// <param name="entity">单据实体对象</param>
        /// <returns>操作结果对象</returns>
        public BillHandleResult Save(CombinationSaleBillEntity entity)
        {
            // Same null guard as Pass, checked before any database work.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The property holds the new context for SaveCore and its helpers. The using block
            // disposes it when Save returns.
            using (IDbContext = this.IDbContext = DbContextFacotry.Create())
            {
                // The index, details, multi-account lines and custom columns are written in one
                // transaction.
                this.IDbContext.BeginTransaction();
                try
                {
                    //1.先实现通用一步处理后的差异化处理
                    CombinationSaleBillEntity = entity;
                    // SaveCore updates BillNumberId on the entity for a new bill. That is how the
                    // result below reports the new id.
                    this.SaveCore();

                    // The post-save stock check inside SaveCore runs before this commit, so a
                    // failure there still rolls everything back.
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A bill-level failure rolls the transaction back and returns its result
                    // object to the caller.
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    this.IDbContext.Rollback();
                    throw ex;
                }

                // The message uses the entity's BillCode. The id comes from the entity after the
                // save, not from the caller's original -1.
                return new BillHandleResult()
                {
                    BillNumberid = this.CombinationSaleBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }


        /// <summary>
        /// 根据单据NumbetId加载获取单据实体对象
        /// </summary>
        /// <param name="billNumberID">单据NumberID</param>
        /// <returns>返回组合销售单的实体数据</returns>
        public CombinationSaleBillEntity LoadBill(long billNumberID)
        {
            // This placeholder is replaced below by the row the query returns.
            CombinationSaleBillEntity retvalue = new CombinationSaleBillEntity();
            using (IDbContext db = DbContextFacotry.Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@billNumberID", billNumberID);
                // The index row comes from a stored procedure keyed by billNumberID. Only the
                // first row is used.
                var entity = db.Query<CombinationSaleBillEntity>("Web_Stat_SaleBillIndexDraftQuery", new { billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // IfMulAccount is passed to the service as 1 or 0 rather than as a bool. The bill
                // type is passed as int.
                MultipleAccountQueryParams queryParams = new MultipleAccountQueryParams
                {
                    AId = entity.AID,
                    BillnumberId = entity.BillNumberId,
                    BillType = (int)entity.BillType,
                    IfMulAccount = entity.IfMulAccount ? 1 : 0
                };
                // The multi-account lines are read on the same context as the index.
                entity.MultAType = this.multAccountAsBillService.GetAtypeDetails(db, queryParams);
                retvalue = entity;
                // Combination rows and detail rows come from two separate procedures and go into
                // DetailsCombination and Details, matching how the save writes them.
                var detailOutEntity = db.Query<CombinationSaleBillDetailCombineEntity>("Web_Stat_CombinationBillDraftQuery", new { billNumberID }, commandType: CommandType.StoredProcedure)
               .ToList();
                retvalue.DetailsCombination = detailOutEntity;
                var detailEntity = db.Query<CombinationSaleBillDetailEntity>("Web_Stat_CombinationBillDetailDraftQuery", new { billNumberID }, commandType: CommandType.StoredProcedure)
                    .ToList();
                retvalue.Details = detailEntity;
            }
            // A stored AlertDay of 9999 is returned as null. Every other value is returned
            // unchanged.
            retvalue.AlertDay = retvalue.AlertDay == 9999 ? null : retvalue.AlertDay;
            return retvalue;
        }

        /// <summary>
        /// 调用存储过程，加载促销前单据（检查单据保存临时表）
        /// </summary>
        /// <param name="BeforePromoBillnumberID">检测保存后销售单临时id</param>
        /// <returns></returns>
        public CombinationSaleBillEntity LoadBeforePromoBill(long BeforePromoBillnumberID)
        {
            // This placeholder is replaced by the snapshot index row returned by the query.
            CombinationSaleBillEntity retvalue = new CombinationSaleBillEntity();
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@billNumberID", BeforePromoBillnumberID);
                // Reads the snapshot written by SaveBeforePromoteData, keyed by the id that method
                // returned in MetaData. No multi-account lines are loaded here.
                var entity = db.Query<CombinationSaleBillEntity>("Web_Stat_LoadBeforePromoSaleBillQuery", new
                {
                    billNumberID = BeforePromoBillnumberID
                }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                retvalue = entity;


                // Combination and detail rows of the snapshot are read by their own procedures, in
                // the same shape LoadBill uses.
                var detailOutEntity = db.Query<CombinationSaleBillDetailCombineEntity>("Web_Stat_LoadBeforePromoCombinationBillDraftQuery", new
                {
                    billNumberID = BeforePromoBillnumberID
                }, commandType: CommandType.StoredProcedure)
               .ToList();
                retvalue.DetailsCombination = detailOutEntity;

                var detailEntity = db.Query<CombinationSaleBillDetailEntity>("Web_Stat_LoadBeforePromoCombinationBillDetailDraftQuery", new
                {
                    billNumberID = BeforePromoBillnumberID
                }, commandType: CommandType.StoredProcedure)
                    .ToList();
                retvalue.Details = detailEntity;
            }

            // Unlike LoadBill, AlertDay is returned as stored, with no 9999 mapping.
            return retvalue;

        }

        /// <summary>
        /// Writes a snapshot copy of the bill in one transaction and returns the snapshot id in
        /// MetaData. It runs no validation and writes no multi-account, quantity, seed or stock
        /// steps.
        /// </summary>
        public BillHandleResult SaveBeforePromoteData(CombinationSaleBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // As in Save, the context is kept in the property so the snapshot helpers run on it.
            using (IDbContext = this.IDbContext = DbContextFacotry.Create())
            {
                // The index, detail and custom-column writes for the snapshot commit or roll back
                // together.
                this.IDbContext.BeginTransaction();
                try
                {
                    //1.先实现通用一步处理后的差异化处理
                    CombinationSaleBillEntity = entity;
                    // BaseUtil must exist before the detail save, because GetBillDetailDT calls it
                    // for every row.
                    BaseUtil = new BaseDomainService(this.IDbContext);
                    //3.保存（更新）单据索引
                    this.BeforePromoBillIndexSave();

                    //3.保存（更新）单据明细
                    this.BeforePromoBillDetailDTSave();

                    //4.保存（更新）单据自定义列
                    BaseUtil.CustomColumnsBeforePromoSave(this.CombinationSaleBillEntity.BeforePromoteBillnumberId, (int)this.CombinationSaleBillEntity.BillType,
                       this.CombinationSaleBillEntity.UserDefineIndex, this.CombinationSaleBillEntity.UserDefineDetail);

                    // Committed only after the custom columns, keyed by the snapshot id set in
                    // BeforePromoBillIndexSave, have been written.
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A bill-level failure rolls the snapshot back and returns its result object.
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    this.IDbContext.Rollback();
                    throw ex;
                }

                // MetaData carries the snapshot id used later to load it. BillNumberid reports the
                // sale bill id, which is 0 when the bill was new.
                return new BillHandleResult()
                {
                    BillNumberid = this.CombinationSaleBillEntity.BillNumberId,
                    MetaData=this.CombinationSaleBillEntity.BeforePromoteBillnumberId,
                    Type = MsgType.WithOk,
                    Message = "单据保存成功！"
                };
            }
        }


        /// <summary>
        /// 删除促销前单据的的备份数据
        /// </summary>
        /// <param name="beforePromoBillnumberID">促销前单据备份后的的ID</param>
        public void DoDeletePromoBillHis(long beforePromoBillnumberID)
        {
            using (IDbContext db = DbContextFacotry.Create())
            {
                this.BaseUtil = new BaseDomainService(db);
            }
        }



        #region Private Method
        /// <summary>
        /// 保存单据索引
        /// </summary>
        private void BillIndexSave()
        {
            //新单保存时
            if (this.CombinationSaleBillEntity.BillNumberId == -1)
            {
                // New-bill branch. Gp_InsertSaleIndex creates the index row and returns its id in
                // @returnValue.
                int resultValue = 0;
                try
                {
                    SqlDbParameters parms = new SqlDbParameters();
                    parms.Add("@BillDate", this.CombinationSaleBillEntity.BillDate);
                    parms.Add("@BillCode", this.CombinationSaleBillEntity.BillCode);
                    parms.Add("@BillType", this.CombinationSaleBillEntity.BillType);
                    parms.Add("@Comment", this.CombinationSaleBillEntity.Comment);
                    parms.Add("@AID", this.CombinationSaleBillEntity.AID);
                    parms.Add("@BID", this.CombinationSaleBillEntity.BID);
                    parms.Add("@EID", this.CombinationSaleBillEntity.EID);
                    parms.Add("@KOutID", this.CombinationSaleBillEntity.KOutID);
                    parms.Add("@DID", this.CombinationSaleBillEntity.DID);
                    parms.Add("@SID", this.CombinationSaleBillEntity.SID);
                    parms.Add("@DealBID", this.CombinationSaleBillEntity.DealBID);
                    parms.Add("@CID", this.CombinationSaleBillEntity.CID);
                    parms.Add("@Rate", this.CombinationSaleBillEntity.Rate);
                    parms.Add("@Maker", this.CombinationSaleBillEntity.Maker);
                    parms.Add("@TotalMoney", this.CombinationSaleBillEntity.TotalMoney);
                    parms.Add("@ntotalmoney", this.CombinationSaleBillEntity.NTotalMoney);
                    parms.Add("@TotalInMoney", this.CombinationSaleBillEntity.TotalInMoney);
                    parms.Add("@ntotalinmoney", this.CombinationSaleBillEntity.NTotalInMoney);
                    parms.Add("@IniCompleteTotal", this.CombinationSaleBillEntity.IniCompleteTotal);
                    parms.Add("@IniNCompleteTotal", this.CombinationSaleBillEntity.IniNCompleteTotal);
                    parms.Add("@CompleteTotal", this.CombinationSaleBillEntity.CompleteTotal);
                    parms.Add("@NCompleteTotal", this.CombinationSaleBillEntity.NCompleteTotal);
                    parms.Add("@preferencemoney", this.CombinationSaleBillEntity.PreferenceMoney);
                    parms.Add("@npreferencemoney", this.CombinationSaleBillEntity.NPreferenceMoney);
                    parms.Add("@TotalQty", this.CombinationSaleBillEntity.TotalQty);
                    parms.Add("@Discount", this.CombinationSaleBillEntity.Discount);
                    parms.Add("@Tax", this.CombinationSaleBillEntity.Tax);
                    parms.Add("@Period", this.CombinationSaleBillEntity.Period);
                    parms.Add("@Explain", this.CombinationSaleBillEntity.Explain);
                    // A new index is always written as a draft, whatever the entity's Draft value
                    // is.
                    parms.Add("@Draft", true);
                    parms.Add("@WayBillCode", this.CombinationSaleBillEntity.WayBillcode);
                    parms.Add("@ArticlesNumber", this.CombinationSaleBillEntity.ArticlesNumber);
                    parms.Add("@PackWay", this.CombinationSaleBillEntity.PackWay);
                    parms.Add("@CarrierUnitID", this.CombinationSaleBillEntity.CarrierUnitID);
                    parms.Add("@AlertDay", this.CombinationSaleBillEntity.AlertDay);
                    parms.Add("@IfAudit", this.CombinationSaleBillEntity.IfAudit);
                    // The VIP id is sent as @VipCardID. PassCore later uses the same VipId to
                    // choose between VIP handling and promotion pricing.
                    parms.Add("@VipCardID", this.CombinationSaleBillEntity.VipId);
                    parms.Add("@FromBillNumberID", this.CombinationSaleBillEntity.FromBillNumberID);
                    parms.Add("@FromBillType", this.CombinationSaleBillEntity.FromBillType);
                    // Sent as a bool. One account line gives false, two or more give true.
                    parms.Add("@IfMulAccount", this.CombinationSaleBillEntity.MultAType.Count > 1);

                    parms.Add("@isini", this.CombinationSaleBillEntity.IsIni);
                    parms.Add("@SettleStyle", this.CombinationSaleBillEntity.SettleStyle);
                    parms.Add("@SettleState", this.CombinationSaleBillEntity.SettleState);
                    parms.Add("@ARAPACID", this.CombinationSaleBillEntity.ARAPACID);
                    parms.Add("@ATID", this.CombinationSaleBillEntity.Atid);
                    parms.Add("@DeliveryAddress", this.CombinationSaleBillEntity.DeliveryAddress);
                    parms.Add("@importtype", this.CombinationSaleBillEntity.ImportType);
                    parms.Add("@DiscountMoney", this.CombinationSaleBillEntity.DiscountMoney);
                    parms.Add("@NDiscountMoney", this.CombinationSaleBillEntity.NDiscountMoney);
                    parms.Add("@ServiceDiscountMoney", this.CombinationSaleBillEntity.ServiceDiscountMoney);
                    parms.Add("@NServiceDiscountMoney", this.CombinationSaleBillEntity.NServiceDiscountMoney);
                    parms.Add("@TaxMoney", this.CombinationSaleBillEntity.TaxMoney);
                    parms.Add("@NTaxMoney", this.CombinationSaleBillEntity.NTaxMoney);
                    parms.Add("@PrePriceNum", this.CombinationSaleBillEntity.PrePriceNum);

                    parms.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    // Runs inside the caller's transaction, so the new id disappears again if any
                    // later step fails.
                    this.IDbContext.Execute("Gp_InsertSaleIndex", parms, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                    resultValue = parms.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // The raw exception is logged, and the caller receives only a general "index
                    // creation failed" bill error.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative @returnValue means failure. The code is included in the message, for
                // example "… -1".
                if (resultValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", resultValue));
                }

                // Every later step in SaveCore keys its rows on this id. For example, a return of
                // 1234 puts 1234 in the BillNumberId column of every detail row.
                this.CombinationSaleBillEntity.BillNumberId = resultValue;
            }
            else//修改单据已经保存较早的单据
            {
                // Update branch. It keeps the existing BillNumberId and reports failure through
                // @intReturn and @strMsg.
                int resultValue = 0;
                string spRetMsg = string.Empty;
                try
                {
                    SqlDbParameters parms = new SqlDbParameters();
                    parms.Add("@BillNumberId", this.CombinationSaleBillEntity.BillNumberId);
                    parms.Add("@BillDate", this.CombinationSaleBillEntity.BillDate);
                    parms.Add("@BillCode", this.CombinationSaleBillEntity.BillCode);
                    parms.Add("@BillType", this.CombinationSaleBillEntity.BillType);
                    parms.Add("@Comment", this.CombinationSaleBillEntity.Comment);
                    parms.Add("@AID", this.CombinationSaleBillEntity.AID);
                    parms.Add("@BID", this.CombinationSaleBillEntity.BID);
                    parms.Add("@EID", this.CombinationSaleBillEntity.EID);
                    parms.Add("@KOutID", this.CombinationSaleBillEntity.KOutID);
                    parms.Add("@DID", this.CombinationSaleBillEntity.DID);
                    parms.Add("@SID", this.CombinationSaleBillEntity.SID);
                    parms.Add("@DealBID", this.CombinationSaleBillEntity.DealBID);
                    parms.Add("@CID", this.CombinationSaleBillEntity.CID);
                    parms.Add("@Rate", this.CombinationSaleBillEntity.Rate);
                    // Updates record the session employee as reviser. The maker is sent only when
                    // the index is created, and no @Draft flag is sent here.
                    parms.Add("@Reviser", SessionManager.EID);
                    parms.Add("@TotalMoney", this.CombinationSaleBillEntity.TotalMoney);
                    parms.Add("@ntotalmoney", this.CombinationSaleBillEntity.NTotalMoney);
                    parms.Add("@TotalInMoney", this.CombinationSaleBillEntity.TotalInMoney);
                    parms.Add("@ntotalinmoney", this.CombinationSaleBillEntity.NTotalInMoney);
                    parms.Add("@IniCompleteTotal", this.CombinationSaleBillEntity.IniCompleteTotal);
                    parms.Add("@IniNCompleteTotal", this.CombinationSaleBillEntity.IniNCompleteTotal);
                    parms.Add("@CompleteTotal", this.CombinationSaleBillEntity.CompleteTotal);
                    parms.Add("@NCompleteTotal", this.CombinationSaleBillEntity.NCompleteTotal);
                    parms.Add("@preferencemoney", this.CombinationSaleBillEntity.PreferenceMoney);
                    parms.Add("@npreferencemoney", this.CombinationSaleBillEntity.NPreferenceMoney);
                    parms.Add("@TotalQty", this.CombinationSaleBillEntity.TotalQty);
                    parms.Add("@Discount", this.CombinationSaleBillEntity.Discount);
                    parms.Add("@Tax", this.CombinationSaleBillEntity.Tax);
                    parms.Add("@Period", this.CombinationSaleBillEntity.Period);
                    parms.Add("@Explain", this.CombinationSaleBillEntity.Explain);
                    parms.Add("@WayBillCode", this.CombinationSaleBillEntity.WayBillcode);
                    parms.Add("@ArticlesNumber", this.CombinationSaleBillEntity.ArticlesNumber);
                    parms.Add("@PackWay", this.CombinationSaleBillEntity.PackWay);
                    parms.Add("@CarrierUnitID", this.CombinationSaleBillEntity.CarrierUnitID);
                    parms.Add("@AlertDay", this.CombinationSaleBillEntity.AlertDay);
                    parms.Add("@IfAudit", this.CombinationSaleBillEntity.IfAudit);
                    parms.Add("@VipCardID", this.CombinationSaleBillEntity.VipId);
                    parms.Add("@FromBillNumberID", this.CombinationSaleBillEntity.FromBillNumberID);
                    parms.Add("@FromBillType", this.CombinationSaleBillEntity.FromBillType);
                    // Computed the same way as on insert, so editing the account lines can switch
                    // the flag either way.
                    parms.Add("@IfMulAccount", this.CombinationSaleBillEntity.MultAType.Count > 1);

                    parms.Add("@isini", this.CombinationSaleBillEntity.IsIni);
                    parms.Add("@SettleStyle", this.CombinationSaleBillEntity.SettleStyle);
                    parms.Add("@SettleState", this.CombinationSaleBillEntity.SettleState);
                    parms.Add("@ARAPACID", this.CombinationSaleBillEntity.ARAPACID);
                    parms.Add("@ATID", this.CombinationSaleBillEntity.Atid);
                    parms.Add("@DeliveryAddress", this.CombinationSaleBillEntity.DeliveryAddress);
                    parms.Add("@importtype", this.CombinationSaleBillEntity.ImportType);
                    parms.Add("@DiscountMoney", this.CombinationSaleBillEntity.DiscountMoney);
                    parms.Add("@NDiscountMoney", this.CombinationSaleBillEntity.NDiscountMoney);
                    parms.Add("@ServiceDiscountMoney", this.CombinationSaleBillEntity.ServiceDiscountMoney);
                    parms.Add("@NServiceDiscountMoney", this.CombinationSaleBillEntity.NServiceDiscountMoney);
                    parms.Add("@TaxMoney", this.CombinationSaleBillEntity.TaxMoney);
                    parms.Add("@NTaxMoney", this.CombinationSaleBillEntity.NTaxMoney);
                    parms.Add("@PrePriceNum", CombinationSaleBillEntity.PrePriceNum);
                    // Status and message outputs, read after the call and checked below.
                    parms.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parms.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    // Updates the index in place inside the current transaction. The detail
                    // procedures that follow write the rows again under the same id.
                    this.IDbContext.Execute("Gp_UpdateSaleIndex", parms, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                    resultValue = parms.Get<int>("@intReturn");
                    spRetMsg = parms.Get<string>("@strMsg");
                }
                catch (Exception ex)
                {
                    // The raw exception is logged. The caller sees only a general "index update
                    // failed" bill error.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // A negative return raises the procedure's message, or a generic one with the
                // code when @strMsg is empty.
                if (resultValue < 0)
                {
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(spRetMsg), spRetMsg);
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", resultValue));
                }
            }
        }

        /// <summary>
        /// 保存单据明细
        /// </summary>
        private void BillDetailDTSave()
        {
            // Writes combination rows first and detail rows second, each in its own procedure
            // call. The second call runs only if the first returns.
            try
            {
                // GetBillDetailDT fills this list as it builds the rows, so it must be created
                // before that call.
                var promotionDt = new List<PromotionEntity>();//自由单对应的促销明细
                var detailsCombination = GetBillDetailDT(true, CombinationSaleBillEntity, promotionDt);
                SqlDbParameters parms = new SqlDbParameters();
                // The DataTable is sent whole as the @details parameter. The promotions are
                // converted to a table as well.
                parms.Add("@details", detailsCombination);
                parms.Add("@promotions", promotionDt.ToDataTable());
                // The combination rows are written on the open transaction, so a failure in the
                // detail call below still undoes them.
                this.IDbContext.Execute("Gp_InsertCombinationSaleBillDT", parms, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                //6.保存单据明细及标签
                var serialDt = new List<SerialEntity>();
                // A fresh list keeps combination-row promotions from being sent a second time with
                // the detail rows.
                promotionDt = new List<PromotionEntity>();//自由单对应的促销明细
                // iscombination false selects the detail column set and the Details list. It also
                // collects serials.
                var  details = GetBillDetailDT(false, CombinationSaleBillEntity, promotionDt, serialDt);
                parms = new SqlDbParameters();
                parms.Add("@details", details);
                // Serials are sent only with the detail rows, because only that branch collects
                // them.
                parms.Add("@Serials", serialDt.ToDataTable());
                parms.Add("@promotions", promotionDt.ToDataTable());
                this.IDbContext.Execute("Gp_InsertCombinationSaleBillDetailsDT", parms, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                // A failure in either call is logged and reported with the same general message.
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 保存促销前单据索引
        /// </summary>
        private void BeforePromoBillIndexSave()
        {
            // Stays 0 if the call fails, but the catch raises an error before the value is stored.
            int resultValue = 0;
            try
            {
                // 第一步先创建索引;
                if (CombinationSaleBillEntity.BillNumberId == -1) CombinationSaleBillEntity.BillNumberId = 0;

                // An unsaved bill (-1) is changed to 0 above and sent as @SaleBillnumberId 0. The
                // entity keeps 0 afterwards, which is why SaveBeforePromoteData reports 0 for a
                // new bill.
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@BillCode", this.CombinationSaleBillEntity.BillCode);
                parms.Add("@BillType", this.CombinationSaleBillEntity.BillType);
                parms.Add("@SaleBillnumberId", this.CombinationSaleBillEntity.BillNumberId);
                parms.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                // Only the code, the type and the sale bill id are sent. The snapshot index is
                // created inside the open transaction.
                this.IDbContext.Execute("Gp_InsertBeforePromoSaleIndex", parms, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                // @returnValue is the new snapshot id. A negative value is raised below as a
                // creation failure that includes the code.
                resultValue = parms.Get<int>("@returnValue");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
            }
            if (resultValue < 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", resultValue));
            }
            // Stored separately from BillNumberId. GetBillDetailDT still fills each row's
            // BillNumberId column from BillNumberId, not from this value.
            this.CombinationSaleBillEntity.BeforePromoteBillnumberId = resultValue;
        }
        /// <summary>
        /// 保存促销前单据明细
        /// </summary>
        private void BeforePromoBillDetailDTSave()
        {
            // Writes the snapshot rows with the same procedures as BillDetailDTSave, but sends no
            // @promotions parameter.
            try
            {
                //1.保存单据明细
                var detailsCombination = GetBillDetailDT(true, CombinationSaleBillEntity, null);
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@details", detailsCombination);
                this.IDbContext.Execute("Gp_InsertCombinationSaleBillDT", parms, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                //6.保存单据明细及标签
                var serialDt = new List<SerialEntity>();
                // Serials are still collected and sent with the detail rows.
                var details = GetBillDetailDT(false, CombinationSaleBillEntity, null, serialDt);
                parms = new SqlDbParameters();
                parms.Add("@details", details);
                parms.Add("@Serials", serialDt.ToDataTable());
                this.IDbContext.Execute("Gp_InsertCombinationSaleBillDetailsDT", parms, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                // A failure in either call is logged and reported with the general detail-creation
                // message.
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取一个单据的明细表
        /// </summary>
        /// <param name="bill">单据实体</param>
        /// <param name="promotionDt"></param>
        /// <returns>返回一个单据明细的DataTable</returns>
        private DataTable GetBillDetailDT(bool iscombination, CombinationSaleBillEntity bill, List<PromotionEntity> promotionDt, List<SerialEntity> serialDt = null)
        {
            // The order of this list sets the DataTable's column order, and row values are stored
            // by column name.
            var columnNames = new List<string>()
            {
                "BillNumberId", "PID", "CostPrice", "Remarks", "OrderBillNumberID", "OrderBillID", "OrderBillType",
                "TeamNo", "ID", "InputCostPrice", "GoodsCostOrder", "BackQty", "BackFloatQty", "GoodsCostPrice",
                "GoodsCostTotal", "IsInputCostPrice", "IniCompleteQTY", "IniCompleteTotal", "IniNCompleteTotal", "CompleteQTY",
                "CompleteTotal", "NCompleteTotal", "RedWord", "KID", "SID", "ShareFee", "UID", "Qty", "Price", "NPrice",
                "Total", "NTotal", "Discount", "DiscountPrice", "NDiscountPrice", "DiscountTotal", "NDiscountTotal", "Tax",
                "TaxPrice", "NTaxPrice", "TaxTotal", "NTaxTotal", "TaxMoney", "NTaxMoney", "MUID", "IsBaseUnitID", "MQty", "MUnitRate",
                "MUnitMsg", "MPrice", "NMPrice", "MDiscountPrice", "NMDiscountPrice", "MTaxPrice", "NMTaxPrice", "FloatUID",
                "FloatUnitRate", "FloatUnitMsg", "FloatQty", "CargoID", "ItemID", "InvoiceQty", "InvoiceFloatQty", "InvoiceMoney",
                "NInvoiceMoney", "IsGift", "IfPromotion", "ReferCostPrice", "PriceStyle", "PriceSource",
                "LendBillID", "LendBillNumberID", "ShowOrder", "FromCombineIndex", "IsService"
            };
            // The detail set removes GoodsCostTotal from the middle of the list, which shifts
            // later columns by one. It then adds eight columns at the end.
            if (!iscombination)
            {
                //先移除组合基础列
                columnNames.Remove("GoodsCostTotal");
                columnNames.Add("GoodsNumber");
                columnNames.Add("ProduceDate");
                columnNames.Add("ValidDate");
                columnNames.Add("FromCombinePID");
                columnNames.Add("Draft");
                columnNames.Add("IsIni");
               columnNames.Add("PriceRuleID");
               columnNames.Add("PriceDetailID");
            }
            // The columns are added without a type, so DataTable makes each one a string column.
            // Every value below is stored as a string.
            var dt = new DataTable();
            foreach (var columnName in columnNames)
            {
                dt.Columns.Add(columnName);
            }

            // Combination rows come from DetailsCombination. Detail rows come from Details in the
            // else branch.
            if (iscombination)
            {
                var details = bill.DetailsCombination;
                //假组合之间的关系
                foreach (var combination in details)
                {
                    // The row's promotions are added under the bill id and the row's __RowIndex,
                    // the same index written to ShowOrder, so the procedure can match them.
                    BaseUtil.AppendPromotionToTable(promotionDt, combination.PromotionIDs, bill.BillNumberId, combination.__RowIndex);
                    DataRow dr = dt.NewRow();
                    // Taken from the bill and not from the row. In the save path this is the id
                    // set by BillIndexSave.
                    dr["BillNumberId"] = bill.BillNumberId;
                    dr["PID"] = combination.PID;
                    dr["CostPrice"] = combination.CostPrice;
                    dr["Remarks"] = combination.Remarks;
                    dr["OrderBillNumberID"] = combination.OrderBillNumberID;
                    dr["OrderBillID"] = combination.OrderBillID;
                    dr["OrderBillType"] = combination.OrderBillType;
                    dr["TeamNo"] = combination.TeamNo;
                    dr["ID"] = combination.ID;
                    dr["InputCostPrice"] = combination.InputCostPrice;
                    dr["GoodsCostOrder"] = combination.GoodsCostOrder;
                    dr["BackQty"] = combination.BackQty;
                    dr["BackFloatQty"] = combination.BackFloatQty;
                    dr["GoodsCostPrice"] = combination.GoodsCostPrice;
                    // Written only in this branch, because the detail column set no longer has
                    // this column.
                    dr["GoodsCostTotal"] = combination.GoodsCostTotal;
                    dr["IsInputCostPrice"] = combination.IsInputCostPrice;
                    dr["IniCompleteQTY"] = combination.IniCompleteQTY;
                    dr["IniCompleteTotal"] = combination.IniCompleteTotal;
                    dr["IniNCompleteTotal"] = combination.IniNCompleteTotal;
                    dr["CompleteQTY"] = combination.CompleteQTY;
                    dr["CompleteTotal"] = combination.CompleteTotal;
                    dr["NCompleteTotal"] = combination.NCompleteTotal;
                    // RedWord and SID come from the bill header, so every row gets the same value.
                    dr["RedWord"] = bill.RedWord;
                    dr["KID"] = combination.KID;
                    dr["SID"] = bill.SID;
                    dr["ShareFee"] = combination.ShareFee;
                    dr["UID"] = combination.UID;
                    dr["Qty"] = combination.Qty;
                    dr["Price"] = combination.Price;
                    dr["NPrice"] = combination.NPrice;
                    dr["Total"] = combination.Total;
                    dr["NTotal"] = combination.NTotal;
                    dr["Discount"] = combination.Discount;
                    dr["DiscountPrice"] = combination.DiscountPrice;
                    dr["NDiscountPrice"] = combination.NDiscountPrice;
                    dr["DiscountTotal"] = combination.DiscountTotal;
                    dr["NDiscountTotal"] = combination.NDiscountTotal;
                    dr["Tax"] = combination.Tax;
                    dr["TaxPrice"] = combination.TaxPrice;
                    dr["NTaxPrice"] = combination.NTaxPrice;
                    dr["TaxTotal"] = combination.TaxTotal;
                    dr["NTaxTotal"] = combination.NTaxTotal;
                    dr["TaxMoney"] = combination.TaxMoney;
                    dr["NTaxMoney"] = combination.NTaxMoney;
                    dr["MUID"] = combination.MUID;
                    // The value is 1 when the row's unit equals its base unit. For example, MUID 3
                    // with UID 3 gives 1, and MUID 5 with UID 3 gives 0.
                    dr["IsBaseUnitID"] = combination.MUID == combination.UID ? 1 : 0;
                    dr["MQty"] = combination.MQty;
                    dr["MUnitRate"] = combination.MUnitRate;
                    dr["MUnitMsg"] = combination.MUnitMsg;
                    dr["MPrice"] = combination.MPrice;
                    dr["NMPrice"] = combination.NMPrice;
                    dr["MDiscountPrice"] = combination.MDiscountPrice;
                    dr["NMDiscountPrice"] = combination.NMDiscountPrice;
                    dr["MTaxPrice"] = combination.MTaxPrice;
                    dr["NMTaxPrice"] = combination.NMTaxPrice;
                    dr["FloatUID"] = combination.FloatUID;
                    dr["FloatUnitRate"] = combination.FloatUnitRate;
                    dr["FloatUnitMsg"] = combination.FloatUnitMsg;
                    dr["FloatQty"] = combination.FloatQty;
                    dr["CargoID"] = combination.CargoID;
                    dr["ItemID"] = combination.ItemID;
                    dr["InvoiceQty"] = combination.InvoiceQty;
                    dr["InvoiceFloatQty"] = combination.InvoiceFloatQty;
                    dr["InvoiceMoney"] = combination.InvoiceMoney;
                    dr["NInvoiceMoney"] = combination.NInvoiceMoney;
                    dr["IsGift"] = combination.IsGift;
                    dr["IfPromotion"] = combination.IfPromotion;
                    dr["ReferCostPrice"] = combination.ReferCostPrice;
                    dr["PriceStyle"] = combination.PriceStyle;
                    dr["PriceSource"] = combination.PriceSource;
                    dr["LendBillID"] = combination.LendBillID;
                    dr["LendBillNumberID"] = combination.LendBillNumberID;
                    // The display order is the client row index, the same key used for the row's
                    // promotions and serials.
                    dr["ShowOrder"] = combination.__RowIndex;
                    dr["FromCombineIndex"] = combination.FromCombineIndex;
                    dr["IsService"] = combination.IsService;
                    dt.Rows.Add(dr);
                }
            }
            else {
                // Detail rows follow. Their column list lacks GoodsCostTotal, so setting that
                // column here would throw for a missing column.
                var details = bill.Details;
                foreach (var detail in details)
                {
                    // Serials are collected only when the caller passes a list.
                    if (serialDt != null)
                    {
                        // Serial rows are keyed by the bill id and the row's __RowIndex, and both
                        // remark fields are included.
                        BaseUtil.AppendSerialToTable(serialDt,detail.Serial, detail.Remarks1, detail.Remarks2, bill.BillNumberId, detail.__RowIndex);
                    }
                    // As in the combination branch, promotions are keyed by bill id and row index.
                    BaseUtil.AppendPromotionToTable(promotionDt, detail.PromotionIDs, bill.BillNumberId, detail.__RowIndex);
                    DataRow dr = dt.NewRow();
                    dr["BillNumberId"] = bill.BillNumberId;
                    dr["PID"] = detail.PID;
                    dr["CostPrice"] = detail.CostPrice;
                    dr["Remarks"] = detail.Remarks;
                    dr["OrderBillNumberID"] = detail.OrderBillNumberID;
                    dr["OrderBillID"] = detail.OrderBillID;
                    dr["OrderBillType"] = detail.OrderBillType;
                    dr["TeamNo"] = detail.TeamNo;
                    dr["ID"] = detail.ID;
                    dr["InputCostPrice"] = detail.InputCostPrice;
                    dr["GoodsCostOrder"] = detail.GoodsCostOrder;
                    dr["BackQty"] = detail.BackQty;
                    dr["BackFloatQty"] = detail.BackFloatQty;
                    dr["GoodsCostPrice"] = detail.GoodsCostPrice;
                    dr["IsInputCostPrice"] = detail.IsInputCostPrice;
                    dr["IniCompleteQTY"] = detail.IniCompleteQTY;
                    dr["IniCompleteTotal"] = detail.IniCompleteTotal;
                    dr["IniNCompleteTotal"] = detail.IniNCompleteTotal;
                    dr["CompleteQTY"] = detail.CompleteQTY;
                    dr["CompleteTotal"] = detail.CompleteTotal;
                    dr["NCompleteTotal"] = detail.NCompleteTotal;
                    dr["RedWord"] = bill.RedWord;
                    dr["KID"] = detail.KID;
                    dr["SID"] = bill.SID;
                    dr["ShareFee"] = detail.ShareFee;
                    dr["UID"] = detail.UID;
                    dr["Qty"] = detail.Qty;
                    dr["Price"] = detail.Price;
                    dr["NPrice"] = detail.NPrice;
                    dr["Total"] = detail.Total;
                    dr["NTotal"] = detail.NTotal;
                    dr["Discount"] = detail.Discount;
                    dr["DiscountPrice"] = detail.DiscountPrice;
                    dr["NDiscountPrice"] = detail.NDiscountPrice;
                    dr["DiscountTotal"] = detail.DiscountTotal;
                    dr["NDiscountTotal"] = detail.NDiscountTotal;
                    dr["Tax"] = detail.Tax;
                    dr["TaxPrice"] = detail.TaxPrice;
                    dr["NTaxPrice"] = detail.NTaxPrice;
                    dr["TaxTotal"] = detail.TaxTotal;
                    dr["NTaxTotal"] = detail.NTaxTotal;
                    dr["TaxMoney"] = detail.TaxMoney;
                    dr["NTaxMoney"] = detail.NTaxMoney;
                    dr["MUID"] = detail.MUID;
                    // The same unit comparison as in the combination branch: 1 when MUID equals
                    // UID, otherwise 0.
                    dr["IsBaseUnitID"] = detail.MUID == detail.UID ? 1 : 0;
                    dr["MQty"] = detail.MQty;
                    dr["MUnitRate"] = detail.MUnitRate;
                    dr["MUnitMsg"] = detail.MUnitMsg;
                    dr["MPrice"] = detail.MPrice;
                    dr["NMPrice"] = detail.NMPrice;
                    dr["MDiscountPrice"] = detail.MDiscountPrice;
                    dr["NMDiscountPrice"] = detail.NMDiscountPrice;
                    dr["MTaxPrice"] = detail.MTaxPrice;
                    dr["NMTaxPrice"] = detail.NMTaxPrice;
                    dr["FloatUID"] = detail.FloatUID;
                    dr["FloatUnitRate"] = detail.FloatUnitRate;
                    dr["FloatUnitMsg"] = detail.FloatUnitMsg;
                    dr["FloatQty"] = detail.FloatQty;
                    dr["CargoID"] = detail.CargoID;
                    dr["ItemID"] = detail.ItemID;
                    dr["InvoiceQty"] = detail.InvoiceQty;
                    dr["InvoiceFloatQty"] = detail.InvoiceFloatQty;
                    dr["InvoiceMoney"] = detail.InvoiceMoney;
                    dr["NInvoiceMoney"] = detail.NInvoiceMoney;
                    dr["IsGift"] = detail.IsGift;
                    dr["IfPromotion"] = detail.IfPromotion;
                    dr["ReferCostPrice"] = detail.ReferCostPrice;
                    dr["PriceStyle"] = detail.PriceStyle;
                    dr["PriceSource"] = detail.PriceSource;
                    dr["LendBillID"] = detail.LendBillID;
                    dr["LendBillNumberID"] = detail.LendBillNumberID;
                    // ShowOrder uses the same __RowIndex as the serial and promotion keys above.
                    dr["ShowOrder"] = detail.__RowIndex;
                    dr["FromCombineIndex"] = detail.FromCombineIndex;
                    //特去出来的字段针对明细；
                    dr["GoodsNumber"] = detail.GoodsNumber;
                    dr["ProduceDate"] = detail.ProduceDate;
                    dr["ValidDate"] = detail.ValidDate;
                    dr["FromCombinePID"] = detail.FromCombinePID;
                    // Draft and IsIni come from the bill header, so every detail row gets the
                    // bill's flags.
                    dr["Draft"] = bill.Draft;
                    dr["IsIni"] = bill.IsIni;
                    dr["IsService"] = detail.IsService;
                    // The price rule columns exist only in the detail set and are added at the end
                    // of the list.
                    dr["PriceDetailID"] = detail.PriceDetailID;
                    dr["PriceRuleID"] = detail.PriceRuleID;

                    dt.Rows.Add(dr);
                }
            }
            // Returns the filled table. An empty source list gives a table with columns and no
            // rows.
            return dt;
        }

        #endregion
    }
}
