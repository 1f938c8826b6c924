using System;

namespace Ac.Model.QueryParams.Accounting
{
    /// <summary>
    /// Each of the string ID fields defaults to empty rather than null, so callers can test or
    /// split them without a null check. Bids is comma separated, as its comment says. Sid is an
    /// array and is not initialised, so it stays null unless the request supplies it. The bill date
    /// bounds are strings, not DateTime, so any parsing and range checks fall to whoever consumes
    /// them. IsImportVoucher is an int flag, not a bool.
    /// </summary>
    [Serializable]
    public class BusinessBillVoucherImportQueryParams : PageParamsDto
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据ID（用英文逗号分隔）
        /// </summary>
        public string Bids { get; set; } = string.Empty;

        /// <summary>
        /// 结算单ID
        /// </summary>
        public string BsettlementIds { get; set; } = string.Empty;

        /// <summary>
        /// 单据ID（用英文逗号分隔）
        /// </summary>
        public string BSubcontractingIds { get; set; } = string.Empty;

        /// <summary>
        /// 结算单ID
        /// </summary>
        public string BSubcontractingSettlementIds { get; set; } = string.Empty;

        /// <summary>
        /// 计价调整单
        /// </summary>
        public string Eids { get; set; } = string.Empty;

        /// <summary>
        /// 费用单
        /// </summary>
        public string Dids { get; set; } = string.Empty;

        /// <summary>
        /// 出库单ID
        /// </summary>
        public string KoutIds { get; set; } = string.Empty;

        /// <summary>
        /// 入库单ID
        /// </summary>
        public string KinIds { get; set; } = string.Empty;

        /// <summary>
        /// 吊牌价调整单
        /// </summary>
        public string KpriceIds { get; set; } = string.Empty;

        /// <summary>
        /// 车间委外生产
        /// </summary>
        public string Workshop { get; set; } = string.Empty;

        /// <summary>
        /// 调拨说明
        /// </summary>
        public string Explain { get; set; } = string.Empty;

        /// <summary>
        /// 调拨备注
        /// </summary>
        public string Comment { get; set; } = string.Empty;

        /// <summary>
        /// 调出申请单
        /// </summary>
        public string OutBids { get; set; } = string.Empty;

        /// <summary>
        /// 调入申请单
        /// </summary>
        public string InBids { get; set; } = string.Empty;

        /// <summary>
        /// 会计账套ID
        /// </summary>
        public int[] Sid { get; set; }

        /// <summary>
        /// 单据日期(起始日期)
        /// </summary>
        public string BillDateStart { get; set; }

        /// <summary>
        /// 单据日期(结束日期)
        /// </summary>
        public string BillDateEnd { get; set; }

        /// <summary>
        /// 会计期间ID
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 是否导入已生成凭证的单据
        /// </summary>
        public int IsImportVoucher { get; set; }
    }
}
