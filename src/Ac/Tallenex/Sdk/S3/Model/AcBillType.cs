using System;

namespace Tallenex.Sdk.S3.Model
{
    /// <summary>
    /// 总账单据类型
    /// </summary>
    [Serializable]
    public enum AcBillType
    {
        /// <summary>
        /// 资产卡片添加
        /// </summary>
        AssetEntryBill = 6610,
        /// <summary>
        /// 手动资产减少
        /// </summary>
        AssetDecreaseBill = 6640,

    }
}
