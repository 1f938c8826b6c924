/*
 * Validates the header of an initial subcontract material bill. Validate returns null when the
 * target is not an IniSubcontractMaterialInput and also when it is one. As a result, it yields no
 * validation results for any target.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial.Dtos.Validation
{
    public class IniSubcontractMaterialHeaderValidator:ValidatorBase
    {

        public override List<ValidationResult> Validate(object target)
        {
            if (!(target is IniSubcontractMaterialInput input))
                return null;

            if (UserConfigSetting.Costing != 2 )
            {
              
            }

            return null;
        }
    }
}
