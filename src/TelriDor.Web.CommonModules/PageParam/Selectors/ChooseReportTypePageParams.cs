/*
 * Carries a report-type chooser's filter, the report types as one string, a multi-select switch
 * and an integer FromType on top of the page base.
 */
using TelriDor.Web.Core.Pages;

using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class ChooseReportTypePageParams : PageBaseParams
    {
        /// <summary>
        /// 查询条件
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// 报表类型
        /// </summary>
        public string ReportTypes { get; set; }

        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IfMult { get; set; }
        public int FromType { get; set; }
    }
}
