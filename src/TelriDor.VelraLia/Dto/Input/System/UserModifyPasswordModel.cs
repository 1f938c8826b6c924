/*
 * Password change request with OldPassword and NewPassword on top of the shared request fields.
 */
namespace TelriDor.VelraLia.Dto.Input.System
{
    public class UserModifyPasswordModel:PubReqDataModel
    {
        public string OldPassword { get; set; }

        public string NewPassword { get; set; }
    }
}
