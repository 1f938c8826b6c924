/*
 * Validates a bill header through ValidatorBase.Validate, pattern-matching the target against
 * IniStockInput.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Castle.DynamicProxy;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos.Validation;

public class IniStockHeaderValidator : ValidatorBase
{
    public override List<ValidationResult> Validate(object target)
    {
        // A target of any other type, including null, fails the match and yields null.
        if (!(target is IniStockInput input))
        {
            return null;
        }

        return null;
    }
}
