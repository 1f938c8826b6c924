/*
 * Page parameters read by the password page: EID selects the target user, with -6666 meaning use
 * the session user. Phone and UserName go straight into the page context, and IsApp switches to
 * mini-program mode.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    [Serializable]
    public class ModifyOpertorPasswordPageParam : PageBaseParams
    {
        /// <summary>
        /// 用户编号
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 用户代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 名字
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Phone { get; set; } = "";

        /// <summary>
        /// 授权用户名
        /// </summary>
        public string UserName { get; set; } = "";

        public string etypeId { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// When true, the page hides the all-user check, and admins may see all users even when the
        /// target is a system user.
        /// </summary>
        public bool IsApp { get; set; }

        public string UGuid { get; set; }

    }
}
