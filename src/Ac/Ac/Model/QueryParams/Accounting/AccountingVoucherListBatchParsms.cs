using System;

namespace Ac.Model.QueryParams.Accounting
{
    /// <summary>
    /// 凭证编辑参数
    /// </summary>
    [Serializable]
    public class AccountingVoucherListBatchParsms
    {
        /// <summary>
        ///     主键Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        ///     单据信息
        /// </summary>
        public string BillInfo { get; set; }
    }
}
