/*
 * Serializable parameters for the procedure flow selector, built on PageBaseParams. The
 * constructor presets Include to 1 and IsSkipExactQuery to false; every other value keeps its type
 * default.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 工序流程
    /// </summary>
    [System.Serializable]
    public class ProcedureFlowSelecotrPageParam : PageBaseParams
    {
        public ProcedureFlowSelecotrPageParam()
        {
            Include = 1;
            IsSkipExactQuery = false;
        }

        public bool IsSkipExactQuery { get; set; }

        /// <summary>
        /// 请求的单据类型
        /// </summary>
        public BillType BillType { get; set; }

        public int SID { get; set; }

        public int Include { get; set; }

        public string Filter { get; set; }

        public int PID { get; set; }

        public int ProcedureFlowID { get; set; }

        /// <summary>
        /// Returns "FullNameOrUserCode" when Filter passes IsNotNullOrEmpty and an empty string
        /// otherwise. With no setter, it always follows Filter.
        /// </summary>
        public string Mode
        {
            get
            {
                return Filter.IsNotNullOrEmpty() ? "FullNameOrUserCode" : string.Empty;
            }
        }
    }
}
