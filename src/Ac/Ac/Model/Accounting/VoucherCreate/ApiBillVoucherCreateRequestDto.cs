using Ac.Model.Enum.Voucher;
using System;
using System.Collections.Generic;

namespace Ac.Model.Accounting.VoucherCreate
{
    /// <summary>
    /// 批量生成凭证入参
    /// </summary>
    [Serializable]
    public class BatcheCreateVoucherRequestDto
    {
        /// <summary>
        /// 摘要类型
        /// </summary>
        public VoucherSummaryType SummaryType { get; set; }

        /// <summary>
        /// 单据参数
        /// </summary>
        public List<BatcheCreateVoucherBillRequestDto> Bills { get; set; }
    }

    /// <summary>
    /// 批量单据生成凭证参数
    /// </summary>
    [Serializable]
    public class BatcheCreateVoucherBillRequestDto
    {
        /// <summary>
        /// 单据Id
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
    }

    /// <summary>
    /// 批量生成凭证出参
    /// </summary>
    [Serializable]
    public class BatcheCreateVoucherResponseDto
    {
        /// <summary>
        /// 生成成功数量
        /// </summary>
        public int SuccessCount { get; set; }

        /// <summary>
        /// 生成失败数量
        /// </summary>
        public int FiilCount { get; set; }
    }
}
