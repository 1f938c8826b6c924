/*
 * Carries the old password and the twice-typed new password for a password change; the class
 * attribute ties it to ModflyOperatorPasswordValidator, and the Required attributes reject either
 * new-password field when missing.
 */
using TelriDor.Web.OpManage.ModflyOperatorPassword.Dto.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Dtos;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.OpManage.ModflyOperatorPassword.Dto
{
    [ValidatorAttribute(typeof(ModflyOperatorPasswordValidator))]
    public class ModflyOperatorPasswordDto : BillEntityDto
    {

        public ModflyOperatorPasswordDto()
        {
        }

        /// <summary>
        /// Not required here; the service treats a null old password as an empty string before
        /// hashing it.
        /// </summary>
        public string oldPwd { get; set; }

        [Required(ErrorMessage = "新密码不能为空！")]
        public string newPwd1 { get; set; }

        [Required(ErrorMessage = "新密码不能为空！")]
        public string newPwd2 { get; set; }
    }

}
