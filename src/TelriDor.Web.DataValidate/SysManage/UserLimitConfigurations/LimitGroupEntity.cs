/*
 * Pairs a limit group's id and name with its list of LoginUserEntity members. Each member carries
 * ids, a user code, a full name, a guid string and an isMiniProgram flag.
 */
using System.Collections.Generic;
using System.Web;


namespace TelriDor.Web.DataValidate.SysManage.UserLimitConfigurations
{
    public class LimitGroupEntity
    {
        public int Id { get; set; }

        public string LimitGroupName { get; set; }

        public List<LoginUserEntity> GroupUser { get; set; }

    }

    public class LoginUserEntity
    {
        public int EId { get; set; }

        public string TypeId { get; set; }

        public string Usercode { get; set; }

        public string FullName { get; set; }

        public string UGuid { get; set; }

        public bool isMiniProgram { get; set; }
    }
}
