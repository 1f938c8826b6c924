/*
 * Handles the charge-off bill as an application service: it checks the incoming DTO, prepares it,
 * maps it to domain entities and hands it to the domain service to save or post. Preparation
 * resolves the maker name to an id and converts each N-prefixed amount through
 * PublicAppCaculator.Currency using the bill's rate. Domain results and BillHandleResultException
 * become BillResultOutput; any other exception is logged and returned as an exception output.
 * Auditing runs the same preparation and submits a header-level audit request. It logs the step,
 * asks the maker-audit manager for a verdict, and can call Pass directly when the audit passes.
 * LoadBill maps the stored bill back and clears sentinel alert days.
 */
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.UserDefine;
using System;
using System.Collections.Generic;
using AutoMapper;
using TelriDor.Web.BillPublicService.Auditing;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.AppServices;

namespace TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill
{
    /// <summary>
    /// AppServices
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class ChargeOffBillAppService : BillBaseAppService, IChargeOffBillAppService, ITransientDependency
    {
        /// <summary>
        /// Resolved once in the constructor from the container; Save, Pass and LoadBill all
        /// delegate to it.
        /// </summary>
        public IChargeOffBillDomainService ChargeOffBillDomainService { get; }
        /// <summary>
        /// Used by PrepareData both for the maker lookup and for currency conversion.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Taken from Configuration.Maper; each Map call below passes its own configuration lambda,
        /// so the mappings are declared per call rather than registered once.
        /// </summary>
        private readonly ICreateMapper mapper;
        /// <summary>
        /// Binds user-defined index and detail data onto the audit request built in Auditing.
        /// </summary>
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// Only configuration is passed in; the other collaborators are pulled from IocManager and
        /// the base class members.
        /// </summary>
        public ChargeOffBillAppService(IBillAppConfiguration configuration) : base(configuration)
        {
            ChargeOffBillDomainService = IocManager.Resolve<IChargeOffBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            mapper = Configuration.Maper;
            this.billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
        }


        #region 单据处理
        /// <summary>
        /// Runs validation, then ValueHandler, PrepareData, mapping and the domain save, in that
        /// order; a domain failure thrown as BillHandleResultException is returned as its own
        /// result rather than as a generic error.
        /// </summary>
        public BillResultOutput Save(ChargeOffBillInput input)
        {
            // 1.DTO验证
            if (!input.IsValid)
            {
                // Invalid input returns its validation result without reaching the domain or the
                // try block.
                return input.AsResult();
            }

            // 2.Entity映射
            try
            {
                // ValueHandler is optional; when set, it gets the input wrapped in an object array
                // before PrepareData, so preparation sees the handled values.
                if (ValueHandler != null)
                {
                   ValueHandler.HandleObject(new object[] { input });
                }
                // Must run before mapping because it writes Maker, makername, PreferenceMoney,
                // TotalMoney and each line's ChargeOffTotal onto the input that the mapper copies
                // into the entity.
                PrepareData(input);
                 ChargeOffBillEntity entity = this.mapper.Map<ChargeOffBillEntity>(input, cfg =>
                {
                    // Inbound and outbound detail lines map to two different entity types; the
                    // user-defined entities map to themselves so they are carried across.
                    cfg.CreateMap<ChargeOffBillInput, ChargeOffBillEntity>();
                    cfg.CreateMap<ChargeOffBillInputDetail, ChargeOffBillDetailEntity>();
                    cfg.CreateMap<ChargeOffBillInputDetailTwo, ChargeOffBillDetailTwoEntity>();
                    cfg.CreateMap<UserDefineBillIndexEntity, UserDefineBillIndexEntity>();
                    cfg.CreateMap<UserDefineBillDetailEntity, UserDefineBillDetailEntity>();
                });
                #region

                // 3.调用领域
                BillHandleResult billHandleResult = ChargeOffBillDomainService.Save(entity);
                // A null domain result is treated as a failure, logged with the bill code, and
                // reported with a generic "save failed" message.
                if (billHandleResult != null)
                {
                    return new BillResultOutput(billHandleResult);
                }
                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
                #endregion
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an id for the logged exception; when it is empty, the
                // message carries no id suffix.
                string strError = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(strError) ? "异常ID：" + strError : string.Empty));
            }
        }

        /// <summary>
        /// Same pipeline as Save, but posts through the domain Pass. It is also called from
        /// Auditing, and in that case PrepareData runs a second time on the same input.
        /// </summary>
        public BillResultOutput Pass(ChargeOffBillInput input)
        {

            // 1.DTO验证
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            // 2.Entity映射
            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(new object[] { input });
                }
                PrepareData(input);

                
                ChargeOffBillEntity entity = this.mapper.Map<ChargeOffBillEntity>(input, cfg =>
                {
                    cfg.CreateMap<ChargeOffBillInput, ChargeOffBillEntity>();
                    cfg.CreateMap<ChargeOffBillInputDetail, ChargeOffBillDetailEntity>();
                    cfg.CreateMap<ChargeOffBillInputDetailTwo, ChargeOffBillDetailTwoEntity>();
                    cfg.CreateMap<UserDefineBillIndexEntity, UserDefineBillIndexEntity>();
                    cfg.CreateMap<UserDefineBillDetailEntity, UserDefineBillDetailEntity>();
                });
                #region

                // 3.调用领域
                BillHandleResult billHandleResult = ChargeOffBillDomainService.Pass(entity);
                if (billHandleResult != null)
                {
                    return new BillResultOutput(billHandleResult);
                }
                else
                {
                    this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }

                #endregion
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string strError = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(strError) ? "异常ID：" + strError : string.Empty));
            }
        }

        /// <summary>
        /// Unlike Save and Pass, a missing bill throws MessageException instead of returning a
        /// failed output.
        /// </summary>
        public ChargeOffBillOutput LoadBill(long billNumberID)
        {
            var entity = ChargeOffBillDomainService.LoadBill(billNumberID);
            if (entity == null) throw new TelriDor.MessageException("单据不存在");
            ChargeOffBillOutput result = this.mapper.Map<ChargeOffBillOutput>(entity, cfg =>
            {
                cfg.CreateMap<ChargeOffBillOutputEntity, ChargeOffBillOutput>();
                cfg.CreateMap<ChargeOffBillDetailOutputEntity, ChargeOffBillDetailOutput>();
                cfg.CreateMap<UserDefineBillIndexEntity, UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailEntity, UserDefineBillDetailEntity>();
            });
            // 9999 and negative values both mean "no alert" and become null: 9999 gives null, -3
            // gives null, 15 stays 15.
            result.AlertDay = result.AlertDay == 9999 || result.AlertDay < 0 ? null : result.AlertDay;
            return result;
        }
        #endregion

        /// <summary>
        /// The maker is resolved first, then the amounts are converted; both steps change the input
        /// in place.
        /// </summary>
        private void PrepareData(ChargeOffBillInput input)
        {
            DealChecke(input);

            this.CaculateMoney(input);
        }
        /// <summary>
        /// An explicit comment always wins. With an empty comment and AutoCreateResume on, a
        /// summary is built from the three names; otherwise the result is an empty string.
        /// </summary>
        private String AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("销售【{0}】等给【{1}】：{2}", fullname, dealbname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        /// <summary>
        /// 处理审核人
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(ChargeOffBillInput input)
        {
            // With no maker name, Maker is left as it came in.
            if (!string.IsNullOrEmpty(input.makername))
            {
                int Maker = 0;
                string makername = string.Empty;
                // Both values come back by ref, so the input's makername is replaced by the name
                // the lookup returns, not only paired with an id.
                PublicAppCaculator.FetchCheckeId(input.makername, ref Maker, ref makername);
                input.Maker = Maker;
                input.makername = makername;
            }
        }

        private void CaculateMoney(ChargeOffBillInput input)
        {
            // A null CID, amount or rate falls back to 0 before conversion; the N-prefixed field
            // is the source, and the plain field receives the converted value.
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
            input.TotalMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NTotalMoney ?? 0, input.Rate ?? 0, "0");
            // Each detail line uses its own CID but the header's Rate.
            foreach (var item in input.Detailsin)
            {
                item.ChargeOffTotal = PublicAppCaculator.Currency(item.CID, item.NChargeOffTotal ?? 0, input.Rate ?? 0, "0");
            }
            // Detailsin and Detailsout are enumerated without a null check, so both must be
            // non-null collections.
            foreach (ChargeOffBillInputDetail item in input.Detailsout)
            {
                item.ChargeOffTotal = PublicAppCaculator.Currency(item.CID, item.NChargeOffTotal ?? 0, input.Rate ?? 0, "0");
            }
        }

        #region 审核

        /// <summary>
        /// No IsValid check here, only a null check and a saved-bill check, so a bill must already
        /// be saved before it can be audited.
        /// </summary>
        public BillResultOutput Auditing(ChargeOffBillInput input)
        {
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "ChargeOffBillInput")
                });
            }

            // A null, zero or negative BillNumberId counts as "not yet saved".
            if ((input.BillNumberId ?? 0) <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // Runs before the request is built, so PreferenceMoney and TotalMoney on the request
            // are already converted.
            PrepareData(input);

            // The request is header-level only: Details is empty, DiscountMoney and TotalQty are
            // zero, and TotalInMoney equals TotalMoney. DealBID keeps the nullable BID, while BID
            // falls back to 0.
            AuditingReasonParams dto = new AuditingReasonParams();
            dto.BID = input.BID ?? 0;
            dto.DealBID = input.BID;
            dto.BillNumberId = input.BillNumberId ?? 0;
            dto.BillType = input.BillType;
            dto.DID = input.DID ?? 0;
            dto.DiscountMoney = default(decimal);
            dto.PreferenceMoney = input.PreferenceMoney;
            dto.SID = input.SID ?? 0;
            dto.TotalInMoney = input.TotalMoney;
            dto.TotalMoney = input.TotalMoney;
            dto.TotalQty = default(decimal);
            dto.Details = new List<AuditingReasonDetailsParams>();
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, dto.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, dto.UserDefineDetail);

            //执行保存审核信息
            var dtoResult = IocManager
                .Resolve<IBillAuditingProvider>()
                .SaveAuditingVerify(dto);
            //判断执行结果
            if (dtoResult.Result(AuditingResult.Error))
            {
                // An error from the audit provider stops here, before any operation log, with a
                // message that the bill stays saved as a draft and includes the provider's reason.
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = dto.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, dtoResult.Msg)
                });
            }

            // The Auditing operation is logged once the submission is not an error, before the
            // maker audit is asked for its verdict.
            RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationLog.BillOperationType.Auditing, true);

            var manager = IocManager.Resolve<IBillAuditingActionManager>();
            //自制单生成模式(Check:单据保存后直接自动审核 ;None:需要提交审核 )
            MakerAuditResult auditResult = manager
                .MakerAudit(new AuditingWayOfMakerParams
                {
                    BillNumberID = input.BillNumberId ?? 0,
                    BillType = input.BillType,
                    Maker = input.Maker ?? 0
                });

            //根据返回结果判断处理情况
            if (dtoResult.IsSuccess() && auditResult.IsSuccess())
            {

                //条件判断
                if (auditResult.IfAudit == IfAuditStatus.AuditedPass)
                {
                    //审核成功
                    RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationLog.BillOperationType.AuditedPass, true);
                    // Auto-posting happens only for a non-draft bill with
                    // LIMIT_AUDIT_BILL_AUTO_PASS on; the Pass result is then returned directly and
                    // the success message below is skipped.
                    if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        var effectCount = this.Pass(input);
                        // On an OK post an AutoPass entry is logged; on any other type the result
                        // is marked AuditedPass with the bill id, so the caller can tell the audit
                        // passed even though posting did not.
                        if (effectCount.Result.Type == MsgType.WithOk)
                        {
                            RecordBillOperationLog(input.BillNumberId ?? effectCount.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationLog.BillOperationType.AutoPass, false);
                        }
                        else if (effectCount.Result.Type != MsgType.WithOk)
                        {
                            effectCount.Result.AuditStatu = IfAuditStatus.AuditedPass;
                            effectCount.Result.BillNumberid = input.BillNumberId ?? 0;
                        }
                        return effectCount;
                    }
                }
            }

            // NotMatchConditions gives "no audit needed". A non-draft bill with both calls
            // successful and AuditedPass gives "audit complete"; this text is reached when
            // auto-pass is off. Anything else, for example a draft that passed, gives "submitted
            // for audit".
            var msg = dtoResult.Result(AuditingResult.NotMatchConditions) ? "\n 单据无需审核！" : (!input.Draft && dtoResult.IsSuccess() && auditResult.IsSuccess() && auditResult.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";
            // Reports success whether or not the audit passed, and passes the provider's message
            // through as MetaData.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = dto.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = dtoResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + msg
            });
        }
        #endregion
    }
}
