/*
 * Holds the settings for a limit-group page on top of the shared page parameters, and stamps each
 * new instance with the current session's EID as OperateId.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    [Serializable]
    public class LimitFunctionConfigPageParam : PageBaseParams
    {
        public LimitFunctionConfigPageParam()
        {
            // OperateId takes the session's EID at the moment of construction, and any later
            // assignment replaces it.
            OperateId = Web.SessionManager.EID;
        }

        public int OperateId { get; set; }

        public int HasAllRights { get; set; }


        public int Flag { get; set; }

        /// <summary>
        /// 权限组ID
        /// </summary>
        public int LimitGroupID { get; set; }

        /// <summary>
        /// 权限组名称
        /// </summary>
        public string LimitGroupName { get; set; }

        /// <summary>
        /// EID is a single int that defaults to 0, and it is separate from both OperateId and the
        /// EIDN text.
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 被授权人EID串
        /// </summary>
        public string EIDN { get; set; } = "";

        /// <summary>
        /// 被授权人姓名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 全显控制
        /// </summary>
        public int IsAll { get; set; }

    }
}
