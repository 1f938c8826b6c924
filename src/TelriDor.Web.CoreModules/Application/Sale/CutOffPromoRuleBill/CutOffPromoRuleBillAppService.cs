/*
 * Serves the cut-off promotion rule bill by building defaults for a new bill, saving a submitted
 * bill and loading a stored one. Save runs optional null-value handling, then auto-maps the input
 * DTO and its detail lists onto a CutOffPromoRuleBillEntity and hands it to the domain service.
 * LoadBill works the other way: it asks the domain service for an output entity and maps it and
 * its nested details onto CutOffPromoRuleBillOutput. The three collaborators come in through the
 * constructor. ValueHandler and Logger are settable properties, and Logger starts as
 * IocInstance.Log. Save reports each failure path as a BillResultOutput and does not throw it to
 * the caller.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.CutOffPromoRuleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.CutOffPromoRuleBill;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.CoreModules.Application.Sale.CutOffPromoRuleBill
{
    public class CutOffPromoRuleBillAppService : ICutOffPromoRuleBillAppService, ITransientDependency
    {
        /// <summary>
        /// 促销单领域服务
        /// </summary>
        public ICutOffPromoRuleBillDomainService PromoRuleBillDomainService { get; }
        /// <summary>
        /// 公共领域服务
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// 单据公共服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        /// <summary>
        /// 映射组件
        /// </summary>
        public ICreateMapper mapper { get; set; }
        /// <summary>
        /// 空值处理
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }
        /// <summary>
        /// 日志组件
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// ValueHandler is not among the parameters, so it stays null unless something assigns it,
        /// and Save then skips null-value handling.
        /// </summary>
        public CutOffPromoRuleBillAppService(ICutOffPromoRuleBillDomainService promoRuleBillDomainService,
            IPublicAppCaculator publicAppCaculator, IPublicAppService publicAppService, ICreateMapper mapper)
        {
            PromoRuleBillDomainService = promoRuleBillDomainService;
            PublicAppCaculator = publicAppCaculator;
            PublicAppService = publicAppService;
            this.mapper = mapper;
        }
        /// <summary>
        /// Fills a blank bill from the current user's settings and today's date, and only calls out
        /// to PublicAppService for the bill code.
        /// </summary>
        public CutOffPromoRuleBillOutput NewBill()
        {
            CutOffPromoRuleBillOutput output = new CutOffPromoRuleBillOutput();
            output.MakerName = Config.UserInfoSetting.UserName;

            // Store ID and name are prefilled only when IfSType is off; otherwise SID keeps its
            // default 0 and SFullName stays null.
            if (!Config.UserConfigSetting.IfSType)
            {
                output.SID = Config.UserInfoSetting.SID;
                output.SFullName = Config.UserInfoSetting.SFullName;
            }

            // Invariant formatting keeps the yyyy-MM-dd text independent of the thread culture.
            output.StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            // The default window ends seven days after the start, so a start on the 28th of a
            // 30-day month ends on the 5th of the next month.
            output.EndDate = DateTime.Now.Date.AddDays(7).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);

            output.CreateDate = DateTime.Now.Date.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);

            // With bill-code generation switched off the code is an empty string rather than null.
            if (Config.UserConfigSetting.IfBillCode == false)
            {
                output.BillCode = string.Empty;
            }
            else
            {
                // Month and day are passed as unpadded strings (e.g. "3" and "7"), and output.ID
                // is still 0 at this point because nothing has assigned it.
                output.BillCode = PublicAppService.GetBillCode(8888, Convert.ToString(DateTime.Now.Month), Convert.ToString(DateTime.Now.Day), output.StartDate, "CXZC", 0, output.ID, string.Empty, "", "", "", false);
            }

            output.rad1 = true;
            output.rad31 = true;
            // The default time range runs from midnight to 23:59:00, so the final minute of the
            // day lies outside it.
            output.StartTime = "00:00:00";
            output.EndTime = "23:59:00";
            output.WhichDay = 1;
            output.WhichWeek = 1;
            output.WhichDayOfWeek = "1";
            output.PConfig = 1;
            output.CutOffPrice = decimal.Zero;
            return output;
        }

        /// <summary>
        /// Normalizes the input, maps it to the domain entity, saves it and wraps the outcome in a
        /// BillResultOutput.
        /// </summary>
        public BillResultOutput Save(CutOffPromoRuleBillInput input)
        {
            try
            {
                // Null-value handling runs before mapping, so the entity is built from the already
                // adjusted input.
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                PrepareData(input);

                // Auto maps are registered for the header input and for every detail input type so
                // that the nested lists are mapped along with the header.
                var billEntity = mapper.Map<CutOffPromoRuleBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(CutOffPromoRuleBillInput));
                    expression.CreateAutoAttributeMaps(typeof(PromoRuleBill_VipInput));
                    expression.CreateAutoAttributeMaps(typeof(PromoRuleBill_KTypeInput));
                    expression.CreateAutoAttributeMaps(typeof(PromoRuleBill_ETypeInput));
                    expression.CreateAutoAttributeMaps(typeof(PromoRuleBill_BTypeInput));
                    expression.CreateAutoAttributeMaps(typeof(PromoRuleBill_STypeInput));
                    expression.CreateAutoAttributeMaps(typeof(PromotionCutOff_PTypeInput));
                });

                var result = PromoRuleBillDomainService.Save(billEntity);
                // The domain service signals failure by returning null, which is logged with the
                // bill code and turned into a generic failure result.
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);

                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException already carries a handle result, and that result is
                // passed back to the caller unchanged.
                this.Logger.Error(input.BillCode, ex);

                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an ID for the logged entry, and it is added to the message
                // only when it is non-empty.
                var errLogID = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);

                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(errLogID) ? "异常ID：" + errLogID : string.Empty));
            }
        }
        /// <summary>
        /// PromotionType is passed through to the domain service together with the ID, and maps are
        /// declared for the header and each detail entity before mapping.
        /// </summary>
        public CutOffPromoRuleBillOutput LoadBill(int id, int PromotionType)
        {
            var result = PromoRuleBillDomainService.LoadBill(id, PromotionType);
            var output = mapper.Map<CutOffPromoRuleBillOutput>(result, cfg =>
            {
                cfg.CreateMap<CutOffPromoRuleBillOutputEntity, CutOffPromoRuleBillOutput>();
                cfg.CreateMap<CutOffPromotion_PTypeOutputEntity, CutOffPromotion_PTypeDetailOutput>();
                cfg.CreateMap<PromoRuleBill_STypeOutputEntity, PromoRuleBill_STypeOutput>();
                cfg.CreateMap<PromoRuleBill_BTypeOutputEntity, PromoRuleBill_BTypeOutput>();
                cfg.CreateMap<PromoRuleBill_ETypeOutputEntity, PromoRuleBill_ETypeOutput>();
                cfg.CreateMap<PromoRuleBill_KTypeOutputEntity, PromoRuleBill_KTypeOutput>();
                cfg.CreateMap<PromoRuleBill_VipOutputEntity, PromoRuleBill_VipOutput>();
            });

            return output;
        }

        private void PrepareData(CutOffPromoRuleBillInput input)
        {
        }
    }
}
