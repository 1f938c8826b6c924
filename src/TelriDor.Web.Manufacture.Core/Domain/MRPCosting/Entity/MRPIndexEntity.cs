using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// MRP运算单 (Bill_MRPIndex): the run's header and settings, its source bills, the expanded
    /// requirement, the adjusted BOM and the three suggestion lists
    /// </summary>
    [Serializable]
    public class MRPIndexEntity : BillInputDto, IEntity, IDto
    {
        public string BillCode { get; set; }
        public DateTime BillDate { get; set; }
        /// <summary>生产计划</summary>
        public bool IfSelfMade { get; set; }
        /// <summary>委外计划</summary>
        public bool IfSubcontract { get; set; }
        /// <summary>采购及请购需求计划</summary>
        public bool IfBuy { get; set; }
        /// <summary>是否调整BOM</summary>
        public bool IsAdjust { get; set; }
        public bool IfUseMaterialItem { get; set; }
        public MRPCostingConfig MRPConfig { get; set; }
        public List<MRPComputeBillEntity> ComputeBill { get; set; } = new List<MRPComputeBillEntity>();
        public List<MRPReportBillEntity> ReportBill { get; set; } = new List<MRPReportBillEntity>();
        public List<MRPAdjustBOMEntity> AdjustBill { get; set; } = new List<MRPAdjustBOMEntity>();
        public List<MRPSelfMadeEntity> SelfMadeBill { get; set; } = new List<MRPSelfMadeEntity>();
        public List<MRPSubcontractEntity> SubcontractBill { get; set; } = new List<MRPSubcontractEntity>();
        public List<MRPBuyEntity> BuyBill { get; set; } = new List<MRPBuyEntity>();
        /// <summary>默认仓库名: the run numbers its bill code by it (MRPComputeAppService.Save)</summary>
        public string WFullName { get; set; }
    }
}
