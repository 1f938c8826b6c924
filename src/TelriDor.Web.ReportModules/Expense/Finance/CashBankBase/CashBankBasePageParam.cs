using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.ReportModules.Expense.Finance.CashBankBase
{
    [Serializable]
    public class CashBankBasePageParam : PageBaseParams
    {
        /// <summary>
        /// The operator id is taken from the session when the object is created.
        /// </summary>
        public CashBankBasePageParam()
        {
            OperatorId = SessionManager.EID;
        }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorId { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string Stypeid { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string sfullname{ get; set; }

        /// <summary>
        /// 币种Id
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 币种名称
        /// </summary>
        public string cfullname { get; set; }

        /// <summary>
        /// 科目编码
        /// </summary>
        public string ParID { get; set; }

        /// <summary>
        /// Type=0代表是页面首次加载，否则后面为控件栏的输出方式，如type=1则不汇总统计。
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 查询是否包含下级科目
        /// </summary>
        public string paridlist { get; set; }
    }
}
