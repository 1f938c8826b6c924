/*
 * Carries a password-change request for one operator: EID, old and new plaintext passwords, an
 * apply-to-all switch, a mode value and a UGuid.
 */
using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    /// <summary>
    /// 修改当前操作员的密码的请求对象
    /// </summary>
    [Serializable]
    public class ModifyOpertorPasswordDto
    {
        public int EID { get; set; }

        public string OrgPwd { get; set; }

        public string NewPwd { get; set; }

        public bool IsApplyAllUser { get; set; }

        /// <summary>
        /// 1=>ERP;2=>通知APP修改密码
        /// </summary>
        public int Operator { get; set; }

        public string UGuid { get; set; }
    }
}
