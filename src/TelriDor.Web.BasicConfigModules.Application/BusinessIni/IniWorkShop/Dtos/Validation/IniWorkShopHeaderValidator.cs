/*
 * Header validator for IniWorkShopInput that reports no errors as written: Validate returns null
 * whether or not the target is an IniWorkShopInput, and null is also what
 * IniWorkShopDetailValidator returns when all its checks pass.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop.Dtos.Validation
{
    public class IniWorkShopHeaderValidator : ValidatorBase
    {
        public override List<ValidationResult> Validate(object target)
        {
            IniWorkShopInput item = target as IniWorkShopInput;
            if (item == null)
            {
                return null;
            }


            int iCosting = UserConfigSetting.Costing;

            return null;
        }
    }
}
