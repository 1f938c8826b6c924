/*
 * Holds the bill-type selector's request values; the page and data provider read IsIniBillType to
 * pick the opening or normal list, Filter to narrow names, and InCludeBillType, IsSpecial, Type
 * and ReportBillType to shape the query.
 */
using System;
using System.Web;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportBillTypeSelector
{
    [Serializable]
    public class ReportBillTypeSelectorPageParam : PageBaseParams
    {
        public ReportBillTypeSelectorPageParam()
        {
        }

        public string special;

        public int Type { set; get; }
        public int? BillPart { set; get; }
        public int? Otype { set; get; }
        /// <summary>
        /// Defaults to empty rather than null; with IsSpecial set, a non-empty value replaces the
        /// page's opening id list.
        /// </summary>
        public string InCludeBillType { get; set; } = "";
        /// <summary>
        /// 单据属性定义区分多模块复用选择器
        /// </summary>
        public int ReportBillType { get; set; } = 3;

        /// <summary>
        /// 配置模块编号 ConfigModuleID
        /// </summary>
        public string ConfigModuleID { get; set; }

        /// <summary>
        /// 是否多选 IfMult
        /// </summary>
        public bool IfMult { get; set; }
        public int? BillType { get; set; }
        /// <summary>
        /// 过滤Filter
        /// </summary>
        public string Filter { get; set; }
        /// <summary>
        /// 是否是期初
        /// </summary>
        public bool IsIniBillType { get; set; }

        public bool IsSpecial { get; set; }
    }
}
