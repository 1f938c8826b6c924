namespace TelriDor.Web.ReportModules.Expense.Asset.JsSaleList
{
    using TelriDor.Web.Core.Pages;
    using System;

    [Serializable]
    public class Js_SaleListReportBasePageParam : PageBaseParams
    {
        public Js_SaleListReportBasePageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 截至日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 是否第一次加载
        /// </summary>
        public bool IsIniFlag { get; set; }
        /// <summary>
        /// 当前指定经营方
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 当前指定科目
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 损益表还是资产负债表的判断参数  gain ==》损益表；==》basset==》资产负债表(进入本页面)
        /// </summary>
        public string type { get; set; }

    }
}
