/*
 * Saves, posts and loads cash expense bills, running each write in one transaction and consulting
 * an auditing provider before and after. Save and Pass first read the bill's audit status on a
 * short-lived connection, store it on the entity and refuse bills under audit. They then open a
 * transactional DbContext that SaveCore and PassCore share through instance properties. SaveCore
 * validates, writes the index (which assigns a new BillNumberID when the entity carries -1), then
 * details, attachments, accounts, custom columns and perhaps the seed, so later steps see the
 * assigned ID. LoadBill reads index and detail rows through two stored procedures.
 */
using AutoMapper;
using Galbenia.Dependency;
using ColligateEGuide.Common;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using System.Linq;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain
{
    /// <summary>
    /// 费用单据域服务
    /// </summary>
    public class CashExpenseBillDomainService : ICashExpenseBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 注入多账户服务类
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// 数据库连接对象
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 单据实体
        /// </summary>
        protected CashExpenseBillEntity cashExpenseBillEntity { get; set; }

        /// <summary>
        /// 数据库连接工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 域服务帮助类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 校验器。
        /// </summary>
        protected ICashExpenseBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志对象
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Only the connection factory and the multi-account service come through the constructor;
        /// the DbContext, validator and helper are created inside each Save or Pass call, and the
        /// bill entity is taken from the caller's argument, so one instance must not run two calls
        /// at once.
        /// </summary>
        public CashExpenseBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            // Every method creates its own contexts from this factory and disposes them before
            // returning.
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// 保存。
        /// </summary>
        /// <param name="entity">费用单据实体。</param>
        /// <returns>处理结果。</returns>
        public BillHandleResult Save(CashExpenseBillEntity entity)
        {
            // A null bill is rejected before any database work, with a NullReferenceException
            // whose message is the parameter name.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // Stored in a property because SaveCore, BillIndexSave and BillDetailDTSave read it
            // instead of taking a parameter; BillIndexSave also writes a new BillNumberID back
            // into it, so the caller's object changes.
            cashExpenseBillEntity = entity;

            // The auditing provider is resolved from the container on each call rather than
            // injected.
            IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            // The status is read on its own connection, disposed before the save transaction
            // opens, so this read is not part of that transaction.
            using (DbContext dbContextAuditing = DbContextFacotry.Create())
            {
                IfAuditStatus auditingStatus = billAuditingProvider.QueryBillStatus(dbContextAuditing, new QueryBillStatusDto
                {
                    BillnumberID = cashExpenseBillEntity.BillNumberID,
                    BillType = cashExpenseBillEntity.BillType
                });

                // The stored status travels into the index write, since BillIndexSave passes
                // IfAudit to the insert or update procedure.
                cashExpenseBillEntity.IfAudit = auditingStatus;

                // A rejected bill (Reject or ProcessRejcet) is written back as Normal, while the
                // local auditingStatus keeps the rejected value for the checks below.
                if (auditingStatus == IfAuditStatus.Reject || auditingStatus == IfAuditStatus.ProcessRejcet)
                {
                    cashExpenseBillEntity.IfAudit = IfAuditStatus.Normal;
                }

                // Bills under audit (Audit or Temporarily) and bills already approved
                // (PassAuditing) get an error result and nothing is written.
                if (auditingStatus == IfAuditStatus.Audit || auditingStatus == IfAuditStatus.Temporarily)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = cashExpenseBillEntity.BillNumberID,
                        Type = MsgType.Error,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", cashExpenseBillEntity.BillCode)
                    };
                }
                else if (auditingStatus == IfAuditStatus.PassAuditing)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = cashExpenseBillEntity.BillNumberID,
                        Type = MsgType.Error,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", cashExpenseBillEntity.BillCode)
                    };
                }
            }

            // Assigning the property in the using header makes this context visible to SaveCore
            // and its helpers and disposes it when the block ends; the private steps run their
            // procedures against DbContext.Transaction.
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    // SaveCore runs all write steps in order; a failure in any of them leaves the
                    // transaction uncommitted.
                    SaveCore();

                    DbContext.Commit();
                }
                catch (BillHandleResultException err)
                {
                    // BillHandleResultException carries a ready result, so a business failure is
                    // rolled back and reported to the caller as a return value.
                    DbContext.Rollback();

                    return err.HandleResult;
                }
                catch
                {
                    // Any other exception is rolled back and rethrown unchanged.
                    DbContext.Rollback();

                    throw;
                }
            }

            // Verification runs after the commit on a mapping of the saved entity; the second map
            // lets AutoMapper convert the detail list into AuditingReasonDetailsParams inside the
            // header map. The configuration is rebuilt on every call.
            AuditingReasonParams verifyParams = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<CashExpenseBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<CashExpenseBillDetailEntity, AuditingReasonDetailsParams>();
            }).CreateMapper().Map<AuditingReasonParams>(cashExpenseBillEntity);

            AuditingVerifyResult verifyResult = billAuditingProvider.Verify(verifyParams);

            // Clear yields an error-typed result with State Clear and the provider's message,
            // although the saved data has already been committed and stays.
            if (verifyResult.Result(AuditingResult.Clear))
            {
                return new BillHandleResult
                {
                    BillNumberid = cashExpenseBillEntity.BillNumberID,
                    State = BillHandleState.Clear,
                    Type = MsgType.Error,
                    Message = verifyResult.Msg
                };
            }
            else if (verifyResult.Result(AuditingResult.NoProcess))
            {
                // NoProcess is reported as a successful save, with the provider's message in
                // MetaData and State NoProcess for the caller to act on.
                return new BillHandleResult
                {
                    BillNumberid = cashExpenseBillEntity.BillNumberID,
                    State = BillHandleState.NoProcess,
                    Type = MsgType.NoProcessAttention,
                    MetaData = verifyResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                };
            }

            // Success or AwaitProcess marks the bill Temporarily on a separate connection, outside
            // the finished transaction; any other outcome skips this and falls to the plain
            // success result.
            if (verifyResult.Result(AuditingResult.Success) || verifyResult.Result(AuditingResult.AwaitProcess))
            {
                using (DbContext dbContextAuditing = DbContextFacotry.Create())
                {
                    BillAuditUpdateDto updateStatus = new BillAuditUpdateDto
                    {
                        BillnumberID = cashExpenseBillEntity.BillNumberID,
                        BillType = cashExpenseBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.Temporarily
                    };

                    billAuditingProvider.UpdateBillIfAudit(dbContextAuditing, updateStatus);
                }
            }

            // Reached for every verification outcome not returned above; entity and
            // cashExpenseBillEntity are the same object here.
            return new BillHandleResult
            {
                BillNumberid = cashExpenseBillEntity.BillNumberID,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }


        /// <summary>
        /// 单据过账。
        /// </summary>
        /// <param name="entity">费用单据实体。</param>
        /// <returns>处理结果。</returns>
        public BillHandleResult Pass(CashExpenseBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            cashExpenseBillEntity = entity;
            // Replaced by the query below; declared outside the using block because the
            // transaction later decides from it whether to verify.
            IfAuditStatus auditingStatus = IfAuditStatus.Normal;

            IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            using (DbContext dbContextAuditing = DbContextFacotry.Create())
            {
                auditingStatus = billAuditingProvider.QueryBillStatus(dbContextAuditing, new QueryBillStatusDto
                {
                    BillnumberID = cashExpenseBillEntity.BillNumberID,
                    BillType = cashExpenseBillEntity.BillType
                });

                cashExpenseBillEntity.IfAudit = auditingStatus;

                // As in Save, a rejected bill is written back as Normal while auditingStatus keeps
                // the rejected value, which is not PassAuditing, so verification runs again.
                if (auditingStatus == IfAuditStatus.Reject || auditingStatus == IfAuditStatus.ProcessRejcet)
                {
                    cashExpenseBillEntity.IfAudit = IfAuditStatus.Normal;
                }

                // Unlike Save, only Audit and Temporarily are refused; an approved bill
                // (PassAuditing) continues and skips verification inside the transaction.
                if (auditingStatus == IfAuditStatus.Audit || auditingStatus == IfAuditStatus.Temporarily)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = cashExpenseBillEntity.BillNumberID,
                        Type = MsgType.Error,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", cashExpenseBillEntity.BillCode)
                    };
                }


            }

            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    // The bill's data is saved again only when one of the two LimitSetting flags
                    // is on; otherwise posting works on what is already stored and the entity's
                    // header and details are not rewritten.
                    if (LimitSetting.LIMIT_CASH_EXPENSE_BILL || LimitSetting.LIMIT_CASH_EXPENSE_MODIFY)
                    {
                        SaveCore();
                    }

                    if (auditingStatus != IfAuditStatus.PassAuditing)
                    {
                        //当审核状态不是已经通过状态，需要去调一次审核
                        AuditingReasonParams verifyParams = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<CashExpenseBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<CashExpenseBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper().Map<AuditingReasonParams>(cashExpenseBillEntity);

                        AuditingVerifyResult verifyResult = billAuditingProvider.Verify(verifyParams);

                        // Clear aborts the whole pass: the exception is caught below, the
                        // transaction, including any SaveCore writes, is rolled back and its
                        // result returned.
                        if (verifyResult.Result(AuditingResult.Clear))
                        {
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = cashExpenseBillEntity.BillNumberID,
                                Message = verifyResult.Msg,
                                Type = MsgType.Error
                            });
                        }

                        // NoProcess commits what was saved so far and returns before the status
                        // update and PassCore, so the bill is stored but not posted.
                        if (verifyResult.Result(AuditingResult.NoProcess))
                        {
                            DbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = cashExpenseBillEntity.BillNumberID,
                                State = BillHandleState.NoProcess,
                                Type = MsgType.NoProcessAttention,
                                MetaData = verifyResult.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }

                        // For any other outcome the bill is marked Temporarily inside the same
                        // transaction, so a later failure in PassCore rolls this back too.
                        BillAuditUpdateDto updateStatus = new BillAuditUpdateDto
                        {
                            BillnumberID = cashExpenseBillEntity.BillNumberID,
                            BillType = cashExpenseBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.Temporarily
                        };

                        billAuditingProvider.UpdateBillIfAudit(DbContext, updateStatus);
                    }

                    // Posting runs last, after validation and the status update, and the commit
                    // below covers all these steps together.
                    PassCore();

                    DbContext.Commit();
                }
                catch (BillHandleResultException err)
                {
                    DbContext.Rollback();

                    return err.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();

                    throw;
                }
            }

            // Reached only after the transaction committed; the message reports posting rather
            // than saving.
            return new BillHandleResult
            {
                BillNumberid = cashExpenseBillEntity.BillNumberID,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 加载单据。
        /// </summary>
        /// <param name="billNumberID">单据编号。</param>
        /// <returns></returns>
        public CashExpenseBillOutputEntity LoadBill(long billNumberID)
        {
            // This initial object is replaced by the query result, or the method throws before
            // returning.
            CashExpenseBillOutputEntity entity = new CashExpenseBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                var param = new SqlDbParameters();
                // The same parameter set, the bill ID plus the fixed CashExpense type, is reused
                // for both the index and the detail procedure.
                param.Add("@BillNumberID", billNumberID);
                param.Add("@BillType", BillType.CashExpense);

                var indexEntity = db.Query<CashExpenseBillOutputEntity>("[Web_Query_CashExpenseBillIndex]", param, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                // A bill with no index row is reported through MessageException instead of
                // returning an empty object.
                if (indexEntity == null)
                {
                    throw new MessageException("单据不存在");
                }

                entity = indexEntity;

                // All detail rows are read into a list and attached to the header; an empty list
                // is kept as is.
                var detailEntities = db.Query<CashExpenseBillDetailOutputEntity>("[Web_Query_CashExpenseBillIDetail]", param, null, true, null, CommandType.StoredProcedure).ToList();

                entity.Details = detailEntities;
            }

            return entity;
        }

        /// <summary>
        /// 保存核心业务。因为过账要复用保存的核心業務，因此抽取了在方法。
        /// </summary>
        private void SaveCore()
        {
            // Helper and validator are built anew for each call, bound to the current
            // transactional DbContext and bill, so they must be created after Save or Pass has
            // assigned both.
            BaseUtil = new BaseDomainService(DbContext);

            Validator = new CashExpenseBillDomainValidator(DbContext, cashExpenseBillEntity);

            //校验
            Validator.ProcessValidation();

            //生成单据索引
            BillIndexSave();

            //生成单据明细
            BillDetailDTSave();

            //保存附件
            BaseUtil.SaveAnnex(cashExpenseBillEntity.BillType, cashExpenseBillEntity.FileIDList, cashExpenseBillEntity.BillNumberID);

            //保存账户
            BaseUtil.SaveMultAtype(cashExpenseBillEntity.MultAType, cashExpenseBillEntity.BillNumberID, cashExpenseBillEntity.BillType);

            //保存自定义界面
            BaseUtil.CustomColumnsSave(cashExpenseBillEntity.BillNumberID, (int)cashExpenseBillEntity.BillType, cashExpenseBillEntity.UserDefineIndex, cashExpenseBillEntity.UserDefineDetail);
            //保存种子表
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The seed is written here only when BillCodeCreateTime is "0"; PassCore writes it
                // only for "2", so under any one setting at most one of them writes it.
                BaseUtil.SaveSeed(cashExpenseBillEntity.BillNumberID, cashExpenseBillEntity.BillDate, cashExpenseBillEntity.BillType, cashExpenseBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 过账核心业务。
        /// </summary>
        private void PassCore()
        {
            // Post validation runs before anything is posted; the helper is created afterwards
            // because it is needed only for the seed at the end.
            Validator = new CashExpenseBillDomainValidator(DbContext, cashExpenseBillEntity);

            //校验
            Validator.PassProcessValidation();

            BaseUtil = new BaseDomainService(DbContext);

            int result = 0;
            string msg = string.Empty;
            try
            {
                var param = new SqlDbParameters();
                // The poster is the current session's EID, not a field of the bill.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", cashExpenseBillEntity.BillNumberID);

                param.Add("@intBillType", (int)cashExpenseBillEntity.BillType);
                // @intReturn and @strMsg are output parameters read back after the call; they
                // start as 0 and empty.
                param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                DbContext.Execute("GP_Post_Expense_Fee", param, DbContext.Transaction, null, CommandType.StoredProcedure);

                result = param.Get<int>("@intReturn");
                msg = param.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call is passed to ThrowError together with
                // ErrorType.Exception instead of propagating as it is.
                BillHandleResultException.ThrowError(true, ErrorType.Exception, ex);
            }

            // A negative return code means the post failed: the procedure's own message is used
            // when it supplied one, and the second call carries the code itself, so -2 shows as
            // 【-2】 in the generic text.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);

                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", result));
            }

            //保存种子表
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // Under setting "2" the seed is written after a successful post, inside the same
                // transaction.
                BaseUtil.SaveSeed(cashExpenseBillEntity.BillNumberID, cashExpenseBillEntity.BillDate, cashExpenseBillEntity.BillType, cashExpenseBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 生成单据索引。
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberID of -1 selects the insert path; any other value updates the existing
            // index row.
            if (cashExpenseBillEntity.BillNumberID == -1)
            {
                int result = 0;
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("BillDate", cashExpenseBillEntity.BillDate);
                    param.Add("BillCode", cashExpenseBillEntity.BillCode);
                    param.Add("BillType", cashExpenseBillEntity.BillType);
                    // IfMulAccount is true only for more than one account entry: two entries give
                    // true, one or none give false.
                    param.Add("IfMulAccount", cashExpenseBillEntity.MultAType.Count > 1);
                    param.Add("TotalInMoney", cashExpenseBillEntity.TotalInMoney);
                    param.Add("NTotalInMoney", cashExpenseBillEntity.NTotalInMoney);
                    param.Add("EID", cashExpenseBillEntity.EID);
                    param.Add("DID", cashExpenseBillEntity.DID);
                    param.Add("SID", cashExpenseBillEntity.SID);
                    param.Add("AID", cashExpenseBillEntity.AID);
                    param.Add("CID", cashExpenseBillEntity.CID);
                    param.Add("Rate", cashExpenseBillEntity.Rate);
                    // The insert records the entity's Maker, while the update path records the
                    // session's EID as Reviser.
                    param.Add("Maker", cashExpenseBillEntity.Maker);
                    param.Add("TotalMoney", cashExpenseBillEntity.TotalMoney);
                    param.Add("NTotalMoney", cashExpenseBillEntity.NTotalMoney);
                    param.Add("Period", cashExpenseBillEntity.Period);
                    param.Add("Explain", cashExpenseBillEntity.Explain);
                    param.Add("Comment", cashExpenseBillEntity.Comment);
                    // A new index row is always inserted as a draft.
                    param.Add("Draft", true);
                    param.Add("IfAudit", cashExpenseBillEntity.IfAudit);
                    param.Add("ImportType", cashExpenseBillEntity.ImportType);
                    param.Add("ATID", cashExpenseBillEntity.ATID);
                    param.Add("ARAPACID", cashExpenseBillEntity.ARAPACID);

                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    // The procedure runs in the current transaction, so a later failure in the
                    // detail or attachment steps also undoes the new index row.
                    DbContext.Execute("Gp_InsertFeeIndex", param, DbContext.Transaction, null, CommandType.StoredProcedure);

                    result = param.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException sqlEx)
                {
                    Logger.Error(sqlEx);
                    // SQL errors of severity class 16 that carry text pass their message through
                    // to the user; other SQL errors and non-SQL exceptions get a generic message,
                    // and all are logged first.
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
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

                // A negative return is a failure; any other value becomes the bill's BillNumberID.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", result));
                }

                // Writing the ID back is why the index must be saved before details, attachments,
                // accounts and custom columns, which all key their rows on it.
                cashExpenseBillEntity.BillNumberID = result;
            }
            else
            {
                int result = 0;
                string msg = string.Empty;
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("BillNumberId", cashExpenseBillEntity.BillNumberID);
                    param.Add("BillDate", cashExpenseBillEntity.BillDate);
                    param.Add("BillCode", cashExpenseBillEntity.BillCode);
                    param.Add("BillType", cashExpenseBillEntity.BillType);
                    param.Add("IfMulAccount", cashExpenseBillEntity.MultAType.Count > 1);
                    param.Add("TotalInMoney", cashExpenseBillEntity.TotalInMoney);
                    param.Add("NTotalInMoney", cashExpenseBillEntity.NTotalInMoney);
                    param.Add("EID", cashExpenseBillEntity.EID);
                    param.Add("DID", cashExpenseBillEntity.DID);
                    param.Add("SID", cashExpenseBillEntity.SID);
                    param.Add("AID", cashExpenseBillEntity.AID);
                    param.Add("CID", cashExpenseBillEntity.CID);
                    param.Add("Rate", cashExpenseBillEntity.Rate);
                    // Reviser comes from the session, not from the entity.
                    param.Add("Reviser", SessionManager.EID);
                    param.Add("TotalMoney", cashExpenseBillEntity.TotalMoney);
                    param.Add("NTotalMoney", cashExpenseBillEntity.NTotalMoney);
                    param.Add("Period", cashExpenseBillEntity.Period);
                    param.Add("Explain", cashExpenseBillEntity.Explain);
                    param.Add("Comment", cashExpenseBillEntity.Comment);
                    // The row stays a draft unless ModifyAuditBill is 1: a value of 1 writes Draft
                    // false, any other value writes true.
                    param.Add("Draft", cashExpenseBillEntity.ModifyAuditBill == 1 ? false : true);
                    param.Add("IfAudit", cashExpenseBillEntity.IfAudit);
                    param.Add("ImportType", cashExpenseBillEntity.ImportType);
                    param.Add("ATID", cashExpenseBillEntity.ATID);
                    param.Add("ARAPACID", cashExpenseBillEntity.ARAPACID);
                    // isini is sent only on update; the insert path does not pass it.
                    param.Add("isini", cashExpenseBillEntity.IsIni);

                    param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    DbContext.Execute("Gp_UpdateFeeIndex", param, DbContext.Transaction, null, CommandType.StoredProcedure);

                    result = param.Get<int>("@intReturn");
                    msg = param.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException sqlEx)
                {
                    Logger.Error(sqlEx);
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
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

                if (result < 0)
                {
                    // A return of -1 gets its own message about an invalid or deleted draft; any
                    // other negative code, such as -5, falls to the generic message that shows the
                    // code.
                    BillHandleResultException.ThrowError(result == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");

                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", result));
                }
            }
        }

        /// <summary>
        /// 生成单据明细。
        /// </summary>
        private void BillDetailDTSave()
        {
            // The column list defines the shape of the table passed as @details; the names must
            // match the keys set on each row below.
            string[] columns = new string[] { "BillNumberID", "BillType", "AID", "Total", "Remarks", "TeamNo", "SID", "NTotal", "DID", "EID", "ShowOrder",
             "Draft", "IsIni", "RedWord" };
            int index = 1;
            // Columns are added by name only, so each has DataColumn's default type string and
            // every value below is stored as text.
            DataTable table = new DataTable();
            foreach (string column in columns)
            {
                table.Columns.Add(column);
            }

            // One row per detail, in list order; with no details an empty table is still sent.
            foreach (CashExpenseBillDetailEntity detailEntity in cashExpenseBillEntity.Details)
            {
                DataRow row = table.NewRow();
                // BillNumberID comes from the header, so BillIndexSave must already have replaced
                // -1 with the new ID.
                row["BillNumberID"] = cashExpenseBillEntity.BillNumberID;
                row["BillType"] = (int)cashExpenseBillEntity.BillType;
                row["AID"] = detailEntity.AID;
                row["Total"] = detailEntity.Total;
                row["Remarks"] = detailEntity.Remarks;
                row["TeamNo"] = detailEntity.TeamNo;
                // SID is taken from the header for every row, while DID and EID come from each
                // detail.
                row["SID"] = cashExpenseBillEntity.SID;
                row["NTotal"] = detailEntity.NTotal;
                row["DID"] = detailEntity.DID;
                row["EID"] = detailEntity.EID;
                // ShowOrder numbers rows from 1 in list order: three details get 1, 2 and 3.
                row["ShowOrder"] = index++;
                // Detail rows are always written as drafts, whatever the header's Draft value.
                row["Draft"] = true;
                row["IsIni"] = detailEntity.IsIni;
                row["RedWord"] = detailEntity.RedWord;
                table.Rows.Add(row);
            }
            try
            {
                var param = new SqlDbParameters();
                param.Add("@details", table);

                // All rows go to the procedure in one call within the current transaction.
                DbContext.Execute("GP_InsertMoneyBillDT", param, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException sqlEx)
            {
                Logger.Error(sqlEx);
                // Handling matches BillIndexSave: severity-16 SQL messages are shown as they are,
                // anything else gets a generic detail-creation message after logging.
                if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                {
                    BillHandleResultException.ThrowError(true, sqlEx.Message);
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
