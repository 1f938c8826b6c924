/*
 * Serves the save and post operations for money change bills. Save and Pass follow the same steps:
 * they return the input's own validation result if it is invalid, apply the optional ValueHandler,
 * call PrepareData to fill in the comment and maker, map the input to MoneyChangeBillEntity, and
 * hand that entity to the domain service. A null domain result, a BillHandleResultException and
 * any other exception each become a BillResultOutput, so neither method lets an exception escape.
 * The domain service, calculator and mapper are resolved once in the constructor and shared by
 * both methods.
 */
using System;

using AutoMapper;

using Castle.Core;
using Galbenia.Dependency;
using Galbenia.AutoMappers;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;

using TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill.Dtos;
using TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain;

using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;

using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.BillPublicService.UserDefine.Dto;

namespace TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill
{
    /// <summary>
    /// The interceptor validates method parameters before the call, which fills in the input's
    /// IsValid flag that Save and Pass check first.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class MoneyChangeBillAppService : BillBaseAppService, IMoneyChangeBillAppService
    {
        public IMoneyChangeBillDomainService MoneyChangeBillDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// The domain service and calculator are resolved from the container here, not injected,
        /// and the mapper comes from the base configuration.
        /// </summary>
        public MoneyChangeBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            MoneyChangeBillDomainService = IocManager.Resolve<IMoneyChangeBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();

            mapper = Configuration.Maper;
        }

        public ICreateMapper mapper { get; set; }

        public BillResultOutput Save(MoneyChangeBillInput input)
        {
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

                // PrepareData must run before mapping, because the Comment, Maker and makername it
                // sets are copied into the entity only if they are already on the input.
                PrepareData(input);

                // Maps are created for the header, detail and user-defined DTO types so that the
                // nested Details and user-defined lists convert along with the header.
                var info = mapper.Map<MoneyChangeBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(MoneyChangeBillInput));
                    expression.CreateAutoAttributeMaps(typeof(MoneyChangeBillDetailInput));
                    expression.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                    expression.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                });

                var handleResult = MoneyChangeBillDomainService.Save(info);
                // A null result from the domain service counts as failure; it is logged with the
                // bill code and a generic failure message is returned.
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                else
                {
                    Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }catch(BillHandleResultException blex)
            {
                // A BillHandleResultException carries its own handle result, which is returned as
                // is so the caller sees the domain's message and not a generic one.
                Logger.Error(input.BillCode, blex);

                return new BillResultOutput(blex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an error ID; when it is not empty the ID is added to the
                // failure message so the message can be matched to the log entry.
                var errorId = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);

                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty));
            }
        }

        /// <summary>
        /// Pass follows the same steps as Save, including the same validation and mapping, but
        /// calls the domain Pass method and uses the posting failure messages.
        /// </summary>
        public BillResultOutput Pass(MoneyChangeBillInput input)
        {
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

                var info = mapper.Map<MoneyChangeBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(MoneyChangeBillInput));
                    expression.CreateAutoAttributeMaps(typeof(MoneyChangeBillDetailInput));
                    expression.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                    expression.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                });

                var handleResult = MoneyChangeBillDomainService.Pass(info);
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
            catch (BillHandleResultException blex)
            {
                Logger.Error(input.BillCode, blex);

                return new BillResultOutput(blex.HandleResult);
            }
            catch (Exception ex)
            {
                var errorId = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据过账失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty));
            }
        }

        /// <summary>
        /// The comment is built first, from the names and amount the client sent, before DealChecke
        /// replaces makername.
        /// </summary>
        private void PrepareData(MoneyChangeBillInput input)
        {
            // A null NTotalInMoney is shown as 0 in the generated comment.
            input.Comment = AutoCreateComment(input.Comment, input.AFullName, input.NTotalInMoney ?? 0, input.EFullName);

            DealChecke(input);
            CaculateMoney(input);
        }

        /// <summary>
        /// Returns the comment unchanged if it is not empty. If it is empty and AutoCreateResume is
        /// on, it fills the template; for example, account "Bank", amount 150.5 and handler "Clerk"
        /// give 转款到【Bank】等共150.5元：Clerk. If it is empty and the setting is off, it returns an empty
        /// string, so a null comment becomes empty.
        /// </summary>
        private string AutoCreateComment(string comment, string afullname, decimal NTotalInMoney, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("转款到【{0}】等共{1}元：{2}", afullname, NTotalInMoney, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }

            return string.Empty;
        }

        /// <summary>
        /// Only runs when makername is not empty. FetchCheckeId is given that name and fills the id
        /// and name, which then overwrite Maker and makername. An empty name leaves the Maker sent
        /// by the client unchanged.
        /// </summary>
        private void DealChecke(MoneyChangeBillInput input)
        {
            if (!string.IsNullOrEmpty(input.makername))
            {
                int checkerid = 0;
                string checkername = string.Empty;

                PublicAppCaculator.FetchCheckeId(input.makername, ref checkerid, ref checkername);

                input.Maker = checkerid;
                input.makername = checkername;
            }
        }

        private void CaculateMoney(MoneyChangeBillInput input)
        {
        }
    }
}
