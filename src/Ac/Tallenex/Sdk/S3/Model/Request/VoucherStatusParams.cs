using System;

namespace Tallenex.Sdk.S3.Model.Request
{
    /// <summary>
    /// 查询凭证状态请求参数
    /// </summary>
    [Serializable]
    public class VoucherStatusParams
    {
        /// <summary>
        /// 业务单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 业务单据ID
        /// </summary>
        public long BillNumberId { get; set; }
    }
}
