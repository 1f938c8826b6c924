/*
 * Saves, posts and loads combination sale bills by calling database stored procedures, and keeps a
 * separate pre-promotion copy of a bill. Save and Pass each create a context from the factory and
 * store it, together with the bill entity, in instance properties. They open a transaction and run
 * SaveCore, and for Pass also PassCore, then commit. A BillHandleResultException rolls back and is
 * returned as the result; any other exception rolls back and is rethrown. SaveCore validates the
 * bill, then writes the header and then the two detail tables built by GetBillDetailDT, then hands
 * follow-up steps to BaseDomainService. The private helpers depend on DbContext,
 * CombinationSaleBillEntity and BaseUtil being set first, so they only work inside those public
 * calls.
 */
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain
{
    /// <summary>
    /// 业务领域服务
    /// </summary>
    public class CombinationSaleBillDomainService : ICombinationSaleBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Used only by the header and detail save helpers, which log the real exception and then
        /// report a generic bill error in its place.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Assigned by the using statements in Save, Pass and SaveBeforePromoteData, so the private
        /// helpers and the validator all share that call's connection and transaction. LoadBill and
        /// LoadBeforePromoBill use their own local context and leave this property unchanged.
        /// </summary>
        protected TelriDor.DbConnection.DbContext DbContext { get; set; }
        //领域实体
        protected CombinationSaleBillEntity CombinationSaleBillEntity { get; set; }

        /// <summary>
        /// 上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Rebuilt at the start of each flow around the current DbContext, so its calls join the
        /// same transaction as the header and detail writes.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Created per flow from the current context and entity. SaveCore, PassCore and
        /// DoPromoCheckFilter each build a new one and do not reuse one left by an earlier flow.
        /// </summary>
        protected ICombinationSaleBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Read only by LoadBill, to fill the bill's settlement account rows.
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;


        /// <summary>
        /// 构造函数
        /// </summary>
        public CombinationSaleBillDomainService(IDbContextFactory dbContextFacotry,
            MultipleAccountAsBillService _multAccountAsBillService)
        {
            // Only the factory is kept here; no context is opened until a public method runs.
            this.DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// Order matters. Validation runs before any write, so a rule failure leaves nothing to
        /// undo. BillIndexSave must run before the details because it may replace BillNumberId = -1
        /// with the new id. GetBillDetailDT stamps that id on every row, and every later BaseUtil
        /// call here is passed it as well. This method neither commits nor rolls back; the caller's
        /// catch blocks do that.
        /// </summary>
        private void SaveCore()
        {
            // Bound to the context that Save or Pass has just opened, so seed, account and
            // custom-column writes fall inside that transaction.
            BaseUtil = new BaseDomainService(DbContext);
            //构建业务规则校验实例
            Validator = new Validation.CombinationSaleBillDomainValidator(DbContext, CombinationSaleBillEntity);
            //进行业务规则验证
            Validator.ProcessValidation();

            //表头
            BillIndexSave();

            //表身
            BillDetailDTSave();

            //多账龄转账
            BaseUtil.SaveMultAtype(CombinationSaleBillEntity.MultAType, CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType);

            //单据处理数量
            BaseUtil.BillDealQTY(CombinationSaleBillEntity.IsIni, CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType);

            //表身自定义项
            BaseUtil.CustomColumnsSave(CombinationSaleBillEntity.BillNumberId, (int)CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.UserDefineIndex, CombinationSaleBillEntity.UserDefineDetail);

            //保存过账前的促销数据
            BaseUtil.DoCleanPromoHisData(CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BeforePromoteBillnumberId, CombinationSaleBillEntity.BillType);

            // The code seed is stored during save only when this setting is "0". PassCore stores
            // it after posting when the setting is "2". With any other value, neither path stores
            // it.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillDate, CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.BillCode);
            }

            //期初账户效期
            if (CombinationSaleBillEntity.IsIni)
            {
                // Runs only for opening (IsIni) bills.
                BaseUtil.SaveIniBillEffect(CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType);
            }

            // This runs after the rows are written inside the open transaction. An exception from
            // it reaches the caller's catch, which rolls back the header and details written
            // above.
            Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// Posts the bill with GP_Post_Sale inside the caller's transaction and then applies the
        /// after-posting steps. okResultMsg is passed by reference so that extra text, such as the
        /// posting message or the member points result, can be added to the success message that
        /// Pass builds.
        /// </summary>
        private void PassCore(ref string okResultMsg)
        {
            // A new validator is built here because Pass can skip SaveCore when both limit flags
            // are false. PassCore therefore cannot rely on SaveCore having created one.
            Validator = new CombinationSaleBillDomainValidator(DbContext, CombinationSaleBillEntity);
            Validator.PassProcessValidation();

            BaseUtil = new BaseDomainService(DbContext);

            //构建SQLParameters(名称、值),默认输入参数方向
            int posterID = 0;
            // Holds the procedure's @strMsg output. It is shown as the error text when posting
            // fails, and added to the success text only for member (VipId > 0) bills.
            string logMsg = string.Empty;
            // Any exception from the procedure call is passed to ThrowError together with
            // ErrorType.Error. Pass then handles the result as a bill result and not as an
            // unexpected exception.
            try
            {
                var parameters = new SqlDbParameters();
                // The poster is the current session's EID, not the entity's EID.
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", CombinationSaleBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)CombinationSaleBillEntity.BillType);
                // @intReturn is an output parameter; a negative value is treated as a failed
                // posting below.
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                DbContext.Execute("GP_Post_Sale", parameters, DbContext.Transaction);

                // The outputs are read only after Execute returns. If Execute threw, posterID
                // keeps its initial 0 and logMsg stays empty.
                posterID = parameters.Get<int>("@intReturn");
                logMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.Error, ex);
            }

            // Example: a return of -3 with an empty @strMsg skips the first ThrowError because its
            // condition is false. The second then reports the generic text ending in 【-3】. A
            // non-empty message is reported by the first call instead.
            if (posterID < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(logMsg), logMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", posterID));
            }

            // Seed saving for setting "2" happens only after the procedure returned a non-negative
            // result.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillDate, CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.BillCode);
            }

            //处理促销价格
            if (!CombinationSaleBillEntity.Details.Exists(x => x.IfPromotion)
                && !CombinationSaleBillEntity.DetailsCombination.Exists(x => x.IfPromotion)
                && CombinationSaleBillEntity.VipId <= 0)
            {
                // Promotion prices are worked out only when no row in Details and no row in
                // DetailsCombination has IfPromotion set, and no member card is on the bill (VipId
                // <= 0). Example: a single combination row with IfPromotion true skips this step.
                BaseUtil.DealPromotePrice((int)CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillDate,
                                          CombinationSaleBillEntity.BID, CombinationSaleBillEntity.DealBID, CombinationSaleBillEntity.KOutID,
                                          CombinationSaleBillEntity.CID, CombinationSaleBillEntity.SID, CombinationSaleBillEntity.EID);
            }

            //校验会员积分
            if (CombinationSaleBillEntity.VipId > 0)
            {
                // Only member bills add the posting message to the success text. For other bills
                // the message is read but dropped on success.
                if (logMsg != "")
                {
                    okResultMsg = okResultMsg + "\n" + logMsg;
                }

                // Points are checked only for member bills; CheckVipJF receives okResultMsg by
                // reference and may add to it.
                BaseUtil.CheckVipJF(CombinationSaleBillEntity.VipId, CombinationSaleBillEntity.MultAType, ref okResultMsg);
            }
        }

        /// <summary>
        /// 做促销前先检查数据是否满足条件
        /// </summary>
        public BillHandleResult DoPromoCheckFilter(CombinationSaleBillEntity entity)
        {
            // This flow opens no context or transaction of its own. The validator is built on
            // whatever DbContext the property currently holds.
            try
            {
                this.CombinationSaleBillEntity = entity;
                Validator = new Validation.CombinationSaleBillDomainValidator(DbContext, CombinationSaleBillEntity);

                Validator.DoPromoCheckFilter();
            }
            catch (BillHandleResultException ex)
            {
                // A rule failure comes back as an ordinary result instead of an exception.
                return ex.HandleResult;
            }
            catch (Exception ex)
            {
                // Other exceptions roll back the current context and are rethrown.
                DbContext.Rollback();
                throw ex;
            }

            return new BillHandleResult()
            {
                BillNumberid = CombinationSaleBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = "验证通过！"
            };
        }

        /// <summary>
        /// 过账领域实体
        /// </summary>
        public BillHandleResult Pass(CombinationSaleBillEntity entity)
        {
            // A null entity is rejected before any context is created.
            if (entity == null)
                throw new NullReferenceException("entity");

            // The new context is stored in the DbContext property so that every helper and the
            // validator use it. The using block disposes it at the end, including on the early
            // return from the catch.
            using (var context = DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();

                // Starts empty, so a plain success message has nothing extra appended unless
                // PassCore adds text.
                string okResultMsg = string.Empty;
                try
                {
                    this.CombinationSaleBillEntity = entity;

                    // The bill is written first only when either limit flag is set; otherwise the
                    // bill is posted as it is already stored. Both steps share one transaction, so
                    // a posting failure also undoes the save.
                    if (LimitSetting.LIMIT_COMBINATION_SALE_BILL || LimitSetting.LIMIT_COMBINATION_SALE_MODIFY)
                    {
                        SaveCore();
                    }

                    // PassCore reads CombinationSaleBillEntity.BillNumberId, which SaveCore may
                    // just have changed from -1 to a new id.
                    PassCore(ref okResultMsg);

                    // Commit happens only after both saving and posting have finished without an
                    // exception.
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Business-rule and procedure failures roll back and are returned to the
                    // caller as a result.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception also rolls back, then propagates to the caller.
                    DbContext.Rollback();
                    throw ex;
                }

                // BillNumberid is read from the entity after the save, so a new bill reports the
                // id that Gp_InsertSaleIndex assigned.
                return new BillHandleResult()
                {
                    BillNumberid = CombinationSaleBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！" + okResultMsg
                };
            }
        }

        /// <summary>
        /// 保存领域实体
        /// </summary>
        public BillHandleResult Save(CombinationSaleBillEntity entity)
        {
            // Same null guard as Pass.
            if (entity == null)
                throw new NullReferenceException("entity");

            // The context is shared through the DbContext property for the length of this call and
            // disposed when the using block ends.
            using (var context = DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();

                try
                {
                    this.CombinationSaleBillEntity = entity;

                    // This runs validation, header, details and follow-up steps in order; see
                    // SaveCore.
                    SaveCore();

                    // Nothing is committed if any step above threw.
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Rule failures roll back and are returned, not thrown.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Unexpected exceptions roll back and are rethrown.
                    DbContext.Rollback();
                    throw ex;
                }

                // For a new bill, BillNumberid holds the id assigned during the header insert, not
                // the incoming -1.
                return new BillHandleResult()
                {
                    BillNumberid = CombinationSaleBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// 加载领域服务
        /// </summary>
        public CombinationSaleBillEntity LoadBill(long billNumberID)
        {
            // This placeholder is replaced by the header query result below.
            CombinationSaleBillEntity billEntity = new CombinationSaleBillEntity();

            // A local context without a transaction; the DbContext property and BaseUtil are not
            // touched.
            using (var context = DbContextFacotry.Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@billNumberID", billNumberID);

                //单据索引
                billEntity = context.Query<CombinationSaleBillEntity>("Web_Stat_SaleBillIndexDraftQuery",
                                                                        new { billNumberID = billNumberID },
                                                                        null,
                                                                        true,
                                                                        null,
                                                                        CommandType.StoredProcedure).FirstOrDefault();

                //单据结算账户
                MultipleAccountQueryParams multBillParm = new MultipleAccountQueryParams()
                {
                    AId = billEntity.AID,
                    BillnumberId = billEntity.BillNumberId,
                    BillType = (int)billEntity.BillType,
                    IfMulAccount = billEntity.IfMulAccount ? 1 : 0
                };
                // The header row must exist: for an unknown id FirstOrDefault returns null, and
                // reading its properties above and here then throws. The account rows are fetched
                // with the same context, and IfMulAccount is passed as 1 or 0.
                billEntity.MultAType = multAccountAsBillService.GetAtypeDetails(context, multBillParm);

                //组合销售出库单
                var detailsCombination = context.Query<CombinationSaleBillDetailCombineEntity>("Web_Stat_CombinationBillDraftQuery",
                                                                        new { billNumberID = billNumberID },
                                                                        null,
                                                                        true,
                                                                        null,
                                                                        CommandType.StoredProcedure).ToList();

                // Combination lines come from their own procedure and replace whatever list the
                // header query left.
                billEntity.DetailsCombination = detailsCombination;

                //组合销售出库单(单独数量或金额)
                List<CombinationSaleBillDetailEntity> details = context.Query<CombinationSaleBillDetailEntity>("Web_Stat_CombinationBillDetailDraftQuery",
                                                                        new { billNumberID = billNumberID },
                                                                        null,
                                                                        true,
                                                                        null,
                                                                        CommandType.StoredProcedure).ToList();

                // Single-quantity or single-amount lines are loaded separately and stored in
                // Details, which matches the split used by GetBillDetailDT when saving.
                billEntity.Details = details;
            }

            // A stored AlertDay of 9999 is returned as null; any other value is kept.
            billEntity.AlertDay = billEntity.AlertDay == 9999 ? null : billEntity.AlertDay;

            // The context is already disposed here, so the returned entity is detached from any
            // connection.
            return billEntity;
        }

        /// <summary>
        /// 加载促销原始数据用于更新促销价格
        /// </summary>
        public CombinationSaleBillEntity LoadBeforePromoBill(long BeforePromoBillnumberID)
        {
            // This placeholder is replaced by the query result.
            CombinationSaleBillEntity billEntity = new CombinationSaleBillEntity();

            // The same shape as LoadBill, but it uses the pre-promotion procedures and reads no
            // account rows and no AlertDay mapping.
            using (var context = DbContextFacotry.Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@billNumberID", BeforePromoBillnumberID);

                //单据索引
                billEntity = context.Query<CombinationSaleBillEntity>("Web_Stat_LoadBeforePromoSaleBillQuery",
                                                                        new { billNumberID = BeforePromoBillnumberID },
                                                                        null,
                                                                        true,
                                                                        null,
                                                                        CommandType.StoredProcedure).FirstOrDefault();

                //组合销售出库单
                var detailsCombination = context.Query<CombinationSaleBillDetailCombineEntity>("Web_Stat_LoadBeforePromoCombinationBillDraftQuery",
                                                                        new { billNumberID = BeforePromoBillnumberID },
                                                                        null,
                                                                        true,
                                                                        null,
                                                                        CommandType.StoredProcedure).ToList();

                // As in LoadBill, a missing header row leaves billEntity null and this assignment
                // throws.
                billEntity.DetailsCombination = detailsCombination;

                //组合销售出库单(单独数量或金额)
                List<CombinationSaleBillDetailEntity> details = context.Query<CombinationSaleBillDetailEntity>("Web_Stat_LoadBeforePromoCombinationBillDetailDraftQuery",
                                                                        new { billNumberID = BeforePromoBillnumberID },
                                                                        null,
                                                                        true,
                                                                        null,
                                                                        CommandType.StoredProcedure).ToList();

                // Pre-promotion single lines are stored in Details.
                billEntity.Details = details;
            }

            // Returned after the context is disposed.
            return billEntity;
        }

        /// <summary>
        /// 保存过账前单据数据
        /// </summary>
        public BillHandleResult SaveBeforePromoteData(CombinationSaleBillEntity entity)
        {
            // A null entity is rejected before any context is opened.
            if (entity == null)
                throw new NullReferenceException("entity");

            // Own context and transaction, shared with the helpers through DbContext.
            using (var context = DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();

                try
                {
                    //把单据实体赋值到领域上下文
                    this.CombinationSaleBillEntity = entity;

                    // BaseUtil is built here directly because this flow does not pass through
                    // SaveCore, and no validator runs.
                    BaseUtil = new BaseDomainService(DbContext);

                    //表头
                    BeforePromoBillIndexSave();

                    //表身
                    BeforePromoBillDetailDTSave();

                    //表身自定义项
                    BaseUtil.CustomColumnsBeforePromoSave(CombinationSaleBillEntity.BeforePromoteBillnumberId, (int)CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.UserDefineIndex, CombinationSaleBillEntity.UserDefineDetail);

                    // Commit happens only after the header, both detail tables and the custom
                    // columns are written.
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Rule failures roll back and are returned.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Other exceptions roll back and are rethrown.
                    DbContext.Rollback();
                    throw ex;
                }

                // MetaData carries the new pre-promotion id set by BeforePromoBillIndexSave, so
                // the caller can later load or clear that copy.
                return new BillHandleResult()
                {
                    BillNumberid = CombinationSaleBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = "单据保存成功！",
                    MetaData = CombinationSaleBillEntity.BeforePromoteBillnumberId
                };
            }
        }

        /// <summary>
        /// Clears stored pre-promotion data for one pre-promotion id. It opens a context but no
        /// transaction, and passes a sale bill id of 0 and BillType.SalesOrder to
        /// DoCleanPromoHisData.
        /// </summary>
        public void DoDeletePromoBillHis(long beforePromoBillnumberID)
        {
            using (var context = DbContextFacotry.Create())
            {
                // BaseUtil is replaced with one bound to this short-lived context; after the using
                // block ends it holds a disposed context.
                BaseUtil = new BaseDomainService(context);
                //清空促销原始信息
                BaseUtil.DoCleanPromoHisData(0, beforePromoBillnumberID, BillType.SalesOrder);
            }
        }


        /// <summary>
        /// Writes the bill header. A BillNumberId of -1 means the bill is new: it is inserted and
        /// the id is replaced with the one the database returns. Any other id updates the existing
        /// header in place.
        /// </summary>
        private void BillIndexSave()
        {
            if (CombinationSaleBillEntity.BillNumberId == -1)
            {
                // Stays 0 if the procedure call throws, but that path reports an error first.
                int intReturn = 0;

                try
                {
                    //构建SQLParameters(名称、值),默认输入参数方向
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", CombinationSaleBillEntity.BillDate);
                    parameters.Add("@BillCode", CombinationSaleBillEntity.BillCode);
                    parameters.Add("@BillType", CombinationSaleBillEntity.BillType);
                    parameters.Add("@Comment", CombinationSaleBillEntity.Comment);
                    parameters.Add("@AID", CombinationSaleBillEntity.AID);
                    parameters.Add("@BID", CombinationSaleBillEntity.BID);
                    parameters.Add("@EID", CombinationSaleBillEntity.EID);
                    parameters.Add("@KOutID", CombinationSaleBillEntity.KOutID);
                    parameters.Add("@DID", CombinationSaleBillEntity.DID);
                    parameters.Add("@SID", CombinationSaleBillEntity.SID);
                    parameters.Add("@DealBID", CombinationSaleBillEntity.DealBID);
                    parameters.Add("@CID", CombinationSaleBillEntity.CID);
                    parameters.Add("@Rate", CombinationSaleBillEntity.Rate);
                    // On insert the maker comes from the entity; the update path sends the session
                    // EID as reviser instead.
                    parameters.Add("@Maker", CombinationSaleBillEntity.Maker);
                    parameters.Add("@TotalMoney", CombinationSaleBillEntity.TotalMoney);
                    parameters.Add("@ntotalmoney", CombinationSaleBillEntity.NTotalMoney);
                    parameters.Add("@TotalInMoney", CombinationSaleBillEntity.TotalInMoney);
                    parameters.Add("@ntotalinmoney", CombinationSaleBillEntity.NTotalInMoney);
                    parameters.Add("@IniCompleteTotal", CombinationSaleBillEntity.IniCompleteTotal);
                    parameters.Add("@IniNCompleteTotal", CombinationSaleBillEntity.IniNCompleteTotal);
                    parameters.Add("@CompleteTotal", CombinationSaleBillEntity.CompleteTotal);
                    parameters.Add("@NCompleteTotal", CombinationSaleBillEntity.NCompleteTotal);
                    parameters.Add("@preferencemoney", CombinationSaleBillEntity.PreferenceMoney);
                    parameters.Add("@npreferencemoney", CombinationSaleBillEntity.NPreferenceMoney);
                    parameters.Add("@TotalQty", CombinationSaleBillEntity.TotalQty);
                    parameters.Add("@Discount", CombinationSaleBillEntity.Discount);
                    parameters.Add("@Tax", CombinationSaleBillEntity.Tax);
                    parameters.Add("@Period", CombinationSaleBillEntity.Period);
                    parameters.Add("@Explain", CombinationSaleBillEntity.Explain);
                    // New headers are always inserted as drafts here; posting is done by PassCore.
                    parameters.Add("@Draft", true);
                    parameters.Add("@WayBillCode", CombinationSaleBillEntity.WayBillcode);
                    parameters.Add("@ArticlesNumber", CombinationSaleBillEntity.ArticlesNumber);
                    parameters.Add("@PackWay", CombinationSaleBillEntity.PackWay);
                    parameters.Add("@CarrierUnitID", CombinationSaleBillEntity.CarrierUnitID);
                    parameters.Add("@AlertDay", CombinationSaleBillEntity.AlertDay);
                    parameters.Add("@IfAudit", CombinationSaleBillEntity.IfAudit);
                    parameters.Add("@VipCardID", CombinationSaleBillEntity.VipId);
                    parameters.Add("@FromBillNumberID", CombinationSaleBillEntity.FromBillNumberID);
                    parameters.Add("@FromBillType", CombinationSaleBillEntity.FromBillType);
                    // Example: two account rows give true and one row gives false.
                    parameters.Add("@IfMulAccount", CombinationSaleBillEntity.MultAType.Count > 1);
                    parameters.Add("@isini", CombinationSaleBillEntity.IsIni);
                    parameters.Add("@SettleStyle", CombinationSaleBillEntity.SettleStyle);
                    parameters.Add("@SettleState", CombinationSaleBillEntity.SettleState);
                    parameters.Add("@ARAPACID", CombinationSaleBillEntity.ARAPACID);
                    parameters.Add("@ATID", CombinationSaleBillEntity.Atid);
                    parameters.Add("@DeliveryAddress", CombinationSaleBillEntity.DeliveryAddress);
                    parameters.Add("@importtype", CombinationSaleBillEntity.ImportType);
                    parameters.Add("@DiscountMoney", CombinationSaleBillEntity.DiscountMoney);
                    parameters.Add("@NDiscountMoney", CombinationSaleBillEntity.NDiscountMoney);
                    parameters.Add("@ServiceDiscountMoney", CombinationSaleBillEntity.ServiceDiscountMoney);
                    parameters.Add("@NServiceDiscountMoney", CombinationSaleBillEntity.NServiceDiscountMoney);
                    parameters.Add("@TaxMoney", CombinationSaleBillEntity.TaxMoney);
                    parameters.Add("@NTaxMoney", CombinationSaleBillEntity.NTaxMoney);
                    parameters.Add("@PrePriceNum", CombinationSaleBillEntity.PrePriceNum);
                    // The insert procedure returns the new bill id or a negative failure code
                    // through this output.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    //返回订单编号
                    DbContext.Execute("Gp_InsertSaleIndex", parameters, DbContext.Transaction);
                    intReturn = parameters.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // The real exception is only logged; the caller sees the generic message.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative code is reported with the number appended. Otherwise the returned id
                // becomes BillNumberId for the detail rows and all later steps.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", intReturn));
                }

                //重新赋值单据号码
                CombinationSaleBillEntity.BillNumberId = intReturn;
            }
            else
            {
                // Unlike the insert path, the update procedure also returns a message that can be
                // shown to the user.
                int intReturn = 0;
                string logMsg = string.Empty;
                try
                {
                    //构建SQLParameters(名称、值),默认输入参数方向
                    var parameters = new SqlDbParameters();
                    // This selects which existing header row is updated.
                    parameters.Add("@BillNumberId", CombinationSaleBillEntity.BillNumberId);
                    parameters.Add("@BillDate", CombinationSaleBillEntity.BillDate);
                    parameters.Add("@BillCode", CombinationSaleBillEntity.BillCode);
                    parameters.Add("@BillType", CombinationSaleBillEntity.BillType);
                    parameters.Add("@Comment", CombinationSaleBillEntity.Comment);
                    parameters.Add("@AID", CombinationSaleBillEntity.AID);
                    parameters.Add("@BID", CombinationSaleBillEntity.BID);
                    parameters.Add("@EID", CombinationSaleBillEntity.EID);
                    parameters.Add("@KOutID", CombinationSaleBillEntity.KOutID);
                    parameters.Add("@DID", CombinationSaleBillEntity.DID);
                    parameters.Add("@SID", CombinationSaleBillEntity.SID);
                    parameters.Add("@DealBID", CombinationSaleBillEntity.DealBID);
                    parameters.Add("@CID", CombinationSaleBillEntity.CID);
                    parameters.Add("@Rate", CombinationSaleBillEntity.Rate);
                    // The reviser is the current session's EID.
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", CombinationSaleBillEntity.TotalMoney);
                    parameters.Add("@ntotalmoney", CombinationSaleBillEntity.NTotalMoney);
                    parameters.Add("@TotalInMoney", CombinationSaleBillEntity.TotalInMoney);
                    parameters.Add("@ntotalinmoney", CombinationSaleBillEntity.NTotalInMoney);
                    parameters.Add("@IniCompleteTotal", CombinationSaleBillEntity.IniCompleteTotal);
                    parameters.Add("@IniNCompleteTotal", CombinationSaleBillEntity.IniNCompleteTotal);
                    parameters.Add("@CompleteTotal", CombinationSaleBillEntity.CompleteTotal);
                    parameters.Add("@NCompleteTotal", CombinationSaleBillEntity.NCompleteTotal);
                    parameters.Add("@preferencemoney", CombinationSaleBillEntity.PreferenceMoney);
                    parameters.Add("@npreferencemoney", CombinationSaleBillEntity.NPreferenceMoney);
                    parameters.Add("@TotalQty", CombinationSaleBillEntity.TotalQty);
                    parameters.Add("@Discount", CombinationSaleBillEntity.Discount);
                    parameters.Add("@Tax", CombinationSaleBillEntity.Tax);
                    parameters.Add("@Period", CombinationSaleBillEntity.Period);
                    parameters.Add("@Explain", CombinationSaleBillEntity.Explain);
                    parameters.Add("@WayBillCode", CombinationSaleBillEntity.WayBillcode);
                    parameters.Add("@ArticlesNumber", CombinationSaleBillEntity.ArticlesNumber);
                    parameters.Add("@PackWay", CombinationSaleBillEntity.PackWay);
                    parameters.Add("@CarrierUnitID", CombinationSaleBillEntity.CarrierUnitID);
                    parameters.Add("@AlertDay", CombinationSaleBillEntity.AlertDay);
                    parameters.Add("@IfAudit", CombinationSaleBillEntity.IfAudit);
                    parameters.Add("@VipCardID", CombinationSaleBillEntity.VipId);
                    parameters.Add("@FromBillNumberID", CombinationSaleBillEntity.FromBillNumberID);
                    parameters.Add("@FromBillType", CombinationSaleBillEntity.FromBillType);
                    // Same rule as on insert: true only when there is more than one account row.
                    parameters.Add("@IfMulAccount", CombinationSaleBillEntity.MultAType.Count > 1);
                    parameters.Add("@isini", CombinationSaleBillEntity.IsIni);
                    parameters.Add("@SettleStyle", CombinationSaleBillEntity.SettleStyle);
                    parameters.Add("@SettleState", CombinationSaleBillEntity.SettleState);
                    parameters.Add("@ARAPACID", CombinationSaleBillEntity.ARAPACID);
                    parameters.Add("@ATID", CombinationSaleBillEntity.Atid);
                    parameters.Add("@DeliveryAddress", CombinationSaleBillEntity.DeliveryAddress);
                    parameters.Add("@importtype", CombinationSaleBillEntity.ImportType);
                    parameters.Add("@DiscountMoney", CombinationSaleBillEntity.DiscountMoney);
                    parameters.Add("@NDiscountMoney", CombinationSaleBillEntity.NDiscountMoney);
                    parameters.Add("@ServiceDiscountMoney", CombinationSaleBillEntity.ServiceDiscountMoney);
                    parameters.Add("@NServiceDiscountMoney", CombinationSaleBillEntity.NServiceDiscountMoney);
                    parameters.Add("@TaxMoney", CombinationSaleBillEntity.TaxMoney);
                    parameters.Add("@NTaxMoney", CombinationSaleBillEntity.NTaxMoney);
                    parameters.Add("@PrePriceNum", CombinationSaleBillEntity.PrePriceNum);
                    // Both outputs are read after the call: a negative @intReturn means failure,
                    // and @strMsg holds any reason.
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateSaleIndex", parameters, DbContext.Transaction);

                    intReturn = parameters.Get<int>("@intReturn");
                    logMsg = parameters.Get<string>("@strMsg");
                }
                catch (Exception ex)
                {
                    // Logged, then replaced with a generic message for the caller.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                // When the update fails with an empty message, a generic text with the numeric
                // code is raised instead.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(logMsg), logMsg);
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", intReturn));
                }
            }
        }

        /// <summary>
        /// Writes the detail lines in two procedure calls on the shared transaction. Combination
        /// lines go first, with their promotions; single lines follow with their serial numbers and
        /// promotions. Row positions restart at 1 for each table, because each GetBillDetailDT call
        /// starts its own counter.
        /// </summary>
        private void BillDetailDTSave()
        {
            try
            {
                // GetBillDetailDT fills this list while it builds the rows.
                var promotionDt = new List<PromotionEntity>();
                var detailTable = GetBillDetailDT(true, CombinationSaleBillEntity, promotionDt);

                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@details", detailTable);
                sqlDbParameters.Add("@promotions", promotionDt.ToDataTable());

                // Combination rows and their promotion rows are sent in one call.
                DbContext.Execute("Gp_InsertCombinationSaleBillDT", sqlDbParameters, DbContext.Transaction);

                var serialDt = new List<SerialEntity>();
                // A new list, so the promotions already sent with the combination rows are not
                // sent again with the single rows.
                promotionDt = new List<PromotionEntity>();
                detailTable = GetBillDetailDT(false, CombinationSaleBillEntity, promotionDt, serialDt);

                sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@details", detailTable);
                sqlDbParameters.Add("@Serials", serialDt.ToDataTable());
                sqlDbParameters.Add("@promotions", promotionDt.ToDataTable());

                // Single rows, their serials and their promotions are sent together.
                DbContext.Execute("Gp_InsertCombinationSaleBillDetailsDT", sqlDbParameters, DbContext.Transaction);
            }
            catch (Exception ex)
            {
                // Any failure here, including one while building the tables, is logged and
                // reported as one generic detail error.
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        private void BeforePromoBillIndexSave()
        {
            int intReturn = 0;

            //构建SQLParameters(名称、值),默认输入参数方向
            try
            {
                // A new bill that has no id yet (-1) is sent as 0. This also changes the entity
                // itself, so SaveBeforePromoteData then reports 0 as BillNumberid.
                if (CombinationSaleBillEntity.BillNumberId == -1)
                {
                    CombinationSaleBillEntity.BillNumberId = 0;
                }

                var parameters = new SqlDbParameters();
                parameters.Add("@BillCode", CombinationSaleBillEntity.BillCode);
                parameters.Add("@BillType", CombinationSaleBillEntity.BillType);
                // This links the copy to the sale bill id, which is 0 for a bill not yet saved.
                parameters.Add("@SaleBillnumberId", CombinationSaleBillEntity.BillNumberId);
                parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                //返回订单编号
                DbContext.Execute("Gp_InsertBeforePromoSaleIndex", parameters, DbContext.Transaction);
                // Read only when Execute returned normally.
                intReturn = parameters.Get<int>("@returnValue");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
            }

            // A negative code is reported; otherwise the returned id is stored in
            // BeforePromoteBillnumberId.
            if (intReturn < 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", intReturn));
            }

            //重新赋值单据号码
            CombinationSaleBillEntity.BeforePromoteBillnumberId = intReturn;
        }

        private void BeforePromoBillDetailDTSave()
        {
            try
            {
                // The rows are stamped with bill.BillNumberId, which BeforePromoBillIndexSave may
                // have set to 0.
                var detailTable = GetBillDetailDT(true, CombinationSaleBillEntity, null);

                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@details", detailTable);
                DbContext.Execute("Gp_InsertCombinationSaleBillDT", sqlDbParameters, DbContext.Transaction);

                var serialDt = new List<SerialEntity>();
                // Serials are collected only for the single-line table.
                detailTable = GetBillDetailDT(false, CombinationSaleBillEntity, null, serialDt);

                sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@details", detailTable);
                sqlDbParameters.Add("@Serials", serialDt.ToDataTable());
                DbContext.Execute("Gp_InsertCombinationSaleBillDetailsDT", sqlDbParameters, DbContext.Transaction);
            }
            catch (Exception ex)
            {
                // Logged and reported as a generic detail error.
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 获得明细表的表结构
        /// </summary>
        private DataTable GetBillDetailDT(bool iscombination, CombinationSaleBillEntity bill, List<PromotionEntity> promotionDt, List<SerialEntity> serialDt = null)
        {
            // These are the shared column names for both tables. The order and names must match
            // what the two insert procedures expect for @details.
            var columnList = new List<string>() {
                "BillNumberId",
                "PID",
                "CostPrice",
                "Remarks",
                "OrderBillNumberID",
                "OrderBillID",
                "OrderBillType",
                "TeamNo",
                "ID",
                "InputCostPrice",
                "GoodsCostOrder",
                "BackQty",
                "BackFloatQty",
                "GoodsCostPrice",
                "GoodsCostTotal",
                "IsInputCostPrice",
                "IniCompleteQTY",
                "IniCompleteTotal",
                "IniNCompleteTotal",
                "CompleteQTY",
                "CompleteTotal",
                "NCompleteTotal",
                "RedWord",
                "KID",
                "SID",
                "ShareFee",
                "UID",
                "Qty",
                "Price",
                "NPrice",
                "Total",
                "NTotal",
                "Discount",
                "DiscountPrice",
                "NDiscountPrice",
                "DiscountTotal",
                "NDiscountTotal",
                "Tax",
                "TaxPrice",
                "NTaxPrice",
                "TaxTotal",
                "NTaxTotal",
                "TaxMoney",
                "NTaxMoney",
                "MUID",
                "IsBaseUnitID",
                "MQty",
                "MUnitRate",
                "MUnitMsg",
                "MPrice",
                "NMPrice",
                "MDiscountPrice",
                "NMDiscountPrice",
                "MTaxPrice",
                "NMTaxPrice",
                "FloatUID",
                "FloatUnitRate",
                "FloatUnitMsg",
                "FloatQty",
                "CargoID",
                "ItemID",
                "InvoiceQty",
                "InvoiceFloatQty",
                "InvoiceMoney",
                "NInvoiceMoney",
                "IsGift",
                "IfPromotion",
                "ReferCostPrice",
                "PriceStyle",
                "PriceSource",
                "LendBillID",
                "LendBillNumberID",
                "ShowOrder",
                "FromCombineIndex",
                "IsService"
            };

            // The single-line table drops GoodsCostTotal and gains batch, date,
            // source-combination, draft/opening and price-rule columns, 8 in all.
            if (!iscombination)
            {
                columnList.Remove("GoodsCostTotal");

                columnList.Add("GoodsNumber");
                columnList.Add("ProduceDate");
                columnList.Add("ValidDate");
                columnList.Add("FromCombinePID");
                columnList.Add("Draft");
                columnList.Add("IsIni");
                columnList.Add("PriceRuleID");
                columnList.Add("PriceDetailID");
            }

            // Columns are added by name only, so each is a string column and the values below are
            // stored as text.
            DataTable dt = new DataTable();
            foreach (var col in columnList)
                dt.Columns.Add(col);

            // One counter serves as ShowOrder and as the row position for promotion and serial
            // rows. Example: for three lines, the second line's promotions and serials are tagged
            // 2 and its ShowOrder is 2.
            int posiNo = 1;
            if (iscombination)
            {
                foreach (var detail in bill.DetailsCombination)
                {
                    // Promotions are appended before the increment below, so they carry the same
                    // position as this row's ShowOrder.
                    BaseUtil.AppendPromotionToTable(promotionDt, detail.PromotionIDs, bill.BillNumberId, posiNo);

                    var dr = dt.NewRow();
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
                    dr["GoodsCostTotal"] = detail.GoodsCostTotal;
                    dr["IsInputCostPrice"] = detail.IsInputCostPrice;
                    dr["IniCompleteQTY"] = detail.IniCompleteQTY;
                    dr["IniCompleteTotal"] = detail.IniCompleteTotal;
                    dr["IniNCompleteTotal"] = detail.IniNCompleteTotal;
                    dr["CompleteQTY"] = detail.CompleteQTY;
                    dr["CompleteTotal"] = detail.CompleteTotal;
                    dr["NCompleteTotal"] = detail.NCompleteTotal;
                    // RedWord and SID come from the bill header, so every line repeats them.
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
                    // Example: MUID 5 and UID 5 give 1; MUID 7 and UID 5 give 0.
                    dr["IsBaseUnitID"] = (detail.MUID == detail.UID) ? 1 : 0;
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
                    // Post-increment: this row gets the current position, and the next row gets
                    // one more.
                    dr["ShowOrder"] = posiNo++;
                    dr["FromCombineIndex"] = detail.FromCombineIndex;
                    dr["IsService"] = detail.IsService;
                    dt.Rows.Add(dr);
                }
            }
            else
            {
                foreach (var detail in bill.Details)
                {
                    // Serials are collected only when a list was passed; both callers pass one for
                    // this table.
                    if (serialDt != null)
                    {
                        BaseUtil.AppendSerialToTable(serialDt, detail.Serial, detail.Remarks1, detail.Remarks2, bill.BillNumberId, posiNo);
                    }

                    // This uses the same position as the serials appended just above and the
                    // ShowOrder set below.
                    BaseUtil.AppendPromotionToTable(promotionDt, detail.PromotionIDs, bill.BillNumberId, posiNo);
                    var dr = dt.NewRow();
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
                    // Same base-unit test as for combination lines.
                    dr["IsBaseUnitID"] = (detail.MUID == detail.UID) ? 1 : 0;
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
                    // The position is shared with this row's serial and promotion entries.
                    dr["ShowOrder"] = posiNo++;
                    dr["FromCombineIndex"] = detail.FromCombineIndex;
                    dr["GoodsNumber"] = detail.GoodsNumber;
                    dr["ProduceDate"] = detail.ProduceDate;
                    dr["ValidDate"] = detail.ValidDate;
                    dr["FromCombinePID"] = detail.FromCombinePID;
                    // Draft and IsIni are copied from the header onto every single line.
                    dr["Draft"] = bill.Draft;
                    dr["IsIni"] = bill.IsIni;
                    dr["IsService"] = detail.IsService;
                    dr["PriceDetailID"] = detail.PriceDetailID;
                    dr["PriceRuleID"] = detail.PriceRuleID;
                    dt.Rows.Add(dr);
                }
            }

            // The caller sends this table as @details; its column set depends on iscombination.
            return dt;
        }
    }
}
