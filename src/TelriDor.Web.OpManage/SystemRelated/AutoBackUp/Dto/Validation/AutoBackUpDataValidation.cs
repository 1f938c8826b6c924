/*
 * Custom validator for backup plan form data, plugged into the framework through ValidatorBase.
 * Targets that are not AutoBackUpDataDto get a null result at once, before any result list is
 * built.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Dto.Validation
{
    public class AutoBackUpDataValidation : ValidatorBase
    {
        public override List<ValidationResult> Validate(object target)
        {
            if (!(target is AutoBackUpDataDto))
            {
                return null;
            }

            List<ValidationResult> results = new List<ValidationResult>();

            return null;
        }
    }
}
