/*
 * Serves save, post, load and submit-for-audit requests for account voucher bills. Save and Pass
 * share one pipeline: validate the input, let the optional value handler adjust it, fill the
 * comment and maker through PrepareData, map the DTO and its detail rows to the domain entity, and
 * hand it to the domain service. Null results and exceptions from that pipeline are turned into
 * failure results rather than thrown. LoadBill maps a stored bill back to an output DTO and
 * attaches header and detail user-defined fields. Auditing verifies and logs a saved bill, runs
 * maker audit, and calls Pass itself when audit passes and auto-posting is enabled.
 */
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill.Dtos;
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill
{
    /// <summary>
    /// Registers ParameterValidationInterceptor for this class through Castle's Interceptor
    /// attribute.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class AccountCredenceBillAppService : BillBaseAppService, IAccountCredenceBillAppService
    {
        public IAccountCredenceBillDomainService AccountCredenceBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }

        private readonly ICreateMapper mapper;
        /// <summary>
        /// Used only by Auditing to copy header and detail user-defined data onto the audit
        /// parameters; built once per instance in the constructor.
        /// </summary>
        protected BillAppUtils billAppUtils;


        /// <summary>
        /// Resolves the domain service and calculator from the container and takes the mapper from
        /// configuration, so each is fixed for the instance's lifetime; billAppUtils is built from
        /// the logger, define manager, DB factory and session held by the base service.
        /// </summary>
        public AccountCredenceBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            AccountCredenceBillDomainService = IocManager.Resolve<IAccountCredenceBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            mapper = Configuration.Maper;
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input">单据输入实体</param>
        public BillResultOutput Save(AccountCredenceBillInput input)
        {
            // Invalid input returns its own validation result before any handler, mapping or
            // domain call runs.
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                // ValueHandler is optional; when it is absent the input goes on unchanged.
                ValueHandler?.HandleObject(input);

                // Must run before mapping so the generated comment and resolved maker reach the
                // entity.
                PrepareData(input);

                var output = mapper.Map<AccountCredenceBillEntity>(input
                    , c =>
                    {
                        // Registers attribute-driven maps for both the header and detail DTOs so
                        // the Details list maps to entity detail rows as well.
                        c.CreateAutoAttributeMaps(typeof(AccountCredenceBillInput));
                        c.CreateAutoAttributeMaps(typeof(AccountCredenceBillInputDetail));

                    });

                BillHandleResult result = AccountCredenceBillDomainService.Save(output);

                // A null domain result counts as a failure and is logged with the bill code.
                if (result != null) return new BillResultOutput(result);

                Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                // Domain validation failures arrive as BillHandleResultException, and its handle
                // result goes back to the caller in place of a generic error.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);//单据验证失败
            }
            catch (Exception ex)
            {
                // Logger.Error returns a request ID here; when it is non-empty it is appended
                // after "异常ID：", so the message carries an ID the user can quote.
                string requestId = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(requestId) ? "异常ID：" + requestId : string.Empty));
            }
        }


        /// <summary>
        /// 保存并过账单据
        /// </summary>
        /// <param name="input">单据输入实体</param>
        public BillResultOutput Pass(AccountCredenceBillInput input)
        {
            // Same pipeline as Save; only the domain call differs, posting the bill instead of
            // only saving it.
            if (!input.IsValid)
                return input.AsResult();

            try
            {
                ValueHandler?.HandleObject(input);

                PrepareData(input);

                var output = mapper.Map<AccountCredenceBillEntity>(input
                    , c =>
                    {
                        c.CreateAutoAttributeMaps(typeof(AccountCredenceBillInput));
                        c.CreateAutoAttributeMaps(typeof(AccountCredenceBillInputDetail));

                    });

                // Auditing reuses this method for auto-posting, so changes here affect that path
                // too.
                var result = AccountCredenceBillDomainService.Pass(output);

                if (result != null) return new BillResultOutput(result);

                Logger.Error("单据过账失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);//单据验证失败
            }
            catch (Exception ex)
            {
                var requestId = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(requestId) ? "异常ID：" + requestId : string.Empty));
            }
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        public AccountCredenceBillOutput LoadBill(long billNumberID)
        {
            var queryResult = AccountCredenceBillDomainService.LoadBill(billNumberID);
            var model = mapper.Map<AccountCredenceBillOutput>(queryResult, c => {
                c.CreateAutoAttributeMaps(typeof(AccountCredenceBillOutput));
                c.CreateAutoAttributeMaps(typeof(AccountCredenceBillOutputDetail));
            });

            var details = model.Details;
            // One provider instance serves both the header binding and the detail lookup below.
            var queryImpl = new QueryBillUserDefineDataProvider();
            IList<BillUserDefineEntity> getDetails;
            // The header user-defined binding runs inside a DB context created from the container,
            // and that context is disposed when the block ends, before the detail lookup.
            using (IocManager.Resolve<IDbContextFactory>().Create()) { 
                QueryBillSelectorIndexDto queryIndexDto = new QueryBillSelectorIndexDto();
                // Only bill number, type, department and employee identify this header; the other
                // keys are passed as 0.
                queryIndexDto.BId = 0;
                queryIndexDto.BillNumberId = model.BillNumberID;
                queryIndexDto.BillType = model.BillType;
                queryIndexDto.DealBId = 0;//往来单位
                queryIndexDto.DId = model.DID;//部门
                queryIndexDto.EId = model.EID;//职员
                queryIndexDto.KId = 0; //仓库
                queryImpl.UserDefineIndexDataBind(queryIndexDto, model);
            }
            QueryBillUserDefineDetailsDto queryDetailDto = new QueryBillUserDefineDetailsDto();
            queryDetailDto.BillNumberId = model.BillNumberID;
            queryDetailDto.BillType = model.BillType;
            // Detail user-defined data is fetched once for the whole bill and then bound to each
            // row, not queried per row.
            getDetails = queryImpl.GetDetailsData(queryDetailDto);
            // Details must be non-null after mapping; an empty list skips binding.
            if (details.Count > 0)
            {
                details.ForEach((AccountCredenceBillOutputDetail item) =>
                {
                    queryImpl.SetUserDefineDetailsDataBinder(getDetails, item);
                });
            }
            return model;
        }

        /// <summary>
        /// Precondition: Details must hold at least one row, since its first row's CFullName feeds
        /// the generated comment; an empty or null list throws here.
        /// </summary>
        private void PrepareData(AccountCredenceBillInput input)
        {
            input.Comment = AutoCreateComment(input.Comment
                , input.Details[0].CFullName
                , input.EFullName);
            DealChecke(input);
        }

        /// <summary>
        /// Example: with comment empty and AutoCreateResume on, first detail "X" and employee "Y"
        /// give "业务凭证【X】等：Y"; a non-empty comment is kept as is; empty with the setting off yields
        /// an empty string, so a null comment becomes "".
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("业务凭证【{0}】等：{1}"
                    , fullname
                    , efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        /// <summary>
        /// Nothing changes when MakerName is null or empty, leaving Maker as supplied.
        /// </summary>
        private void DealChecke(AccountCredenceBillInput input)
        {
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int checkerId = 0;
                string checkerName = string.Empty;
                // Both values start as 0 and empty and are written back to Maker and MakerName
                // with whatever the calculator leaves in them.
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref checkerId, ref checkerName);
                input.Maker = checkerId;
                input.MakerName = checkerName;
            }
        }



        /// <summary>
        /// 提交审核单据 input.IfAudit=1时直接保存为提交审核
        /// </summary>
        /// <param name="input">单据输入实体</param>
        public BillResultOutput Auditing(AccountCredenceBillInput input)
        {
            // A null input is reported as an error result instead of throwing.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "AccountCredenceBillInput")
                });
            }

            // Only bills already saved, with a positive BillNumberId, can be submitted.
            if (input.BillNumberId <= 0)
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            // Unlike Save and Pass, this runs outside any try block, so exceptions from here on
            // reach the caller.
            PrepareData(input);

            // A separate AutoMapper configuration maps to the audit parameter types; the shared
            // mapper is not used here.
            MapperConfiguration config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<AccountCredenceBillInput, AuditingReasonParams>();
                configExpression.CreateMap<AccountCredenceBillInputDetail, AuditingReasonDetailsParams>();
            });
            AuditingReasonParams input2 = config.CreateMapper().Map<AuditingReasonParams>(input);
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, input2.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, input2.UserDefineDetail);
            // The verifier's result drives both the early error return and the final message
            // choice.
            AuditingVerifyResult auditingVerifyResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(input2);
            // A verification error reports the bill as a draft left saved, with the verifier's
            // reason in the message.
            if (auditingVerifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = input2.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditingVerifyResult.Msg)
                });
            }
            // The submit is logged as an Auditing operation before maker audit runs; null EID, DID
            // and NTotalMoney are logged as 0.
            RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0m, BillOperationType.Auditing, true);
            IBillAuditingActionManager billAuditingActionManager = IocManager.Resolve<IBillAuditingActionManager>();
            // Maker audit uses the Maker that PrepareData may have replaced; a null Maker is sent
            // as 0.
            var result2 = billAuditingActionManager.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberId,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            });
            // Auto-posting is considered only when verification and maker audit both succeed and
            // the bill ends AuditedPass, which is then logged.
            if (auditingVerifyResult.IsSuccess() && result2.IsSuccess() && result2.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0m, BillOperationType.AuditedPass, true);
                // Drafts are never auto-posted; posting also requires the
                // LIMIT_AUDIT_BILL_AUTO_PASS setting.
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Pass runs the handler, PrepareData and mapping again on the same input; the
                    // comment is non-empty by now, so it is kept.
                    BillResultOutput passBillObj = this.Pass(input);
                    if (passBillObj.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0m, BillOperationType.AutoPass, false);
                    }

                    // The pass result is returned whether or not posting succeeded, marked
                    // AuditedPass with this bill's number; AutoPass is logged only when posting
                    // returned WithOk.
                    passBillObj.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    passBillObj.Result.BillNumberid = input.BillNumberId;
                    return passBillObj;
                }
            }
            // A verifier result of NotSet gives "无需审核" (no audit needed); otherwise a draft, a
            // failed check, or a maker audit short of AuditedPass gives "已经提交审核" (submitted).
            // Example: both checks succeed with AuditedPass but Draft is true, so the message says
            // submitted, not completed.
            string arg = (!auditingVerifyResult.Result(AuditingResult.NotSet)) ? ((input.Draft || !auditingVerifyResult.IsSuccess() || !result2.IsSuccess() || result2.IfAudit != IfAuditStatus.AuditedPass) ? "\n 单据已经提交审核！" : "\n 单据审核完成！") : "\n 单据无需审核！";
            // Any outcome other than a verifier Error or an auto-post ends here with a success
            // result, and the verifier's message goes into MetaData.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = input2.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = auditingVerifyResult.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！" + arg
            });
        }



    }
}
