/*
 * Recomputes a purchase bill's header totals and submits a saved bill for auditing. CaculateMoney
 * rounds each detail line's quantities and amounts in place and sums them into the header. On an
 * initial bill it also seeds the completed quantity and amount and picks a settle style and state.
 * Auditing runs PrepareData, maps the bill into audit parameters, verifies them through
 * IBillAuditingProvider, logs the operation and hands the bill to IBillAuditingActionManager. When
 * the maker status is Auditing and automatic passing is enabled, it calls Pass.
 * ExistsGenerateBuyBill passes its id straight to the domain service.
 */
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using System;
using System.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System.Data.SqlClient;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Galbenia.Web;
using AutoMapper;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;



using Castle.Core;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Logger;
using TelriDor.Web.Caches;



namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill
{
    /// <summary>
    /// service体
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public partial class BuyBillAppService : BillBaseAppService, IBuyBillAppService
    {
        /// <summary>
        /// 金额计算
        /// </summary>
        private void CaculateMoney(BuyBillInput input)
        {

            // record is the same object as input, so PreferenceMoney is set on input itself. It is
            // derived from NPreferenceMoney through PublicAppCaculator.Currency, with a null
            // currency id or rate passed as 0.
            BuyBillInput record = input;
            record.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
            // The header NCompleteTotal is rounded with ToTotal before IniCompleteTotal is
            // derived, so both Ini values come from the same rounded figure.
            if (input.IsIni)
            {
                if (input.NCompleteTotal != null)
                {
                    input.NCompleteTotal = Convert.ToDecimal(input.NCompleteTotal).ToTotal();
                }
                input.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
                input.IniNCompleteTotal = input.NCompleteTotal;
            }

            //单据总数量
            input.TotalQty = 0M;

            //单据总金额
            input.TotalMoney = 0M;

            //单据本位币总金额合计
            input.NTotalMoney = 0M;

            //单据服务折扣金额
            input.ServiceDiscountMoney = 0M;

            //单据本位币服务折扣金额
            input.NServiceDiscountMoney = 0M;

            //单据般折扣金额
            input.DiscountMoney = 0M;

            //单据本位币总般折扣金额
            input.NDiscountMoney = 0M;

            //单据税额
            input.TaxMoney = 0M;
            //单据本位币总税额
            input.NTaxMoney = 0M;

            // This sum grows only inside the IsIni branch, so on a non-initial bill it stays 0; it
            // is read only by the settle decision after the loop.
            decimal? totalCompleteQty = 0;
            // Each line's values are rounded in place before they are added, so the header totals
            // equal the sum of the stored line values. For example, Qty 2 and 3 give TotalQty 5,
            // and a null Qty adds 0.
            foreach (var detailrecord in input.Details)
            {
                if (detailrecord.Qty != null)
                {
                    detailrecord.Qty = Convert.ToDecimal(detailrecord.Qty).ToQty();
                }
                if (detailrecord.TaxTotal != null)
                {
                    detailrecord.TaxTotal = Convert.ToDecimal(detailrecord.TaxTotal).ToTotal();
                }
                if (detailrecord.NTaxTotal != null)
                {
                    detailrecord.NTaxTotal = Convert.ToDecimal(detailrecord.NTaxTotal).ToTotal();
                }

                //单据总数量
                input.TotalQty = input.TotalQty + (detailrecord.Qty == null ? 0 : Convert.ToDecimal(detailrecord.Qty));
                //单据总金额
                input.TotalMoney = input.TotalMoney + (detailrecord.TaxTotal == null ? 0 : Convert.ToDecimal(detailrecord.TaxTotal));
                //单据本位币总金额合计
                input.NTotalMoney = input.NTotalMoney + (detailrecord.NTaxTotal == null ? 0 : Convert.ToDecimal(detailrecord.NTaxTotal));
                //完成数量与金额,首次保存初始化
                if (input.IsIni)
                {
                    if (detailrecord.CompleteQTY != null)
                    {
                        detailrecord.CompleteQTY = Convert.ToDecimal(detailrecord.CompleteQTY).ToQty();
                    }
                    if (detailrecord.NMPrice != null)
                    {
                        detailrecord.NMPrice = Convert.ToDecimal(detailrecord.NMPrice).ToPrice();
                    }
                    detailrecord.IniCompleteQTY = detailrecord.CompleteQTY;
                    // Nullable multiplication gives null when CompleteQTY or NMPrice is null; for
                    // example, 4 × 2.5 gives 10. A null product reaches Currency as 0 through the
                    // ?? operator.
                    detailrecord.IniNCompleteTotal = detailrecord.CompleteQTY * detailrecord.NMPrice;
                    detailrecord.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, detailrecord.IniNCompleteTotal ?? 0, input.Rate ?? 0, "0");
                    // NCompleteTotal takes the home-currency product computed above, and
                    // CompleteTotal takes the Currency result.
                    detailrecord.NCompleteTotal = detailrecord.IniNCompleteTotal;
                    detailrecord.CompleteTotal = detailrecord.IniCompleteTotal;
                    // A null CompleteQTY counts as zero in this running sum.
                    totalCompleteQty = totalCompleteQty + (detailrecord.CompleteQTY ?? 0);
                }
                if (detailrecord.DiscountTotal != null)
                {
                    detailrecord.DiscountTotal = Convert.ToDecimal(detailrecord.DiscountTotal).ToTotal();
                }
                if (detailrecord.NDiscountTotal != null)
                {
                    detailrecord.NDiscountTotal = Convert.ToDecimal(detailrecord.NDiscountTotal).ToTotal();
                }

                if (detailrecord.TaxMoney != null)
                {
                    detailrecord.TaxMoney = Convert.ToDecimal(detailrecord.TaxMoney).ToTotal();
                }
                if (detailrecord.NTaxMoney != null)
                {
                    detailrecord.NTaxMoney = Convert.ToDecimal(detailrecord.NTaxMoney).ToTotal();
                }
                // Service lines add their discounts to ServiceDiscountMoney and other lines add
                // them to DiscountMoney, while tax below is summed for every line alike.
                if (detailrecord.IsService)
                {
                    //折扣合计 分本位币 单位合计
                    input.ServiceDiscountMoney = input.ServiceDiscountMoney + (detailrecord.DiscountTotal == null ? 0 : Convert.ToDecimal(detailrecord.DiscountTotal));
                    input.NServiceDiscountMoney = input.NServiceDiscountMoney + (detailrecord.NDiscountTotal == null ? 0 : Convert.ToDecimal(detailrecord.NDiscountTotal));
                }
                else
                {
                    //折扣合计 分本位币 单位合计
                    input.DiscountMoney = input.DiscountMoney + (detailrecord.DiscountTotal == null ? 0 : Convert.ToDecimal(detailrecord.DiscountTotal));
                    input.NDiscountMoney = input.NDiscountMoney + (detailrecord.NDiscountTotal == null ? 0 : Convert.ToDecimal(detailrecord.NDiscountTotal));
                }



                //税额合计 分本位币 单位合计
                input.TaxMoney = input.TaxMoney + (detailrecord.TaxMoney == null ? 0 : Convert.ToDecimal(detailrecord.TaxMoney));
                input.NTaxMoney = input.NTaxMoney + (detailrecord.NTaxMoney == null ? 0 : Convert.ToDecimal(detailrecord.NTaxMoney));

            }


            // Settle style and state are chosen only on an initial bill; otherwise the incoming
            // values are left as they are.
            if (input.IsIni)
            {
                // With no completed amount and no completed quantity the bill is marked NoSettle
                // and NoSettled. A null NCompleteTotal fails this test (null == 0 is false) and
                // falls into the next branch, where neither state comparison holds, so SettleState
                // keeps its incoming value.
                if (input.NCompleteTotal == 0 && totalCompleteQty == 0)
                {
                    input.SettleStyle = (int)TelriDor.Web.Models.Finance.BillXSettleStyle.NoSettle;
                    input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.NoSettled;
                }
                else if (input.NCompleteTotal != 0 && totalCompleteQty == 0)
                {

                    input.SettleStyle = (int)TelriDor.Web.Models.Finance.BillXSettleStyle.MoneySettle;
                    // With NTotalMoney 100, an NCompleteTotal of 40 gives PartSettle and 100 gives
                    // Settled; 120 matches neither test and leaves SettleState unchanged.
                    if (input.NCompleteTotal < input.NTotalMoney && input.NCompleteTotal != null && input.NCompleteTotal != null)
                    {
                        input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.PartSettle;
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.Settled;
                    }
                }
                else if (totalCompleteQty > 0)
                {
                    input.SettleStyle = (int)TelriDor.Web.Models.Finance.BillXSettleStyle.MoneyAndQuantitySettle;
                    if (input.NCompleteTotal < input.NTotalMoney && input.NCompleteTotal != null && input.NCompleteTotal != null)
                    {
                        input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.PartSettle;
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.Settled;
                    }
                }
            }
        }

        /// <summary>
        /// 审核
        /// </summary>
        public BillResultOutput Auditing(BuyBillInput input)
        {
            // A null input is reported as an error result instead of throwing.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = string.Format("数据异常：{0}", "BuyBillInput") });
            }

            // Only a bill that already has a positive BillNumberId, i.e. a saved bill, can be
            // submitted.
            if (input.BillNumberId <= 0L)
            {
                return new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = "提交审核的单据必须已经保存" });
            }
            // PrepareData runs before mapping, so the audit parameters carry the prepared values.
            PrepareData(input);//最后准备数据

            // A mapper configuration is built on every call; it maps the header and detail types
            // by AutoMapper's matching member names.
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<BuyBillInput, AuditingReasonParams>();
                configExpression.CreateMap<BuyBillInputDetail, AuditingReasonDetailsParams>();
            });

            var autoMapper = config.CreateMapper();

            var reasonParams = autoMapper.Map<AuditingReasonParams>(input);
            // User-defined index and detail data are copied separately through billAppUtils after
            // the automatic mapping.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reasonParams.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reasonParams.UserDefineDetail);
            var provider = IocManager.Resolve<IBillAuditingProvider>();
            var result = provider.SaveAuditingVerify(reasonParams);
            // An Error verify result returns at once with a message that the bill stayed a draft;
            // no operation log or maker audit happens in that case.
            if (result.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult() { BillNumberid = reasonParams.BillNumberId, State = BillHandleState.Error, Type = MsgType.WithError, Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, result.Msg) });
            }
            // The Auditing log entry is written for every verify result other than Error, before
            // the maker audit is requested.
            RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Auditing, true);
            //提交审核
            var manager = IocManager.Resolve<IBillAuditingActionManager>();
            var markerResult = manager.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberId,
                BillType = input.BillType,
                Maker = input.Maker
            });

            // Auto-pass needs a successful verify, a successful maker audit that reports the
            // Auditing status, a non-draft bill and the LIMIT_AUDIT_BILL_AUTO_PASS setting.
            if (result.IsSuccess() && markerResult.IsSuccess() && markerResult.IfAudit == Models.Auditing.IfAuditStatus.Auditing)
            {
                RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AuditedPass, true);
                if (!input.Draft && TelriDor.Web.Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    //如果开启单据自动审核： 则立即执行审核操作
                    BillResultOutput passOutput = Pass(input);
                    if (passOutput.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AutoPass, false);
                    }
                    // AuditStatu and BillNumberid are overwritten whatever Pass returned; only a
                    // WithOk pass adds the AutoPass log entry.
                    passOutput.Result.AuditStatu = Models.Auditing.IfAuditStatus.Auditing;
                    passOutput.Result.BillNumberid = input.BillNumberId;
                    return passOutput;
                }
            }


            // NotSet yields "no audit needed". The middle case repeats the auto-pass test without
            // the limit setting, so it is reached only when automatic passing is off, and it
            // reports the audit as complete; anything else reports the bill as submitted.
            string msg = result.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : ((!input.Draft && result.IsSuccess() && markerResult.IsSuccess() && markerResult.IfAudit == Models.Auditing.IfAuditStatus.Auditing) ? "\n 单据审核完成！" : "\n 单据已经提交审核！");

            // The verify message travels back as MetaData, beside the save-success text and the
            // chosen suffix.
            return new BillResultOutput(new BillHandleResult() { BillNumberid = reasonParams.BillNumberId, State = BillHandleState.Success, Type = MsgType.WithOk, MetaData = result.Msg, Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + msg });
        }


        public IHashObject ExistsGenerateBuyBill(long billnumberid)
        {
            // The bill number id goes to BuyBillDomainService unchanged, and its IHashObject
            // result is returned as is.
            return BuyBillDomainService.ExistsGenerateBuyBill(billnumberid);
        }
    }
}
