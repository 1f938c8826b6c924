/*
 * Turns a submitted transfer bill into a saved, posted or audit-submitted bill. Save and Pass
 * share one pipeline: reject invalid input, let the optional ValueHandler adjust it, run
 * PrepareData to fill the summary, maker and totals, map the input to AllotBillEntity, and hand it
 * to the domain service. Nulls and exceptions from that pipeline become BillResultOutput failures
 * instead of propagating. Auditing requires an already saved bill, reruns PrepareData and submits
 * an audit request. When the maker-stage audit passes on a non-draft bill and auto-pass is
 * enabled, Auditing then calls Pass itself.
 */
using System;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Logger;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using Galbenia.AutoMappers;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBill
{
    public partial class AllotBillAppService
    {
        #region 保存单据
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input">单据数据</param>
        /// <returns>
        /// true:保存成功,BillNumberID赋值为下一单BillNumberID
        /// false:保存失败,错误信息保存在Message字段中
        /// </returns>
        public BillResultOutput Save(AllotBillInput input)
        {
            // Invalid input is returned as its own result before any handler, mapping or domain
            // call runs, so nothing is mutated or persisted.
            if (!input.IsValid) { return input.AsResult(); }

            try
            {
                //保存前数据准备
                if (ValueHandler != null)
                {
                    // Runs before PrepareData, so any values it sets are what the summary, maker
                    // lookup and totals are computed from.
                    ValueHandler.HandleObject(input);
                }

                //保存数据前的准备
                PrepareData(input);

                // Registers auto-attribute maps for the header, the detail rows and both
                // user-defined DTO types, so this single Map call can convert the whole bill graph
                // into the entity.
                var inputToBillEntirached = mapper.Map<AllotBillEntity>(input, cfg =>
                {
                    //主表
                    cfg.CreateAutoAttributeMaps(typeof(AllotBillInput));
                    cfg.CreateAutoAttributeMaps(typeof(AllotBillInputDetail));
                    cfg.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                    cfg.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                });

                //域层执行保存
                var r = AllotBillDomainService.Save(inputToBillEntirached);

                // A null from the domain layer is logged with the bill code and reported as a
                // plain failure rather than as an exception.
                if (r != null)
                {
                    return new BillResultOutput(r);
                }
                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                // This exception carries a ready-made BillHandleResult, which is passed back
                // unchanged so the caller sees the domain's own message.
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // The logger returns an id for the logged exception; when that id is non-empty it
                // is appended to the user message, otherwise only the generic failure text is
                // shown.
                string exid = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(exid) ? ("异常ID：" + exid) : string.Empty));
            }
        }
        #endregion

        #region 保存并过账
        /// <summary>
        /// 保存并过账
        /// </summary>
        /// <param name="input">单据数据</param>
        /// <returns>
        /// true:保存成功,BillNumberID赋值为下一单BillNumberID
        /// false:保存失败,错误信息保存在Message字段中
        /// </returns>
        public BillResultOutput Pass(AllotBillInput input)
        {
            // Same pipeline as Save; only the domain call differs, and the failure texts refer to
            // posting instead of saving.
            if (!input.IsValid) { return input.AsResult(); }

            try
            {
                //保存前数据准备
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                //保存数据前的准备
                PrepareData(input);

                var inputToBillEntirached = mapper.Map<AllotBillEntity>(input, cfg =>
                {
                    //主表
                    cfg.CreateAutoAttributeMaps(typeof(AllotBillInput));
                    cfg.CreateAutoAttributeMaps(typeof(AllotBillInputDetail));
                    cfg.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                    cfg.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                });

                //域层执行保存
                var r = AllotBillDomainService.Pass(inputToBillEntirached);

                if (r != null)
                {
                    return new BillResultOutput(r);
                }
                else
                {
                    this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string exid = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(exid) ? ("异常ID：" + exid) : string.Empty));
            }
        }
        #endregion

        #region 保存数据前的准备

        #region 数据准备
        /// <summary>
        /// 数据准备
        /// </summary>
        /// <param name="input"></param>
        void PrepareData(AllotBillInput input)
        {
            // Precondition: Details must contain at least one row, because the first row's product
            // name feeds the summary, and an empty list makes the indexer throw. IfCargo picks the
            // outbound warehouse name when true and the inbound one otherwise.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.IfCargo ? input.KOutFullName : input.KInFullName, input.EFullName);


            DealChecke(input);//处理经手人

            CaculateMoney(input);
        }

        #region 自动生成摘要
        /// <summary>
        /// 自动生成摘要
        ///     1-整单同品名取品名
        ///     2-整单不同品名取“多品种”
        ///         格式：
        ///             调拨“*A货品*”等货到*B仓库*：*C职员*
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="fullname"></param>
        /// <param name="kfullname"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string fullname, string kfullname, string efullname)
        {
            // There are three outcomes. An empty comment with AutoCreateResume on yields a
            // generated summary: product A, warehouse B and employee C give 调拨【A】等货到【B】：C. A
            // non-empty comment is kept as is, and a null or empty comment with the setting off
            // becomes string.Empty.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("调拨【{0}】等货到【{1}】：{2}",
                    fullname, kfullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        #endregion

        #region 处理经手人的名称和id
        private void DealChecke(AllotBillInput input)
        {

            // Only a non-empty MakerName triggers the lookup. Maker and MakerName are then both
            // overwritten with what FetchCheckeId hands back through its ref arguments, which
            // start as 0 and an empty string.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int makerid = 0; string makername = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref makerid, ref makername);
                input.Maker = makerid;
                input.MakerName = makername;
            }

        }
        #endregion

        #region 金额计算
        private void CaculateMoney(AllotBillInput input)
        {
            // Totals are reset first, so running PrepareData more than once (as Auditing followed
            // by Pass does) recomputes them instead of adding to the earlier sums.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            foreach (var detaile in input.Details)
            {
                // Each non-null quantity and amount is converted in place with ToQty and ToTotal
                // before being summed, so the header totals are built from the same values the
                // rows keep.
                if (detaile.Qty != null)
                {
                    detaile.Qty = Convert.ToDecimal(detaile.Qty).ToQty();
                }
                if (detaile.Total != null)
                {
                    detaile.Total = Convert.ToDecimal(detaile.Total).ToTotal();
                }
                // Null quantities or amounts count as zero in the totals but stay null on the row;
                // for example, rows with Qty 2, null and 3.5 give TotalQty 5.5.
                input.TotalQty += detaile.Qty != null ? Convert.ToDecimal(detaile.Qty) : 0;
                input.TotalMoney += detaile.Total != null ? Convert.ToDecimal(detaile.Total) : 0;
            }
        }
        #endregion

        #endregion

        #endregion

        #region 单据审核
        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(AllotBillInput input)
        {
            // Unlike Save and Pass, audit input is not checked with IsValid; only null input and
            // an unsaved bill are rejected here. PrepareData below runs outside any try block, so
            // its exceptions reach the caller.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "AllotBillInput")
                });
            }
            // A bill id of zero or less means the bill has never been saved, so there is nothing
            // to submit.
            if (input.BillNumberId <= 0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            //保存数据前的准备
            PrepareData(input);
            //审核操作
            var autoMaper = new MapperConfiguration(configExpression =>
            {
                //单据数据
                configExpression.CreateMap<AllotBillInput, AuditingReasonParams>();
                configExpression.CreateMap<AllotBillInputDetail, AuditingReasonDetailsParams>();
            });
            // A fresh mapper configuration copies the header and detail fields into the audit
            // request; user-defined index and detail data are then copied separately by the two
            // binders.
            AuditingReasonParams auditingReason = autoMaper.CreateMapper().Map<AuditingReasonParams>(input);
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditingReason.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditingReason.UserDefineDetail);

            // The audit provider is resolved on each call, and its result decides between the
            // error reply and the logging and maker-audit path.
            var saveResult =
                this.IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(auditingReason);

            //审核日志
            if (saveResult.Result(AuditingResult.Error))
            {
                // On an audit error the reply is an error whose message says the bill remains
                // saved as a draft and includes the provider's reason.
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditingReason.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}",
                                            input.BillCode, saveResult.Msg)
                });
            }
            else
            {
                // The submission is logged before the maker audit runs, whatever that audit's
                // outcome.
                this.RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0,
                                              input.EID ?? 0, input.DID ?? 0,
                                              input.TotalMoney ?? 0, BillOperationType.Auditing, true);
                IBillAuditingActionManager actionManager = IocManager.Resolve<IBillAuditingActionManager>();
                IBillAuditingActionManager s1 = actionManager;
                // Requests the maker-stage audit for this bill, passing Maker or 0 when it is
                // unset; the returned IfAudit status decides whether auto-posting is considered.
                var makerAuditResult = s1.MakerAudit(new AuditingWayOfMakerParams
                {
                    BillNumberID = input.BillNumberId,
                    BillType = input.BillType,
                    Maker = input.Maker ?? 0
                });
                // Auto-posting needs all of the following: a successful audit save, a successful
                // maker audit with status AuditedPass, a non-draft bill and the
                // LIMIT_AUDIT_BILL_AUTO_PASS setting.
                if (saveResult.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
                {
                    //日志：完成制单人审核
                    this.RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0,
                              input.TotalMoney ?? 0, BillOperationType.AuditedPass, true);
                    //如果保存并制单人审核通过，并且自动过账为通过
                    if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        //过账
                        BillResultOutput passResult = Pass(input);

                        //过账结果成功则直接返回
                        if (passResult.Result.Type == MsgType.WithOk)
                        {
                            // The AutoPass entry is logged only when posting returned WithOk; a
                            // failed posting result is still returned to the caller.
                            this.RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0,
                              input.TotalMoney ?? 0, BillOperationType.AutoPass, false);
                        }

                        // These fields are set whatever the posting outcome, so the caller gets
                        // the bill id and the passed audit status even when posting failed.
                        passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                        passResult.Result.BillNumberid = input.BillNumberId;
                        return passResult;
                    }
                }

                // The suffix depends on the provider result. NotSet says no audit is needed, and a
                // non-draft bill meeting the same passing conditions says the audit is complete.
                // Every other case, including drafts that passed the maker audit, says the bill
                // was submitted for audit.
                var infoadd = saveResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : (!input.Draft && saveResult.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass ? "\n 单据审核完成！" : "\n 单据已经提交审核！");
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditingReason.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithOk,
                    MetaData = saveResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + infoadd
                });
            }
        }
        #endregion
    }
}
