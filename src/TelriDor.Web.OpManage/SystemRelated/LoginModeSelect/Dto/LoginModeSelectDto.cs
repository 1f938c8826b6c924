/*
 * Carries the LoginMode and FirstForceModi config values as raw strings, null when a key is
 * absent.
 */
namespace TelriDor.Web.OpManage.SystemRelated.LoginModeSelect.Dto
{
    public class LoginModeSelectDto
    {
        public string loginModel { get; set; }
        public string forceModify { get; set; }
    }
}
