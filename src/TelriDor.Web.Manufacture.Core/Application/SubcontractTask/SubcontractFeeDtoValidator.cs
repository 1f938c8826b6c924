/*
 * Validates a subcontract fee bill before it is saved by running checks in a fixed order and
 * returning at the first failure, so a caller sees one error at a time. Validate checks the
 * supplier, exchange rate and bill date, then the detail rows through DetailsValidate, then the
 * pairing of payment account and paid amount, each entry in the multiple-account list and the
 * payment term, and only then defers to the base validator. The supplier, bill-level account and
 * row-level account checks go through validator properties that must be assigned before Validate
 * runs.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee.Dto.Save;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask
{
    /// <summary>
    /// 加工费单据新增、修改校验器
    /// </summary>
    public class SubcontractFeeDtoValidator : ValidatorBase
    {
        /// <summary>
        /// 仓务名称幂等层
        /// </summary>
        public IBillStypeValidator stypeValidator { get; set; }

        /// <summary>
        /// 仓务名称幂等层
        /// </summary>
        public IBillWtypeValidator wtypeValidator { get; set; }

        /// <summary>
        /// 付款方式幂等
        /// </summary>
        public IBillPTypeValidator ptypeValidator { get; set; }

        /// <summary>
        /// 付款账户幂等
        /// </summary>
        public IBillATypeValidator atypeValidator { get; set; }

        /// <summary>
        /// 明细账户幂等
        /// </summary>
        public IBillATypeValidator itemValidator { get; set; }

        /// <summary>
        /// 数据库连接
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;

        /// <summary>
        /// 会话
        /// </summary>
        private readonly ITelriDorSession session;

        /// <summary>
        /// 用户配置
        /// </summary>
        private UserconfigNameEntity userconfig;

        /// <summary>
        /// Reads the user configuration from the cache once, for the current session, when the
        /// validator is built.
        /// </summary>
        public SubcontractFeeDtoValidator(ICacheDefineManager cacheManager,
            ITelriDorSession session,
            IDbContextFactory dbConnectionFactory)
            : base()
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
            this.userconfig = cacheManager.UserConfig(session);
        }

        /// <summary>
        /// Expects target to be a SubcontractShareFeeIndex_SaveDto; the as-cast yields null for any
        /// other type.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            SubcontractShareFeeIndex_SaveDto model = target as SubcontractShareFeeIndex_SaveDto;

            //校验供应商是否已删除或停用
            List<ValidationResult> resultStype = this.stypeValidator.Validate(model.SID, model.SFullName, "sid");
            // The supplier check runs first, so a deleted or disabled supplier masks every other
            // error on the bill.
            if (resultStype.HasError())
            {
                return resultStype;
            }

            List<ValidationResult> validationResult = new List<ValidationResult>();
            // A zero rate is reported as missing, so 0 can never be saved as a rate.
            if (model.Rate == 0)
            {
                return validationResult.AddError("汇率不能为空！", "rate");
            }

            if(string.IsNullOrEmpty(model.BillDate))
            {
                return validationResult.AddError("录单日期不能为空！", "billdate");
            }
            List<ValidationResult> detailsResult = this.DetailsValidate(model);
            if (detailsResult.HasError())
            {
                return detailsResult;
            }
            // Account and paid amount must be both zero or both non-zero: AID 5 with NTotalInMoney
            // 0 fails on ntotalinmoney, while AID 0 with NTotalInMoney 100 fails on aid.
            if(model.AID==0&& model.NTotalInMoney != 0)
            {
                return validationResult.AddError("付款账户不能为空！", "aid");
            }
            if (model.AID != 0 && model.NTotalInMoney == 0)
            {
                return validationResult.AddError("实付金额不能为空！", "ntotalinmoney");
            }

            // A null or empty list skips this step; otherwise entries are checked in list order
            // with argument 0, and the first failing one ends validation.
            if (model.MultAType != null && model.MultAType.Count > 0)
            {
                foreach (ATypeDetailEntity item in model.MultAType)
                {
                    List<ValidationResult> AIDresult = this.atypeValidator.Validate(item.AID, item.AFullName, "aid", 0);
                    if (AIDresult.HasError())
                    {
                        return AIDresult;
                    }
                }

            }

            // 9999 is accepted and 10000 fails; no lower bound is checked here.
            if (model.AlertDay > 9999)
            {
                return validationResult.AddError("付款期限不能大于9999！", "alertday");
            }

            // Base validation runs only after every custom check has passed.
            return base.Validate(target);
        }

        /// <summary>
        /// 校验明细
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> DetailsValidate(SubcontractShareFeeIndex_SaveDto target)
        {
            List<ValidationResult> validationResult = new List<ValidationResult>();
            List<SubcontractShareFeeDetail_SaveDto> details = target.Details;
            // A missing or empty detail list is reported against the typename column of row 1.
            if (details == null || details.Count == 0)
            {
                return new List<ValidationResult>().AddGridProductError("请选择费用类别！", 1, "typename");
            }

            foreach (var item in details)
            {
                // __RowIndex is zero-based, so the first row (0) appears as row 1 in messages and
                // error positions.
                int __RowIndex = item.__RowIndex + 1;
                if (string.IsNullOrEmpty(item.TypeName))
                {
                    return validationResult.AddGridProductError($"单据第{__RowIndex}行费用项目编号！", __RowIndex, "typename");
                }

                if (item.NTotal == 0)
                {
                    return validationResult.AddGridProductError($"单据第{__RowIndex}行没有填写原币金额！", __RowIndex, "ntotal");
                }
                // Each row's account goes through itemValidator with argument 3, unlike the
                // bill-level accounts, which are checked with 0.
                List<ValidationResult> result = this.itemValidator.Validate(item.AID, item.AFullName, "aid", 3);
                if (result.HasError())
                {
                    // Reuses the first message from the item validator, prefixed with the row
                    // number, and attaches it to the typename column rather than aid.
                    return validationResult.AddError($"单据第{__RowIndex}行" + result[0].ErrorMessage, item.__RowIndex + 1, "typename");
                }
            }

            // Returns null rather than an empty list when every row passes; Validate only hands
            // this result to HasError.
            return null;
        }
    }
}
