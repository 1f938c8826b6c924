/*
 * Validates the header of an opening product entry. It only checks that the target is an
 * IniProductInput, returns null either way and reports no errors.
 */
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct.Dtos.Validation
{
    /// <summary>
    /// 期初数据单验证
    /// </summary>
    public class IniProductHeaderValidator : ValidatorBase
    {
        public override List<ValidationResult> Validate(object target)
        {
            var val = target as IniProductInput;
            if (val == null)
            {
                return null;
            }

            return null;
        }
    }
}
