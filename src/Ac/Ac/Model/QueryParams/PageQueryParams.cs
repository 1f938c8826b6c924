using Ac.Model.Enum;
using System;
using System.Collections.Generic;

namespace Ac.Model.QueryParams
{
    /// <summary>
    ///     排序参数
    /// </summary>
    [Serializable]
    public class SortParsms
    {
        /// <summary>
        ///     排序列
        /// </summary>
        public List<AcOrderByModel> OrderSource { get; set; }
    }

    /// <summary>
    /// One sort column; a list of these in SortParsms.OrderSource sets the order, and the list
    /// itself is null until assigned.
    /// </summary>
    [Serializable]
    public class AcOrderByModel
    {
        /// <summary>
        /// Typed as object, so any value, including a number or null, passes serialization; the
        /// reader has to check or convert it before use as a column name.
        /// </summary>
        public object FieldName { get; set; }

        /// <summary>
        ///     排序类型
        /// </summary>
        public AcOrderByType OrderByType { get; set; }
    }

    /// <summary>
    ///     系统重建参数(保留原数据，主要针对平台功能数据)
    /// </summary>
    [Serializable]
    public class SystemReconstructionParams
    {
        /// <summary>
        /// 期初值
        /// </summary>
        public bool RetainInitialAccountingData { get; set; }

        /// <summary>
        ///     手工凭证
        /// </summary>
        public bool RetainHandVoucher { get; set; }

        /// <summary>
        ///     业务单据生成凭证
        /// </summary>
        public bool RetainBillCreateVoucher { get; set; }

        /// <summary>
        ///     期初余额-资金流入

        /// </summary>
        public bool RetainFlowInitData { get; set; }

        /// <summary>
        ///     期初余额-出纳
        /// </summary>
        public bool RetainCashierInitData { get; set; }

        /// <summary>
        ///     出纳对账
        /// </summary>
        public bool RetainCashierBillData { get; set; }
    }

    /// <summary>
    ///     信息编辑参数
    /// </summary>
    [Serializable]
    public class InfoEditParams
    {
        /// <summary>
        ///     参数id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        ///     操作类型
        /// </summary>
        public OperationType OperationType { get; set; }
    }
}
