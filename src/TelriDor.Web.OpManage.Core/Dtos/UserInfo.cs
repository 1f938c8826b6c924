/*
 * A plain holder for a user's login and third-party profile data, including a password and a
 * connection string; type defaults to 1.
 */
namespace TelriDor.Web.OpManage.Core.Dtos
{
    public class UserInfo
    {
        public string AGUID { get; set; }
        public int type { get; set; } = 1;
        public string DBConnectionString { get; set; }
        public string unionid { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ThirdUserName { get; set; }
        public string ThirdHeadImg { get; set; }
        public string LoginEncrypt { get; set; }

    }
}
