/*
 * Serializable parameters for the operator bill control rights page. They describe whose rights
 * are set, the bill part, the operation type, the module, the bill type, and the employee's
 * etypeid and fullname; the nullable fields may be left unset.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    [Serializable]
    public class OperatorBillControlRightPageParams : PageBaseParams
    {
        /// <summary>
        /// 0:操作员 1：角色
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 0:表头 1：表头备注  3：表体 4：表体备注 如果操作员类型为0 代表整张单据
        /// </summary>
        public int? BillPart { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public int? Otype { get; set; }
        /// <summary>
        /// 操作模块号
        /// </summary>
        public string ConfigModuleID { get; set; }

        public int? BillType { get; set; }
        public string etypeid { get; set; }
        public string fullname { get; set; }
    }
}
