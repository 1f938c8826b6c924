using System;
using System.Web;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

/// <summary>
/// 类型参数类
/// </summary>
namespace TelriDor.Web.CommonModules.ReportSelectors.ReportDTypeSelector
{
	/// <summary>
	/// DataStatisticsDtypeSelectPageParam 客户端交互参数 属性
	/// </summary>
	[Serializable]
	public class ReportDTypeSelectorPageParam : PageBaseParams
	{
        public ReportDTypeSelectorPageParam() { }
		public int CheckLimit { set; get; }
		/// <summary>
		/// 是否多选 IfMult
		/// </summary>
		public bool IfMult { get; set; }

        /// <summary>
        /// 过滤Filter
        /// </summary>
        public string Filter { get; set; }
        /// <summary>
        /// 是否严格 IsLimit
        /// </summary>
        public int IsLimit { get; set; }
        /// <summary>
        /// 部门Id ParId
        /// </summary>
        public string ParId { get; set; }

       /// <summary>
       /// Filter non-empty selects the "FullNameOrUserCode" match mode; a null or empty Filter
       /// gives an empty mode, so no text matching is requested.
       /// </summary>
       public string Mode
        {
            get
            {
                return Filter.IsNotNullOrEmpty() ? "FullNameOrUserCode" : string.Empty;
            }
        }
        /// <summary>
        /// Kept as an int rather than a bool so it can be passed straight through as a numeric
        /// flag.
        /// </summary>
        public int IfStop { get; set; }
        public bool NeedAllDepart { get; set; }
	}
}
