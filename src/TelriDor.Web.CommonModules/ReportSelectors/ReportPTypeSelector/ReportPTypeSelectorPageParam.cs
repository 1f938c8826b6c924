/*
 * Holds the settings of the product-type selector. The operator is taken from the session and
 * IsFirst starts as true, and the search mode is derived from Filter rather than stored.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPTypeSelector
{
    [Serializable]
    public class ReportPTypeSelectorPageParam : PageBaseParams
    {
        public ReportPTypeSelectorPageParam()
        {
            OperatorId = SessionManager.EID;
            IsFirst = true;
        }

        public bool IsFirst { get; set; }

        /// <summary>
        /// 父节点编号
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 过滤字符（用空格分开）
        /// </summary>
        public string Filter { get; set; }
        /// <summary>
        /// 是否跳过过滤精确结果
        /// </summary>
        public bool skipQueryExactly { get; set; }

        public int OperatorId { get; set; }

        public int Sid { get; set; }

        public bool IfMult { get; set; }

        public string Mode
        {
            // Mode has no setter, so it always tracks Filter: a non-empty filter gives
            // "FullNameOrUserCode" and any other filter gives an empty string.
            get { return Filter.IsNotNullOrEmpty() ? "FullNameOrUserCode" : string.Empty; }
        }

        public string PCID { get; set; }

        public string ExcCombine { get; set; }

        public string ExcService { get; set; }
        public int IfStop { get; set; }
        public bool IfSelParid { get; set; }
        public bool IsBase { get; set; }
        public bool IsPic { get; set; }
        public bool IsTree { get; set; }

        public bool IsDataView { get; set; }
        public int BillType { get; set; }
        public int ReportQueryType { get; set; }
    }
}
