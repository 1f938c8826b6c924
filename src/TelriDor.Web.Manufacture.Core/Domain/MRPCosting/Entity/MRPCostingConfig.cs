using System;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// MRP计算参数: the run's settings, as Bill_MRPIndex stores them and the MRP page posts them
    /// </summary>
    [Serializable]
    public class MRPCostingConfig
    {
        /// <summary>展开层级</summary>
        public int ExpandLevel { get; set; }
        /// <summary>提前天数</summary>
        public int AheadDay { get; set; }
        /// <summary>是否按替代料</summary>
        public bool IfUseMaterial { get; set; }
        /// <summary>计划仓库 (comma list, "0" none)</summary>
        public string KIDs { get; set; }
        /// <summary>车间 (comma list, "0" none)</summary>
        public string WIDs { get; set; }
        /// <summary>委外客户 (comma list, "0" none)</summary>
        public string SubcontractBIDs { get; set; }
        public bool IfAccountQty { get; set; }
        public bool IfBuyOrderQty { get; set; }
        public bool IfProductQty { get; set; }
        public bool IfAllotQty { get; set; }
        public bool IfSaleOrderQty { get; set; }
        public bool IfOccupyQty { get; set; }
        public bool IfWasteQty { get; set; }
        public bool IfReachDate { get; set; }
        public bool IfEndDate { get; set; }
        public bool IfBuyOverDue { get; set; }
        public bool IfSaleOverDue { get; set; }
        public bool IfWorkShopQty { get; set; }
        public bool IfSubcontractQty { get; set; }
        /// <summary>按物料行次计算</summary>
        public bool IfUseMaterialItem { get; set; }
        /// <summary>同材料合并: 0 none</summary>
        public int IfSameCombine { get; set; }
        /// <summary>合并规则: 0 by PID, else by PID and ItemID</summary>
        public int CombineRule { get; set; }
        /// <summary>税率 (the user's setting)</summary>
        public decimal DefaultTaxRate { get; set; }
        /// <summary>折扣 (the user's setting)</summary>
        public decimal ZekouValue { get; set; }
        /// <summary>单位框样式 (the user's setting)</summary>
        public int Gridtype { get; set; }
    }
}
