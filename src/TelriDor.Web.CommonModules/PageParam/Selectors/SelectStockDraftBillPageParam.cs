/*
 * Filter values for choosing initial-stock drafts, extending SelectBillPageBaseParams. IsIni
 * starts at 0, Sid at null and Explain at an empty string; the other string filters start null.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 初始库存数据选单
    /// </summary>
    [System.Serializable]
    public class SelectStockDraftBillPageParam : SelectBillPageBaseParams
    {
        public int BillType { get; set; }

        public int IsIni { get; set; } = 0;

        /// <summary>
        /// Nullable so that an unset value stays null rather than 0.
        /// </summary>
        public int? Sid { get; set; } = null;

        public string DealBId { get; set; }
        public string BId { get; set; }
        public string Did { get; set; }
        public string Kid { get; set; }
        public string BillCode { get; set; }
        public string pids { get; set; }
        public string Eid { get; set; }
        public string Maker { get; set; }
        public string IfAudit { get; set; }
        public string Comment { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
        public string Explain { get; set; } = "";
    }
}
