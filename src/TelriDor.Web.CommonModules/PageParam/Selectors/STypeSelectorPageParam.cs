/*
 * Serializable parameters for the warehouse selector on top of PageBaseParams; the constructor
 * presets OperatorId from SessionManager.EID, so it holds the session user's id unless a later
 * assignment replaces it.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 仓库选单参数
    /// </summary>
    [System.Serializable]
    public class STypeSelectorPageParam : PageBaseParams
    {
        public STypeSelectorPageParam()
        {
            OperatorId = SessionManager.EID;
        }

        public string ParId { get; set; }
        public string Filter { get; set; }

        /// <summary>
        /// 默认操作员为当前登录用户
        /// </summary>
        public int OperatorId { get; set; }

        public BillType BillType { get; set; }
        public int CheckLimit { get; set; }

        /// <summary>
        /// "FullNameOrUserCode" when Filter passes IsNotNullOrEmpty, otherwise empty; read-only and
        /// recomputed on each read.
        /// </summary>
        public string Mode
        {
            get
            {
                return Filter.IsNotNullOrEmpty() ? "FullNameOrUserCode" : string.Empty;
            }
        }

        public string IsVoucherBill { get; set; }
    }
}
