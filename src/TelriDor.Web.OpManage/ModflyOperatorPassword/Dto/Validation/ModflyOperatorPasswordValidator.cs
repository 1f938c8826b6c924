/*
 * Checks a password-change request one rule at a time and stops at the first failure, so the
 * caller gets at most one error; returning null means the request passed, or that the target was
 * not a ModflyOperatorPasswordDto.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.OpManage.ModflyOperatorPassword.Dto.Validation
{
    public class ModflyOperatorPasswordValidator : ValidatorBase
    {
        public override List<ValidationResult> Validate(object target)
        {
            ModflyOperatorPasswordDto dto = target as ModflyOperatorPasswordDto;
            if (dto == null)
            {
                return null;
            }
            var vr = new List<ValidationResult>();
            //密码是否包含特殊字符
            if (TrayAppUtils.DCheckInputName(dto.newPwd1) || TrayAppUtils.DCheckInputName(dto.newPwd2))
            {
                return vr.AddError("新密码不能包含以下字符 @#$%^&*()=~`<>[]{}|;:',.。，、；‘【】《》？：“~！@#￥%……&*（）——?", "");
            }
            //密码是否为连续相同字符
            if (TrayAppUtils.DCheckRepetite(dto.newPwd1) || TrayAppUtils.DCheckRepetite(dto.newPwd2))
            {
                return vr.AddError("新密码不能为连续相同的字符、如000000，111111！", "");
            }
            //密码位数
            int longs = dto.newPwd1.Length, longs1 = dto.newPwd2.Length;
            // Only newPwd1 is bounded at 20 characters, but a longer newPwd2 still fails because
            // the equality check below rejects any difference. Lengths are measured untrimmed, so
            // "  abc12  " counts as 9 characters and passes here.
            if (longs < 6 || longs1 < 6 || longs > 20)
            {
                return vr.AddError(("新密码位数为6-20位！"), "");
            }
            // Runs last, so a mismatch is reported only after both values passed the content and
            // length rules.
            if (dto.newPwd1 != dto.newPwd2)
            {
                return vr.AddError("两次输入的新密码不一致！", "");
            }

            return null;
        }
    }
}
