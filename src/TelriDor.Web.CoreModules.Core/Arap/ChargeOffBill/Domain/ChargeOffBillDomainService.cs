/*
 * Saves, posts and reloads charge-off bills through SQL Server stored procedures. Save and Pass
 * first read the bill's audit status through an auditing provider on a short-lived connection and
 * turn away bills that are under review. They then open a second context and run one transaction:
 * SaveCore validates and writes the index, the detail rows, custom columns and the serial seed,
 * and Pass also runs the audit check and PassCore posting. The entity and the transactional
 * DbContext sit in instance fields that each public call overwrites and the private methods read.
 * LoadBill reads the index and details back and splits the details by IsCharged.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain
{
    /// <summary>
    /// T3应收账款核销单据领域服务
    /// </summary>
    public class ChargeOffBillDomainService : IChargeOffBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 当前数据连接上下文。
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 单据入参对象
        /// </summary>
        protected ChargeOffBillEntity chargeOffBillEntity { get; set; }

        /// <summary>
        /// 获取数据连接的实例工厂。
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 基础方法工具类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 单据校验规则类
        /// </summary>
        protected IChargeOffBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry">Db连接上下文工厂</param>        
        public ChargeOffBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Every connection this class opens, both the short status reads and the transactional
            // contexts, is created from this factory.
            DbContextFacotry = dbContextFacotry;            
        }

        /// <summary>
        /// 保存单据(仅限草稿)
        /// </summary>
        /// <param name="entity">单据入参信息</param>
        /// <returns>返回单据处理结果信息</returns>
        public BillHandleResult Save(ChargeOffBillEntity entity)
        {
            // The guard runs before any provider is resolved or any connection is opened.
            if (entity == null)
            {
                throw new System.NullReferenceException("ChargeOffBillEntity");                
            }

            // Stored in a field because SaveCore and the helpers it calls take no arguments and
            // read the bill from here. BillIndexSave also writes the new BillNumberId back into
            // this object.
            chargeOffBillEntity = entity;

            // The provider is resolved on every call. In Save it is used three times: for the
            // status read, for Verify after the commit, and for the final status update.
            var billAuditProvider = IocInstance.Resolve<IBillAuditingProvider>(string.Empty);

            // The status is read on its own connection, outside any transaction, and that
            // connection is closed before the save transaction starts.
            using (DbContext dbCon = DbContextFacotry.Create(string.Empty))
            {
                var query = new QueryBillStatusDto() { BillnumberID = chargeOffBillEntity.BillNumberId, BillType = chargeOffBillEntity.BillType };
                IfAuditStatus ifAuditStatus = billAuditProvider.QueryBillStatus(dbCon, query);

                //草稿，审核未通过则可以继续操作单据
                if (ifAuditStatus == IfAuditStatus.已保存 || ifAuditStatus == IfAuditStatus.审核未通过)
                {
                    // A draft (已保存) or a rejected bill (审核未通过) is written back as 未审核, so it
                    // re-enters review. Any other status is copied onto the entity unchanged and
                    // stored by BillIndexSave.
                    chargeOffBillEntity.IfAudit = IfAuditStatus.未审核;
                }
                else
                {
                    chargeOffBillEntity.IfAudit = ifAuditStatus;
                }

                //审核中，已审核，则不能操作单据
                if (ifAuditStatus == IfAuditStatus.审核中 || ifAuditStatus == IfAuditStatus.待审核)
                {
                    // A bill under review (审核中 or 待审核) gets a warning and nothing is written.
                    return new BillHandleResult { BillNumberid = chargeOffBillEntity.BillNumberId, Type = MsgType.Warning, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", chargeOffBillEntity.BillCode) };
                }
                // Save also refuses an approved bill. Pass lets an approved bill go on to posting.
                if (ifAuditStatus == IfAuditStatus.审核已通过)
                {
                    return new BillHandleResult { BillNumberid = chargeOffBillEntity.BillNumberId, Type = MsgType.Warning, Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", chargeOffBillEntity.BillCode) };
                }
            }

            // Kept in the field, not a local, because SaveCore and the save helpers run their
            // procedures on DbContext and DbContext.Transaction.
            DbContext = DbContextFacotry.Create(string.Empty);
            try
            {
                DbContext.BeginTransaction();

                try
                {
                    // SaveCore and Commit run inside the inner try, so any failure rolls back. A
                    // BillHandleResultException, which the helpers raise for validation and
                    // procedure errors, becomes the returned result. Any other exception is
                    // rethrown after the rollback.
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }
            finally
            {
                // Runs whether the transaction committed, rolled back or threw. The object that
                // gets disposed is the one stored in the field.
                DbContext?.Dispose();
            }

            //在Begin之外
            var returnValue = new AuditingReasonParams()
            {
                BID = chargeOffBillEntity.BID,
                DealBID = chargeOffBillEntity.BID,
                BillNumberId = chargeOffBillEntity.BillNumberId,
                BillType = chargeOffBillEntity.BillType,
                DID = chargeOffBillEntity.DID,
                DiscountMoney = 0,
                PreferenceMoney = chargeOffBillEntity.PreferenceMoney,
                SID = chargeOffBillEntity.SID,
                TotalInMoney = chargeOffBillEntity.TotalMoney,
                TotalMoney = chargeOffBillEntity.TotalMoney,
                TotalQty = 0,
                Details = new List<AuditingReasonDetailsParams>()
            };

            // Verification runs after the commit, so the saved draft stays in the database even
            // when the result is 验证失败. The request carries BID as both BID and DealBID and
            // TotalMoney as both TotalInMoney and TotalMoney. Its discount and quantity are zero
            // and its detail list is empty.
            var auditResult = billAuditProvider.Verify(returnValue);
            // 验证失败 returns a warning with that state. 没有审核规则 returns a Confirm result. 验证成功 and
            // 找到审核规则未设置经办人 reset the status to 已保存. Any other result skips the update and reaches
            // the plain success message.
            if (auditResult.Result(AuditingResult.验证失败))
            {
                return new BillHandleResult { BillNumberid = chargeOffBillEntity.BillNumberId, State = BillHandleState.验证失败, Type = MsgType.Warning, Message = auditResult.Msg };
            }
            else if (auditResult.Result(AuditingResult.没有审核规则))
            {
                // The provider's message goes into MetaData, and the text shown to the user only
                // reports that the save succeeded.
                return new BillHandleResult { BillNumberid = chargeOffBillEntity.BillNumberId, State = BillHandleState.成功, Type = MsgType.Confirm, MetaData = auditResult.Msg, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
            }
            else if (auditResult.Result(AuditingResult.验证成功) || auditResult.Result(AuditingResult.找到审核规则未设置经办人))
            {
                using (DbContext dbCon = DbContextFacotry.Create(string.Empty))
                {
                    var updateDto = new BillAuditUpdateDto
                    {
                        BillnumberID = chargeOffBillEntity.BillNumberId,
                        BillType = chargeOffBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.已保存
                    };

                    // The status update runs on a new connection after the save transaction has
                    // committed. A failure here therefore does not undo the saved bill.
                    billAuditProvider.UpdateBillIfAudit(dbCon, updateDto);
                }
            }

            // Reached after the 已保存 update, or when Verify returns none of the three checked
            // results.
            return new BillHandleResult { BillNumberid = chargeOffBillEntity.BillNumberId, Type = MsgType.Success, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
        }

        /// <summary>
        /// 审核单据创建总账、明细账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(ChargeOffBillEntity entity)
        {
            // As in Save, nothing is touched when the entity is null.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            chargeOffBillEntity = entity;

            // Kept outside the using block because it decides, inside the later transaction,
            // whether the audit check runs at all.
            var preAuditStatus = IfAuditStatus.未审核;

            var billAuditProvider = IocInstance.Resolve<IBillAuditingProvider>(string.Empty);
            using (DbContext dbCon = DbContextFacotry.Create(string.Empty))
            {
                var query = new QueryBillStatusDto() { BillnumberID = chargeOffBillEntity.BillNumberId, BillType = chargeOffBillEntity.BillType };
                // The status is read on a separate connection that is closed before the posting
                // transaction begins.
                preAuditStatus = billAuditProvider.QueryBillStatus(dbCon, query);

                //草稿，审核未通过则可以继续操作单据
                if (preAuditStatus == IfAuditStatus.已保存 || preAuditStatus == IfAuditStatus.审核未通过)
                {
                    chargeOffBillEntity.IfAudit = IfAuditStatus.未审核;
                }
                else
                {
                    chargeOffBillEntity.IfAudit = preAuditStatus;
                }

                //审核中
                if (preAuditStatus == IfAuditStatus.审核中 || preAuditStatus == IfAuditStatus.待审核)
                {
                    // Only bills under review are turned away here. An approved bill (审核已通过)
                    // passes this check, skips the audit block below and goes straight to
                    // PassCore.
                    return new BillHandleResult { BillNumberid = chargeOffBillEntity.BillNumberId, Type = MsgType.Warning, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", chargeOffBillEntity.BillCode) };
                }
            }

            // Held in the field so that SaveCore, PassCore and the index and detail writers all
            // share this context and its transaction.
            DbContext = DbContextFacotry.Create(string.Empty);

            try
            {
                DbContext.BeginTransaction();

                try
                {                    
                    // The entity's content is saved again only when either LimitSetting flag is
                    // set. Otherwise posting works on what is already stored, and the IfAudit
                    // value set above is not written.
                    if (LimitSetting.LIMIT_CHARGEOFF_BILL || LimitSetting.LIMIT_CHARGEOFF_MODIFY)
                    {
                        SaveCore();
                    }
                    
                    // 未审核才调用审核中心
                    if (preAuditStatus != IfAuditStatus.审核已通过)
                    {
                        //审核组件验证
                        var returnValue = new AuditingReasonParams()
                        {
                            BID = chargeOffBillEntity.BID,
                            DealBID = chargeOffBillEntity.BID,
                            BillNumberId = chargeOffBillEntity.BillNumberId,
                            BillType = chargeOffBillEntity.BillType,
                            DID = chargeOffBillEntity.DID,
                            DiscountMoney = 0,
                            PreferenceMoney = chargeOffBillEntity.PreferenceMoney,
                            SID = chargeOffBillEntity.SID,
                            TotalInMoney = chargeOffBillEntity.TotalMoney,
                            TotalMoney = chargeOffBillEntity.TotalMoney,
                            TotalQty = 0,
                            Details = new List<AuditingReasonDetailsParams>()
                        };

                        // Unlike Save, Verify runs inside the open transaction and before posting.
                        // Content written by SaveCore can still be undone when the check fails.
                        var auditResult = billAuditProvider.Verify(returnValue);

                        if (auditResult.Result(AuditingResult.验证失败))
                        {
                            // The thrown result is caught by the handler below. That handler rolls
                            // back everything written in this transaction and returns this warning
                            // to the caller.
                            throw new BillHandleResultException(new BillHandleResult { BillNumberid = chargeOffBillEntity.BillNumberId, Message = auditResult.Msg, Type = MsgType.Warning });
                        }
                        else if (auditResult.Result(AuditingResult.没有审核规则))
                        {
                            // When no audit rule exists, the saved content is committed and the
                            // method returns early. PassCore is never called, so the bill is not
                            // posted, and the message reports only a successful save. The finally
                            // block still disposes the context.
                            DbContext.Commit();
                            return new BillHandleResult { BillNumberid = chargeOffBillEntity.BillNumberId, State = BillHandleState.成功, Type = MsgType.Confirm, MetaData = auditResult.Msg, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
                        }

                        // Reached for every Verify result except the two handled above, and it
                        // sets the status back to 已保存 before posting.
                        var updateDto = new BillAuditUpdateDto
                        {
                            BillnumberID = chargeOffBillEntity.BillNumberId,
                            BillType = chargeOffBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.已保存
                        };

                        // Receives the transactional context, where Save passes a fresh connection
                        // created after its commit.
                        billAuditProvider.UpdateBillIfAudit(DbContext, updateDto);
                    }

                    //单据过账
                    PassCore();

                    // A single commit covers the re-save, the status update and the posting. An
                    // error in PassCore rolls back all three.
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }
            finally
            {
                DbContext?.Dispose();
            }

            // Returned only after the commit, and only on the paths that ran PassCore.
            return new BillHandleResult { BillNumberid = chargeOffBillEntity.BillNumberId, Type = MsgType.Success, Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) };
        }


        /// <summary>
        /// 根据单号加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public ChargeOffBillOutputEntity LoadBill(long billNumberID)
        {
            // This placeholder is always replaced, because a missing index row throws before the
            // method can return.
            var billEntity = new ChargeOffBillOutputEntity();            
            using (DbContext dbCon = DbContextFacotry.Create(string.Empty))
            {
                var parameters = new SqlDbParameters();
                // The same parameter object feeds both queries, since each takes only the bill
                // number.
                parameters.Add("@billNumberID", billNumberID);                
                // Only the first row of the index query is used. When no row comes back, a
                // MessageException is raised with a not-found message.
                var queryIndex = dbCon.Query<ChargeOffBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (queryIndex == null)
                {
                    throw new MessageException("单据不存在");
                }
                
                billEntity = queryIndex;

                // The details are read in one query and split by the IsCharged flag that the save
                // helpers write. Rows with 1 go to DetailsOut (upper table) and rows with 0 go to
                // DetailsIn (lower table). Rows with any other value appear in neither list.
                var queryDetail = dbCon.Query<ChargeOffBillDetailOutputEntity>("[Web_Stat_ChargeOffBillDetailDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).ToList();
                billEntity.DetailsOut = queryDetail.Where(k => k.IsCharged == 1).ToList();
                billEntity.DetailsIn = queryDetail.Where(k => k.IsCharged == 0).ToList();

            }
            return billEntity;
        }

        #region Private

        /// <summary>
        /// 单据保存核心方法
        /// </summary>
        private void SaveCore()
        {
            // Both helpers are rebuilt on every call from the current DbContext and entity, so
            // they work inside the caller's open transaction.
            BaseUtil = new BaseDomainService(DbContext);
            Validator = new ChargeOffBillDomainValidator(DbContext, chargeOffBillEntity);

            //数据有效性校验
            Validator.ProcessValidation();

            // The order of the steps matters. The index is saved first because, for a new bill, it
            // replaces BillNumberId -1 with the real id that the detail rows, custom columns, seed
            // and posting all use. The lower detail table is written only when ChargeOffType is 0
            // or 1.
            if (chargeOffBillEntity.IsIni && chargeOffBillEntity.BillNumberId != -1)
            {
                // An existing opening-balance bill has its earlier effect removed before it is
                // rewritten, and the effect is added again at the end of this method. A new bill
                // (-1) has no effect to remove.
                BaseUtil.DelIniBillEffect(chargeOffBillEntity.BillNumberId, chargeOffBillEntity.BillType);
            }

            //保存主表索引
            BillIndexSave();
            //保存上表体明细
            BillDetailDTSave();
            //核销类型采购退款或销售退款才有下表体
            if (chargeOffBillEntity.ChargeOffType == 0 || chargeOffBillEntity.ChargeOffType == 1)
            {
                //保存下表体明细
                BillDetailTwoDTSave();
            }            

            //保存用户自定义列值
            BaseUtil.CustomColumnsSave(chargeOffBillEntity.BillNumberId, (int)chargeOffBillEntity.BillType, chargeOffBillEntity.UserDefineIndex, chargeOffBillEntity.UserDefineDetail);

            //保存流水号
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The serial seed is saved here only when BillCodeCreateTime is "0". When it is
                // "2", PassCore saves it at posting. With any other value neither method saves it.
                BaseUtil.SaveSeed(chargeOffBillEntity.BillNumberId, chargeOffBillEntity.BillDate, chargeOffBillEntity.BillType, chargeOffBillEntity.BillCode);
            }

            //保存录入效期信息
            if (chargeOffBillEntity.IsIni)
            {
                // This runs after BillIndexSave, so it always receives the assigned bill number,
                // never -1.
                BaseUtil.SaveIniBillEffect(chargeOffBillEntity.BillNumberId, chargeOffBillEntity.BillType);
            }
        }

        /// <summary>
        /// 单据过账核心方法
        /// </summary>
        private void PassCore()
        {
            // Rebuilt here because Pass can reach posting without running SaveCore, which is where
            // BaseUtil is otherwise set.
            BaseUtil = new BaseDomainService(DbContext);
            // These keep 0 and empty when the procedure call fails, because the output parameters
            // are then never read.
            int returnId = 0;
            string returnMsg = string.Empty;
            try
            {
                //过账
                var parameters = new SqlDbParameters();
                // The poster is the session user, not the entity's Maker.
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", chargeOffBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)chargeOffBillEntity.BillType);
                // Both output parameters are read back after Execute. A negative @intReturn marks
                // a failed posting, and @strMsg may hold the reason.
                parameters.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                // Runs on DbContext.Transaction, so the posting commits or rolls back together
                // with the save and the status update in Pass.
                DbContext.Execute("GP_Post_ARAP", parameters, DbContext.Transaction, null, CommandType.StoredProcedure);

                returnId = parameters.Get<int>("@intReturn");
                returnMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.Unknown, ex);
            }

            // The procedure's own message is preferred when it is not empty. Otherwise the code is
            // quoted: returnId -3 with an empty @strMsg gives "单据过账失败，请确认后重试！【-3】".
            if (returnId < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(returnMsg), returnMsg);

                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnId));
            }

            //保存流水号
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // The seed is saved at posting only when BillCodeCreateTime is "2", which
                // complements the "0" case in SaveCore.
                BaseUtil.SaveSeed(chargeOffBillEntity.BillNumberId, chargeOffBillEntity.BillDate, chargeOffBillEntity.BillType, chargeOffBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 保存单据主表索引，新单创建，草稿单更新。
        /// </summary>
        private void BillIndexSave()
        {
            // This is the only amount computed in this method; every other amount is passed
            // through as the entity carries it. For example, NCompleteTotal 100 at Rate 6.5 gives
            // a CompleteTotal of 650.
            decimal completeTotal = chargeOffBillEntity.NCompleteTotal * chargeOffBillEntity.Rate;

            // A BillNumberId of -1 marks a new bill, which is inserted. Any other value updates
            // the existing draft index.
            if (chargeOffBillEntity.BillNumberId == -1)
            {
                int newBillNumberId = 0;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", chargeOffBillEntity.BillDate);
                    parameters.Add("@BillCode", chargeOffBillEntity.BillCode);
                    parameters.Add("@BillType", chargeOffBillEntity.BillType);
                    parameters.Add("@BID", chargeOffBillEntity.BID);
                    // The insert and the update both send BID as DealBID as well, so the two
                    // always match.
                    parameters.Add("@DealBID", chargeOffBillEntity.BID);
                    parameters.Add("@EID", chargeOffBillEntity.EID);
                    parameters.Add("@DID", chargeOffBillEntity.DID);
                    parameters.Add("@SID", chargeOffBillEntity.SID);
                    parameters.Add("@CID", chargeOffBillEntity.CID);
                    parameters.Add("@Rate", chargeOffBillEntity.Rate);
                    parameters.Add("@Maker", chargeOffBillEntity.Maker);
                    parameters.Add("@TotalMoney", chargeOffBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", chargeOffBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", chargeOffBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", chargeOffBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", chargeOffBillEntity.Period);
                    parameters.Add("@Explain", chargeOffBillEntity.Explain);
                    parameters.Add("@Comment", chargeOffBillEntity.Comment);
                    // Draft is set only on insert. The update does not send it.
                    parameters.Add("@Draft", true);
                    parameters.Add("@IfAudit", chargeOffBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", chargeOffBillEntity.IfYearBill);
                    parameters.Add("@IsIni", chargeOffBillEntity.IsIni);
                    parameters.Add("@SettleStyle", chargeOffBillEntity.SettleStyle);
                    parameters.Add("@SettleState", chargeOffBillEntity.SettleState);
                    parameters.Add("@ImportType", chargeOffBillEntity.ImportType);
                    parameters.Add("@ATID", chargeOffBillEntity.ATID);
                    parameters.Add("@ARAPACID", chargeOffBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", chargeOffBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", chargeOffBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", chargeOffBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", chargeOffBillEntity.NChargeOffTotal);
                    parameters.Add("@CompleteTotal", completeTotal);
                    parameters.Add("@NCompleteTotal", chargeOffBillEntity.NCompleteTotal);
                    parameters.Add("@WriteOff", chargeOffBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", chargeOffBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", chargeOffBillEntity.Reconciliation);
                    parameters.Add("@AlertDay", chargeOffBillEntity.AlertDay);
                    // The insert procedure returns the new bill number through this output
                    // parameter.
                    parameters.Add("@returnValue", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                    DbContext.Execute("Gp_InsertARAPIndex", parameters, DbContext.Transaction, null, CommandType.StoredProcedure);

                    newBillNumberId = parameters.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);

                    // Every error is logged first. A SQL Server error of severity 16 that has a
                    // message shows that message to the user. Other SQL errors and non-SQL
                    // exceptions get the generic index-creation text.
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative id is reported with its value. For example, -2 produces a message
                // ending in " -2".
                if (newBillNumberId < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", newBillNumberId));
                }

                // The id is written back into the shared entity for every step that follows. The
                // return skips the update branch.
                chargeOffBillEntity.BillNumberId = newBillNumberId;
                return;
            }

            int returnId = 0;
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@BillNumberId", chargeOffBillEntity.BillNumberId);
                parameters.Add("@BillDate", chargeOffBillEntity.BillDate);
                parameters.Add("@BillCode", chargeOffBillEntity.BillCode);
                parameters.Add("@BillType", chargeOffBillEntity.BillType);
                parameters.Add("@BID", chargeOffBillEntity.BID);
                parameters.Add("@DealBID", chargeOffBillEntity.BID);
                parameters.Add("@EID", chargeOffBillEntity.EID);
                parameters.Add("@DID", chargeOffBillEntity.DID);
                parameters.Add("@SID", chargeOffBillEntity.SID);
                parameters.Add("@CID", chargeOffBillEntity.CID);
                parameters.Add("@Rate", chargeOffBillEntity.Rate);
                // The update records the session user as Reviser, while the insert sends the
                // entity's Maker.
                parameters.Add("@Reviser", SessionManager.EID);
                parameters.Add("@TotalMoney", chargeOffBillEntity.TotalMoney);
                parameters.Add("@NTotalMoney", chargeOffBillEntity.NTotalMoney);
                parameters.Add("@PreferenceMoney", chargeOffBillEntity.PreferenceMoney);
                parameters.Add("@NPreferenceMoney", chargeOffBillEntity.NPreferenceMoney);
                parameters.Add("@Period", chargeOffBillEntity.Period);
                parameters.Add("@Explain", chargeOffBillEntity.Explain);
                parameters.Add("@Comment", chargeOffBillEntity.Comment);
                parameters.Add("@IfAudit", chargeOffBillEntity.IfAudit);
                parameters.Add("@IfYearBill", chargeOffBillEntity.IfYearBill);
                parameters.Add("@IsIni", chargeOffBillEntity.IsIni);
                parameters.Add("@SettleStyle", chargeOffBillEntity.SettleStyle);
                parameters.Add("@SettleState", chargeOffBillEntity.SettleState);
                parameters.Add("@ImportType", chargeOffBillEntity.ImportType);
                parameters.Add("@ATID", chargeOffBillEntity.ATID);
                parameters.Add("@ARAPACID", chargeOffBillEntity.ARAPACID);
                parameters.Add("@ChargeOffBID", chargeOffBillEntity.ChargeOffBID);
                parameters.Add("@ChargeOffType", chargeOffBillEntity.ChargeOffType);
                parameters.Add("@ChargeOffTotal", chargeOffBillEntity.ChargeOffTotal);
                parameters.Add("@NChargeOffTotal", chargeOffBillEntity.NChargeOffTotal);
                parameters.Add("@CompleteTotal", completeTotal);
                parameters.Add("@NCompleteTotal", chargeOffBillEntity.NCompleteTotal);
                parameters.Add("@WriteOff", chargeOffBillEntity.WriteOff);
                parameters.Add("@IsCheckAccount", chargeOffBillEntity.IsCheckAccount);
                parameters.Add("@Reconciliation", chargeOffBillEntity.Reconciliation);
                parameters.Add("@AlertDay", chargeOffBillEntity.AlertDay);
                parameters.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                DbContext.Execute("Gp_UpdateARAPIndex", parameters, DbContext.Transaction, null, CommandType.StoredProcedure);

                // Only @intReturn is read. The @strMsg output is declared but is not used in any
                // message here.
                returnId = parameters.Get<int>("@intReturn");
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);

                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
            }

            // -1 has its own message, for an invalid or deleted draft. Any other negative code
            // falls through to the generic message, which includes the number.
            if (returnId < 0)
            {
                BillHandleResultException.ThrowError(returnId == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");

                BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", returnId));
            }
        }

        /// <summary>
        /// 保存单据上表体明细(T3_ChargeOffBillDT)。
        /// </summary>
        private void BillDetailDTSave()
        {
            //创建数据表
            DataTable dataTable = new DataTable();
            // The column order of this name list is the row layout sent to
            // GP_InsertChargeOffBillDT. Columns are added by name only, so they take the DataTable
            // default string type.
            string[] columnNames = { "BillNumberID", "FromBillNumberID", "FromBillType", "FromBillID", "ID", "ChargeOffType", "IsCharged", "BID", "ChargeOffTotal", "NChargeOffTotal", "TeamNo", "Remarks", "ShowOrder", "Draft", "RedWord", "IsIni", "BillType" };
            // ShowOrder counts 1, 2, 3… in list order. It restarts at 1 in the lower table, and
            // IsCharged tells the two sets of rows apart.
            int showOrder = 1;

            foreach (string col in columnNames)
            {
                dataTable.Columns.Add(col);
            }
            // An empty Detailsout list sends an empty table to the procedure.
            foreach (var ss in chargeOffBillEntity.Detailsout)
            {
                DataRow dataRow = dataTable.NewRow();
                dataRow["BillNumberID"] = chargeOffBillEntity.BillNumberId;
                dataRow["FromBillNumberID"] = ss.FromBillNumberID;
                dataRow["FromBillType"] = ss.FromBillType;
                dataRow["FromBillID"] = ss.FromBillID;
                dataRow["ID"] = ss.ID;
                dataRow["ChargeOffType"] = chargeOffBillEntity.ChargeOffType;
                // LoadBill reads rows with IsCharged 1 back into DetailsOut.
                dataRow["IsCharged"] = 1; //核销单上表体
                // Upper rows carry the entity's ChargeOffBID as their BID, while lower rows carry
                // its BID.
                dataRow["BID"] = chargeOffBillEntity.ChargeOffBID;
                dataRow["ChargeOffTotal"] = ss.ChargeOffTotal;
                dataRow["NChargeOffTotal"] = ss.NChargeOffTotal;
                dataRow["TeamNo"] = ss.TeamNo;
                dataRow["Remarks"] = ss.Remarks;
                dataRow["ShowOrder"] = showOrder++;
                // Every detail row is written as a draft, whichever method called SaveCore.
                dataRow["Draft"] = 1;
                dataRow["RedWord"] = ss.RedWord;
                dataRow["IsIni"] = ss.IsIni;
                dataRow["BillType"] = (int)chargeOffBillEntity.BillType;
                dataTable.Rows.Add(dataRow);
            }

            //保存
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@details", dataTable);
                DbContext.Execute("GP_InsertChargeOffBillDT", parameters, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                // This uses the same error mapping as the index save: everything is logged,
                // severity-16 messages are shown to the user, and all other errors get the generic
                // upper-detail text.
                Logger.Error(ex);

                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据上表体明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据上表体明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 保存单据下表体明细(T3_ChargeOffBillDT)。
        /// </summary>
        private void BillDetailTwoDTSave()
        {
            //创建数据表
            DataTable dataTable = new DataTable();
            // The layout matches the upper table exactly, because both tables go through the same
            // insert procedure. Only IsCharged and BID differ.
            string[] columnNames = { "BillNumberID", "FromBillNumberID", "FromBillType", "FromBillID", "ID", "ChargeOffType", "IsCharged", "BID", "ChargeOffTotal", "NChargeOffTotal", "TeamNo", "Remarks", "ShowOrder", "Draft", "RedWord", "IsIni", "BillType" };
            int showOrder = 1;

            foreach (string col in columnNames)
            {
                dataTable.Columns.Add(col);
            }             
            // This method is called only for ChargeOffType 0 or 1.
            foreach (var ss in chargeOffBillEntity.Detailsin)
            {
                DataRow dataRow = dataTable.NewRow();
                dataRow["BillNumberID"] = chargeOffBillEntity.BillNumberId;
                dataRow["FromBillNumberID"] = ss.FromBillNumberID;
                dataRow["FromBillType"] = ss.FromBillType;
                dataRow["FromBillID"] = ss.FromBillID;
                dataRow["ID"] = ss.ID;
                dataRow["ChargeOffType"] = chargeOffBillEntity.ChargeOffType;
                // LoadBill puts rows with IsCharged 0 into DetailsIn.
                dataRow["IsCharged"] = 0; //核销单下表体
                // Lower rows carry the entity's own BID, where upper rows carry ChargeOffBID.
                dataRow["BID"] = chargeOffBillEntity.BID;
                dataRow["ChargeOffTotal"] = ss.ChargeOffTotal;
                dataRow["NChargeOffTotal"] = ss.NChargeOffTotal;
                dataRow["TeamNo"] = ss.TeamNo;
                dataRow["Remarks"] = ss.Remarks;
                dataRow["ShowOrder"] = showOrder++;
                dataRow["Draft"] = 1;
                dataRow["RedWord"] = ss.RedWord;
                dataRow["IsIni"] = ss.IsIni;
                dataRow["BillType"] = (int)chargeOffBillEntity.BillType;
                dataTable.Rows.Add(dataRow);
            }

            //保存
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@details", dataTable);
                // The procedure is the same one used for the upper rows and runs in the same
                // transaction, so a failure here also undoes the index and upper-detail writes.
                DbContext.Execute("GP_InsertChargeOffBillDT", parameters, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                // Errors are logged and mapped as in the other helpers, with the generic text
                // naming the lower detail table.
                Logger.Error(ex);

                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据下表体明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据下表体明细失败，请确认后重试！");
            }
        }
        #endregion
    }
}
