/*
 * Saves and posts allot-back bills inside a transaction the service opens itself, and loads a
 * stored bill with its detail rows. Save and Pass put the entity in allotBackBillEntity and the
 * open context in IDbContext, and the private core methods read both, so those methods only work
 * inside one of these calls. SaveCore validates, writes the index row through Gp_UpdateStockIndex,
 * then saves attachments; PassCore validates for posting, then runs GP_Post_Stock. Save and Pass
 * roll back and return the HandleResult carried by a BillHandleResultException, and roll back and
 * rethrow any other exception. LoadBill opens its own context with no transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain
{
    public class AllotBackBillDomainService : IAllotBackBillDomainService,ITransientDependency
    {
        /// <summary>
        /// Set by Save and Pass for the length of one call; SaveCore, PassCore and BillIndexSave
        /// read these two instead of taking parameters, so one instance works on one bill at a
        /// time.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        protected AllotBackBillEntity allotBackBillEntity { get; set; }

        /// <summary>
        /// Defaults to the container's log but can be replaced through the public setter; in this
        /// class it is only written to when the index procedure call throws.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        protected IDbContextFactory DbContextFacotry { get; }
        public AllotBackBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Recreated in SaveCore and PassCore against the current IDbContext, so its writes join
        /// that call's transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Recreated in each core method with the current context and entity, so it always checks
        /// the bill being handled now.
        /// </summary>
        protected IAllotBackBillDomainValidator Validator { get; set; }


        #region 保存
        /// <summary>
        ///  保存单据 【自建事务事务】
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(AllotBackBillEntity entity)
        {
            if(entity == null)
            {
                // Rejects a missing bill before any context or transaction is opened.
                throw new NullReferenceException("AllotBackBillEntity");
            }
            allotBackBillEntity = entity;
            // The context is disposed when this block ends, so after Save returns the property
            // refers to a disposed context.
            using(IDbContext = DbContextFacotry.Create())
            {
                // The index write and the attachment save in SaveCore share this one transaction,
                // so they commit or roll back together.
                IDbContext.BeginTransaction();
                try
                {
                    this.SaveCore();
                    IDbContext.Commit();
                }
                catch(BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    // A business failure comes back as a result value rather than an exception,
                    // and nothing from the failed attempt is kept.
                    return ex.HandleResult;
                }
                catch(Exception ex)
                {
                    IDbContext.Rollback();
                    throw ex;
                }
            }

            // Built only after a successful commit; the message carries the bill's code from the
            // entity passed in.
            BillHandleResult result = new BillHandleResult
            {
                BillNumberid = allotBackBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
            return result;
        }
        #endregion

        #region 过账
        /// <summary>
        ///  过账单据 【自建事务事务】
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(AllotBackBillEntity entity)
        {
            if(entity == null)
            {
                throw new NullReferenceException("entity");
            }
            allotBackBillEntity = entity;
            using(IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // 如果风控启用的【启用风控的单据】中配置为启用；则保存
                    if(LimitSetting.LIMIT_PRICE_ALLOT_BILL || LimitSetting.LIMIT_PRICE_ALLOT_MODIFY)
                    {
                        this.SaveCore();
                    }
                    this.PassCore();

                    IDbContext.Commit();
                }
                catch(BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch(Exception ex)
                {
                    IDbContext.Rollback();
                    throw ex;
                }
            }

            BillHandleResult result = new BillHandleResult
            {
                BillNumberid = allotBackBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
            return result;
        }

        #endregion

        #region 单据保存核心
        /// <summary>
        ///  单据保存核心
        /// </summary>
        private void SaveCore()
        {
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new AllotBackBillDomainValidator(IDbContext, allotBackBillEntity);
            // 单据信息验证
            Validator.ProcessValidation(true, false);

            // The index row is written before the attachments, so an index failure stops the save
            // before SaveAnnex runs.
            this.BillIndexSave();
            // 保存附件信息
            BaseUtil.SaveAnnex(allotBackBillEntity.BillType, allotBackBillEntity.FileIDList, allotBackBillEntity.BillNumberId);
        }
        #endregion

        #region 单据过账核心
        /// <summary>
        ///  单据过账核心
        /// </summary>
        /// <returns></returns>
        private void PassCore()
        {
            Validator = new AllotBackBillDomainValidator(IDbContext, allotBackBillEntity);
            // Posting checks run before the procedure call, so a rejected bill never reaches
            // GP_Post_Stock.
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(IDbContext);

            int intReturn = 0;
            string strMsg = string.Empty;

            try
            {
                
                SqlDbParameters param = new SqlDbParameters();
                // The poster comes from the current session, not from the entity.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", allotBackBillEntity.BillNumberId);
                param.Add("@intBillType", (int)allotBackBillEntity.BillType);
                param.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);

                // Runs inside Pass's transaction, so a later failure or rollback also undoes the
                // posting.
                IDbContext.Execute("GP_Post_Stock", param, IDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);

                intReturn = param.Get<int>("@intReturn");
                strMsg = param.Get<string>("@strMsg");
            }
            catch(Exception ex)
            {
                // Any error from the procedure call is raised as a pass error, so Pass handles it
                // through its BillHandleResultException branch.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // Only a negative code counts as failure. The procedure's own message is used when
            // there is one; otherwise the code goes into the generic text, for example -3 gives a
            // message ending in 【-3】.
            if(intReturn < 0)
            {
                // strMsg
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intReturn));
            }
        }
        #endregion

        #region 保存单据索引
        /// <summary>
        ///  保存单据索引 在保存时调用
        /// </summary>
        /// <exception cref="BillHandleResultException"></exception>
        private void BillIndexSave()
        {
            // Both outputs keep these defaults if the call throws, but the catch below raises an
            // error before they are checked.
            int intReturn = 0;
            string strMsg = string.Empty;

            try
            {
                SqlDbParameters param = new SqlDbParameters();
                // 基础信息
                param.Add("@BillNumberId", allotBackBillEntity.BillNumberId);
                param.Add("@BillDate", allotBackBillEntity.BillDate);
                param.Add("@BillCode", allotBackBillEntity.BillCode);
                param.Add("@BillType", allotBackBillEntity.BillType);
                param.Add("@EID", allotBackBillEntity.EID);
                param.Add("@KInID", allotBackBillEntity.KInID);
                param.Add("@KOutID", allotBackBillEntity.KOutID);
                param.Add("@DID", allotBackBillEntity.DID);
                param.Add("@SID", allotBackBillEntity.SID);
                // The reviser is the session user, not the Reviser value held on the entity.
                param.Add("@Reviser", SessionManager.EID);
                // 金额
                param.Add("@TotalMoney", allotBackBillEntity.TotalMoney);
                param.Add("@TotalQty", allotBackBillEntity.TotalQty);
                param.Add("@Period", allotBackBillEntity.Period);
                // 备注信息
                param.Add("@Explain", allotBackBillEntity.Explain);
                param.Add("@Comment", allotBackBillEntity.Comment);
                // 单据审核情况
                param.Add("@IfAudit", 0);
                // 然而Web站点都不需要
                param.Add("@ImportType", -999);
                param.Add("@ATID", allotBackBillEntity.ATID);
                param.Add("@IfCargo", 0);

                param.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                IDbContext.Execute("Gp_UpdateStockIndex", param, IDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);

                intReturn = param.Get<int>("@intReturn");
                strMsg = param.Get<string>("@strMsg");
            }
            catch(Exception ex)
            {
                // The original exception is logged here because the message raised next does not
                // include it.
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, string.Format("系统更新单据索引失败，请确认后重试！"));
            }
            if(intReturn < 0)
            {
                // A negative code with an empty message raises a generic message with the code,
                // so the save stops before the attachments.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("系统更新单据索引失败，请确认后重试！【{0}】", intReturn));
            }
        }
        #endregion
        #region 根据主键加载单据
        /// <summary>
        /// Reads the draft index header with Web_Stat_StockBillIndexDraftQuery and keeps only the
        /// first row. If there is no row, it throws MessageException; otherwise it fills Details
        /// from Web_Query_AllotBackBillDetail.
        /// </summary>
        public AllotBackBillOutputEntity LoadBill(long billNumberID)
        {
            AllotBackBillOutputEntity model = new AllotBackBillOutputEntity();
            using(var context = DbContextFacotry.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);
                AllotBackBillOutputEntity draft = context.Query<AllotBackBillOutputEntity>(
                                                                @"[Web_Stat_StockBillIndexDraftQuery]",
                                                                new { billNumberID = billNumberID },
                                                                null, true, null, System.Data.CommandType.StoredProcedure)
                                                                .FirstOrDefault();
                if(draft == null)
                    throw new MessageException("单据不存在");

                model = draft;
                List<AllotBackBillDetailOutputEntity> billDetailList = context.Query<AllotBackBillDetailOutputEntity>(
                                                                "Web_Query_AllotBackBillDetail",
                                                                new { billNumberID = billNumberID },
                                                                null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                // An empty detail result gives an empty list, not null.
                model.Details = billDetailList;
            }
            return model;
        }
        #endregion
    }
}
