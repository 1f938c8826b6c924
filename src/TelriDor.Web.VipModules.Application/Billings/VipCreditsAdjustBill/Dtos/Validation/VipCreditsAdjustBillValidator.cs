/*
 * Checks a credits adjustment bill before it is saved. It checks the date, the handler, the card
 * number and a nonzero points adjustment, then runs the shared handler validator, and it stops at
 * the first failure.
 */
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using Galbenia.Web;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.VipModules.Application.Billings.VipCreditsAdjustBill.Dtos.Validation
{
    /// <summary>
    /// 会员积分调整的单据验证类
    /// </summary>
    public class VipCreditsAdjustBillValidator : ValidatorBase
    {
        /// <summary>
        /// 单据经手人验证接口
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// Returns null for a target of another type and also when all checks pass.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var result = new List<ValidationResult>();
            var input = target as VipCreditsAdjustBillInput;
            if (input == null)
            {
                return null;
            }
            if (input.BillDate == null|| input.BillDate=="")
            {
                return result.AddError("单据日期不能为空！", "billdate");
            }
            // An Eid of null and an Eid of 0 are both treated as no handler.
            if (input.Eid == null || input.Eid == 0)
            {
                return result.AddError("经手人不能为空！", "eid");
            }
            if (string.IsNullOrEmpty(input.CardNo))
            {
                return result.AddError("请输入正确的卡号！", -1, "cardno");
            }
            // With nullable values, only two explicit zeros fail; a null on either side passes
            // this check.
            if (input.Increase == 0 && input.Reduction == 0)
            {
                return result.AddError("调整积分不能为0！", -1, "increase");
            }
            // Runs only after the field checks pass; its errors are returned as they are.
            var etpr = EtypeValidator.Validate(input.Eid, -1, input.EFullName, "eid", "经手人");
            if (etpr.HasError()) return etpr;
            return null;
        }
    }
}
