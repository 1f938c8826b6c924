/*
 * Application service for purchase inspection-request bills (BUY_PQSENDBILL_VCHTYPE). It saves,
 * reverse-audits and batch-generates these bills inside database transactions, loads them for
 * preview, and builds them from purchase orders. It also turns audited inspection requests into
 * purchase QC bills. Save and GenerateBill both run PrepareData before mapping inputs to entities
 * and handing them to the domain service. LoadBill feeds ReverseAudit and GenerateBuyQCBill, and
 * LoadOrderBill feeds OrderGenPQSendBill. Failures are mostly caught and returned as result
 * objects rather than thrown, and a logger error id is appended when one is returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Castle.Core;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using JalviTec.ORM;
using BillUtils= TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using JalviTec.Standard.Extensions;
using System.Transactions;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill
{
    /// <summary>
    /// 推荐这里使用特性生成（代替接口方式）采购送检单 的应用层操作接口
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    [IocServiceNamedAttribute("BUYPQSEND_VCHTYPE")]
    public class BuyPQSendBillAppService : BillBaseAppProvider, IBuyPQSendBillAppService 
    {
        /// <summary>
        /// Injected object mapper, used by Save and GenerateBill to turn input DTOs into
        /// BuyPQSendBillEntity instances.
        /// </summary>
        private readonly IGalbeniaObjectMapper mapper;
        /// <summary>
        /// Mapper taken from the base configuration, used only by LoadOrderBill for order query and
        /// order-to-output mapping.
        /// </summary>
        private readonly ICreateMapper _mapper;
        /// <summary>
        /// 送检应用服务接口
        /// </summary>
        public IBuyPQSendBillDomainService _domainService { get; }

        /// <summary>
        /// 获取应用服务的计算服务公用接口
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// 单据业务处理相关单式服务
        /// </summary>
        protected BillUtils.BillAppUtils billAppUtils;
        /// <summary>
        /// Optional handler set by property injection; when it is left null, Save skips null-value
        /// handling.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// Factory from the injected configuration, used by Save, GenerateBill and LoadBill;
        /// ReverseAudit opens its context through Configuration.DBFactory instead.
        /// </summary>
        protected IDbContextFactory dbFactory;

        /// <summary>
        /// Target of GenerateBuyQCBill, which hands it the assembled QC bill inputs for saving.
        /// </summary>
        protected IBuyQCBillAppService _buyQCBillAppService { get; set; }//在外部生成质检单的时候使用


        /// <summary>
        /// 引用service层用、ioc依赖注入初始化
        /// </summary>
        /// <param name="billAppConfig">自动注入基本配置</param>
        /// <param name="objectMapper">自动注入转换器</param>
        public BuyPQSendBillAppService(IBillAppConfiguration billAppConfig, IGalbeniaObjectMapper objectMapper, IBuyQCBillAppService buyQCBillAppService) : base(billAppConfig)
        {
            //底层基本依赖注入，是采用ioc自动注入的，非显式依赖注入，注意区分
            _domainService = IocManager.Resolve<IBuyPQSendBillDomainService>();
            // The domain service and calculator are resolved from the container rather than passed
            // to the constructor; the calculator is needed later by DealChecke to resolve maker
            // names.
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();

            // Built from base-class members (Logger, defineManager, session), so the base
            // constructor must have run first; its BillCodeManager supplies bill codes in
            // OrderGenPQSendBill and GenerateBuyQCBill.
            billAppUtils = new BillUtils.BillAppUtils(this.Logger, defineManager, this.Configuration.DBFactory, this.session);

            _mapper = this.Configuration.Maper;
            mapper = objectMapper;
            this.dbFactory = billAppConfig.DBFactory;
            _buyQCBillAppService = buyQCBillAppService;

        }

        /// <summary>
        /// Saves one bill in its own transaction and reports the outcome as a BillResultOutput,
        /// never throwing to the caller for domain or general errors.
        /// </summary>
        public BillResultOutput Save(BuyPQSendBillInput input)
        {
            int opUserId = SessionManager.EID;
            // An invalid DTO returns its own validation result before any preparation or database
            // work.
            if (!input.IsValid) return input.AsResult();
            try
            {
                if (ValueHandler != null) ValueHandler.HandleObject(input);
                // PrepareData runs before mapping, so totals, the maker and the comment it sets
                // reach the entity; an empty or null Details list makes it throw, which the outer
                // catch turns into a failed result.
                PrepareData(input);
                var entity = mapper.Map<BuyPQSendBillEntity>(input);
                using (var db = dbFactory.Create())
                {
                    // The context records the operating employee id taken from the session, so the
                    // domain save knows who made the change.
                    db.BeginTransaction();
                    try
                    {
                        var context = new DomainEntityContext<BuyPQSendBillEntity>(db, entity, opUserId);
                        BillHandleResult result = this._domainService.Save(context);
                        // The commit happens only when a result comes back; a null result is rolled
                        // back and reported as a failure.
                        if (result != null)
                        {
                            db.Commit();
                            return new BillResultOutput(result);
                        }
                        else
                        {
                            db.Rollback();
                            this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                            return BillResultOutput.Failed("单据保存失败！");
                        }
                    }
                    catch (BillHandleResultException ex)
                    {
                        db.Rollback();
                        // Both inner handlers only roll back and rethrow; the outer handlers below
                        // decide how each exception type is reported.
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        db.Rollback();
                        throw ex;
                    }
                }
            }
            catch (BillHandleResultException te)
            {
                // A domain exception carries its own handle result, which is returned as-is so the
                // caller sees the domain's message.
                this.Logger.Error(input.BillCode, te);
                return new BillResultOutput(te.HandleResult);
            }
            catch (Exception ex)
            {
                // Any other exception is logged, and when the logger returns an id it is added to
                // the message so the failure can be matched to the log entry.
                string errorId = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty));
            }
        }

        /// <summary>
        /// Reverses the audit of one stored bill and returns a ResultOutput; a missing bill makes
        /// LoadBill throw before the try block, so that exception reaches the caller.
        /// </summary>
        public ResultOutput ReverseAudit(long billnumberId, BillType billType)
        {
            int opUserID = SessionManager.EID;
            ResultOutput result = new ResultOutput();
            var entity = this.LoadBill(billnumberId, billType);
            // A bill with IfAudit 0 is reported as SUCCESS without opening any transaction.
            if (entity.IfAudit == 0)
            {
                result.Code = "SUCCESS";
                result.Msg = string.Format("单据编号【{0}】状态为未审核，无需反审核", entity.BillCode); ;
                return result;
            }
            using (var dbContext = this.Configuration.DBFactory.Create())
            {
                try
                {
                    // The account check runs before the transaction begins, so a failed check
                    // returns its ERROR result with nothing to roll back.
                    ResultOutput verifyresult = batchCommonDomainValidator(dbContext, entity);
                    if (verifyresult != null) return verifyresult;
                    // The transaction opens only after validation, and the domain reversal inside
                    // it is committed only when its result is not an error.
                    dbContext.BeginTransaction();
                    //记录单据操作日志
                    writeBillLogs(BillOperationType.ReverseAudit, entity);
                    // The domain service receives the code and id of the loaded bill together with
                    // the session user, and reports errors through its result rather than by
                    // throwing.
                    var resultRevAudit = _domainService.ReverseAudit(dbContext, billnumberId, billType, entity.BillCode, opUserID);
                    if (resultRevAudit.IsError())
                    {
                        dbContext.Rollback();
                        return resultRevAudit;
                    }
                    dbContext.Commit();
                    return resultRevAudit;

                }
                catch (BillHandleResultException ex)
                {
                    dbContext.Rollback();
                    result.Error(ex.Message);
                    return result;
                }
                catch (Exception ex)
                {
                    var msg = string.Format("单据【{0}】反审核失败,失败原因：{1}", entity.BillCode, ex);
                    var errorId = this.Logger.Error(msg);
                    dbContext.Rollback();
                    result.Error(msg);
                    return result;
                }
            }
        }


        #region 接口专用

        /// <summary>
        /// 根据单据进行采购送检单单据生成
        /// </summary>
        /// <param name="inputs">装配好的采购送检单列表</param>
        /// <param name="eid">雇员ID</param>
        /// <param name="db">数据实体上下文，这里主要是为了事务一致性</param>
        /// <param name="billOperationType">单据操作类型</param>
        /// <returns>返回单据生成处理结果</returns>
        [IgnoreValidationAttribute]//不做 自动 Dto 结构检验，这里特性默认位置是 ParameterValidationInterceptor
        public BillBatchHandleResult GenerateBill(List<BuyPQSendBillInput> inputs,  int eid, BillOperationType billOperationType, IDbContext db = null)
        {
            // A null list and an empty list are both rejected with Error results before any
            // database context is created.
            if (inputs == null)
            {
                return new BillBatchHandleResult()
                {
                    State = BillHandleState.Error,
                    Message = "暂未获取到需要生成的单据信息！",
                };
            }
            if (!inputs.Any())
            {
                return new BillBatchHandleResult()
                {
                    State = BillHandleState.Error,
                    Message = "不存在单据信息，暂未生成任何单据！",
                };
            }
            //external db，you don't need commit the transaction,defaultValue is False; please commit by the invoker.
            bool isCommitByInvoker = db == null;
            try
            {

                // With no context passed in, the method creates, commits, rolls back and disposes
                // its own; with a caller-supplied context it does none of these, leaving the
                // transaction to the caller.
                if (isCommitByInvoker)
                {
                    db = dbFactory.Create();
                    db.BeginTransaction();
                }

                foreach (var input in inputs)
                {
                    // Each input is prepared in place before the whole list is mapped, so every
                    // entity carries totals, resolved maker and comment.
                    this.PrepareData(input);
                }
                var entities = this.mapper.Map<List<BuyPQSendBillEntity>>(inputs);

                // All entities go to the domain service in one call on the same context, so within
                // one transaction they are saved or rolled back together.
                var result = this._domainService.GenerateSave(entities,  eid, billOperationType, db);

                if (isCommitByInvoker) db.Commit();//we can commit the transaction.

                return result;
            }
            catch (BillHandleResultException ex)
            {
                // Domain failures return an Error result carrying the domain message; the
                // exception does not reach the caller.
                if (isCommitByInvoker) db.Rollback();
                return new BillBatchHandleResult { State = BillHandleState.Error, Message = "生成采购送检单失败！" + ex.HandleResult.Message };
            }
            catch (Exception ex)
            {
                if (isCommitByInvoker) db.Rollback();
                var errorId = this.Logger.Error("生成送检质检单失败!", ex);
                return new BillBatchHandleResult { State = BillHandleState.Error, Message = "生成采购送检单失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty) };
            }
            finally
            {
                // Disposal happens in finally so a self-created context is released on success and
                // on both error paths.
                if (isCommitByInvoker && db != null) db.Dispose();
            }
        }
        /// <summary>
        /// 从订单生成采购送检单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BuyPQSendBillOutput OrderGenPQSendBill(TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos.OrderBillInputDto input)
        { 
            // LoadOrderBill throws when the order yields no details, so the first-detail access
            // below always finds one.
            var entity = this.LoadOrderBill(input);
            entity.ImportType = -888;
            entity.Draft = 1;
            
            var publicService = IocManager.Resolve<IPublicAppService>();
            // Date, code and maker come from a freshly initialised bill header, replacing whatever
            // the mapped order carried.
            var billHeader = publicService.NewBill(BillType.BUY_PQSENDBILL_VCHTYPE);
            entity.BillDate = billHeader.BillDate.ToDate();
            entity.BillCode = billHeader.BillCode;
            entity.Maker = billHeader.Maker;
            entity.MakerName = billHeader.MakerName;

            // The bill-code manager is consulted only when the new header came back without a
            // code, using the current time and the entity's names.
            if (string.IsNullOrEmpty(entity.BillCode))
            {
                entity.BillCode = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity()
                {
                    BillType = BillType.BUY_PQSENDBILL_VCHTYPE, BillDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),

                    DealBFullName = entity.DealBName, DFullName = entity.DFullName, EFullName = entity.EFullName,
                    KFullName = "", SID = entity.SID, MakerName = entity.MakerName
                });
            }

            entity.BillType = BillType.BUY_PQSENDBILL_VCHTYPE;
            // The summary names the first detail's source order code and item name plus the maker,
            // for example order code and item of detail 0 only.
            var firstDetails = entity.Details.First();
            entity.Comment = $"从采购订单【{firstDetails.BillCode}】生成【{firstDetails.FullName}】送检：{entity.MakerName}。";
            return entity;
        }

        /// <summary>
        /// 根据质检单创建参数生成采购质检单
        /// 已经迁移
        /// </summary>
        /// <param name="generateBuyQCBillInput">生成参数</param>
        /// <returns></returns>
        [IgnoreValidationAttribute]//不做 自动 Dto 结构检验，这里特性默认位置是 ParameterValidationInterceptor
        public List<GenBillOutputPro> GenerateBuyQCBill(BuyQCBill.Dtos.GenerateBuyQCBillInput generateBuyQCBillInput)
        {
            // Results collect one entry per failed inspection bill and one per generated QC bill
            // code, in that order.
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();
            if (generateBuyQCBillInput == null || generateBuyQCBillInput.GenQCBillParams == null || !generateBuyQCBillInput.GenQCBillParams.Any())
            {
                result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Success, data = "参数不能为空" });
                return result;
            }
            var inputs = new List<BuyQCBillInput>();
            foreach (var genItem in generateBuyQCBillInput.GenQCBillParams)
            {
                // Each referenced bill is reloaded, and only bills whose audit status is
                // AuditedPass or NoNeedAudit can produce QC bills; others add a Fail entry and are
                // skipped.
                var pqSendBill = this.LoadBill(genItem.BillnumberId, BillType.BUY_PQSENDBILL_VCHTYPE);
                //判断是否可以生成
                if (!(pqSendBill.IfAudit == (int)TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass || pqSendBill.IfAudit == (int)TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit))
                {
                    result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotAudit, pqSendBill.BillCode) });
                    continue;
                }
                // Rows are kept when either all details are requested or the row id is listed, and
                // the remaining quantity is positive. Because ?? binds looser than -, a null in
                // either operand makes the remainder 0, so such rows are dropped.
                pqSendBill.Details = pqSendBill.Details.Where(a => (generateBuyQCBillInput.IsAllDetail || genItem.Ids.Contains(a.ID)) && (a.qty - a.QCPQReachQty ?? 0) > 0).ToList();
                if (!pqSendBill.Details.Any())
                {
                    result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, pqSendBill.BillCode) });
                    continue;
                }
                // Inputs are grouped by DealBID: inspection bills with the same value are merged
                // into one QC bill, whose header, code and comment come from the first such bill.
                var buyQCBillInput = inputs.FirstOrDefault(a => a.DealBID == pqSendBill.DealBID);
                if (buyQCBillInput == null)
                {
                    buyQCBillInput = new BuyQCBillInput()
                    {
                        BillType = BillType.BUY_QCBILL_VCHTYPE,
                        BillCode = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity()
                        {
                            BillType = BillType.BUY_QCBILL_VCHTYPE,
                            BillDate = DateTime.Now.ToString("yyyy-MM-dd"),
                            DealBFullName = pqSendBill.DealBName,
                            DFullName = pqSendBill.DFullName,
                            EFullName = pqSendBill.EFullName,
                            KFullName = "",
                            SID = pqSendBill.SID,
                            MakerName = generateBuyQCBillInput.UserName,
                            NeedUpdateCodeSeed = true
                        }),
                        BillDate = DateTime.Now.Date.ToString(),
                        SID = pqSendBill.SID,
                        DealBID = pqSendBill.DealBID,
                        DealBName = pqSendBill.DealBName,
                        EID = pqSendBill.EID,
                        EFullName = pqSendBill.EFullName,
                        DID = pqSendBill.DID,
                        DFullName = pqSendBill.DFullName,
                        ImportType = -888,
                        MakerName = generateBuyQCBillInput.UserName,
                        Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment, BillTypeOfTable.GetBillName(BillType.BUY_PQSENDBILL_VCHTYPE), pqSendBill.BillCode, pqSendBill.Details.FirstOrDefault().FullName, BillTypeOfTable.GetBillName(BillType.BUY_QCBILL_VCHTYPE), generateBuyQCBillInput.UserName),
                        Explain = "",
                        Maker = generateBuyQCBillInput.UserId,
                        Draft = true,
                        FromBillnumberId = pqSendBill.BillNumberID,
                        FromBillType = pqSendBill.BillType,
                        Details = new List<BuyQCBillInputDetail>(),
                    };
                    // When requested, the new QC bill is created already marked audited by the
                    // requesting user at the current time.
                    if (generateBuyQCBillInput.GenBillIsPass)
                    {
                        buyQCBillInput.IfAudit = 1;
                        buyQCBillInput.Auditor = generateBuyQCBillInput.UserId;
                        buyQCBillInput.CheckTime = DateTime.Now;
                    }
                    inputs.Add(buyQCBillInput);
                }
                // Row indexes continue from the rows already merged, so a second bill added after
                // three rows gets indexes 3, 4 and so on.
                int index = buyQCBillInput.Details.Count;
                // Each row takes the remaining quantity, qty minus QCPQReachQty. With PQType 1 the
                // full remainder is the QC and qualified quantity; otherwise it is scaled by
                // PQRatio percent. For example a remainder of 40 with PQRatio 25 gives 40*25/100 =
                // 10, while float quantities follow the same rule.
                buyQCBillInput.Details.AddRange(pqSendBill.Details.Select(a => new BuyQCBillInputDetail()
                {
                    Draft = true,
                    PID = a.PID,
                    BillType = BillType.BUY_QCBILL_VCHTYPE,
                    UserCode = a.UserCode,
                    FullName = a.FullName,
                    PQType = a.PQType,
                    PQReachQty = (a.qty - a.QCPQReachQty ?? 0).ToQty(),
                    Qty = a.PQType == 1 ? (a.qty - a.QCPQReachQty ?? 0) : ((a.qty - a.QCPQReachQty ?? 0) * a.PQRatio / 100).ToQty(),
                    FloatUID = a.FloatUID,
                    FloatUnitRate = a.floatunitrate,
                    FloatUnitMsg = a.FloatUnitMsg,
                    PQReachFloatUnitRate = a.floatunitrate,
                    PQReachFloatQty = (a.floatqty - a.QCPQReachFloatQty ?? 0).ToQty(),
                    FloatQty = a.PQType == 1 ? (a.floatqty - a.QCPQReachFloatQty ?? 0) : ((a.floatqty - a.QCPQReachFloatQty ?? 0) * a.PQRatio / 100).ToQty(),
                    QCFloatUID = a.FloatUID,
                    QCFloatUnitRate = a.floatunitrate,
                    QCFloatUnitMsg = a.FloatUnitMsg,
                    QualifiedQty = a.PQType == 1 ? (a.qty - a.QCPQReachQty ?? 0) : ((a.qty - a.QCPQReachQty ?? 0) * a.PQRatio / 100).ToQty(),
                    QualifiedFloatQty = a.PQType == 1 ? (a.floatqty - a.QCPQReachFloatQty ?? 0) : ((a.floatqty - a.QCPQReachFloatQty ?? 0) * a.PQRatio / 100).ToQty(),

                    FromBillNumberID = pqSendBill.BillNumberID,
                    FromBillType = pqSendBill.BillType,
                    FromBillID = a.ID,
                    OrderBillNumberID = a.OrderBillNumberID,
                    OrderBillType = a.OrderBillType,
                    OrderBillID = a.OrderBillID,
                    RelativeRowID =RandomStringGenerator.GenerateRandomString(10, a.FromBillID+(int)DateTime.Now.Ticks),
                    Remarks = a.Remarks,

                    __RowIndex = index++,
                }).ToList());
            }

            try
            {
                // All grouped inputs go to the QC service in one batch under the GenPQSendToQC
                // operation type with the requesting user's id.
                var _result = _buyQCBillAppService.GenerateBill(inputs.Where(a => a.Details.Any()).ToList(), generateBuyQCBillInput.UserId, BillOperationType.GenPQSendToQC);
                // Success is read from MetaData being a non-empty list of bill codes; any other
                // result adds one Fail entry with the service message.
                if (_result.MetaData is List<string> billCodes && billCodes.Count > 0)
                {
                    result.AddRange(billCodes.Select(a => new GenBillOutputPro() { IsOk = true, Result = GenBillOutputStatus.Success, data = string.Format(App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.BUY_QCBILL_VCHTYPE), a) }));
                }
                else
                {
                    result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = _result.Message });
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the QC service become a single Fail entry, so entries collected
                // earlier for skipped bills are still returned.
                var errorId = this.Logger.Error("生成采购质检单失败!", ex);
                result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.BUY_QCBILL_VCHTYPE)) + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty) });
            }

            return result;
        }
        #endregion


        #region 单据处理私有服务

        /// <summary>
        /// 准备数据
        /// </summary>
        /// <param name="input">数据输入</param>
        private void PrepareData(BuyPQSendBillInput input)
        {
            //设置合计数量
            input.TotalQty = input.Details.Sum(a => a.Qty);
            //处理批号处理人
            this.DealChecke(input);
            // The first detail's item name is used, so the input must hold at least one detail.
            input.Comment = AutoCreateComment(input.Comment, input.DealBName, input.Details[0].FullName, input.EFullName);

            // A bill without a code that arrives marked as audited or as not needing audit is
            // reset to an original draft, with auditor cleared and check time removed.
            if (string.IsNullOrEmpty(input.BillCode) && (input.IfAudit == (int)TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass || input.IfAudit == (int)TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit))
            {
                input.IfAudit = (int)TelriDor.Web.Models.Auditing.IfAuditStatus.OriginalDraft;
                input.Auditor = 0;
                input.CheckTime = null;
            }
        }
        /// <summary>
        /// 自动生成摘要
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="dealbname"></param>
        /// <param name="fullname"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string dealbname, string fullname, string efullname)
        {
            // An empty comment is generated only when AutoCreateResume is on; a non-empty comment
            // is kept, and otherwise the result is an empty string.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume == true)
            {
                return string.Format("从【{0}】送检【{1}】等：{2}", dealbname, fullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// 对客户及客户业务员进行处理
        /// </summary>
        /// <param name="input">数据输入</param>
        private void DealChecke(BuyPQSendBillInput input)
        {
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int makerId = 0;
                string makerName = string.Empty;
                // The calculator resolves the typed maker name into both an id and a canonical
                // name, overwriting the input's maker fields; an empty name leaves them untouched.
                this.PublicAppCaculator.FetchCheckeId(input.MakerName, ref makerId, ref makerName);
                input.Maker = makerId;
                input.MakerName = makerName;
            }
        }

        /// <summary>
        /// Returns null when the account check passes and an ERROR ResultOutput naming the bill
        /// when it throws, so callers test for null to continue.
        /// </summary>
        private ResultOutput batchCommonDomainValidator(IDbContext dbContext, BuyPQSendBillOutput entity)
        {
            try
            {
                var commonDomainValidator = new CommonDomainValidator(dbContext);
                // Only the tenant account being active is checked here, using the session's tenant
                // id.
                commonDomainValidator.CheckAccountActived(this.session.TenantId);
                return null;
            }
            catch (BillHandleResultException ex)
            {
                return new ResultOutput() { Code = "ERROR", Msg = string.Format("执行单据编号【{0}】的相关操作失败！失败原因：{1}", entity.BillCode, ex.HandleResult.Message) };
            }
            catch (Exception ex)
            {
                return new ResultOutput() { Code = "ERROR", Msg = string.Format("执行单据编号【{0}】的相关操作失败！失败原因：{1}", entity.BillCode, ex.Message) };
            }
        }

        /// <summary>
        /// Records one operation-log entry with the bill's key header fields, the operation type,
        /// the current session employee and the client IP, always flagged as draft.
        /// </summary>
        private void writeBillLogs(BillOperationType type, BuyPQSendBillOutput entity)
        {
            HashObject log = new HashObject();
            log.Add("billnumberid", entity.BillNumberID);
            log.Add("billtype", entity.BillType);
            log.Add("billcode", entity.BillCode);
            log.Add("billdate", entity.BillDate);
            log.Add("dealbid", entity.DealBID);
            log.Add("eid", entity.EID);
            log.Add("did", entity.DID);
            log.Add("operationtype", type);
            log.Add("operateeid", SessionManager.EID);
            log.Add("draft", true);
            log.Add("ip", BillOperationLogHandler.GetIP());
            LogWrite.BillOperation(log);
        }
        #endregion

        #region 对外接口实现

        /// <summary>
        /// 装配 采购送检单 数据实体（预览使用）
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public BuyPQSendBillOutput LoadBill(long billNumberID, BillType billtype)
        {
            using (var db = dbFactory.Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@billNumberID", billNumberID);

                // The header comes from one stored procedure and the details from another; a
                // missing header stops loading with a MessageException before details are read.
                BuyPQSendBillOutput entity = db.Query<BuyPQSendBillOutput>("[Web_Stat_BuyPQIndexDraftQuery]", new {billNumberId = billNumberID, billtype }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (entity == null) throw new MessageException("单据不存在");
                var details = db.Query<BuyPQBillDetail>("[Web_Stat_BuyPQSendBillDetailDraftQuery]", new {billNumberID}, commandType: System.Data.CommandType.StoredProcedure).ToList();
                entity.Details = details;
                //readdatabind
                var userDefineProvider = new QueryBillUserDefineDataProvider();
                var detail = new QueryBillSelectorIndexDto()
                {
                    BillNumberId = entity.BillNumberID,
                    BillType = entity.BillType,
                    DId = entity.DID,
                    EId = entity.EID,
                };
                // User-defined header fields are bound from the bill's own number, type,
                // department and employee.
                userDefineProvider.UserDefineIndexDataBind(detail, entity);
                var userDefineQueryDetailsDto = new QueryBillUserDefineDetailsDto()
                {
                    BillNumberId = entity.BillNumberID,
                    BillType = entity.BillType,
                };
                var getDetails = userDefineProvider.GetDetailsData(userDefineQueryDetailsDto);
                // Each detail is marked InOrOut 0 and bound with its user-defined values from the
                // same fetched set.
                if (entity.Details.Count > 0)
                {
                    entity.Details.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item,0);
                    });
                }
                return entity;
            }
        }
        /// <summary>
        /// 装配 采购送检单 数据实体（预览使用）
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BuyPQSendBillOutput LoadOrderBill(TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos.OrderBillInputDto input)
        {
            // The order domain service is resolved as a disposable and released when the using
            // block ends.
            using (var domainService = this.IocManager.ResolveAsDisposable<IBuyOrderBillDomainService>())
            {
                var domainInput = _mapper.Map<OrderQueryInput>(input);

                var domainEntity = domainService.Object.LoadBill(domainInput);
                var entity = _mapper.Map<BuyPQSendBillOutput>(domainEntity);
                // An order with nothing left to inspect throws here, which callers such as
                // OrderGenPQSendBill rely on.
                if (!entity.Details.Any())
                {
                    throw new Exception(App_Lang.Applocation_Bill_Generate_OrderToBuyPQ_NotNeed);
                }
                // Non-zero ids from the input override the order's own; for example DealBId 0 in
                // the input with 12 on the order gives 12.
                int dealBId = input.DealBId > 0 ? input.DealBId : entity.DealBID;
                int dId = input.DId > 0 ? input.DId : entity.DID;
                int eId = input.EId > 0 ? input.EId : entity.EID;
                var userDefineProvider = new QueryBillUserDefineDataProvider();

                var detail = new QueryBillSelectorIndexDto()
                {
                    BillNumberId = input.BillNumberId,
                    BillType = (BillType)input.OrderBillType,
                    DealBId = dealBId,
                    DId = dId,
                    EId = eId,
                };
                userDefineProvider.UserDefineIndexDataBind(detail, entity);

                var details = entity.Details ?? new List<BuyPQBillDetail>();
                if (details.Count > 0)
                {
                    var userDefineQueryDetailsDto = new QueryBillUserDefineDetailsDto()
                    {
                        BillNumberId = 0,
                        BillType = (BillType)input.OrderBillType,
                        Ids = input.OrderIds,
                    };
                    var getDetails = userDefineProvider.GetDetailsData(userDefineQueryDetailsDto);
                    var orderIds = string.Join(",", input.OrderIds);
                    // After binding user-defined values, each detail gets BillNumberID -1 and ID
                    // 0, so the rows are not tied to any stored inspection-bill row.
                    details.ForEach(item =>
                    {
                        userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                        item.BillNumberID = -1;
                        item.ID = 0;
                    });
                }
                return entity;
            }


        }
        #endregion
        #region BasePQWaitInModule
        /// <summary>
        /// source is BasePQWaitInModule
        /// 验收完成
        /// </summary>
        /// <param name="checkIdStrs">详细ID集合</param>
        /// <returns></returns>
        public List<long> CheckGenQCBill(string checkIdStrs)
        {
            List<long> qcBillList = new List<long>();

            if (!string.IsNullOrEmpty(checkIdStrs))
            {
                // The string is split on commas and each part converted with Convert.ToInt64, so a
                // non-numeric part throws; a null or empty string returns an empty list.
                List<long> checkIds = checkIdStrs.Split(',').Select(a => Convert.ToInt64(a)).ToList();
                using (var db = this.IocManager.Resolve<IDbContextFactory>().Create())
                {
                    // Returns the given detail ids whose IsQCDone is 0; for example "5,7,9" with
                    // row 7 done yields 5 and 9.
                    qcBillList = db.Queryable<BuyPQSendBillDetailEntity>().Where(a => checkIds.Contains(a.ID) && a.IsQCDone == 0).Select(a => a.ID).ToList();

                }
            }
            return qcBillList;
        }
        #endregion
    }
}
