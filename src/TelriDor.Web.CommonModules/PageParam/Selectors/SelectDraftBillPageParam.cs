/*
 * Filter values for choosing draft bills, extending SelectBillPageBaseParams. There is no
 * constructor logic: only IsIni (0) and Sid (null) carry explicit defaults. Most other filters are
 * strings, so an unset filter stays null.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 单据选单
    /// </summary>
    [System.Serializable]
    public class SelectDraftBillPageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// 请求的草稿类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 客户编号
        /// </summary>
        public int? Cid { get; set; }

        public int IsIni { get; set; } = 0;

        /// <summary>
        /// Nullable, so an unset value (null) stays distinct from an id of 0.
        /// </summary>
        public int? Sid { get; set; } = null;

        public string Did { get; set; }
        public string Kid { get; set; }

        public string BillCode { get; set; }
        public string Eid { get; set; }
        public string DealBid { get; set; }
        public string Bid { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public string IfAudit { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string InAid { get; set; }
        public string OutAid { get; set; }

        public string Maker { get; set; }
        public string PIDS { get; set; }
        public string Remarks { get; set; }

        /// <summary>
        /// QCState, DiyConditon, Wid and IfAuditStr are free-text filters with no checks or
        /// defaults here; IfAuditStr is separate from IfAudit.
        /// </summary>
        public string QCState { get; set; }

        public string DiyConditon { get; set; }

        public string Wid { get; set; }
        public string IfAuditStr { get; set; }
    }
}
