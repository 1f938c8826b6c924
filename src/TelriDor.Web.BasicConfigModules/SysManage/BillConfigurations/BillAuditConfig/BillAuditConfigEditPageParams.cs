using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillAuditConfig
{
    #region 参数

    /// <summary>
    /// 参数
    /// </summary>
    [Serializable]
    public class BillAuditConfigEditPageParams : PageBaseParams
    {
        /// <summary>
        /// 审核方案单Id
        /// </summary>
        public int AuditingId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据名称
        /// </summary>
        public string BillName { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int OperateType { get; set; }

        /// <summary>
        /// 收入或支出(0 收入 1 支出)
        /// </summary>
        public bool InOrOut { get; set; }
    }

    #endregion
}
