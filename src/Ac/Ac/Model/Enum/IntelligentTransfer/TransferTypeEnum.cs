using System;

namespace Ac.Model.Enum.IntelligentTransfer
{
    /// <summary>
    /// 期末结转模板行的转账类型; the voucher row keeps it as a number (TransferType), and the
    /// carry-over row leaves out the rows of type 1 when it nets the rows before it.
    /// </summary>
    [Serializable]
    public enum TransferTypeEnum
    {
        /// <summary>
        /// 结转自: offsets every row added before it
        /// </summary>
        JZ = 1,
        /// <summary>
        /// 结转他: the sum of the row's formula terms
        /// </summary>
        WPX = 2,
        /// <summary>
        /// 按公式: the edit page's name for the rows that carry formula terms
        /// </summary>
        Formula = WPX,
        /// <summary>
        /// 结转发生额 (debit side of the period)
        /// </summary>
        CZ = 3,
        /// <summary>
        /// 结转发生额 (credit side of the period), 具体明细账户 综合结转
        /// </summary>
        CZMXZH = 4,
        /// <summary>
        /// 结转余额
        /// </summary>
        WZPX = 5
    }
}
