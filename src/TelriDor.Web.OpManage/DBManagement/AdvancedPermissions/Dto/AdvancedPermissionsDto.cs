/*
 * Carries a database login account and password; each is required, and validation reports its own
 * message when one is empty.
 */
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.OpManage.DBManagement.AdvancedPermissions.Dto
{
    public class AdvancedPermissionsDto
    {
        [Required(ErrorMessage = "数据库登录账号不能为空！")]
        public string DBAccount { get; set; }
        [Required(ErrorMessage = "数据库登录口令不能为空！")]
        public string DBCommand { get; set; }




    }
}
