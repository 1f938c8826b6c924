/*
 * Saves VIP cards after checking the input against the database. SaveVipCard returns the first
 * validation error when the input is invalid; otherwise it maps the input to an entity, calls the
 * batch or the single save on the domain service according to IsBatch, and maps the result back.
 * Any exception is logged and returned as an "error" output instead of being thrown.
 * VipCardValidator checks that the employee exists and, for cards that are not value cards, that
 * the card holds no stored balance.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.VipModules.Application.VipCardSign.Dtos;
using TelriDor.Web.VipModules.Core.VipCardSign;
using TelriDor.Web.VipModules.Core.VipCardSign.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Castle.Core;

namespace TelriDor.Web.VipModules.Application.VipCardSign
{
    /// <summary>
    /// 会员卡管理
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class VipCardSignAppService: IVipCardSignAppService, ITransientDependency
    {
        /// <summary>
        /// Used for both directions, each time with attribute maps created for the type being
        /// mapped from.
        /// </summary>
        private readonly ICreateMapper mapper;
        /// <summary>
        /// Settable, and defaults to IocInstance.Log.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public IVipCardSignDomainService VipCardSignDomainService { get; }

        public VipCardSignAppService(IVipCardSignDomainService vipCardSignDomainService, ICreateMapper mapper)
        {
            this.VipCardSignDomainService = vipCardSignDomainService;
            this.mapper = mapper;
        }

        #region 会员卡管理
        /// <summary>
        /// 保存会员卡
        /// </summary>
        /// <param name="vipcard"></param>
        /// <returns></returns>
        public VipCardSaveOutput SaveVipCard(VipCardSaveInput vipcard)
        {
            // Only the first error's message is returned; if Errors is empty, FirstOrDefault with
            // ?. yields a null message, still with code "error".
            if (!vipcard.IsValid)
                return VipCardSaveOutput.Result(vipcard.Errors.FirstOrDefault()?.ErrorMessage, "error");

            try
            {
                // Mapping is configured per call from VipCardSaveInput's attribute maps before
                // converting to the entity.
                var entity = this.mapper.Map<VipCardSaveEntity>(vipcard,ex=>ex.CreateAutoAttributeMaps(typeof(VipCardSaveInput)));

                VipCardSaveOutEntity entityResult = new VipCardSaveOutEntity();
                // Batch and single saves both return a VipCardSaveOutEntity, so the instance
                // created just above is replaced by whichever branch runs.
                if (vipcard.IsBatch)
                {
                    entityResult = this.VipCardSignDomainService.SaveVipCardSignBatch(entity);
                }
                else
                {
                    entityResult = this.VipCardSignDomainService.SaveVipCard(entity);
                }

                // The domain result is mapped back using VipCardSaveOutput's attribute maps.
                return this.mapper.Map<VipCardSaveOutput>(entityResult, ex => ex.CreateAutoAttributeMaps(typeof(VipCardSaveOutput)));
            }
            catch (Exception e)
            {
                // The full exception is logged, but the caller only sees its message in an output
                // coded "error".
                this.Logger.Error(e);
                return VipCardSaveOutput.Result(e.Message, "error");
            }

        }


        #endregion

    }
    /// <summary>
    /// 会员卡校验类
    /// </summary>
    public class VipCardValidator : ValidatorBase
    {
        /// <summary>
        /// Creates a new database context on each Validate call.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public VipCardValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Returns null when the input passes or when the target is not a VipCardSaveInput. Returns
        /// a list of errors for an invalid employee or a BasicException. Rethrows any other
        /// exception wrapped in a new Exception whose message carries a prefix.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            VipCardSaveInput receiveModel = target as VipCardSaveInput;
            List<ValidationResult> errors = new List<ValidationResult>();
            if (receiveModel == null)
            {
                return null;
            }
            try
            {
                // The using block disposes the context after both queries.
                using (var dbcontext = _dbConnectionFactory.Create())
                {
                    //判断是否为职员
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    string sqlQueryStr = string.Empty;
                    // TOP 1 1 only tests whether a matching employee row exists; no employee data
                    // is read.
                    sqlQueryStr = "SELECT TOP 1 1 FROM dbo.Bas_Employee WHERE EID = @EID and sonnum = 0 and deleted = 0";
                    dbParameters.Add("@EID", receiveModel.EId);
                    IHashObject employee = CustomDapperExtensions.SelectFirstRow(dbcontext, sqlQueryStr, dbParameters);
                    // A null or empty first row means no match; the error is keyed to "eid".
                    if (employee == null || employee.Count <= 0)
                    {
                        return errors.AddError($" {receiveModel.EfullName} 是无效的职员！", "eid");
                    }

                    // The balance check runs only for cards that are not value cards. For example,
                    // IsValueCard = false with a card whose BalanceChargeMoney is 50 produces the
                    // stored-balance error.
                    if (!receiveModel.IsValueCard)
                    {
                        // The parameter set from the employee query is reused, so @EID is still
                        // bound alongside @VipCardId.
                        dbParameters.Add("@VipCardId", receiveModel.KeyWord);
                        //验证  储值账户是否有余额
                        IHashObject baselanBhMoney = CustomDapperExtensions.SelectFirstRow(dbcontext,
                            @"SELECT TOP 1 1 FROM Bas_VipCard WHERE Id = @VipCardId AND BalanceChargeMoney <> 0",
                            dbParameters, null, null);

                        if (baselanBhMoney != null && baselanBhMoney.Count > 0)
                        {
                            // Thrown so that the BasicException handler below turns it into a
                            // single error with an empty member name.
                            throw new BasicException("会员卡已有储值余额，不能取消会员储值！");
                        }
                    }

                    // Null here means validation passed.
                    return null;
                }
            }
            catch (BasicException e)
            {
                errors.AddError(e.Message, "");
                return errors;
            }
            catch (Exception e)
            {
                throw new Exception("会员卡数据校验过程：" + e.Message);
            }
        }
    }
}
