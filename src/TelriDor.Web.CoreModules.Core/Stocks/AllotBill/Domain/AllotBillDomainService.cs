/*
 * Saves, posts and loads stock transfer bills against the database through stored procedures. Save
 * and Pass first read the bill's audit status on a short-lived connection and refuse bills that
 * are under audit. They then open a transactional context, store it in DbContext and run SaveCore,
 * and Pass also runs PassCore. SaveCore validates the bill, writes the index row and then the
 * detail rows, and updates annexes, quantities, custom columns and the code seed. Business
 * failures inside the transaction surface as BillHandleResultException and are rolled back and
 * returned as results. The bill and the context live in instance properties shared by every
 * helper, so an instance serves one call at a time.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Core.Common.Entities;
namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain
{
    /// <summary>
    /// The public entry points and the private helpers communicate only through the
    /// allotBillEntity, DbContext, BaseUtil and Validator properties, so no helper works unless
    /// Save or Pass has set them first.
    /// </summary>
    public class AllotBillDomainService : IAllotBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 数据上下文
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// Set by Save and Pass and read by every helper. BillIndexSave writes the
        /// database-assigned BillNumberId back into it, so the detail rows, annexes, seed and audit
        /// mapping all see the real id of a new bill.
        /// </summary>
        protected AllotBillEntity allotBillEntity { get; set; }
        /// <summary>
        /// 日志记录
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 数据库处理工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Recreated in SaveCore and PassCore around the current DbContext so that its writes join
        /// the open transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Rebuilt with the current context and bill before each validation pass, because Pass may
        /// skip SaveCore and still needs a validator for posting.
        /// </summary>
        protected IAllotBillDomainValidator Validator { get; set; }


        /// <summary>
        /// Only the factory is injected. Logger defaults to IocInstance.Log, and BaseUtil and
        /// Validator are created later inside a transaction.
        /// </summary>
        public AllotBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Business refusals and failures come back as a BillHandleResult rather than an exception.
        /// A null entity throws NullReferenceException before any database access.
        /// </summary>
        public BillHandleResult Save(AllotBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            allotBillEntity = entity;

            // The auditing provider is resolved on every call and is used both before and after
            // the save transaction.
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            // The status lookup runs on its own connection outside the save transaction, so it
            // reads the audit status that was committed before this save.
            using (var con = DbContextFacotry.Create())

            {
                var params1 = new QueryBillStatusDto(); params1.BillnumberID = allotBillEntity.BillNumberId; params1.BillType = allotBillEntity.BillType;
                var returnAuditStatus = billAuditingProvider.QueryBillStatus(con, params1);
                    // This status is written to the index through @IfAudit in BillIndexSave. A
                    // rejected bill is reset to None, so it is stored again as a fresh draft.
                    allotBillEntity.IfAudit = returnAuditStatus;
                   //如果是被驳回，保存相当于重新录入全新的单据，把该单据重置为草稿
                        if (returnAuditStatus == IfAuditStatus.Reject || returnAuditStatus == IfAuditStatus.RejectExamine)
                        {
                            allotBillEntity.IfAudit = IfAuditStatus.None;
                        }

                        //如果是审核中或者等待修改，保存直接返回错误
                        if (returnAuditStatus == IfAuditStatus.Examining ||
                            returnAuditStatus == IfAuditStatus.WaitEdit)
                        {
                            // Examining and WaitEdit stop the save before any write. The result
                            // carries no State, only a Group message with the bill code.
                            return new BillHandleResult
                            {
                                BillNumberid = allotBillEntity.BillNumberId,
                                Type = MsgType.Group,
                                Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", allotBillEntity.BillCode)
                            };
                        }

                        // Save also refuses bills that are already Examined. Pass does not refuse
                        // them; for those bills it skips verification and posts directly.
                        if (returnAuditStatus == IfAuditStatus.Examined) {
                            return new BillHandleResult
                            {
                                BillNumberid = allotBillEntity.BillNumberId,
                                Type = MsgType.Group,
                                Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", allotBillEntity.BillCode)
                            };
                        }

            }
                    // The new context is assigned to the DbContext property so that SaveCore and
                    // its helpers all execute inside this one transaction.
                    using (DbContext = DbContextFacotry.Create())
                    {
                        DbContext.BeginTransaction();
            
                        try
                        {
                            // SaveCore must finish without throwing before Commit is reached. Any
                            // throw from validation or a stored procedure leaves the transaction
                            // uncommitted for the catch blocks.
                            SaveCore();
                            DbContext.Commit();
                        }
                        catch (BillHandleResultException e)
                        {
                            // The helpers raise business errors through
                            // BillHandleResultException.ThrowError. Here the writes are rolled
                            // back and the embedded result is returned to the caller.
                            DbContext.Rollback();
                            return e.HandleResult;
                        }
                        catch (Exception ex)
                        {
                            // Any other exception also rolls back the transaction before it
                            // propagates.
                            DbContext.Rollback();
                            throw ex;
                        }
                    }

                    // The map is built on every call and covers the bill and its detail type. It
                    // runs after the commit, so the audit parameters carry the id that was
                    // assigned during the insert.
                    var auditReasonModel = new MapperConfiguration(configExpression =>{
                    configExpression.CreateMap<AllotBillEntity, AuditingReasonParams>();configExpression.CreateMap<AllotBillDetailEntity, AuditingReasonDetailsParams>();}
                ).CreateMapper().Map<AuditingReasonParams>(allotBillEntity);

                    // Verification happens after the commit and outside any transaction. None of
                    // the outcomes below undo the saved bill; they only choose the result and, in
                    // one case, the stored audit status.
                    var result = billAuditingProvider.Verify(auditReasonModel);
                        // Result is given AgentError, Changed and ConstraintsError combined with
                        // |. A match returns State Auditing with the verifier's message as the
                        // text.
                        if (result.Result(AuditingResult.AgentError | AuditingResult.Changed | AuditingResult.ConstraintsError)) {

                            return new BillHandleResult
                            {
                                BillNumberid = allotBillEntity.BillNumberId,
                                State = BillHandleState.Auditing,
                                Type = MsgType.Group,
                                Message = result.Msg
                            };
                        }
                        // A bill that needs no review returns State Draft with Page type. The
                        // verifier's message goes into MetaData, and the success text goes into
                        // Message.
                        if (result.Result(AuditingResult.NotReviewed)) //无需审核的单据，直接返回
                        {
                            return new BillHandleResult
                            {
                                BillNumberid = allotBillEntity.BillNumberId,
                                State = BillHandleState.Draft,
                                Type = MsgType.Page,
                                MetaData = result.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }

                        // For ManualReview or AgentSuccess, IfAuditStatus.Reject is written to the
                        // bill's audit status on a new connection, separate from the committed
                        // save. The method then falls through to the default success result.
                        if (result.Result(AuditingResult.ManualReview) || result.Result(AuditingResult.AgentSuccess)) //需要手动审核或者代理审批的单据，强制返回手动审核状态
                        {
                            using (var con = DbContextFacotry.Create())
                            {
                            var params1 = new BillAuditUpdateDto(); params1.BillnumberID = allotBillEntity.BillNumberId; params1.BillType = allotBillEntity.BillType;params1.UpdateStatus = IfAuditStatus.Reject;
                var updateParams = params1; 
                  billAuditingProvider.UpdateBillIfAudit(con, updateParams);
                            }
                        }
                       
                        // The default result is reached when no verification branch returned
                        // early. It has no State and uses Default type.
                        return new BillHandleResult
                        {
               
                            BillNumberid = allotBillEntity.BillNumberId,
                            Type = MsgType.Default,
                            Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                        };
                }
                



        /// <summary>
        /// 单据过账
        /// </summary>
        /// <returns></returns>
        public BillHandleResult Pass(AllotBillEntity entity)
        {
            // Same null guard as Save. Posting never begins with a null bill.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            allotBillEntity = entity;

            // Declared outside the first using because the status read there is needed again
            // inside the transaction, where it decides whether to verify.
            var returnAuditStatus = IfAuditStatus.None;

            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            using (var con = DbContextFacotry.Create())

            {
                var params1 = new QueryBillStatusDto(); params1.BillnumberID = allotBillEntity.BillNumberId; params1.BillType = allotBillEntity.BillType;
                 // The status is read on a separate connection before the transaction opens,
                 // exactly as in Save.
                 returnAuditStatus = billAuditingProvider.QueryBillStatus(con, params1);
                 allotBillEntity.IfAudit = returnAuditStatus;
                 
                   //如果是被驳回，Post相当于重新录入全新的单据，把该单据重置为草稿
                        if (returnAuditStatus == IfAuditStatus.Reject || returnAuditStatus == IfAuditStatus.RejectExamine)
                        {
                            allotBillEntity.IfAudit = IfAuditStatus.None;
                        }

                        //如果是审核中或者等待修改，Post直接返回错误
                        if (returnAuditStatus == IfAuditStatus.Examining ||
                            returnAuditStatus == IfAuditStatus.WaitEdit)
                        {
                            // Only Examining and WaitEdit are refused here. Examined bills carry
                            // on and go straight to PassCore.
                            return new BillHandleResult
                            {
                                BillNumberid = allotBillEntity.BillNumberId,
                                Type = MsgType.Group,
                                Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", allotBillEntity.BillCode)
                            };
                        }
            }
            // A single transaction covers the optional save, the status update and the posting, so
            // a failure in any of them rolls back all three.
            using (DbContext = DbContextFacotry.Create())
                    {
                        DbContext.BeginTransaction();
            
                        try
                        {
                            // SaveCore runs only when one of these two limit settings is on.
                            // Otherwise posting proceeds without revalidating or rewriting the
                            // index and details.
                            if (LimitSetting.LIMIT_ALLOT_BILL || LimitSetting.LIMIT_ALLOT_MODIFY)
                            {
                                SaveCore();
                            }

                            // An already examined bill skips Verify and the status change, and
                            // posting runs at once.
                            if (returnAuditStatus != IfAuditStatus.Examined) //已审核的单据不走审核流程
                            {
                                // Mapping inside the transaction follows SaveCore, so a bill
                                // inserted just now is mapped with its new id.
                                var auditReasonModel = new MapperConfiguration(configExpression =>{
                    configExpression.CreateMap<AllotBillEntity, AuditingReasonParams>();configExpression.CreateMap<AllotBillDetailEntity, AuditingReasonDetailsParams>();}
                ).CreateMapper().Map<AuditingReasonParams>(allotBillEntity);
                         
                                var posterResult = billAuditingProvider.Verify(auditReasonModel);
                    
                                // Verifier errors are thrown rather than returned, so the catch
                                // below also rolls back whatever SaveCore wrote.
                                if (posterResult.Result(AuditingResult.AgentError | AuditingResult.Changed | AuditingResult.ConstraintsError))
                                {
                                    // 审批后台发生错误
                                    throw new BillHandleResultException(new BillHandleResult
                                    {
                                        BillNumberid = allotBillEntity.BillNumberId,
                                        Message = posterResult.Msg,
                                        Type = MsgType.Group
                                    });
                                }
                                if (posterResult.Result(AuditingResult.NotReviewed)) //无需审核，获取单据验证信息
                                {
                                    // A bill that needs no review is committed as saved but is not
                                    // posted. This return skips PassCore entirely, and the using
                                    // still disposes the context.
                                    DbContext.Commit();
                                    return new BillHandleResult
                                    {
                                        BillNumberid = allotBillEntity.BillNumberId,
                                        State = BillHandleState.Draft,
                                        Type = MsgType.Page,
                                        MetaData = posterResult.Msg,
                                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                                    };
                                }

                                // 手动审核修改审核状态
                                var params1 = new BillAuditUpdateDto(); params1.BillnumberID = allotBillEntity.BillNumberId; params1.BillType = allotBillEntity.BillType;params1.UpdateStatus = IfAuditStatus.Reject;
                                var updateParams = params1; 
                                
                                // Unlike Save, this status update uses the transactional
                                // DbContext. It is therefore rolled back if PassCore later fails.
                                billAuditingProvider.UpdateBillIfAudit(DbContext, updateParams);
                            }

                            // Posting runs after the save and audit steps. Its
                            // BillHandleResultException reaches the catch below and undoes every
                            // earlier write.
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
                    }
                    // Reached only after a successful commit. This is the posting-success message
                    // and carries no State.
                    return new BillHandleResult
                    {
                        BillNumberid = allotBillEntity.BillNumberId,
                        Type = MsgType.Default,
                        Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
                    };
            
           
        }

        /// <summary>
        /// 读取单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public AllotBillOutputEntity LoadBill(long billNumberID)
        {
            // This instance is replaced by the query result. A missing index row throws instead of
            // returning an empty bill.
            var entity = new AllotBillOutputEntity();
            //基本信息
            using (var con = this.DbContextFacotry.Create())
            {
                
                var parms = new SqlDbParameters();
                    parms.Add("@billNumberID", billNumberID);

                // The index row comes from the first row of the draft-query procedure, and none
                // found raises MessageException.
                var result = con.Query<AllotBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", parms, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (result == null)  {
                    throw new MessageException("单据不存在");
                }
                entity = result;

                //明细
                var resultentity = con.Query<AllotBillDetailOutputEntity>("[Web_Stat_AllotBillDetailDraftQuery]", parms, commandType: CommandType.StoredProcedure).ToList();
                // The same parameter object, holding only @billNumberID, also selects the detail
                // rows through a second procedure.
                entity.Details = resultentity;
            }
            return entity;
        }

        /// <summary>
        /// 生成调拨单时读取单据
        ///  <param name="billNumberID">申请单id</param>
        ///  <param name="OrderIds">申请单明细ids</param>
        public AllotBillOutputEntity LoadAllotApplyBill(long billNumberID,List<int> OrderIds)
        {
            // Builds a new transfer bill from an application bill. The header is selected by the
            // application bill id, and the details by the chosen detail ids.
            var entity = new AllotBillOutputEntity();
            //基本信息
            using (var con = this.DbContextFacotry.Create())
            {
                
                var parms = new SqlDbParameters();
                    parms.Add("@billNumberID", billNumberID);

                // The header is the first row returned for the application bill id, and it becomes
                // the returned entity.
                var result = con.Query<AllotBillOutputEntity>("[Web_AllotBillLoadAllotApplyBillIndex]", parms, commandType: CommandType.StoredProcedure).FirstOrDefault();
                entity = result;

                //明细
                var detailIds = string.Join(",", OrderIds) ;
                // The detail ids are joined with commas into one parameter; for example, [3, 7, 9]
                // becomes "3,7,9". An empty list sends an empty string.
                var detailparams = new SqlDbParameters();
                    detailparams.Add("@IDs", detailIds);

                // Details are selected by those ids alone, not by billNumberID.
                var resultentity = con.Query<AllotBillDetailOutputEntity>("[Web_AllotBillLoadAllotApplyBillDetail]", detailparams, commandType: CommandType.StoredProcedure).ToList();
                entity.Details = resultentity;
            }
            return entity;
        }
        //保存方法
        void SaveCore()
        {
            // SaveCore needs DbContext to hold an open transaction and allotBillEntity to be set.
            // Validation runs before any write, and the index precedes the details because a new
            // bill only receives its id in BillIndexSave.
            BaseUtil = new BaseDomainService(DbContext);
            Validator = new AllotBillDomainValidator(DbContext, allotBillEntity);

            //数据验证
            Validator.ProcessValidation();

            //单据索引数据处理
            BillIndexSave();

            //单据明细数据处理
            BillDetailDTSave();

            // Annexes, quantities and custom columns are processed after the detail insert and use
            // the id settled by BillIndexSave.
            BaseUtil.SaveAnnex(allotBillEntity.BillType, allotBillEntity.FileIDList, allotBillEntity.BillNumberId);

            BaseUtil.BillDealQTY(false, allotBillEntity.BillNumberId, allotBillEntity.BillType);

            //自定义列
            BaseUtil.CustomColumnsSave(allotBillEntity.BillNumberId, (int)allotBillEntity.BillType, allotBillEntity.UserDefineIndex, allotBillEntity.UserDefineDetail);

            //非编辑回滚
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The code seed is saved here when BillCodeCreateTime is "0". PassCore saves it
                // instead when the setting is "2".
                this.BaseUtil.SaveSeed(allotBillEntity.BillNumberId, allotBillEntity.BillDate, allotBillEntity.BillType, allotBillEntity.BillCode);
            }

            // This stock check runs after every write, so it sees the stored rows. A throw from it
            // rolls back the whole save.
            this.Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// 过账方法
        /// </summary>
        void PassCore()
        {
            // PassCore works from the current DbContext and bill. It validates for posting before
            // calling the posting procedure.
            Validator = new AllotBillDomainValidator(DbContext, allotBillEntity);

            //数据验证
            Validator.PassProcessValidation();

            // BaseUtil is recreated because Pass may not have run SaveCore. It is needed for the
            // seed step below.
            BaseUtil = new BaseDomainService(DbContext);

            // Both outputs start at defaults. A return code of 0 with an empty message counts as
            // success.
            var result = 0;
            var msg = string.Empty;
            try
            {
                var parms = new SqlDbParameters();
                    // The poster is the session user, not the bill's Maker.
                    parms.Add("@Poster", SessionManager.EID);
                    parms.Add("@intBillNumberID", allotBillEntity.BillNumberId);
                    parms.Add("@intBillType", (int)allotBillEntity.BillType);
                    parms.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                    parms.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                // The posting procedure runs in the open transaction and reports back through the
                // @intReturn and @strMsg output parameters.
                DbContext.Execute("GP_Post_Stock", parms, DbContext.Transaction, commandType: CommandType.StoredProcedure);

                result = parms.Get<int>("@intReturn");
                msg = parms.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call is converted with ErrorType.Poster into
                // the business-error path that Pass rolls back and returns.
                BillHandleResultException.ThrowError(true, ErrorType.Poster, ex);
            }

            // A negative code fails the posting. The procedure's own message is used when it is
            // non-empty; otherwise the code is reported, so -3 gives "…【-3】".
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);

                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", result));
            }

            //非过账编号回滚
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // The seed is saved after posting only when BillCodeCreateTime is "2", which
                // complements the "0" case in SaveCore.
                this.BaseUtil.SaveSeed(allotBillEntity.BillNumberId, allotBillEntity.BillDate, allotBillEntity.BillType, allotBillEntity.BillCode);
            }
        }
        /// <summary>
        /// 库存索引保存
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 marks a new bill, which gets an insert. Any other value updates
            // the existing index row.
            if (allotBillEntity.BillNumberId == -1) //新增数据
            {
                var returnvalue = 0;
                try
                {
                     var parms = new SqlDbParameters();
                            parms.Add("@BillDate", allotBillEntity.BillDate);
                            parms.Add("@BillCode", allotBillEntity.BillCode);
                            parms.Add("@BillType", allotBillEntity.BillType);
                            parms.Add("@EID", allotBillEntity.EID);
                            parms.Add("@AllotAccepterID", allotBillEntity.AllotAccepterID);
                            parms.Add("@KInID", allotBillEntity.KInID);
                            parms.Add("@KOutID", allotBillEntity.KOutID);
                            parms.Add("@DID", allotBillEntity.DID);
                            parms.Add("@SID", allotBillEntity.SID);
                            parms.Add("@Maker", allotBillEntity.Maker);
                            parms.Add("@TotalMoney", allotBillEntity.TotalMoney);
                            parms.Add("@TotalQty", allotBillEntity.TotalQty);
                            parms.Add("@Period", allotBillEntity.Period);
                            parms.Add("@Explain", allotBillEntity.Explain);
                            parms.Add("@Comment", allotBillEntity.Comment);
                            // New index rows are always inserted as drafts, regardless of the
                            // entity's Draft flag.
                            parms.Add("@Draft", true);
                            parms.Add("@IfAudit", allotBillEntity.IfAudit);
                            parms.Add("@ImportType", allotBillEntity.ImportType);
                            parms.Add("@ATID", allotBillEntity.ATID);
                            parms.Add("@IfCargo", allotBillEntity.IfCargo);
                            parms.Add("@PrePriceNum", allotBillEntity.PrePriceNum);
                // The insert procedure returns the new bill id, or a negative code, through
                // @returnValue.
                parms.Add("@returnValue", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                DbContext.Execute("Gp_InsertStockIndex", parms, DbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);

                returnvalue = parms.Get<int>("@returnValue");

                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // A SqlException of severity 16, the level a procedure's raised errors
                    // commonly use, passes its message through to the user. Other database errors
                    // get the generic text.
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

                // A negative return means the insert failed, and the code is appended to the
                // message.
                if (returnvalue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnvalue));
                }

                // The id is stored back on the entity; for example, a return of 1024 makes the
                // details, annexes and seed use 1024.
                allotBillEntity.BillNumberId = returnvalue;
            }
            else
            {
                // The update sends the session user as Reviser. It omits Maker, Draft and
                // PrePriceNum, which the insert sets.
                var intReturn = 0;
                var strMsg = string.Empty;
                try
                {
                   var parms = new SqlDbParameters();
                            parms.Add("@BillNumberId", allotBillEntity.BillNumberId);
                            parms.Add("@BillDate", allotBillEntity.BillDate);
                            parms.Add("@BillCode", allotBillEntity.BillCode);
                            parms.Add("@BillType", allotBillEntity.BillType);
                            parms.Add("@EID", allotBillEntity.EID);
                            parms.Add("@AllotAccepterID", allotBillEntity.AllotAccepterID);
                            parms.Add("@KInID", allotBillEntity.KInID);
                            parms.Add("@KOutID", allotBillEntity.KOutID);
                            parms.Add("@DID", allotBillEntity.DID);
                            parms.Add("@SID", allotBillEntity.SID);
                            parms.Add("@Reviser", SessionManager.EID);
                            parms.Add("@TotalMoney", allotBillEntity.TotalMoney);
                            parms.Add("@TotalQty", allotBillEntity.TotalQty);
                            parms.Add("@Period", allotBillEntity.Period);
                            parms.Add("@Explain", allotBillEntity.Explain);
                            parms.Add("@Comment", allotBillEntity.Comment);
                            parms.Add("@IfAudit", allotBillEntity.IfAudit);
                            parms.Add("@ImportType", allotBillEntity.ImportType);
                            parms.Add("@ATID", allotBillEntity.ATID);
                            parms.Add("@IfCargo", allotBillEntity.IfCargo);
                parms.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                parms.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                DbContext.Execute("Gp_UpdateStockIndex", parms, DbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);

                intReturn = parms.Get<int>("@intReturn");
                strMsg = parms.Get<string>("@strMsg");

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

                // -1 gets the specific invalid-or-deleted-draft message. Any other negative code
                // reaches the second call with the code appended.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(intReturn == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", intReturn));
                }
            }
        }



        /// <summary>
        /// 库存明细保存
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names and their order define the table passed as @details. Columns.Add with
            // only a name creates string-typed columns.
            var detailsColumns = new string[] {"BillNumberId","Remarks","PID","ID","InputCostPrice","GoodsOrder","GoodsNumber","ProduceDate"
                                            ,"ValidDate","GoodsCostPrice","IsInputCostPrice","SID","Qty","ReceiveQty","RefundQty","Price"
                                            ,"Total","IsBaseUnitID","UID","MUID","MQty","ReceiveMQty","RefundMQty","MUnitRate","MUnitMsg","MPrice"
                                            ,"FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","ReceiveFloatQty","RefundFloatQty","InCargoID"
                                            ,"RedWord","OutCargoID","ItemID","AllotBillNumberID","AllotBillID","ShowOrder","Draft","KInID","KOutID","CostPrice","CostTotal"};

            // The counter starts at 1 and is shared by the serial rows and ShowOrder. Serials are
            // appended before the increment, so the serials of the third detail get 3, matching
            // that row's ShowOrder.
            var showOrder = 1;

            var detailsDT = new DataTable();
            var serialsDT = new List<SerialEntity>();

            foreach (var columnName in detailsColumns) //初始化数据表
            {
                detailsDT.Columns.Add(columnName);
            }

            foreach(var item in allotBillEntity.Details)
            {
                // Serial entries for each detail are collected into a separate list and sent with
                // the details as @Serials.
                BaseUtil.AppendSerialToTable(serialsDT, item.Serial, item.Remarks1, item.Remarks2, allotBillEntity.BillNumberId,showOrder);

                var row = detailsDT.NewRow();

                row["BillNumberId"] = allotBillEntity.BillNumberId;
                row["Remarks"] = item.Remarks;
                row["PID"] = item.PID;
                row["ID"] = item.ID;
                row["InputCostPrice"] = item.InputCostPrice;
                row["GoodsOrder"] = item.GoodsOrder;
                row["GoodsNumber"] = item.GoodsNumber;
                row["ProduceDate"] = item.ProduceDate;
                row["ValidDate"] = item.ValidDate;
                // The entered cost price is kept only when Costing is 3, or when Costing is 4 and
                // the item's CostingMethod is 3; in every other case -1 is stored. For example,
                // Costing 4 with method 1 stores -1.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && item.CostingMethod == 3)
                    ? item.GoodsCostPrice : -1M;
                row["IsInputCostPrice"] = item.IsInputCostPrice;
                // SID, RedWord and Draft come from the bill header, not from the detail item.
                row["SID"] = allotBillEntity.SID;
                row["Qty"] = item.Qty;
                row["ReceiveQty"] = item.ReceiveQty;
                row["RefundQty"] = item.RefundQty;
                row["Price"] = item.Price;
                row["Total"] = item.Total;
                // The flag is 1 when the item's MUID equals its UID, and 0 otherwise.
                row["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                row["UID"] = item.UID;
                row["MUID"] = item.MUID;
                row["MQty"] = item.MQty;
                row["ReceiveMQty"] = item.ReceiveMQty;
                row["RefundMQty"] = item.RefundMQty;
                row["MUnitRate"] = item.MUnitRate;
                row["MUnitMsg"] = item.MUnitMsg;
                row["MPrice"] = item.MPrice;
                row["FloatUID"] = item.FloatUID;
                row["FloatUnitRate"] = item.FloatUnitRate;
                row["FloatUnitMsg"] = item.FloatUnitMsg;
                row["FloatQty"] = item.FloatQty;
                row["ReceiveFloatQty"] = item.ReceiveFloatQty;
                row["RefundFloatQty"] = item.RefundFloatQty;
                row["InCargoID"] = item.InCargoID;
                row["RedWord"] = allotBillEntity.RedWord;
                row["OutCargoID"] = item.OutCargoID;
                row["ItemID"] = item.ItemID;
                row["AllotBillNumberID"] = item.AllotBillNumberID;
                row["AllotBillID"] = item.AllotBillID;
                row["ShowOrder"] = showOrder++;
                row["Draft"] = allotBillEntity.Draft;
                row["KInID"] = item.KInID;
                row["KOutID"] = item.KOutID;
                row["CostPrice"] = item.CostPrice;
                row["CostTotal"] = item.CostTotal;

                detailsDT.Rows.Add(row);
            }


            //批量插入明细
            try {
                var parms = new SqlDbParameters();
                            parms.Add("@details", detailsDT);
                            parms.Add("@Serials", serialsDT.ToDataTable());
                // All detail and serial rows are inserted in one procedure call inside the
                // caller's transaction.
                DbContext.Execute("Gp_InsertMoveBillDT", parms, DbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);

                // Same error mapping as the index save: severity-16 messages are passed on, and
                // anything else gets the generic detail-creation text.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

       
      
    }
}
