using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// 需求计划表: a row of the expanded requirement (Bill_MRPReportBill), one a material and level
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class MRPReportBillEntity : IEntity, IDto
    {
        public string FromBillnumberID { get; set; }
        public string FromBillType { get; set; }
        public string FromBillID { get; set; }
        public string FromBillCode { get; set; }
        public int BOMID { get; set; }
        public long BOMDetailID { get; set; }
        public BOMType BOMType { get; set; }
        /// <summary>第几级 (0 the computed bill's own row)</summary>
        public int Level { get; set; }
        public string LevelName { get; set; }
        public decimal LossRate { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }
        /// <summary>the product's code (UserCode), as the MRP computation's log names it</summary>
        public string PUserCode => UserCode;
        public string FullName { get; set; }
        public bool IsReplace { get; set; }
        public int Priority { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        /// <summary>毛需求量</summary>
        public decimal Qty { get; set; }
        /// <summary>可用量</summary>
        public decimal AvailableQty { get; set; }
        public decimal AccountQty { get; set; }
        public decimal WorkShopQty { get; set; }
        public decimal SubcontractQty { get; set; }
        /// <summary>净需求量</summary>
        public decimal RequireQty { get; set; }
        public decimal BuyOrderQty { get; set; }
        public decimal ProductQty { get; set; }
        public decimal AllotQty { get; set; }
        public decimal SaleOrderQty { get; set; }
        public decimal OccupyQty { get; set; }
        public decimal WasteQty { get; set; }
        /// <summary>父项材料</summary>
        public int MaterialPID { get; set; }
        public string MaterialUserCode { get; set; }
        public string MaterialFullName { get; set; }
        public decimal MaterialQty { get; set; }
        public int ParDetailID { get; set; }
        public int DetailID { get; set; }
        public DateTime RequireDate { get; set; }
        /// <summary>计算依据的需求日期</summary>
        public DateTime ComputeBillRequireDate { get; set; }

        /// <summary>A copy of the row (the computations change their copies, not the input)</summary>
        public MRPReportBillEntity Clone() => (MRPReportBillEntity)MemberwiseClone();
    }
}
