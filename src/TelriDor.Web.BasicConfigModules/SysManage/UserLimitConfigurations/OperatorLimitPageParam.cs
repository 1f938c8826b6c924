using System;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    /// <summary>
    /// 用户限额参数
    /// </summary>
    [Serializable]
    public class OperatorLimitPageParam : PageBaseParams
    {
        /// <summary>
        /// 操作员Eid
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 开关设置：
        /// 0 全部 
        /// 1 customerflag!=0 
        /// 2 Supplierflag!=0 
        /// 3 staffflag!=0 
        /// 4 departmentflag!=0 
        /// 5 etypeid!='00001' 
        /// 6 etypeid='00001' 
        /// 7 StockUp=1
        /// 8 netOrderflag!=0
        /// 9 自动离岗
        /// 10 专业版IP控制
        /// </summary>
        public int searchFlag { get; set; }

        /// <summary>
        /// 登录权限查询时，是否包含管理员
        /// </summary>
        public bool ContainAdmin { get; set; }
    }
}
