/*
 * Saves, posts, loads and submits for audit a batch bill that adds stored value to member cards.
 * Save and Pass share one path: check the input, let an optional value handler adjust it,
 * normalise it in PrepareData, map it to a domain entity with attribute-driven maps and hand it to
 * the domain service. Results and exceptions from that call become a BillResultOutput. LoadBill
 * maps the stored entity back and attaches multi-account and user-defined data. Auditing reuses
 * PrepareData, writes operation logs and calls Pass itself when the maker's audit passes and
 * auto-posting is enabled.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Caches.UserConfig;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Domain;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill
{
    /// <summary>
    /// 批量会员卡加钱
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class VipAddMoneyBatchBillAppService : BillBaseAppService, IVipAddMoneyBatchBillAppService
    {


        /// <summary>
        /// Domain service that stores, posts and loads the bill; the constructor resolves it from
        /// the container.
        /// </summary>
        public IVipAddMoneyBatchBillDomainService VipAddMoneyBatchBillDomainService { get; }

        /// <summary>
        /// Helper that PrepareData uses for account conversion and for looking up the maker.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Built in the constructor from the base class logger, define manager, DB factory and
        /// session; Auditing uses it to copy user-defined fields into the audit model.
        /// </summary>
        protected BillAppUtils billAppUtils;
        // 此处不能注入，会影响到动态构建
        private readonly ICreateMapper mapper;

        /// <summary>
        /// Collaborators come from IocManager and the mapper comes from Configuration, so the base
        /// constructor must have set Configuration, Logger, defineManager and session before these
        /// lines run.
        /// </summary>
        public VipAddMoneyBatchBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            VipAddMoneyBatchBillDomainService = IocManager.Resolve<IVipAddMoneyBatchBillDomainService> ();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            this.mapper = Configuration.Maper;
            billAppUtils = new BillAppUtils(this.Logger, this.defineManager, Configuration.DBFactory, this.session);
        }



        #region 单据保存和过账
        /// <summary>
        /// 保存
        /// </summary>
        public BillResultOutput Save(VipAddMoneyBatchBillInput input)
        {
         
            // Invalid input returns its own result before any data is changed or logged.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
               

                // The value handler is optional; when present it adjusts the input before
                // PrepareData, so derived amounts are computed from the adjusted values.
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                PrepareData(input);
                // Attribute-based maps are registered for both the header and the detail input
                // types so the Details list maps along with the header.
                var entity = mapper.Map<VipAddMoneyBatchBillEntity>(input, x => {
                    x.CreateAutoAttributeMaps(typeof(VipAddMoneyBatchBillInput));
                    x.CreateAutoAttributeMaps(typeof(VipAddMoneyBatchBillInputDetail));
                });
                

               
              

                var handleResult = VipAddMoneyBatchBillDomainService.Save(entity);
                // A null result from the domain service counts as a failure and is logged with the
                // bill code.
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                else
                {
                    Logger.Error("单据保存失败，billcode："  + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                // This exception already carries a prepared handle result, which is returned
                // unchanged so its message reaches the caller.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an error id; when it is non-empty it is appended after
                // "异常ID：" so the user can quote it.
                var errorId = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty));
            }
        }


        /// <summary>
        /// 过账
        /// </summary>
        public BillResultOutput Pass(VipAddMoneyBatchBillInput input)
        {
            // Same pipeline as Save, differing only in the domain call and the log texts; Auditing
            // calls this method directly for auto-posting.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);

                }

                PrepareData(input);

                var entity = mapper.Map<VipAddMoneyBatchBillEntity>(input, x => {
                    x.CreateAutoAttributeMaps(typeof(VipAddMoneyBatchBillInput));
                    x.CreateAutoAttributeMaps(typeof(VipAddMoneyBatchBillInputDetail));
                });
               

                var handleResult = VipAddMoneyBatchBillDomainService.Pass(entity);
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                else
                {
                    Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var errorId = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty));
            }
        }

        #endregion

        #region 查单、删单

        /// <summary>
        /// 单据读取
        /// </summary>
        /// <param name="billNumberID">billnumberid</param>
        /// <returns></returns>
        public VipAddMoneyBatchBillOutput LoadBill(long billNumberID)
        {
            var outEntity = VipAddMoneyBatchBillDomainService.LoadBill(billNumberID);
            // Output-type attribute maps are registered for header and details, mirroring the
            // input mapping in Save.
            var output = mapper.Map<VipAddMoneyBatchBillOutput>(outEntity, x => {
                x.CreateAutoAttributeMaps(typeof(VipAddMoneyBatchBillOutput));
                x.CreateAutoAttributeMaps(typeof(VipAddMoneyBatchBillOutputDetail));
            });


            var outputs = output.Details;
            // 9999 is the value OtherPrepare stores for "no alert day"; it and negatives load as
            // null, e.g. a stored 9999 or -1 becomes null while 30 stays 30.
            output.AlertDay = (output.AlertDay == 9999 ||
         output.AlertDay < 0) ? null : output.AlertDay;
            //单据类型特殊处理保存获取自定义项
            var getProvider = new QueryBillUserDefineDataProvider();
            // The context lives only for the multi-account lookup and the header user-define
            // binding, and is disposed before the detail query below.
            using (IDbContext dbContext = IocManager.Resolve<IDbContextFactory>().Create())
            {
                // The boolean multi-account flag is passed on as 1 or 0.
                var multAccountQueryParams = new MultipleAccountQueryParams
                {
                    AId = output.AID,
                    BillnumberId = output.BillNumberID,
                    BillType = (int)output.BillType,
                    IfMulAccount = output.IfMulAccount ? 1 : 0
                };
                output.MultAType = IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(dbContext, multAccountQueryParams);

                // KId is fixed at 0 for this bill.
                var getEntity = new QueryBillSelectorIndexDto()
                {
                    BId=output.BID,
                    BillNumberId=output.BillNumberID,
                    BillType=output.BillType,
                    DealBId=output.DealBID,
                    DId=output.DID,
                    EId=output.EID,
                    KId=0
                };
                getProvider.UserDefineIndexDataBind(getEntity, output);
            }
            //明细部分
            var getDetailsEntity = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = output.BillNumberID,
                BillType = output.BillType,
            };
            // Detail user-defined data is fetched once per bill and then bound to each detail row.
            var getDetails = getProvider.GetDetailsData(getDetailsEntity);
            //根据明细数据绑定
            if (outputs.Count > 0)
            {
                outputs.ForEach(item =>
                {
                    getProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                });
            }

            return output;
        }


        #endregion

        #region 私有方法
        //单据生成前数据处理
        private void PrepareData(VipAddMoneyBatchBillInput input)
        {

            // Order matters: comment first, then account conversion, maker lookup, money
            // normalisation and finally the alert-day default.
            input.Comment = AutoCreateComment(input.Comment, input.Details, input.EFullName);
            CaculateMultAtype(input);
            DealChecke(input);
            CaculateMoney(input);
            OtherPrepare(input);
        }

     
        private string AutoCreateComment(string comment, List<VipAddMoneyBatchBillInputDetail> details,string efullname)
        {

            // With an empty comment and the auto-resume user setting on, the text names the first
            // detail's card code, so Details must hold at least one row; e.g. card V001 gives
            // "【V001】等会员卡进行储值：" followed by EFullName.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return $"【{details[0].VipCardCode}】等会员卡进行储值：{efullname}";
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            // An empty comment with the setting off yields an empty string rather than null.
            return string.Empty;
        }

        /// <summary>
        /// 计算多账户金额
        /// </summary>
        private void CaculateMultAtype(VipAddMoneyBatchBillInput input)
        {
            // Runs when an account list is given or a single account id is set; a missing CID or
            // Rate is passed as 0.
            if (input.MultAType != null || input.AID != 0)
            {
                //账户转换
                decimal OutMoney = default(decimal);
                // ConvertAtype returns the converted account list and writes the converted total
                // into OutMoney through ref, which becomes TotalInMoney.
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref OutMoney);
                input.TotalInMoney = OutMoney;
            }
        }

        /// <summary>
        /// 处理经手人
        /// </summary>
        private void DealChecke(VipAddMoneyBatchBillInput input)
        {
            // Only a non-empty maker name triggers the lookup; FetchCheckeId fills the id and name
            // through ref, so the input ends with both values as the lookup returned them.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int tFid = 0;
                string tName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref tFid, ref tName);
                input.Maker = tFid;
                input.MakerName = tName;
            }
        }
        /// <summary>
        /// 计算金额
        /// </summary>
        private void CaculateMoney(VipAddMoneyBatchBillInput input)
        {
            // Each N-prefixed amount goes through ToTotal only when it has a value; null stays
            // null.
            if (input.NPreferenceMoney.HasValue)
            {
                input.NPreferenceMoney = Convert.ToDecimal(input.NPreferenceMoney).ToTotal();
            }

            if (input.NTotalInMoney.HasValue)
            {
                input.NTotalInMoney = Convert.ToDecimal(input.NTotalInMoney).ToTotal();
            }

            if (input.NTotalMoney.HasValue)
            {
                input.NTotalMoney = Convert.ToDecimal(input.NTotalMoney).ToTotal();
            }
            // The plain amount fields are then copied from the N-prefixed ones, so a null N-amount
            // also sets the plain field to null.
            input.PreferenceMoney = input.NPreferenceMoney;
            input.TotalInMoney = input.NTotalInMoney;
            input.TotalMoney = input.NTotalMoney;
        }
        /// <summary>
        /// 明细其他数据处理
        /// </summary>
        private void OtherPrepare(VipAddMoneyBatchBillInput input)
        {
            // A null alert day becomes 9999, which LoadBill turns back into null.
            input.AlertDay =
           !input.AlertDay.HasValue ? 9999 : input.AlertDay;
        }
        #endregion



        public BillResultOutput Auditing(VipAddMoneyBatchBillInput input)
        {
            #region
            // A null input gets an error result naming the input type instead of throwing.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", nameof(VipAddMoneyBatchBillInput))
                });
            }

            // Only saved bills, with a positive BillNumberId, can be submitted for audit.
            if (input.BillNumberId == null || input.BillNumberId <= 0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // PrepareData runs before mapping so the audit model sees the same normalised values
            // that Save would store.
            this.PrepareData(input);

            // A plain AutoMapper configuration is built on each call, with convention maps for
            // header and details, not the attribute-based maps used for the entity.
            var reasonModel = new MapperConfiguration(configExpression => {
                configExpression.CreateMap<VipAddMoneyBatchBillInput, AuditingReasonParams>();
                configExpression.CreateMap<VipAddMoneyBatchBillInputDetail, AuditingReasonDetailsParams>();
            }).CreateMapper().Map<AuditingReasonParams>(input);

            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reasonModel.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reasonModel.UserDefineDetail);
            var createReason = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(reasonModel); ;
            // An Error verification result returns at once; the message tells the user the bill
            // was kept as a draft.
            if (createReason.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = reasonModel.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{createReason.Msg}"
                });
            }

            // The submission is logged before the maker's own audit is attempted.
            base.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Auditing, true);

            // A missing maker is passed to MakerAudit as 0.
            var makerAudit = IocManager.Resolve<IBillAuditingActionManager>()
              .MakerAudit(new AuditingWayOfMakerParams()
              {
                  BillNumberID = input.BillNumberId ?? 0,
                  BillType = input.BillType,
                  Maker = input.Maker ?? 0
              });

            // The AuditedPass log entry and any auto-posting need verification and the maker audit
            // to both succeed with the bill marked audited-pass.
            if (createReason.IsSuccess() && makerAudit.IsSuccess() && makerAudit.IfAudit == IfAuditStatus.AuditedPass)
            {
                base.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AuditedPass, true);

                // Auto-posting also needs a non-draft bill and the LIMIT_AUDIT_BILL_AUTO_PASS
                // setting; Pass runs the whole pipeline, including PrepareData, on the same input.
                if (input.Draft != true && TelriDor.Web.Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    var passResult = this.Pass(input);

                    // The AutoPass entry is logged only when posting returned OK, but the pass
                    // result is returned either way.
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        base.RecordBillOperationLog(input.BillNumberId ?? passResult.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AutoPass, false);
                    }

                    // Audit status and bill number are set on the pass result so the caller sees
                    // the bill as audited, whatever the posting outcome.
                    passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    passResult.Result.BillNumberid = input.BillNumberId ?? 0;

                    return passResult;
                }
            }

            // NotSet means the bill needed no audit. The "审核完成" text is reached only when the
            // audit passed but auto-posting was skipped, which for a non-draft bill means the
            // setting was off; every other case reports the bill as submitted.
            var message = createReason.Result(AuditingResult.NotSet)
                ? "\n 单据无需审核！"
                : (input.Draft != true && createReason.IsSuccess() && makerAudit.IsSuccess() && makerAudit.IfAudit == IfAuditStatus.AuditedPass)
                    ? "\n 单据审核完成！"
                    : "\n 单据已经提交审核！";

            // This success result keeps the verification message in MetaData and the bill number
            // from the audit model.
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = reasonModel.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = createReason.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！{message}"
            });
            #endregion
        }
    }
}
