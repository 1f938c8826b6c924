/*
 * Handles composite-rule price bills at the application layer. It maps DTOs to domain entities and
 * back, and hands each load, save, update, validity change and delete to the injected domain
 * service. Save and Update follow one sequence: reject an invalid DTO with its own result, stamp
 * branch and bill type through PrepareData, resolve the maker from its name, map, then persist.
 * Resolving the maker is the only step that reads the database directly. Calls pass through the
 * ParameterValidationInterceptor attached by the Castle attribute on the class.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Services.PriceInfo;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using System;


namespace TelriDor.Web.BasicConfigModules.Application.Services.PriceInfo
{
    /// <summary>
    /// 组合规则定价单
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class ComplexRuleForPriceAppSevice : IComplexRuleForPriceAppSevice, ITransientDependency
    {
        public IComplexRuleForPriceDomainService ComplexRuleForPriceDomainService { get; }

        /// <summary>
        /// Used only by FetchMakerId, which opens and disposes one context for each lookup.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; set; }
        public ICreateMapper mapper { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        public ComplexRuleForPriceAppSevice(IComplexRuleForPriceDomainService complexRuleForPriceDomainService, IDbContextFactory dbContextFacotry, ICreateMapper mapper)
        {
            ComplexRuleForPriceDomainService = complexRuleForPriceDomainService;
            DbContextFacotry = dbContextFacotry;
            this.mapper = mapper;

        }
        /// <summary>
        ///组合规则定价单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>

        public ComplexRuleForPriceBillDto LoadBill(long input)
        {
            var entity = ComplexRuleForPriceDomainService.LoadBill(input);
            return mapper.Map<ComplexRuleForPriceBillDto>(entity);
        }

        /// <summary>
        /// 保存组合规则
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(ComplexRuleForPriceBillDto input)
        {
            // An invalid DTO returns its own validation result before anything is changed or
            // stored.
            if (!input.IsValid)
                return input.AsResult();

            // PrepareData runs before mapping so that the forced SID, sFullName and BillType reach
            // the entity.
            PrepareData(input);
            // The maker is resolved only when a name is given; an empty or null name keeps the
            // Maker the client sent.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int Maker = 0; string MakerName = string.Empty;
                // Example: a name matching an employee whose EID is 15 gives Maker 15 and keeps
                // the name; an unmatched name is replaced by the session user's EID and user name.
                FetchMakerId(input.MakerName, ref Maker, ref MakerName);
                input.Maker = Maker;
                input.MakerName = MakerName;
            }
            var entity = mapper.Map<ComplexRuleForPriceEntity>(input);


            // Only a null result from the domain service counts as failure; any other result is
            // wrapped in the output.
            var billResult = ComplexRuleForPriceDomainService.Save(entity);
            if (billResult != null)
                return new BillResultOutput(billResult);
            else
                return BillResultOutput.Failed("保存失败！");
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Update(ComplexRuleForPriceBillDto input)
        {
            if (!input.IsValid)
                return input.AsResult();

            // Same preparation and maker resolution as Save, so both paths store the same kind of
            // branch, type and maker values.
            PrepareData(input);
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int Maker = 0; string MakerName = string.Empty;
                FetchMakerId(input.MakerName, ref Maker, ref MakerName);
                input.Maker = Maker;
                input.MakerName = MakerName;
            }
            var entity = mapper.Map<ComplexRuleForPriceEntity>(input);
            var billResult = ComplexRuleForPriceDomainService.Update(entity);
            if (billResult != null)
                return new BillResultOutput(billResult);
            else
                return BillResultOutput.Failed("保存失败！");
        }


        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(ComplexRuleForPriceBillDto input)
        {

            // When the IfSType setting is off, the branch the client sent is overwritten with SID
            // 2 and the fixed default-branch name.
            if (UserConfigSetting.IfSType == false)
            {
                input.SID = 2;
                input.sFullName = "默认分支机构";
            }

            // BillType is forced on every save and update, so the stored bill is always typed
            // COMPLEX_PRICERULE.
            input.BillType = (int)BillType.COMPLEX_PRICERULE;

        }

        public int Vaild(int billindex)
        {
            return ComplexRuleForPriceDomainService.Vaild(billindex);
        }

        public int Vitiat(int billindex)
        {
            return ComplexRuleForPriceDomainService.Vitiat(billindex);
        }

        /// <summary>
        /// Returns its results through the ref parameters, and both are assigned on either path:
        /// from the employee row or from the current session.
        /// </summary>
        public void FetchMakerId(string fullname, ref int maker, ref string makername)
        {
            using (var dbContext = DbContextFacotry.Create())
            {
                // Exact match on FullName through a bound parameter; TOP 1 limits the result to
                // one row when several employees share the name.
                var Employee = dbContext.QueryFirstOrDefault("SELECT TOP 1 EID FROM Bas_Employee WHERE FullName = @fullname", new { fullname });
                if (Employee != null)
                {
                    maker = Convert.ToInt32(Employee.EID);
                    makername = fullname;
                }
                else
                {
                    // An unknown name makes the logged-in user the maker, so the bill still gets
                    // one.
                    maker = SessionManager.EID;
                    makername = UserInfoSetting.UserName;
                }
            }
        }
        /// <summary>
        /// 删除方法
        /// </summary>
        /// <param name="billindex"></param>
        /// <returns></returns>
        public int Delete(int billindex)
        {
            return ComplexRuleForPriceDomainService.Delete(billindex);
        }
    }
}
