/*
 * Saves, loads and batch-generates order bills of the BuyOrder type through SQL Server stored
 * procedures and inline SQL. Save first reads the stored audit status and reference flag in a
 * short-lived context and decides whether the edit is allowed. It then runs SaveCore inside one
 * transaction, asks the auditing provider to verify the committed bill, and may call
 * GenerateDepositBill to create a linked deposit bill. BatchGenerateSave, GenBill and ImportBill
 * reuse SaveCore for many or imported bills, and each bill is followed by an audit-state update
 * and an operation log entry. SaveCore and its helpers take no parameters: they read the shared
 * DbContext and buyOrderBillEntity properties, so every entry point must set both first, and one
 * instance can serve only one call at a time.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Validation;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using AutoMapper;
using System.Text.RegularExpressions;
using TelriDor.Helper;
using System.Web;
using TelriDor.Web.Logger;
using System.Collections;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.BillPublicService.Auditing;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    /// <summary>
    /// 进货订单
    /// </summary>
    public class BuyOrderBillDomainService : IBuyOrderBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 多账户公用单据业务类
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 数据库链接上下文
        /// </summary>
        protected DbContext DbContext { get; set; } = null;

        //全局单据实体
        protected BuyOrderBillEntity buyOrderBillEntity { get; set; } = null;

        /// <summary>
        /// 获取或设置数据上下文工厂。
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 拷贝单据对象
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; } = null;

        /// <summary>
        /// 保存验证
        /// </summary>
        protected IBuyOrderBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 初始化BuyOrderBillDomainService类的新实例。
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public BuyOrderBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            // Only the context factory and the multi-account service come from the caller. The
            // DbContext and buyOrderBillEntity properties stay null until an entry point assigns
            // them, and BaseUtil and Validator are rebuilt by every SaveCore call.
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// 获取订单是否被引用
        /// </summary>
        /// <param name="conn">数据库操作对象</param>
        /// <param name="entity">进货订单</param>
        /// <returns></returns>
        private bool getIsGoodsBillrefer(DbContext conn, BuyOrderBillEntity entity)
        {
            // Reads the reference flag straight from the stored index row, keyed by BillNumberId
            // and BillType, so Save works from the database value rather than from whatever the
            // client sent for an existing bill.
            string sql = @"SELECT IsGoodsBillRefer  FROM Bill_OrderIndex where BillNumberId=@billnumberid  AND Billtype=@billtype";
            var param = new SqlDbParameters();
            param.Add("@billnumberid", entity.BillNumberId);
            param.Add("@billtype", entity.BillType);
            // Runs on the context's Transaction property; in Save no transaction has been begun on
            // this context, so this is a plain read.
            var refer = conn.ExecuteSingle<int>(0, sql, param, conn.Transaction);

            // Only a stored value of exactly 1 counts as referenced; 0 or any other number gives
            // false.
            return refer == 1;
        }


        /// <summary>
        /// 保存对象
        /// </summary>
        /// <param name="entity">单据对象</param>
        public BillHandleResult Save(BuyOrderBillEntity entity)
        {
            // A null bill is rejected before any context is opened, so nothing is read or written.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // Storing the bill in the shared property is what lets SaveCore and its helpers find
            // it. The client's IsGoodsBillRefer is kept only for new bills, because saved bills
            // re-read the flag below.
            buyOrderBillEntity = entity;
            bool isRefer = buyOrderBillEntity.IsGoodsBillRefer;

            //单据审核状态标识
            IfAuditStatus auditIsFlag = IfAuditStatus.NotAudit;

            //调用审核条件功能相关方法,判断单据的审核状态是否正常操作（是否在审核）
            //获取审核业务类
            IBillAuditingProvider auditProvider = IocInstance.Resolve<IBillAuditingProvider>();

            // This first context serves only the status and reference reads, and it is disposed
            // before the writing context is opened by the second using block.
            using (DbContext dbContext = DbContextFacotry.Create())
            {
                // Only bills with an id greater than zero have a stored status. New bills keep
                // NotAudit and the client's reference flag, so they pass every status check below.
                if (entity.BillNumberId > 0)
                {
                    isRefer = getIsGoodsBillrefer(dbContext, entity);
                    auditIsFlag = auditProvider.QueryBillStatus(dbContext, new QueryBillStatusDto
                    {
                        BillnumberID = buyOrderBillEntity.BillNumberId,
                        BillType = buyOrderBillEntity.BillType,
                    });
                }

                // The freshly read status is copied onto the bill before the checks, so both
                // SaveCore's writes and the later audit mapping start from the stored state. The
                // branches below may still overwrite it.
                buyOrderBillEntity.IfAudit = auditIsFlag; //最新审核状态赋值
                                                          //判断单据的审核状态
                if (auditIsFlag == IfAuditStatus.IsAuditing || auditIsFlag == IfAuditStatus.IsReject)
                {
                    // A bill that is being audited or was rejected is refused with an error
                    // result. Nothing has been written at this point, and State is left unset
                    // here.
                    return new BillHandleResult
                    {
                        BillNumberid = buyOrderBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{buyOrderBillEntity.Billcode}的单据目前正在审核，不允许此操作！"
                    };
                }

                //判断单据审核状态 
                if (auditIsFlag == IfAuditStatus.Audited)
                {
                    // An already approved bill is likewise refused before the write transaction
                    // opens, so no row changes.
                    return new BillHandleResult
                    {
                        BillNumberid = buyOrderBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{buyOrderBillEntity.Billcode}的单据已经审核通过，不允许此操作！"
                    };
                }

                //如果单已经被引用、已发货或者已经是“新制单”状态，则修改时为“新制单”状态
                if ((auditIsFlag == IfAuditStatus.Passed) || (isRefer == false && auditIsFlag == IfAuditStatus.Submitted))
                {
                    // Trace of this rule: a stored Passed status gives NotAudit whatever the
                    // reference flag is; Submitted with isRefer false also gives NotAudit;
                    // Submitted with isRefer true falls through to the next block; NotAudit stays
                    // NotAudit. Editing a passed bill, or an unreferenced submitted one, therefore
                    // sends it back to the unsubmitted state.
                    buyOrderBillEntity.IfAudit = IfAuditStatus.NotAudit;
                }

                //订单如果被引用，且单据审核状态为已提交，则判断是否存在设置的单据审核条件，以前的逻辑不保存提交状态
                if (isRefer && auditIsFlag == IfAuditStatus.Submitted)
                {
                    //审核条件配置(引用和查询状态条件访问类)
                    IAuditingProvider conditionProvider = IocInstance.Resolve<IAuditingProvider>();
                    // Only the bill type and the department id (DID) are passed to the
                    // audit-condition lookup.
                    AuditingConfiguationParams conditionParam = new AuditingConfiguationParams();
                    conditionParam.BillType = buyOrderBillEntity.BillType;
                    conditionParam.DID = buyOrderBillEntity.DID;

                    //查询配置表中是否存在有效地审核条件配置
                    var conditionResult = conditionProvider.QueryBillReasonsList(conditionParam);
                    // A null result is replaced by an empty AuditingEntity, so a missing
                    // configuration reads as AuditingID 0 and the save goes ahead. Any positive
                    // AuditingID means a condition exists, and the referenced, submitted bill may
                    // not be saved.
                    if ((conditionResult ?? new AuditingEntity()).AuditingID > 0)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = buyOrderBillEntity.BillNumberId,
                            Type = MsgType.Error,
                            Message = $"编号为：{buyOrderBillEntity.Billcode}的单据已经被引用且存在审核条件，不允许保存！"
                        };
                    }

                    // With no condition configured, a referenced submitted bill keeps the
                    // Submitted status instead of being reset to NotAudit.
                    buyOrderBillEntity.IfAudit = IfAuditStatus.Submitted;
                }

            }

            // The write context is assigned to the shared DbContext property because SaveCore and
            // every helper it calls read the context and its transaction from there. The using
            // statement disposes it at the end of the block, while the property keeps pointing at
            // it.
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();

                try
                {
                    // All index, detail, annex, multi-account, stock, seed and pricing writes
                    // happen inside this one transaction, so a failure in any step rolls back
                    // every earlier step of the same save.
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Business failures raised by the helpers as BillHandleResultException become
                    // a normal return value carrying their message. The transaction is rolled back
                    // first, so no partial bill remains.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception is rolled back and passed on to the caller instead of
                    // being turned into a result.
                    DbContext.Rollback();
                    throw ex;
                }
            }

            // From here on the bill is committed, so nothing below can undo the save. Each result
            // returned below includes the save confirmation in its message.
            string retmessage = $"编号为：{buyOrderBillEntity.Billcode}的单据保存成功！";

            //保存后查询状态，如果已经是审核状态，就按照审核状态给出提示
            //保存后调用方法做推送等相关的提示信息处理（公用）
            //构造审核引用参数实体(采购订单、进货单490和进货退货单491都有有可能用于推送审核)
            AuditingReasonParams reasonsParams = new MapperConfiguration(configExpression =>
            {
                // AutoMapper copies same-named members from the bill and from its detail rows into
                // the auditing parameter types. A new mapper configuration is built on every save,
                // and target members with no matching source name stay at their defaults.
                configExpression.CreateMap<BuyOrderBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<BuyOrderBillDetailEntity, AuditingReasonDetailsParams>();
            }).CreateMapper().Map<AuditingReasonParams>(buyOrderBillEntity);

            //调用验证方法
            AuditingVerifyResult verifyResult = auditProvider.Verify(reasonsParams);

            // A failed verification is reported as an error, but the bill is already stored. The
            // message therefore combines the save confirmation and the audit message, separated by
            // a line break.
            if (verifyResult.Result(AuditingResult.VerifyNotPassed))
            {
                return new BillHandleResult
                {
                    BillNumberid = buyOrderBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.Error,
                    Message = retmessage + $"\n审核结果:{verifyResult.Msg}"
                };
            }

            if (verifyResult.Result(AuditingResult.WaitingForAudit))
            {
                // When the bill now waits for auditing, the result has State Saved and Type
                // AuditHint, and the audit message travels in MetaData. No deposit bill is
                // generated on this path.
                return new BillHandleResult
                {
                    BillNumberid = buyOrderBillEntity.BillNumberId,
                    State = BillHandleState.Saved,
                    Type = MsgType.AuditHint,
                    MetaData = verifyResult.Msg,
                    Message = $"编号为：{buyOrderBillEntity.Billcode}的单据保存成功！"

                };
            }


            //批量生成订金单
            BillHandleResult genBillResult = null;

            //Submitted提交-NoVerify直接审核结束
            if (verifyResult.Result(AuditingResult.Submitted) ||
                verifyResult.Result(AuditingResult.NoVerify))
            {
                // Both Submitted and NoVerify mark the stored bill as Submitted. This runs through
                // a separate short-lived context after the save transaction has committed, and
                // before a deposit bill is attempted.
                using (DbContext dbContext = DbContextFacotry.Create())
                {
                    //更新单据状态
                    auditProvider.UpdateBillIfAudit(dbContext, new BillAuditUpdateDto
                    {
                        BillnumberID = buyOrderBillEntity.BillNumberId,
                        BillType = buyOrderBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.Submitted
                    });
                }

                // GenerateDepositBill replaces the shared DbContext property with its own
                // contexts. Its result is Success only when a bill was created (positive id) or
                // when the procedure returned -999; the permission messages come back with an
                // Error type.
                genBillResult = GenerateDepositBill(buyOrderBillEntity.BillNumberId, buyOrderBillEntity.BillType);
            }

            // Only a created deposit bill adds a line. For example, a result of Success with id 52
            // and the new bill's code as Message appends that code. The -999 case (Success with an
            // empty Message) and every Error result, including the permission messages, add
            // nothing.
            if (genBillResult.Type == MsgType.Success && genBillResult.BillNumberid > 0 &&
                !string.IsNullOrEmpty(genBillResult.Message))
            {
                retmessage += "\n" + $"订金生成关联单据:{genBillResult.Message}";
            }

            // The final result carries Type Success, the bill's id and the accumulated message,
            // and it does not set State.
            return new BillHandleResult
            {
                BillNumberid = buyOrderBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = retmessage
            };
        }

        /// <summary>
        /// 批量生成保存
        /// </summary>
        /// <param name="entity">集合</param>
        /// <returns></returns>
        public BillBatchHandleResult BatchGenerateSave(IList<BuyOrderBillEntity> entity)
        {
            // A null list is rejected. An empty list still opens a transaction, saves nothing and
            // returns Saved with empty id and code lists.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // The whole batch runs in one transaction on the shared context, so either every bill
            // is saved or none is.
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();

                try
                {
                    //生成的单据id集合
                    IList<long> ids = new List<long>();
                    IList<string> codes = new List<string>();
                    foreach (BuyOrderBillEntity item in entity)
                    {
                        // Each item becomes the shared bill before SaveCore, which reads it
                        // implicitly. The id is read back afterwards because BillIndexSave fills
                        // it in for new bills.
                        buyOrderBillEntity = item;

                        SaveCore();

                        ids.Add(buyOrderBillEntity.BillNumberId);
                        // Codes are wrapped in 【】 and returned through MetaData, in the same order
                        // as the id list.
                        codes.Add($"【{item.Billcode}】");

                        //更新单据状态
                        UpdateBillAuditState(buyOrderBillEntity.BillNumberId);

                        // The log call is made once per bill, inside the open transaction. It
                        // marks the entry as a draft of the batch-generation type and uses the
                        // header values as they stand after SaveCore, so a new bill is logged with
                        // its assigned id.
                        RecordBillOperationLog(buyOrderBillEntity.BillNumberId
                            , (int)buyOrderBillEntity.BillType
                            , item.Billcode
                            , item.BillDate
                            , buyOrderBillEntity.DealBID
                            , buyOrderBillEntity.BID
                            , buyOrderBillEntity.EID
                            , buyOrderBillEntity.DID
                            , buyOrderBillEntity.NTotalMoney, BillOperationLog.BillOperationType.批量生成进货订单, true);
                    }
                    // The commit happens only after every bill has gone through SaveCore, the
                    // audit-state update and the log call.
                    DbContext.Commit();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = ids,
                        Message = "",
                        State = BillHandleState.Saved,
                        MetaData = codes
                    };
                }
                catch (BillHandleResultException bex)
                {
                    // A business failure on any bill rolls back the whole batch and returns an
                    // empty id list with that bill's message. Which bill failed can be seen only
                    // from the message text.
                    DbContext.Rollback();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = bex.HandleResult.Message,
                        State = BillHandleState.Error
                    };
                }
                catch (Exception ex)
                {
                    // Unlike Save, this method does not pass unexpected exceptions on: after the
                    // rollback, their message is returned as an Error result.
                    DbContext.Rollback();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = ex.Message,
                        State = BillHandleState.Error
                    };
                }
            }
        }

        /// <summary>
        /// 更新单据状态
        /// </summary>
        /// <param name="BillNumberID">单据Id</param>
        public void UpdateBillAuditState(long BillNumberID)
        {
            // Runs on the shared DbContext and its open transaction, so within a batch it must
            // follow SaveCore. The UPDATE runs only when a Sys_Auditing row with IsStop 0,
            // IsHistory 0 and BillType 301 exists. It touches only the index row with bill type
            // 301, so for any other stored type nothing changes.
            string sql = @"IF EXISTS (SELECT * FROM Sys_Auditing WHERE IsStop = 0 AND IsHistory = 0  AND BillType = 301)
                        BEGIN
                            UPDATE Bill_OrderIndex SET IfAudit=4 WHERE BillNumberID=@billNumberID AND BillType=301
                        END";
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@billNumberID", BillNumberID);
            DbContext.Execute(sql, dbParams, DbContext.Transaction);
        }


        /// <summary>
        /// 装载订单信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public BuyOrderBillOutputEntity LoadBill(long billNumberID)
        {
            // The empty starting object is always replaced either by the loaded header or by an
            // exception, so callers never receive an empty shell.
            BuyOrderBillOutputEntity output = new BuyOrderBillOutputEntity();

            using (DbContext dbContext = DbContextFacotry.Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@billNumberID", billNumberID);
                // The header and the details come from two stored procedures, both called with the
                // id and the BuyOrder bill type, so this overload loads only that type.
                BuyOrderBillOutputEntity link = dbContext.Query<BuyOrderBillOutputEntity>("Web_GetOrderIndex", new { BillNumberId = billNumberID, @billtype = BillType.BuyOrder }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                // A missing header stops the load with a MessageException before the detail query
                // runs.
                if (link == null) throw new MessageException("单据不存在");
                output = link;

                List<BuyOrderBillOutputDetailEntity> entityDetails = dbContext.Query<BuyOrderBillOutputDetailEntity>("Web_GetOrderbill", new { BillNumberId = billNumberID, @billtype = BillType.BuyOrder }, null, true, null, CommandType.StoredProcedure).ToList();
                output.Details = entityDetails;
            }
            return output;
        }

        #region 保存子函数

        /// <summary>
        /// 保存订单实体
        /// </summary>
        /// <returns>主表的数据</returns>
        private void SaveCore()
        {
            // BaseUtil and Validator are rebuilt on every call from the current shared context and
            // bill. In a batch, each bill is therefore validated and saved against its own data
            // inside the same transaction.
            BaseUtil = new BaseDomainService(DbContext);

            // Validation is placed before the first write of the bill.
            Validator = new BuyOrderBillDomainValidator(DbContext, buyOrderBillEntity);

            //调用验证方法
            Validator.ProcessValidation();

            // The index row must be written first: for a new bill it assigns BillNumberId, which
            // every following step uses as its key.
            BillIndexSave();

            // Details are written after the index so that they carry the real id. This step also
            // passes the affected sale-order rows to their own update.
            BillDetailDTSave();

            //保存附件
            BaseUtil.SaveAnnex(buyOrderBillEntity.BillType, buyOrderBillEntity.FileIDList, buyOrderBillEntity.BillNumberId);

            // Multi-account rows are saved with the same id and type. The index row's IfMulAccount
            // flag has already been set from the count of MultAType entries.
            BaseUtil.SaveMultAtype(buyOrderBillEntity.MultAType, buyOrderBillEntity.BillNumberId, buyOrderBillEntity.BillType);

            // The virtual-stock step runs only after the detail rows are written, and it receives
            // nothing but the bill's id and type.
            BillDealOrderQTY(buyOrderBillEntity.BillNumberId, (int)buyOrderBillEntity.BillType);

            //保存自定义列信息
            BaseUtil.CustomColumnsSave(buyOrderBillEntity.BillNumberId, (int)buyOrderBillEntity.BillType, buyOrderBillEntity.UserDefineIndex, buyOrderBillEntity.UserDefineDetail);

            // The code seed is saved only when the BillCodeCreateTime setting is the string "0" or
            // "2"; any other value skips this step.
            if (UserConfigSetting.BillCodeCreateTime == "0" || UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(buyOrderBillEntity.BillNumberId, buyOrderBillEntity.BillDate, buyOrderBillEntity.BillType,
                                    buyOrderBillEntity.Billcode);
            }

            //成本计价
            BaseUtil.DealPromotePrice((int)buyOrderBillEntity.BillType, buyOrderBillEntity.BillNumberId, buyOrderBillEntity.BillDate
                               , buyOrderBillEntity.BID, buyOrderBillEntity.DealBID, buyOrderBillEntity.KID, buyOrderBillEntity.CID
                               , buyOrderBillEntity.SID, buyOrderBillEntity.EID);
        }

        /// <summary>
        /// 保存订单索引表
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 is the only value that inserts a new index row. Every other
            // value, zero included, goes to the update procedure.
            int returnValue;
            if (buyOrderBillEntity.BillNumberId == -1)
            {
                returnValue = 0;

                try
                {
                    SqlDbParameters dbParams = new SqlDbParameters();

                    dbParams.Add("@AID ", buyOrderBillEntity.AID);
                    dbParams.Add("@BID", buyOrderBillEntity.BID);
                    dbParams.Add("@EID", buyOrderBillEntity.EID);
                    dbParams.Add("@KID", buyOrderBillEntity.KID);
                    dbParams.Add("@SID", buyOrderBillEntity.SID);
                    dbParams.Add("@BillDate", buyOrderBillEntity.BillDate);
                    // An empty ReachDate is sent as null; any other value, null included, is
                    // passed as is.
                    dbParams.Add("@ReachDate", (buyOrderBillEntity.ReachDate == "") ? null : buyOrderBillEntity.ReachDate);
                    dbParams.Add("@Billcode", buyOrderBillEntity.Billcode);
                    dbParams.Add("@Billtype", buyOrderBillEntity.BillType);
                    dbParams.Add("@TotalMoney", buyOrderBillEntity.TotalMoney);
                    dbParams.Add("@NTotalMoney", buyOrderBillEntity.NTotalMoney);
                    dbParams.Add("@TotalQty", buyOrderBillEntity.TotalQty);
                    dbParams.Add("@Period", buyOrderBillEntity.Period);
                    dbParams.Add("@Comment", buyOrderBillEntity.Comment);
                    dbParams.Add("@Explain", buyOrderBillEntity.Explain);
                    dbParams.Add("@Maker", buyOrderBillEntity.Maker);
                    dbParams.Add("@Discount", buyOrderBillEntity.Discount);
                    dbParams.Add("@Tax", buyOrderBillEntity.Tax);
                    // New index rows are written with BillStatus 0 and with zero for TotalinMoney
                    // and NTotalinMoney, whatever the entity holds. The update path sends the
                    // entity's values for these totals instead.
                    dbParams.Add("@BillStatus", 0);
                    dbParams.Add("@WayMode", buyOrderBillEntity.WayMode);
                    dbParams.Add("@WayBillCode", buyOrderBillEntity.WayBillCode);
                    dbParams.Add("@ArticlesNumber", buyOrderBillEntity.ArticlesNumber);
                    dbParams.Add("@PackWay", buyOrderBillEntity.PackWay);
                    dbParams.Add("@CarrierUnitID", buyOrderBillEntity.CarrierUnitID);
                    dbParams.Add("@DID", buyOrderBillEntity.DID);
                    dbParams.Add("@Deposit", buyOrderBillEntity.Deposit);
                    dbParams.Add("@NDeposit", buyOrderBillEntity.NDeposit);
                    dbParams.Add("@CID", buyOrderBillEntity.CID);
                    dbParams.Add("@Rate", buyOrderBillEntity.Rate);
                    dbParams.Add("@DealBID", buyOrderBillEntity.DealBID);
                    dbParams.Add("@TotalinMoney", 0);
                    dbParams.Add("@NTotalinMoney", 0);
                    // IfMulAccount is true only when more than one account entry is attached; one
                    // entry or none gives false.
                    dbParams.Add("@IfMulAccount", buyOrderBillEntity.MultAType.Count > 1);
                    dbParams.Add("@PrePriceNum", buyOrderBillEntity.PrePriceNum);
                    dbParams.Add("@importtype", buyOrderBillEntity.ImportType);
                    // The output parameter is both the error code and the new id: the procedure's
                    // value replaces the starting 0, and a negative value signals failure.
                    dbParams.Add("@returnValue", returnValue, DbType.Int32, ParameterDirection.Output);

                    DbContext.Execute("Gp_InsertOrderIndex", dbParams, DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                    returnValue = dbParams.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException sqlx)
                {
                    LoggerExtension.Error(Logger, sqlx);
                    // Every exception is logged first. A severity-16 SQL error with a message
                    // passes its database text through to the user; all other SQL errors and all
                    // non-SQL errors get the fixed message.
                    if (sqlx.Class == 16 && !string.IsNullOrEmpty(sqlx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlx.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建订单索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    LoggerExtension.Error(Logger, ex);
                    BillHandleResultException.ThrowError(true, "系统创建订单索引失败，请确认后重试！");
                }

                // A negative output fails with the code appended to the message; for example, -3
                // gives a message ending in -3. Any other value becomes the bill's id.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建订单索引失败，请确认后重试！ {0}",
                                                                                     returnValue));
                }

                // From here on the shared bill carries its new id, which the detail save, the
                // later SaveCore steps and the callers all read back.
                buyOrderBillEntity.BillNumberId = returnValue;
            }
            else
            {
                returnValue = 0;

                try
                {
                    SqlDbParameters dbParams = new SqlDbParameters();
                    dbParams.Add("@BillNumberId", buyOrderBillEntity.BillNumberId);
                    dbParams.Add("@BID", buyOrderBillEntity.BID);
                    dbParams.Add("@EID", buyOrderBillEntity.EID);
                    dbParams.Add("@KID", buyOrderBillEntity.KID);
                    dbParams.Add("@BillDate", buyOrderBillEntity.BillDate);
                    dbParams.Add("@BillCode", buyOrderBillEntity.Billcode);
                    dbParams.Add("@BillType", (int)buyOrderBillEntity.BillType);
                    dbParams.Add("@TotalMoney", buyOrderBillEntity.TotalMoney);
                    dbParams.Add("@NTotalMoney", buyOrderBillEntity.NTotalMoney);
                    dbParams.Add("@TotalQty", buyOrderBillEntity.TotalQty);
                    dbParams.Add("@Period", buyOrderBillEntity.Period);
                    dbParams.Add("@Explain", buyOrderBillEntity.Explain);
                    dbParams.Add("@ReachDate", (buyOrderBillEntity.ReachDate == "") ? null : buyOrderBillEntity.ReachDate);
                    dbParams.Add("@Comment", buyOrderBillEntity.Comment);
                    // The reviser is the current session's employee id, not a field of the bill.
                    dbParams.Add("@Reviser", SessionManager.EID);
                    dbParams.Add("@Tax", buyOrderBillEntity.Tax);
                    dbParams.Add("@WayMode", buyOrderBillEntity.WayMode);
                    dbParams.Add("@WayBillCode", buyOrderBillEntity.WayBillCode);
                    dbParams.Add("@ArticlesNumber", buyOrderBillEntity.ArticlesNumber);
                    dbParams.Add("@PackWay", buyOrderBillEntity.PackWay);
                    dbParams.Add("@CarrierUnitID", buyOrderBillEntity.CarrierUnitID);
                    dbParams.Add("@DID", buyOrderBillEntity.DID);
                    dbParams.Add("@SID", buyOrderBillEntity.SID);
                    dbParams.Add("@Deposit", buyOrderBillEntity.Deposit);
                    dbParams.Add("@NDeposit", buyOrderBillEntity.NDeposit);
                    dbParams.Add("@CId", buyOrderBillEntity.CID);
                    dbParams.Add("@Rate", buyOrderBillEntity.Rate);
                    dbParams.Add("@DEALBID", buyOrderBillEntity.DealBID);
                    dbParams.Add("@Discount", buyOrderBillEntity.Discount);
                    dbParams.Add("@AID", buyOrderBillEntity.AID);
                    // Unlike the insert, the update sends the entity's own TotalinMoney and
                    // NTotalinMoney values.
                    dbParams.Add("@TotalInMoney", buyOrderBillEntity.TotalinMoney);
                    dbParams.Add("@NTotalInMoney", buyOrderBillEntity.NTotalinMoney);
                    dbParams.Add("@IfMulAccount", buyOrderBillEntity.MultAType.Count > 1);
                    dbParams.Add("@importtype", buyOrderBillEntity.ImportType);
                    dbParams.Add("@returnValue", returnValue, DbType.Int32, ParameterDirection.Output);

                    DbContext.Execute("Gp_UpdateOrderIndex", dbParams, DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                    returnValue = dbParams.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException sqlx)
                {
                    LoggerExtension.Error(Logger, sqlx);
                    if (sqlx.Class == 16 && !string.IsNullOrEmpty(sqlx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlx.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新订单索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    LoggerExtension.Error(Logger, ex);
                    BillHandleResultException.ThrowError(true, "系统更新订单索引失败，请确认后重试！");
                }
                // Negative codes are checked from specific to generic. By their messages, -6 means
                // the order was stopped and -7 means an invalid or deleted draft; any other
                // negative, for example -2, gets the generic message with the code appended. Zero
                // or a positive value counts as success, and the id is left as it was.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -6, "该订单已被中止，请确认后重试！ {0}");
                    BillHandleResultException.ThrowError(returnValue == -7,
                                                          "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新订单索引失败，请确认后重试！ {0}",
                                                                                     returnValue));
                }
            }
        }

        /// <summary>
        /// 保存订单详情
        /// </summary>
        private void BillDetailDTSave()
        {
            #region 定义datatable

            // This list fixes the columns of the table passed to Gp_UpdateOrderBillDT. Every name
            // used in the row assignments below must appear here, or the DataRow indexer throws at
            // run time.
            string[] columns = new string[]
            {
                "BillNumberID",
                "BillType",
                "BillDate",
                "ID",
                "PID",
                "KID",
                "SID",
                "UID",
                "Qty",
                "AllotQty",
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
                "ReachDate",
                "ReachQty",
                "ReachFloatQty",
                "ReachDiscountTotal",
                "ReachNDiscountTotal",
                "ReachTaxTotal",
                "ReachNTaxTotal",
                "ReferQty",
                "Remarks",
                "CargoID",
                "FromBillNumberID",
                "FromBillID",
                "FromBillType",
                "RequestBillNumberID",
                "RequestBillID",
                "AskBillNumberID",
                "AskBillID",
                "ItemID",
                "GoodsCostPrice",
                "GoodsCostOrder",
                "GoodsNumber",
                "ProduceDate",
                "ValidDate",
                "IsGift",
                "IsService",
                "IsStop",
                "IsGoodsBillRefer",
                "IsDone",
                "IsAllotDone",
                "PriceSource",
                "StopReason",
                "ShowOrder",
                "PriceDetailID",
                "PriceRuleID",
                "ReferCostPrice",
                "DelayType",
                "DelayDay",
                "DelayDate",
                "CanAlert",
                "IfPromotion",
                "BomType"
            };
            // ShowOrder numbers the rows from 1 in the order of the Details list, so reordering
            // that list changes the stored display order.
            int i = 1;

            //包含detail表主键
            DataTable table = new DataTable();

            //包含index表主键(用于删除对应的详情表数据)
            DataTable tableIndex = new DataTable();

            //定义表头
            foreach (string s in new string[] { "BillNumberID", "BillType" })
            {
                tableIndex.Columns.Add(s);
            }
            foreach (string s in columns)
            {
                // Columns.Add with only a name creates string columns, so every value assigned
                // below, including booleans and numbers, is converted to text in the DataTable.
                table.Columns.Add(s);
            }
            //赋值
            foreach (BuyOrderBillDetailEntity item in buyOrderBillEntity.Details)
            {
                var indexrow = tableIndex.NewRow();
                indexrow["BillNumberID"] = buyOrderBillEntity.BillNumberId;
                indexrow["BillType"] = (int)buyOrderBillEntity.BillType;
                tableIndex.Rows.Add(indexrow);

                // An empty or null DelayDate becomes DateTime.MinValue, so any ReachDate compares
                // as later in the DelayType 2 rule below. This parse, like the ReachDate parses
                // further down, runs before the try block, so a bad value leaves the method as a
                // plain exception rather than a BillHandleResultException.
                DateTime DelayDate = (string.IsNullOrEmpty(item.DelayDate) ? DateTime.MinValue : DateTime.Parse(item.DelayDate));

                var dr = table.NewRow();
                dr["BillNumberID"] = buyOrderBillEntity.BillNumberId;
                dr["BillType"] = (int)buyOrderBillEntity.BillType;
                dr["BillDate"] = buyOrderBillEntity.BillDate;
                dr["ID"] = item.ID;
                dr["PID"] = item.PID;
                dr["KID"] = item.KID;
                // SID comes from the header, not from the detail item, so every row carries the
                // bill's SID.
                dr["SID"] = buyOrderBillEntity.SID;
                dr["UID"] = item.UID;
                dr["Qty"] = item.Qty;
                // AllotQty, IsAllotDone, IfPromotion and BomType are always written as 0 by this
                // save, whatever the items hold.
                dr["AllotQty"] = 0;
                dr["Price"] = item.Price;
                dr["NPrice"] = item.NPrice;
                dr["Total"] = item.Total;
                dr["NTotal"] = item.NTotal;
                dr["Discount"] = item.Discount;
                dr["DiscountPrice"] = item.DiscountPrice;
                dr["NDiscountPrice"] = item.NDiscountPrice;
                dr["DiscountTotal"] = item.DiscountTotal;
                dr["NDiscountTotal"] = item.NDiscountTotal;
                dr["Tax"] = item.Tax;
                dr["TaxPrice"] = item.TaxPrice;
                dr["NTaxPrice"] = item.NTaxPrice;
                dr["TaxTotal"] = item.TaxTotal;
                dr["NTaxTotal"] = item.NTaxTotal;
                dr["TaxMoney"] = item.TaxMoney;
                dr["NTaxMoney"] = item.NTaxMoney;
                dr["MUID"] = item.MUID;
                // IsBaseUnitID is 1 when the row's MUID equals its UID, otherwise 0.
                dr["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                dr["MQty"] = item.MQty;
                dr["MUnitRate"] = item.MUnitRate;
                dr["MUnitMsg"] = item.MUnitMsg;
                dr["MPrice"] = item.MPrice;
                dr["NMPrice"] = item.NMPrice;
                dr["MDiscountPrice"] = item.MDiscountPrice;
                dr["NMDiscountPrice"] = item.NMDiscountPrice;
                dr["MTaxPrice"] = item.MTaxPrice;
                dr["NMTaxPrice"] = item.NMTaxPrice;
                dr["FloatUID"] = item.FloatUID;
                dr["FloatUnitRate"] = item.FloatUnitRate;
                dr["FloatUnitMsg"] = item.FloatUnitMsg;
                dr["FloatQty"] = item.FloatQty;
                // An empty ReachDate is stored as null. Any other value is parsed and reformatted
                // with ToShortDateString, which follows the current culture's short date pattern.
                dr["ReachDate"] = (item.ReachDate == "") ? (object)null : DateTime.Parse(item.ReachDate).ToShortDateString();
                dr["ReachQty"] = item.ReachQty;
                dr["ReachFloatQty"] = item.ReachFloatQty;
                dr["ReachDiscountTotal"] = item.ReachDiscountTotal;
                dr["ReachNDiscountTotal"] = item.ReachNDiscountTotal;
                dr["ReachTaxTotal"] = item.ReachTaxTotal;
                dr["ReachNTaxTotal"] = item.ReachNTaxTotal;
                dr["ReferQty"] = item.ReferQty;
                dr["Remarks"] = item.Remarks;
                dr["CargoID"] = item.CargoID;
                dr["FromBillNumberID"] = item.FromBillNumberID;
                dr["FromBillID"] = item.FromBillID;
                dr["FromBillType"] = (int)item.FromBillType;
                dr["RequestBillNumberID"] = item.RequestBillNumberID;
                dr["RequestBillID"] = item.RequestBillID;
                dr["AskBillNumberID"] = item.AskBillNumberID;
                dr["AskBillID"] = item.AskBillID;
                dr["ItemID"] = item.ItemID;
                // The row's DiscountPrice is used as GoodsCostPrice only when the Costing setting
                // is 3, or when it is 4 and the item's CostingMethod is 3; every other case stores
                // -1.
                dr["GoodsCostPrice"] = (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && item.CostingMethod == 3)) ? item.DiscountPrice : -1;
                dr["GoodsCostOrder"] = item.GoodsCostOrder;
                dr["GoodsNumber"] = item.GoodsNumber;
                dr["ProduceDate"] = item.ProduceDate;
                dr["ValidDate"] = item.ValidDate;
                dr["IsGift"] = item.IsGift;
                dr["IsService"] = item.IsService;
                dr["IsStop"] = item.IsStop;
                dr["IsGoodsBillRefer"] = item.IsGoodsBillRefer;
                dr["IsAllotDone"] = 0;
                dr["IsDone"] = item.IsDone;
                dr["PriceSource"] = item.PriceSource;
                dr["StopReason"] = item.StopReason;
                dr["ShowOrder"] = i++;
                dr["PriceRuleID"] = item.PriceRuleID;
                dr["PriceDetailID"] = item.PriceDetailID;
                dr["ReferCostPrice"] = item.ReferCostPrice;
                // The four delay columns share one rule. When DelayType is 2 and the parsed
                // ReachDate is later than DelayDate, the row is written with DelayType 0, DelayDay
                // 0, a null DelayDate and CanAlert false. Example: DelayType 2 with an empty
                // DelayDate compares against DateTime.MinValue, so the delay is always cleared.
                // With any other DelayType, the item's own values are kept, and an empty DelayDate
                // is still stored as null. ReachDate is parsed only when DelayType is 2.
                dr["DelayType"] = (item.DelayType == 2 && DateTime.Parse(item.ReachDate) > DelayDate) ? 0 : item.DelayType;
                dr["DelayDay"] = (item.DelayType == 2 && DateTime.Parse(item.ReachDate) > DelayDate) ? 0 : item.DelayDay;
                dr["DelayDate"] = (item.DelayType == 2 && DateTime.Parse(item.ReachDate) > DelayDate) ? (object)null : (string.IsNullOrEmpty(item.DelayDate) ? (object)null : item.DelayDate);
                dr["CanAlert"] = (item.DelayType == 2 && DateTime.Parse(item.ReachDate) > DelayDate) ? false : item.CanAlert;
                dr["IfPromotion"] = 0;
                dr["BomType"] = 0;
                table.Rows.Add(dr);
            }
            #endregion

            try
            {

                // The sale-order list is queried with the new detail table before
                // Gp_UpdateOrderBillDT runs. Its result is passed to UpdateSaleOrderStatus
                // afterwards, so these three calls must keep this order.
                DataTable dtflag = GetDelBeforeFromSaleID(table);
                SqlDbParameters dbParams1 = new SqlDbParameters();
                dbParams1.Add("@billNumberId", buyOrderBillEntity.BillNumberId);
                dbParams1.Add("@billType", (int)buyOrderBillEntity.BillType);
                dbParams1.Add("@BillDate", buyOrderBillEntity.BillDate);
                // The whole detail set goes in one table parameter, together with the header's id,
                // type and date, and it holds one row for each entry in Details.
                dbParams1.Add("@details", table);
                DbContext.Execute("Gp_UpdateOrderBillDT", dbParams1, DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);

                //删除订单后恢复已引用的操作逻辑

                UpdateSaleOrderStatus(dtflag);
            }
            catch (System.Data.SqlClient.SqlException sqlx)
            {
                // The error mapping is the same as in the index save: severity-16 SQL messages
                // pass through, and other SQL errors get the fixed text. Other exceptions get the
                // fixed text plus the id returned by the logger, so the log entry can be found.
                LoggerExtension.Error(Logger, sqlx);
                if (sqlx.Class == 16 && !string.IsNullOrEmpty(sqlx.Message))
                {
                    BillHandleResultException.ThrowError(true, sqlx.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建订单明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                string errId = LoggerExtension.Error(Logger, ex);
                BillHandleResultException.ThrowError(true, "创建订单明细失败，请确认后重试！异常ID:" + errId);
            }
        }

        /// <summary>
        /// 查询销售订单id集合
        /// </summary>
        /// <param name="dt">明细表</param>
        /// <returns>销售订单id集合字符串</returns>
        private DataTable GetDelBeforeFromSaleID(DataTable dt)
        {
            // Runs on the shared context's transaction with the bill's id, its type and the new
            // detail table, and returns whatever table the procedure produces.
            SqlDbParameters dbParams1 = new SqlDbParameters();
            dbParams1.Add("@billNumberId", buyOrderBillEntity.BillNumberId);
            dbParams1.Add("@billType", (int)buyOrderBillEntity.BillType);
            dbParams1.Add("@details", dt);
            return DbContext.QueryDataTable("Web_QueryBuyOrderIDList_DelBefore", dbParams1, DbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 更新销售订单状态
        /// </summary>
        /// <param name="dt">销售订单统计</param>
        private void UpdateSaleOrderStatus(DataTable dt)
        {
            // Takes the table returned by GetDelBeforeFromSaleID unchanged as its only parameter,
            // and runs after the detail procedure within the same transaction.
            SqlDbParameters dbParams1 = new SqlDbParameters();
            dbParams1.Add("@saleDetails", dt);
            DbContext.Execute("Gp_BuyOrderWithUpdateSaleOrderState", dbParams1, DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
        }


        /// <summary>
        /// 更新虚拟库存
        ///   EXEC  dbo.GP_Deal_OrderQTY  @BillNumberID,@BillType,'+'
        /// </summary>
        private void BillDealOrderQTY(long billnumberid, int billtype)
        {
            // Runs only when the isVirtualStock setting is on. It passes the "+" flag with the
            // bill's id and type, inside the save transaction.
            if (UserConfigSetting.isVirtualStock)
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@BillNumberID", billnumberid);
                dbParams.Add("@BillType", billtype);
                dbParams.Add("@EffectFlag", "+");
                DbContext.Execute("GP_Deal_OrderQTY", dbParams, DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            }
        }
        #endregion

        #region 调用GP_OrderBill_CreateBill存储过程，生成关联的订金单
        /// <summary>
        /// 调用GP_OrderBill_CreateBill存储过程，生成关联的订金单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public BillHandleResult GenerateDepositBill(long billnumberid, BillType billtype)
        {
            // The result starts as Error with no message and no id, and it is returned unchanged
            // when the bill does not qualify.
            BillHandleResult r = new BillHandleResult();
            r.Type = MsgType.Error;
            int intReturnID = 0;
            string strReturnBillCode = "";
            // Holds the first row of the qualification query, or null; only whether it is null is
            // used.
            dynamic strBillTypename = null;

            // This using block and the later one both assign the shared DbContext property,
            // replacing any context a caller left there, and neither begins a transaction.
            using (DbContext = DbContextFacotry.Create())
            {
                // A bill qualifies only when its index row has a non-zero Deposit and an ifaudit
                // value of 1 or 4. The bill type is not part of this filter.
                string sql = "SELECT BillNumberID FROM dbo.Bill_OrderIndex WHERE BillNumberID=@BillNumberID And Deposit<>0 And ifaudit in (1,4)";
                var sqlParams = new SqlDbParameters();
                sqlParams.Add("@BillNumberID", billnumberid);
                strBillTypename = DbContext.QueryFirstOrDefault(sql, sqlParams, DbContext.Transaction);
            }
            // A bill that does not qualify returns the untouched Error result, so Save appends
            // nothing.
            if (strBillTypename == null)
            {
                return r;
            }

            //是否自动生成采购及付款单|收款和售后单|情况
            if (billtype == BillType.BuyOrder)
            {
                // For the BuyOrder type, the AllowAutoCreatBuy setting being off ends the method
                // silently with no message. When it is on, an AllowAutoCreatBuyItem value of 0
                // requires the pay-bill permission, and any other value requires the prepay-bill
                // permission.
                if (!UserConfigSetting.AllowAutoCreatBuy)
                {
                    //没有权限不弹窗
                    return r;
                }
                else
                {
                    if (UserConfigSetting.AllowAutoCreatBuyItem == 0)
                    {
                        if (!LimitSetting.LIMIT_PAY_BILL)
                        {
                            // The permission messages start with a newline so they can be appended
                            // to another message. The result stays Error, so Save's success check
                            // does not append them.
                            r.Message = "\n因没有付款单录入权限，无法自动生单";
                            return r;
                        }
                    }
                    else
                    {
                        if (!LimitSetting.LIMIT_PREPAY_BILL)
                        {
                            r.Message = "\n因没有预付款单录入权限，无法自动生单！";
                            return r;
                        }
                    }
                }
            }
            else if (billtype == BillType.SALEORDER_VCHTYPE)
            {
                // The SALEORDER_VCHTYPE branch checks the gathering or pregather permission in the
                // same way, chosen by AllowAutoCreatCombinItem, but without an on/off setting. Any
                // other bill type skips all permission checks.
                if (UserConfigSetting.AllowAutoCreatCombinItem == 0)
                {
                    if (!LimitSetting.LIMIT_GATHERING_BILL)
                    {
                        r.Message = "\n因没有收款单录入权限，无法自动生单！";
                        return r;
                    }
                }
                else
                {
                    if (!LimitSetting.LIMIT_PREGATHER_BILL)
                    {
                        r.Message = "\n因没有预收款单录入权限，无法自动生单！";
                        return r;
                    }
                }
            }
            using (DbContext = DbContextFacotry.Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@nBillID", billnumberid);
                // Both output parameters are seeded with 0 and an empty string, and the operator
                // is the session's employee.
                dbParams.Add("@intReturnID", intReturnID, DbType.Int32, ParameterDirection.Output);
                dbParams.Add("@strReturnBillCode", strReturnBillCode, DbType.String, ParameterDirection.Output);
                dbParams.Add("@OperatorID", SessionManager.EID);
                DbContext.Execute("GP_OrderBill_CreateBill", dbParams, DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                strReturnBillCode = dbParams.Get<string>("strReturnBillCode");
                intReturnID = dbParams.Get<int>("intReturnID");
            }
            // Return codes: any positive value is the new bill's id, and the returned bill code
            // becomes the message. -999 is also a Success, but with an empty message. Zero and all
            // other negative values leave the Error result.
            if (intReturnID > 0)
            {
                r.Type = MsgType.Success;
                r.Message = strReturnBillCode;
                r.BillNumberid = intReturnID;
            }
            if (intReturnID == -999)
            {
                r.Type = MsgType.Success;
                r.Message = "";
                r.BillNumberid = intReturnID;
            }
            return r;
        }
        #endregion

        /// <summary>
        /// 加载订单
        /// </summary>
        /// <param name="input">入参</param>
        /// <returns>订单类</returns>
        public OrdersQueryEntity LoadBill(OrderQueryInput input)
        {
            using (DbContext dbContext = DbContextFacotry.Create())
            {
                // Every id column is named through a LEFT JOIN, so a missing related row gives a
                // null name but still returns the bill. The BillType column comes from the
                // user-define table, not from the index row.
                string sql = @"
                            SELECT
                                    boi.BID
                                    ,B.FullName AS BFullName
                                    ,boi.EID
                                    ,E.FullName AS EFullName
                                    ,boi.KID
                                    ,K.FullName AS KFullName
                                    ,boi.SID
                                    ,S.FullName AS SFullName
                                    ,boi.DealBID
                                    ,dealb.FullName AS DealBName
                                    ,boi.CID
                                    ,C.FullName AS CFullName
                                    ,boi.DID
                                    ,D.FullName AS DFullName
                                    ,boi.Comment
                                    ,boi.Explain
                                    ,boi.Rate
                                    ,boi.IsGoodsBillRefer
                                    ,boi.IsMoneyBillRefer
                                    ,boi.IsDone
                                    , boiud.BillType
                                    ,boi.vipid
                                    ,vc.VipCardCode as vipcardno
                                    ,vc. DiscountType as vipcardkl
                                FROM dbo.Bill_OrderIndex boi
                                LEFT JOIN (
                                                SELECT vc.ID, vc.VipCardCode,vc.VipCardTypeID,vt.DiscountType
                                                FROM Bas_VipCard  vc INNER JOIN  Bas_VipCardType vt  ON vc.VipCardTypeID=vt.VipCardTypeID)  vc ON vc.id=boi.VIPID
                                LEFT JOIN dbo.Bas_BType B ON boi.BID = B.BID
                                LEFT JOIN dbo.Bas_BType_Assist g ON boi.BID = g.BID
                                LEFT JOIN dbo.Bas_Employee E ON boi.EID = E.EID
                                LEFT JOIN dbo.Bas_Stock K ON boi.KID = K.KID
                                LEFT JOIN dbo.Bas_SType S ON boi.SID = S.SID
                                LEFT JOIN dbo.Bas_BType dealb ON boi.DealBID = dealb.BID
                                LEFT JOIN dbo.Bas_Department D ON boi.DID = D.DID
                                LEFT JOIN dbo.Ac_Currency C ON boi.CID = C.CId
                                LEFT JOIN dbo.Bill_OrderIndex_UserDefine boiud ON boi.BillNumberId = boiud.BillNumberID AND boi.Billtype = boiud.BillType
                                WHERE boi.BillNumberId = @BillNumberId AND boi.Billtype = @OrderBillType";

                SqlDbParameters sqlParams = new SqlDbParameters();

                sqlParams.Add("@billnumberid", input.BillNumberId);
                sqlParams.Add("@OrderBillType", input.OrderBillType);

                // FirstOrDefault gives null when no index row matches the id and OrderBillType.
                OrdersQueryEntity output = dbContext.Query<OrdersQueryEntity>(sql, sqlParams).FirstOrDefault();

                #region 获取订单单据主体备用参数 

                // The input KId and DealBId override the stored header values only when they are
                // greater than zero. For example, an input KId of 0 with a stored KID of 5 passes
                // 5 to the detail procedure.
                int kid = input.KId > 0 ? input.KId : output.KId;

                int dealBId = input.DealBId > 0 ? input.DealBId : output.DealBID;

                #endregion
                // With no ids requested, only the header is returned, and Details stays as the
                // entity created it.
                if (input.Ids.Count <= 0)
                    return output;

                // The ids are sent as one comma-joined string; for example, 3, 7 and 12 become
                // "3,7,12".
                string ids = string.Join(",", input.Ids);

                //Gp_LoadUpBill_OrderBillDetails
                SqlDbParameters sqlParam = new SqlDbParameters();

                sqlParam.Add("@OrderBillType", input.OrderBillType);
                sqlParam.Add("@billtype", input.BillType);
                sqlParam.Add("@ids", ids);
                sqlParam.Add("@kid", kid);
                sqlParam.Add("@dealBId", dealBId);
                sqlParam.Add("@OperatorID", SessionManager.EID);

                // Detail rows come from Gp_LoadUpBill_OrderBillDetails, which receives the order's
                // type, the target BillType, the resolved KID and DealBID, and the current
                // operator. The procedure runs on the same context that loaded the header.
                List<OrdersQueryDetailsEntity> details = dbContext.Query<OrdersQueryDetailsEntity>("Gp_LoadUpBill_OrderBillDetails", sqlParam, null, true, null, CommandType.StoredProcedure).ToList();

                output.Details = details;

                return output;
            }
        }
        /// <summary>
        /// 单据操作记录Log
        /// </summary>
        /// <param name="BillNumberID">单据Id</param>
        /// <param name="BillType">单据类型</param>
        /// <param name="BillCode">单据编号</param>
        /// <param name="BillDate">单据日期</param>
        /// <param name="dealbid">往来单位Id</param>
        /// <param name="bid">供应商Id</param>
        /// <param name="eid">经手人Id</param>
        /// <param name="did">部门Id</param>
        /// <param name="ntotalmoney">单据总金额</param>
        /// <param name="type">变更类型</param>
        /// <param name="draft">是否为草稿</param>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, long dealbid,
            long bid, long eid, long did, decimal ntotalmoney, BillOperationLog.BillOperationType type, bool draft)
        {
            using (IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Writing depends on a logger action resolved by the name BillOperationLogExecute.
                // If none is registered, or if IsWrite returns false, nothing is logged and no
                // error is raised.
                var isWrite = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                if (isWrite != null && isWrite.IsWrite("BillOperationLogExecute"))
                {
                    // The keys are lowercase names. The operator comes from the session and the
                    // address from GetIP, not from the bill.
                    IDictionary<string, object> param = new HashObject();
                    param.Add("billnumberid", BillNumberID);
                    param.Add("billtype", BillType);
                    param.Add("billcode", BillCode);
                    param.Add("billdate", BillDate);
                    param.Add("dealbid", dealbid);
                    param.Add("bid", bid);
                    param.Add("eid", eid);
                    param.Add("did", did);
                    param.Add("ntotalmoney", ntotalmoney);
                    param.Add("operationtype", type);
                    param.Add("operateeid", SessionManager.EID);
                    param.Add("draft", draft);
                    param.Add("ip", GetIP());
                    LogWrite.BillOperation(param);
                }
            }
        }

        //获取引用前端主机的请求的远程IP地址
        private string GetIP()
        {
            // Outside an HTTP request, HttpContext.Current is null and the address is an empty
            // string.
            if (HttpContext.Current == null)
                return string.Empty;

            HttpRequest request = HttpContext.Current.Request;
            if (request == null)
                return string.Empty;

            // The forwarded-for header is tried first, then REMOTE_ADDR, then UserHostAddress; the
            // first non-empty value wins.
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }

            // Only a single dotted IPv4 address whose parts are each 0 to 255 passes. A
            // comma-separated forwarded list, an IPv6 address or any other text fails the match,
            // and the loopback fallback is returned.
            var ipRegex = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, ipRegex))
            {
                return ip;
            }
            return "127.0.0.1";
        }

        /// <summary>
        /// 批量生成保存
        /// </summary>
        /// <param name="entity">集合</param>
        /// <returns></returns>
        public BillBatchHandleResult GenBill(DbContext db, IList<BuyOrderBillEntity> entity)
        {
            // Uses the same loop as BatchGenerateSave, but on a context the caller supplies, and
            // each bill is logged with the 生单 operation type.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // Assigning the caller's context to the shared property inside a using statement
            // disposes that context when this method returns.
            using (DbContext = db)
            {
                // A transaction is begun only if none is open yet. Either way, the commit and
                // rollback checks below act on whatever transaction is open, including one the
                // caller started.
                if (!DbContext.HasBeginTransaction())
                {
                    DbContext.BeginTransaction();
                }

                try
                {
                    //生成的单据id集合
                    IList<long> ids = new List<long>();
                    IList<string> codes = new List<string>();
                    foreach (BuyOrderBillEntity item in entity)
                    {
                        buyOrderBillEntity = item;

                        SaveCore();

                        ids.Add(buyOrderBillEntity.BillNumberId);
                        codes.Add($"【{item.Billcode}】");

                        //更新单据状态
                        UpdateBillAuditState(buyOrderBillEntity.BillNumberId);

                        RecordBillOperationLog(buyOrderBillEntity.BillNumberId
                            , (int)buyOrderBillEntity.BillType
                            , item.Billcode
                            , item.BillDate
                            , buyOrderBillEntity.DealBID
                            , buyOrderBillEntity.BID
                            , buyOrderBillEntity.EID
                            , buyOrderBillEntity.DID
                            , buyOrderBillEntity.NTotalMoney, BillOperationLog.BillOperationType.生单, true);
                    }
                    // The commit runs only when a transaction is reported open, and it ends a
                    // transaction the caller began as well as one begun here.
                    if (DbContext.HasBeginTransaction())
                    {
                        DbContext.Commit();
                    }
                    return new BillBatchHandleResult
                    {
                        BillNumberid = ids,
                        Message = "",
                        State = BillHandleState.Saved,
                        MetaData = codes
                    };
                }
                catch (BillHandleResultException bex)
                {
                    // On a business failure, the open transaction is rolled back, the id list
                    // comes back empty, and the message is the failing bill's.
                    if (DbContext.HasBeginTransaction())
                    {
                        DbContext.Rollback();
                    }
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = bex.HandleResult.Message,
                        State = BillHandleState.Error
                    };
                }
                catch (Exception ex)
                {
                    // Other exceptions are not passed on: the open transaction is rolled back and
                    // their message is returned as an Error result.
                    if (DbContext.HasBeginTransaction())
                    {
                        DbContext.Rollback();
                    }
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = ex.Message,
                        State = BillHandleState.Error
                    };
                }
            }
        }

        /// <summary>
        ///  报表导入接口调用
        /// </summary>
        /// <param name="dbContext">dbContext</param>
        /// <param name="entity">订单信息</param>
        /// <returns></returns>
        public ResultInfo ImportBill(IDbContext dbContext, BuyOrderBillEntity entity)
        {
            // The caller's context becomes the shared context. No transaction is begun, committed
            // or rolled back here, so the caller decides whether the import is kept.
            DbContext = (DbContext)dbContext;

            ResultInfo result = new ResultInfo();

            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            try
            {
                // The -989 value reaches the index row through BillIndexSave's @importtype
                // parameter.
                entity.ImportType = -989;//导入标识
                buyOrderBillEntity = entity;

                SaveCore();

                //更新单据状态
                UpdateBillAuditState(dbContext, entity);

                // The import is logged with the 新增 operation type and marked as a draft.
                RecordBillOperationLog(buyOrderBillEntity.BillNumberId
                        , (int)buyOrderBillEntity.BillType
                        , entity.Billcode
                        , entity.BillDate
                        , buyOrderBillEntity.DealBID
                        , buyOrderBillEntity.BID
                        , buyOrderBillEntity.EID
                        , buyOrderBillEntity.DID
                        , buyOrderBillEntity.NTotalMoney, BillOperationLog.BillOperationType.新增, true);


                result.Success("");
                return result;
            }
            catch (BillHandleResultException ex)
            {
                // Only BillHandleResultException is caught here, and other exceptions reach the
                // caller. A message asking whether to generate a new bill code is replaced by a
                // fixed duplicate-code import failure message.
                string msg = ex.HandleResult.Message;
                if (msg.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    msg = "单据编号重复，导入失败！";
                }
                result.Error(msg);
                return result;
            }
        }

        /// <summary>
        /// 更新单据状态
        /// </summary>
        /// <param name="dbContext">数据库操作对象</param>
        /// <param name="entity">订单信息</param>
        public void UpdateBillAuditState(IDbContext dbContext, BuyOrderBillEntity entity)
        {
            // Calls GP_BillAuditCheck with the bill's id, type and DID and the index table name.
            // It executes through the shared DbContext property but with the parameter's
            // transaction, so both must refer to the same context, as they do in ImportBill.
            SqlDbParameters ps = new SqlDbParameters();

            ps.Add("@BillNumberId", entity.BillNumberId);
            ps.Add("@BillType", (int)entity.BillType);
            ps.Add("@DID", entity.DID);
            ps.Add("@TableName", "Bill_OrderIndex");

            DbContext.Execute("GP_BillAuditCheck", ps, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
        }
    }
}
