/*
 * Checks a BOM type input only for a non-empty FullName and reports a failure as one error on
 * field "fullname". It returns null both when the input passes and when the target is not a
 * BomTypeInputDto.
 */
namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.Validation
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    using TelriDor.Web.FrameWorks.Runtime.Validation;
    using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;

    public class BomTypeValidator : ValidatorBase
    {
        public override List<ValidationResult> Validate(object target)
        {
            var item = target as BomTypeInputDto;

            var errors = new List<ValidationResult>();
            if (item == null)
            {
                return null;
            }
            else if (string.IsNullOrEmpty(item.FullName))
            {
                return errors.AddError("类别名称不能为空!", field: "fullname");
            }
            return null;
        }
    }
}
