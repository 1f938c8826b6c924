using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    /// <summary>
    /// 删除用户的操作硬盘分区序列号IP限制条件条数界面参数
    /// </summary>
    [Serializable]
    public class SetOperatorMacAndDiskPageParam : PageBaseParams
    {
        /// <summary>
        /// 操作员Eid
        /// </summary>
        public List<int> EIDs { get; set; }
    }
}
