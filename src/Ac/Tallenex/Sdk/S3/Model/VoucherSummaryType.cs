using System;

namespace Tallenex.Sdk.S3.Model
{
    /// <summary>
    /// 凭证摘要类型(默认为业务单据)，(固有资产使用BillNumberId)
    /// </summary>
    [Serializable]
    public enum VoucherSummaryType
    {
        /// <summary>
        /// 不拼接多的摘要
        /// </summary>
        None = 0,

        /// <summary>
        /// 使用业务单据（固有资产使用）
        /// </summary>
        BillNumberId = 1,

        /// <summary>
        /// 使用单据日期
        /// </summary>
        BillDate = 2,

        /// <summary>
        /// 使用出库单据
        /// </summary>
        EID = 3,

        /// <summary>
        /// 使用入库单据
        /// </summary>
        DID = 4,

        /// <summary>
        /// 使用发票单据
        /// </summary>
        DealBID = 5,

        /// <summary>
        /// 使用采购单据
        /// </summary>
        BID = 6
    }
}
