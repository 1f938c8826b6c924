/*
 * Checks a consume adjustment bill header before it is saved. It checks the date, the handler, the
 * card number and a nonzero adjustment, then passes the handler to the shared handler validator.
 * The first failing check ends validation.
 */
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill.Dtos.Validation
{
    /// <summary>
    /// 会员钱包-消耗钱包-头验证
    /// </summary>
    public class VipConsumeAdjustBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// 单据经手人验证接口
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// Returns null both when the target is not a VipConsumeAdjustBillInput and when every
        /// check passes; otherwise it returns the errors of the first failing check.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var result = new List<ValidationResult>();
            var input = target as VipConsumeAdjustBillInput;
            if (input == null)
            {
                return null;
            }
            // Only null or empty dates are rejected; a date made only of spaces passes.
            if (input.BillDate == null || input.BillDate == "")
            {
                return result.AddError("单据日期不能为空！", -1, "billdate");
            }
            if (input.Eid == null || input.Eid == 0)
            {
                return result.AddError("经手人不能为空！", -1, "eid");
            }
            if (string.IsNullOrEmpty(input.CardNo))
            {
                return result.AddError("请输入正确的卡号！", -1, "cardno");
            }
            // Both values are nullable, and null never equals 0, so only two explicit zeros fail;
            // a null on either side passes this check.
            if (input.Increase == 0 && input.Reduction == 0)
            {
                return result.AddError("调整金额不能为0！", -1, "increase");
            }
            // Reached only after all field checks pass, and its errors are returned unchanged.
            var etpr = EtypeValidator.Validate(input.Eid, -1, input.EFullName, "eid", "经手人");
            if (etpr.HasError()) return etpr;
            return null;
        }
    }
}
