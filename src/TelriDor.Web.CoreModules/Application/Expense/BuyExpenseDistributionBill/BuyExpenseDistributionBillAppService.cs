/*
 * Saves, posts and loads a bill made of a header and two grids: fee rows (detailsin) and rows that
 * take a share of the fee (detailsout). Save and Pass follow the same path. The input is checked
 * and passed through the optional ValueHandler. PrepareData then sets the maker and the total, the
 * input is mapped to a BuyExpenseDistributionBillEntity, and the domain service's result or a
 * failure message comes back as a BillResultOutput. LoadBill goes the other way and maps the
 * domain's loaded entity onto the output DTO.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using Castle.Core;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill.Dtos;
using TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using SqlSugar;
using System;
using System.Data.Common;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill
{
    /// <summary>
    /// Calls on this service are wrapped by ParameterValidationInterceptor. Save and Pass still
    /// test input.IsValid themselves before doing any work.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class BuyExpenseDistributionBillAppService : BillBaseAppService, IBuyExpenseDistributionBillAppService
    {
         
        public IBuyExpenseDistributionBillDomainService BuyExpenseDistributionBillDomainService
        {
            get;
        }
        public IPublicAppCaculator PublicAppCaculator
        {
            get;
        }

        public ICreateMapper mapper { get; set; }

        public BuyExpenseDistributionBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            // Both services are resolved from IocManager at construction, and the getter-only
            // properties keep these instances for the life of the service.
            BuyExpenseDistributionBillDomainService = IocManager.Resolve<IBuyExpenseDistributionBillDomainService>();

            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();           
            // The mapper comes from the shared configuration but keeps a setter, so it can be
            // replaced after construction.
            mapper = Configuration.Maper;
            
        }

        public BillResultOutput Save(BuyExpenseDistributionBillInput input)
        {
            // An invalid input returns its own validation result at once, before any value
            // handling, preparation or domain call.
            if (!input.IsValid) return input.AsResult();

            try
            {
                //值处理器
                if (ValueHandler != null)
                {
                    // The value handler runs first, so PrepareData and the mapping both see the
                    // values it has rewritten.
                    ValueHandler.HandleObject(input);
                }        
                // PrepareData must run before mapping, because it writes Maker, makername,
                // TotalMoney and each normalized ShareFee onto the input, and only what is on the
                // input reaches the entity.
                PrepareData(input);
                // The three auto-attribute maps cover the header and both detail row types, so
                // detailsin and detailsout are mapped into the entity together with the header.
                var entity = mapper.Map<BuyExpenseDistributionBillEntity>(input, config => {
                    config.CreateAutoAttributeMaps(typeof(BuyExpenseDistributionBillInput));
                    config.CreateAutoAttributeMaps(typeof(BuyExpenseDistributionBillFeeInputDetail));
                    config.CreateAutoAttributeMaps(typeof(BuyExpenseDistributionBillBuyOrDerInputDetail));
                });  
                var result = BuyExpenseDistributionBillDomainService.Save(entity);
                // A null result from the domain counts as a failed save and is logged with the
                // bill code.
                if (result != null)
                    return new BillResultOutput(result);
                this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");

            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                // A BillHandleResultException carries a ready-made result from the domain, and
                // that result is passed back to the caller unchanged.
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var eid = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                // Any other exception is logged. If the logger returns a non-empty error id, it is
                // appended to the failure message so the user can quote it.
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(eid) ? "异常ID：" + eid : string.Empty));
            }
        }

        /// <summary>
        /// Follows the same steps as Save but ends in the domain's Pass call and uses the posting
        /// messages.
        /// </summary>
        public BillResultOutput Pass(BuyExpenseDistributionBillInput input)
        {
            if (!input.IsValid) return input.AsResult();

            try
            {
                //值处理器
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                PrepareData(input);
                var entity = mapper.Map<BuyExpenseDistributionBillEntity>(input, config => {
                    config.CreateAutoAttributeMaps(typeof(BuyExpenseDistributionBillInput));
                    config.CreateAutoAttributeMaps(typeof(BuyExpenseDistributionBillFeeInputDetail));
                    config.CreateAutoAttributeMaps(typeof(BuyExpenseDistributionBillBuyOrDerInputDetail));
                });  
                var result = BuyExpenseDistributionBillDomainService.Pass(entity);
                if (result != null)
                    return new BillResultOutput(result);
                this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var eid = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据过账失败！" + (!string.IsNullOrEmpty(eid) ? "异常ID：" + eid : string.Empty));
            }
        }

        /// <summary>
        /// Loads the stored bill by its number id and maps the domain's entity straight onto
        /// BuyExpenseDistributionBillOutput, with no further processing.
        /// </summary>
        public BuyExpenseDistributionBillOutput LoadBill(long billNumberID)
        {
            var entity = BuyExpenseDistributionBillDomainService.LoadBill(billNumberID);

            var input = mapper.Map<BuyExpenseDistributionBillOutput>(entity);

            return input;
        }

        /// <summary>
        /// DealChecke fixes the maker, then CaculateMoney rebuilds the header total from the detail
        /// rows.
        /// </summary>
        private void PrepareData(BuyExpenseDistributionBillInput input)
        {  
            //制单人处理
            this.DealChecke(input);

            //总额
            this.CaculateMoney(input);

        }
        private string AutoCreateComment(string comment, string afullname, decimal ntotalinmoney, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("【{0}】等费用{1}元：{2}", afullname, ntotalinmoney, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        /// <summary>
        /// Runs only when a maker name was sent. FetchCheckeId turns that name into an id and a
        /// full name through its ref arguments.
        /// </summary>
        private void DealChecke(BuyExpenseDistributionBillInput input)
        {
            // 创建人
            if (!string.IsNullOrEmpty(input.makername))
            {
                // If the lookup leaves the refs unchanged, these starting values remain, giving
                // Maker 0 and an empty makername.
                int MID = 0;
                string makerfullname = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref MID, ref makerfullname);
                input.Maker = MID;
                input.makername = makerfullname;
            }
         
        }

        /// <summary>
        /// TotalMoney is reset and rebuilt from detailsout alone, so any total sent by the client
        /// is overwritten and detailsin amounts play no part. For example, ShareFee values 10, null
        /// and 5.5 give TotalMoney 15.5; the null row adds 0 and stays null. A null detailsout
        /// throws here, inside the try of Save or Pass, and comes back as a failed result.
        /// </summary>
        private void CaculateMoney(BuyExpenseDistributionBillInput input)
        {
            input.TotalMoney = 0;

            foreach (var item in input.detailsout)
            {
                // Each present ShareFee is replaced by its ToTotal form before it is added, so the
                // row amount and the sum use the same value.
                if (item.ShareFee.HasValue)
                    item.ShareFee = Convert.ToDecimal(item.ShareFee).ToTotal();
                input.TotalMoney += item.ShareFee ?? 0;
            }

     
        }

    }
}
