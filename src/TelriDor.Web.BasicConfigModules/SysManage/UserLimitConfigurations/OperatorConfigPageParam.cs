/*
 * Page parameters for the operator settings page: an empty TypeId makes the page show the add
 * title. EId, GroupId and the ERP and app flags describe the operator being set up, and
 * AddOrModify defaults to 2 when the request omits it.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    [Serializable]
    public class OperatorConfigPageParam : PageBaseParams
    {
        /// <summary>
        /// 用户编号
        /// </summary>
        public int EId { get;  set; }
        /// <summary>
        /// 身份 
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// 用户代码
        /// </summary>
        public string UserCode { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// 用户组编号
        /// </summary>
        public string GroupId { get; set; }
        public string LimitGroupName { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// 新增还是修改 1为新增
        /// </summary>
        public int AddOrModify { get; set; }= 2;

        /// <summary>
        /// The ERP and app flags are ints here, while Save receives them as bools.
        /// </summary>
        public int isErp { get; set; }

        public int isApp { get; set; }

        public string UGuid { get; set; }



    }
}
