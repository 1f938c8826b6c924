using Tallenex.Model.Asset;
using System;

namespace Ac.Model.Asset.Report
{
    /// <summary>
    /// 固定资产
    /// </summary>
    [Serializable]
    public class AssetInventoryListDto : Ac_Bas_Asset_Index_Dto
    {
        /// <summary>
        /// 减值
        /// </summary>
        public decimal ImpairmentTotal { get; set; }
        /// <summary>
        /// 单据状态 [是否已经过账]
        /// </summary>
        public int BillState { get; set; }
    }
}
