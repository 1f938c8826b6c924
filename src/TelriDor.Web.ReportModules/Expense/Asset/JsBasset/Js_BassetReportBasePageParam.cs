namespace TelriDor.Web.ReportModules.Expense.Asset.JsBasset
{
    using TelriDor.Web.Core.Pages;
    using System;

    [Serializable]
    public class Js_BassetReportBasePageParam : PageBaseParams
    {
        public Js_BassetReportBasePageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string startdate { get; set; }
        /// <summary>
        /// 截至日期
        /// </summary>
        public string enddate { get; set; }
        /// <summary>
        /// 当前指定经营方
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 当前指定类别
        /// </summary>
        public int Category { get; set; }
        /// <summary>
        /// 筛选指定某个层级及以下
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 是否隐藏零余额
        /// </summary>
        public bool HideZero { get; set; }
        /// <summary>
        /// 当前期数
        /// </summary>
        public string Period { get; set; }
        /// <summary>
        /// 年份
        /// </summary>
        public int Year { get; set; }

    }
}
