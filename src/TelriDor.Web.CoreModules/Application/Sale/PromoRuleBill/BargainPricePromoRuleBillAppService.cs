/*
 * Serves the bargain-price promotion rule bill: it builds a blank bill with default values, checks
 * it (Pass), saves it (Save), checks and then saves it (Audit), and loads a saved one (LoadBill).
 * Pass and Save follow the same path. The optional ValueHandler processes the input, PrepareData
 * runs, the mapper turns the input and its detail lists into an entity, and the domain service
 * does the work. Errors and exceptions are logged and returned as a failed BillResultOutput rather
 * than thrown. Audit depends on Pass running first and saves only when Pass reports
 * MsgType.WithOk.
 */
using System;
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill
{
    public class BargainPricePromoRuleBillAppService: IBargainPricePromoRuleBillAppService, Galbenia.Dependency.ITransientDependency
    {
        public IBargainPricePromoRuleBillDomainService PromoRuleBillDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        public IPublicAppService PublicAppService { get;}


        /// <summary>
        /// Every Map call in this class goes through this mapper; it is set by the constructor but
        /// stays publicly settable.
        /// </summary>
        public Galbenia.AutoMappers.ICreateMapper mapper { get; set; }

        /// <summary>
        /// The constructor does not set this. When it is null, Pass and Save skip the null-value
        /// handling step and map the input as received.
        /// </summary>
        public TelriDor.Web.Core.Billings.ValueHandlers.IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// Error on this logger returns a string, which the catch blocks append to the failure
        /// message as an exception id when it is not empty.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 指定类 构造函数注入
        /// </summary>
        /// <param name="mapper"></param>
        public BargainPricePromoRuleBillAppService(IBargainPricePromoRuleBillDomainService promoRuleBillDomainService, IPublicAppCaculator publicAppCaculator,
              IPublicAppService publicAppService,
            ICreateMapper mapper
            
            )
        {
            this.PromoRuleBillDomainService = promoRuleBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
            this.PublicAppService = publicAppService;

            this.mapper = mapper;
        }

        /// <summary>
        /// Builds an unsaved bill with default values for a new form. The only outside call is the
        /// optional bill-code request.
        /// </summary>
        public BargainPricePromoRuleBillOutput NewBill()
        {

           

            var bill = new BargainPricePromoRuleBillOutput();
           bill.MakerName = UserInfoSetting.UserName;
            // When IfSType is false, the S fields are filled from the current user; otherwise SID
            // stays 0 and SFullName stays unset.
            if (UserConfigSetting.IfSType == false)
            {
                bill.SID = UserInfoSetting.SID;
               bill.SFullName = UserInfoSetting.SFullName;
            }
            // Dates are formatted with the invariant culture as yyyy-MM-dd, so the format does not
            // change with the server locale.
            bill.StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
           // By default the promotion ends seven days after it starts, counted from today's date
           // with the time dropped.
           bill.EndDate = DateTime.Now.Date.AddDays(7).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
           bill.CreateDate = DateTime.Now.Date.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
           
            // With bill codes turned off the code is an empty string. Otherwise PublicAppService
            // generates it, which is why StartDate must already be set above.
            if (UserConfigSetting.IfBillCode == false)
            {
                bill.BillCode = string.Empty;
            }
            else {

               // bill.ID is still 0 here because a fresh output has never been saved. Month and
               // day are passed without padding, so March 5 gives "3" and "5".
               bill.BillCode = this.PublicAppService.GetBillCode(8888, Convert.ToString(DateTime.Now.Month), Convert.ToString(DateTime.Now.Day), bill.StartDate, "CXZC", 0, bill.ID, string.Empty, "", "", "", false);
            }
            // Only rad1 and rad31 start as true; rad2, rad3 and rad32 keep their default of false.
            bill.rad1 = true;
            bill.rad31 = true;
            // The default time window covers the whole day, from 00:00:00 to 23:59:00.
            bill.StartTime= "00:00:00";
            bill.EndTime = "23:59:00";

            // WhichDayOfWeek is a string, so its default is "1" rather than 1 like the two int
            // fields above it.
            bill.WhichDay = 1;
            bill.WhichWeek = 1;
            bill.WhichDayOfWeek = "1";
            bill.UidType = 0;
           
            return bill;
        }

        /// <summary>
        /// Runs the domain service's check on the mapped entity. Audit relies on the Result.Type of
        /// the returned output to decide whether to continue.
        /// </summary>
        public BillResultOutput Pass(BargainPricePromoRuleBillInput input)
        {
            try
            {
                if (this.ValueHandler != null)
                {
                    this.ValueHandler.HandleObject(input);
                }

                PrepareData(input);

                // Registers the attribute maps for the header type and each detail type, so the
                // nested detail lists are mapped into the entity along with the header.
                var m = this.mapper.Map<BargainPricePromoRuleBillEntity>(input
                        , expression =>
                        {
                            expression.CreateAutoAttributeMaps(typeof(Dtos.BargainPricePromoRuleBillInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_VipInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_KTypeInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_ETypeInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_PTypeInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_BTypeInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_STypeInput));
                        });


                // A null result is treated as failure and logged with the bill code. Any other
                // result is wrapped and returned to the caller.
                var result = this.PromoRuleBillDomainService.Pass(m);
                if (result == null)
                {
                    this.Logger.Error("新增失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("新增失败！");
                }

                return new BillResultOutput(result);
            }
            catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException hrex)
            {
                // This exception already carries a handle result, so that result is returned to
                // the caller as it is instead of a generic failure.
                this.Logger.Error(input.BillCode, hrex);
                return new BillResultOutput(hrex.HandleResult);
            }
            catch (Exception ex)
            {
                // Any other exception becomes a failed result. When the logger returns an id, it
                // is added after "异常ID：" so the log entry can be found.
                var error = this.Logger.Error("新增异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("新增失败！" + (!string.IsNullOrEmpty(error) ? "异常ID：" + error : string.Empty));
            }
        }


        /// <summary>
        /// Follows the same steps as Pass, including the ValueHandler and PrepareData calls, but
        /// calls the domain service's Save.
        /// </summary>
        public BillResultOutput Save(BargainPricePromoRuleBillInput input)
        {
            try
            {
               

                if (this.ValueHandler != null)
                {
                    this.ValueHandler.HandleObject(input);
                }

                PrepareData(input);

                var m = this.mapper.Map<BargainPricePromoRuleBillEntity>(input
                         , expression =>
                         {
                             expression.CreateAutoAttributeMaps(typeof(Dtos.BargainPricePromoRuleBillInput));
                             expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_VipInput));
                             expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_KTypeInput));
                             expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_ETypeInput));
                             expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_PTypeInput));
                             expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_BTypeInput));
                             expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_STypeInput));
                         });


                var result = this.PromoRuleBillDomainService.Save(m);
                if (result == null)
                {

                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }

                return new BillResultOutput(result);
            }
            catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException hrex)
            {
                this.Logger.Error(input.BillCode, hrex);
                return new BillResultOutput(hrex.HandleResult);
            }
            catch (Exception ex)
            {
                var error = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(error) ? "异常ID：" + error : string.Empty));
            }
        }

        public BillResultOutput Audit(BargainPricePromoRuleBillInput input)
        {
            try
            {
                // A failed pass (an error result, or an exception Pass turns into one) is returned
                // and stops the save below.
                var passResult = this.Pass(input);
                // A missing result, or any type other than WithOk, is returned as it is and
                // nothing is saved.
                if (passResult.Result == null || passResult.Result.Type != MsgType.WithOk)
                {
                    return passResult;
                }

                // The input is mapped again because Pass does not return its entity. This mapping
                // sees any changes that Pass made to the input.
                var m = this.mapper.Map<BargainPricePromoRuleBillEntity>(input
                        , expression =>
                        {
                            expression.CreateAutoAttributeMaps(typeof(Dtos.BargainPricePromoRuleBillInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_VipInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_KTypeInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_ETypeInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_PTypeInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_BTypeInput));
                            expression.CreateAutoAttributeMaps(typeof(Dtos.PromoRuleBill_STypeInput));
                        });

                // Audit saves through the domain Save, the same call that Save makes.
                var result = this.PromoRuleBillDomainService.Save(m);
                if (result == null)
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }

                return new BillResultOutput(result);
            }
            catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException hrex)
            {
                this.Logger.Error(input.BillCode, hrex);
                return new BillResultOutput(hrex.HandleResult);
            }
            catch (Exception ex)
            {
                var error = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(error) ? "异常ID：" + error : string.Empty));
            }
        }

        /// <summary>
        /// Passes both arguments straight to the domain service and maps its result with the
        /// CreateMapFrom attributes. Nothing is caught here, so exceptions reach the caller.
        /// </summary>
        public BargainPricePromoRuleBillOutput LoadBill(int id, int PromotionType)
        {
            var m = PromoRuleBillDomainService.LoadBill(id, PromotionType);
            var bill = this.mapper.Map<BargainPricePromoRuleBillOutput>(m);
            return bill;
        }


        /// <summary>
        /// Runs in Pass and Save before mapping. It has no body, so it currently changes nothing;
        /// any logic added here also reaches Audit through its call to Pass.
        /// </summary>
        private void PrepareData(BargainPricePromoRuleBillInput input)
        {
        }
    }
}
