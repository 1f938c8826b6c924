/*
 * Backs the discount promotion bill screen with three entry points. NewBill builds a blank output
 * with defaults taken from the current user and configuration. Save normalizes a submitted input
 * by PromoType, maps it with its detail rows to a domain entity and hands it to the domain
 * service. LoadBill maps a stored bill back to the output shape. Save turns a null domain result,
 * a BillHandleResultException or any other exception into a BillResultOutput instead of throwing.
 * ValueHandler and Logger are not set by the constructor, so Save checks ValueHandler for null and
 * Logger falls back to IocInstance.Log.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.DiscountPromoRuleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill;
using TelriDor.Web.FrameWorks;
using System;
using System.Globalization;

namespace TelriDor.Web.CoreModules.Application.Sale.DiscountPromoRuleBill
{
    /// <summary>
    /// 限时限价服务实现
    /// </summary>
    public class DiscountPromoRuleBillAppService : IDiscountPromoRuleBillAppService, ITransientDependency
    {
        #region **********************属性**********************

        ///  <summary>
        ///  限时限价单据领域服务
        ///  </summary>
        public IDiscountPromoRuleBillDomainService PromoRuleBillDomainService { get; }

        /// <summary>
        /// 计算服务
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// 公共应用服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        ///  <summary>
        ///  对象映射
        ///  </summary>
        public ICreateMapper mapper { get; set; }

        ///  <summary>
        ///  对象值处理
        ///  </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// 日志服务
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        #endregion

        #region *********************构造函数*********************

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="promoRuleBillDomainService">价格促销单据领域服务</param>
        /// <param name="publicAppCaculator">计算服务</param>
        /// <param name="publicAppService">公共应用服务</param>
        /// <param name="mapper">映射</param>
        public DiscountPromoRuleBillAppService(IDiscountPromoRuleBillDomainService promoRuleBillDomainService,
            IPublicAppCaculator publicAppCaculator,
            IPublicAppService publicAppService,
            ICreateMapper mapper
            )
        {
            // The constructor only stores these four dependencies; ValueHandler stays null unless
            // something assigns it through its setter afterwards, which is why Save tests it
            // before use.
            this.PromoRuleBillDomainService = promoRuleBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
            this.PublicAppService = publicAppService;
            this.mapper = mapper;
        }

        #endregion

        #region  ************************新建************************

        /// <summary>
        /// 新建单据
        /// </summary>
        /// <returns></returns>
        public DiscountPromoRuleBillOutput NewBill()
        {
            // A fresh output has ID 0, and that zero is what the bill-code request below receives
            // as Output.ID.
            DiscountPromoRuleBillOutput Output = new DiscountPromoRuleBillOutput();
            //操作员
            Output.MakerName = Config.UserInfoSetting.UserName;
            // When IfSType is false the current user's SID and SFullName are copied in; otherwise
            // both stay at their defaults, 0 and null.
            if (!Config.UserConfigSetting.IfSType)
            {
                //供应商初始化
                Output.SID = Config.UserInfoSetting.SID;
                Output.SFullName = Config.UserInfoSetting.SFullName;
            }
            // Dates are written as yyyy-MM-dd with the invariant format info, so the text does not
            // follow the thread culture's calendar; the default window starts today and ends seven
            // days later, e.g. day 3 of a month gives an end on day 10.
            Output.StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
            Output.EndDate = DateTime.Now.Date.AddDays(7).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
            Output.CreateDate = DateTime.Now.Date.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
            // With IfBillCode off the code is left empty; otherwise it is generated from fixed
            // arguments plus the current month and day as unpadded strings (month 3 becomes "3",
            // not "03"), the start date text and the bill ID.
            if (!Config.UserConfigSetting.IfBillCode)
            {
                Output.BillCode = string.Empty;
            }
            else
            {
                Output.BillCode = PublicAppService.GetBillCode(8888, DateTime.Now.Month + "", DateTime.Now.Day + "", Output.StartDate, "CXZC", 0, Output.ID, string.Empty, "", "", "", false);
            }

            // WhichDay, WhichWeek and WhichDayOfWeek default to 1, the same placeholder values
            // PrepareData writes into the schedule fields a promotion type does not use, so a new
            // bill and a normalized saved bill agree on them.
            Output.rad1 = true;
            Output.rad31 = true;
            Output.StartTime = "00:00:00";
            Output.EndTime = "23:59:00";
            Output.WhichDay = 1;
            Output.WhichWeek = 1;
            Output.WhichDayOfWeek = "1";
            Output.PConfig = 1;
            Output.Discount = 1;
            return Output;
        }

        #endregion

        #region ************************保存单据******************

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(DiscountPromoRuleBillInput input)
        {
            // All failure paths return a BillResultOutput: a null domain result and a general
            // exception both get a generic failure message, while a BillHandleResultException
            // returns the result it carries.
            try
            {
                // ValueHandler is optional; when it is present it processes the input object
                // before PrepareData and the mapping see it.
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                ////处理数据
                PrepareData(input);
                ////值对象转换到领域实体
                DiscountPromoRuleBillEntity domainEntity = mapper.Map<DiscountPromoRuleBillEntity>(input, config =>
                {
                    // The map configuration is built on every call from auto attribute maps for
                    // the input type and each detail row type; DBTypeDetails reuses
                    // PromoRuleBill_BTypeInput, so it needs no entry of its own.
                    config.CreateAutoAttributeMaps(typeof(DiscountPromoRuleBillInput));
                    config.CreateAutoAttributeMaps(typeof(PromoRuleBill_VipInput));
                    config.CreateAutoAttributeMaps(typeof(PromoRuleBill_KTypeInput));
                    config.CreateAutoAttributeMaps(typeof(PromoRuleBill_ETypeInput));
                    config.CreateAutoAttributeMaps(typeof(PromoRuleBill_BTypeInput));
                    config.CreateAutoAttributeMaps(typeof(PromoRuleBill_STypeInput));
                    config.CreateAutoAttributeMaps(typeof(PromotionDiscount_PTypeInput));
                });

                // The domain service performs the save; a null result counts as failure and is
                // logged together with the bill code.
                BillHandleResult handleResult =PromoRuleBillDomainService.Save(domainEntity);

                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                else
                {
                    Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException bEx)
            {
                // The exception's own HandleResult is returned as is, so the outcome built by the
                // domain layer reaches the caller unchanged.
                Logger.Error(input.BillCode, bEx);
                return new BillResultOutput(bEx.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an error ID here; when it is non-empty it is appended to
                // the message, e.g. an ID of abc yields 单据保存失败！异常ID：abc, and when it is empty only
                // the base message remains.
                string ErrorId = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex); ;
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(ErrorId) ? "异常ID：" + ErrorId : string.Empty));
            }

        }

        #endregion

        #region ************************加载单据************************

        /// <summary>
        /// 加载单据
        /// </summary> 
        /// <param name="id"></param>
        /// <param name="PromotionType">促销类型，0：满减促销；1：优惠促销；2：赠送金额/积分；3：库存折扣</param>
        /// <returns></returns>
        public DiscountPromoRuleBillOutput LoadBill(int id, int PromotionType)
        {
            // Both arguments go straight to the domain service; this method checks neither of
            // them.
            DiscountPromoRuleBillOutputEntity domainEntity = PromoRuleBillDomainService.LoadBill(id, PromotionType);
            DiscountPromoRuleBillOutput Output = mapper.Map<DiscountPromoRuleBillOutput>(domainEntity, cfg =>
            {
                // Unlike Save, these maps are declared explicitly for each type pair; the output's
                // DBTypeDetails list has the same element type as BTypeDetails, so the BType pair
                // is the only map that element type needs.
                cfg.CreateMap<DiscountPromoRuleBillOutputEntity, DiscountPromoRuleBillOutput>();
                cfg.CreateMap<Core.Sale.PromoRuleBill.Domain.PromoRuleBill_VipOutputEntity, PromoRuleBill_VipOutput>();
                cfg.CreateMap<Core.Sale.PromoRuleBill.Domain.PromoRuleBill_KTypeOutputEntity, PromoRuleBill_KTypeOutput>();
                cfg.CreateMap<Core.Sale.PromoRuleBill.Domain.PromoRuleBill_ETypeOutputEntity, PromoRuleBill_ETypeOutput>();
                cfg.CreateMap<Core.Sale.PromoRuleBill.Domain.PromoRuleBill_BTypeOutputEntity, PromoRuleBill_BTypeOutput>();
                cfg.CreateMap<Core.Sale.PromoRuleBill.Domain.PromoRuleBill_STypeOutputEntity, PromoRuleBill_STypeOutput>();
                cfg.CreateMap<PromotionDiscount_PTypeOutputEntity, PromotionDiscount_PTypeDetailOutput>();
            });
            return Output;
        }

        #endregion

        #region ************************私有方法************************

        /// <summary>
        /// 处理数据
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(DiscountPromoRuleBillInput input)
        {
            //满额促销
            if (input.PromoType == 0)
            {
                //是否每周一
                input.EveryMon = 0;
                //是否每周二
                input.EveryTue = 0;
                //是否每周四
                input.EveryThur = 0;
                //是否每周三
                input.EveryWed = 0;
                //是否每周五
                input.EveryFri = 0;
                //是否每周六
                input.EverySat = 0;
                //是否每周日
                input.EverySun = 0;

                // For PromoType 0 all seven weekday flags are cleared and WhichDay, WhichDayOfWeek
                // and WhichWeek are reset to 1, so none of the client's schedule detail is kept.
                input.WhichDay = 1;
                input.WhichDayOfWeek = "1";
                input.WhichWeek = 1;
            }
            //组合折让促销
            else if (input.PromoType == 1)
            {
                // PromoType 1 keeps the client's weekday flags and resets only the day,
                // day-of-week and week fields.
                input.WhichDay = 1;
                input.WhichDayOfWeek = "1";
                input.WhichWeek = 1;
            }
            //每月促销
            else if (input.PromoType == 2)
            {
                //是否每周一
                input.EveryMon = 0;
                //是否每周二
                input.EveryTue = 0;
                //是否每周四
                input.EveryThur = 0;
                //是否每周三
                input.EveryWed = 0;
                //是否每周五
                input.EveryFri = 0;
                //是否每周六
                input.EverySat = 0;
                //是否每周日
                input.EverySun = 0;
                // PromoType 2 clears the weekday flags but keeps WhichDay, so a client value such
                // as 15 survives while WhichWeek and WhichDayOfWeek go back to 1.
                input.WhichDayOfWeek = "1";
                input.WhichWeek = 1;
            }
            //每周促销
            else if (input.PromoType == 3)
            {
                //是否每周一
                input.EveryMon = 0;
                //是否每周二
                input.EveryTue = 0;
                //是否每周四
                input.EveryThur = 0;
                //是否每周三
                input.EveryWed = 0;
                //是否每周五
                input.EveryFri = 0;
                //是否每周六
                input.EverySat = 0;
                //是否每周日
                input.EverySun = 0;
                // PromoType 3 clears the weekday flags and keeps WhichWeek and WhichDayOfWeek; a
                // PromoType outside 0 to 3 matches no branch and leaves the input exactly as sent.
                input.WhichDay = 1;
            }
        }
        #endregion

    }
}
