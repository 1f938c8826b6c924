/*
 * Declares checks of user parameters against a BillType. One overload handles a single
 * UserDefineBillIndexDto, and the list overloads handle UserDefineBillDetailDto rows with an
 * inOrOut value. BomDetailValidate takes a grid string and no BillType.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.UserDefine.Dto;

namespace TelriDor.Web.CommonModules.Validation.UserParam
{
    public interface IUserParamValidator : IManualValidator, ITransientDependency
    {
        List<ValidationResult> Validate(BillType billtype, IHashObjectList userparam,UserDefineBillIndexDto input);
        List<ValidationResult> Validate(BillType billtype, IHashObjectList userparam, List<UserDefineBillDetailDto> input,int inOrOut);
        /// <summary>
        /// Validate2 extends the list overload with detailpart and an optional message;
        /// BomDetailValidate shares the detailpart argument.
        /// </summary>
        List<ValidationResult> Validate2(BillType billtype, IHashObjectList userparam,
            List<UserDefineBillDetailDto> input,
            int inOrOut, int detailpart, string message = "");
        List<ValidationResult> BomDetailValidate(IHashObjectList userparam, List<UserDefineBillDetailDto> inputs, string grid, int detailpart);
    }
}
