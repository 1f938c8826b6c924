/*
 * Flat carrier for one task bill detail line used to generate a receive bill. It holds the product
 * and auxiliary attribute set identifiers, quantity fields with their decimal precision, and the
 * default in-warehouse.
 */
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save
{
    public class GenSelfMadeReceiveBillDetail
    {
        public Guid Guid { get; set; }
        public long TaskBillId { get; set; }
        public int TaskBillDetailId { get; set; }
        public decimal TaskBillDetailQty { get; set; }
        public int ProductId { get; set; }
        public int AuxAttributeSetID { get; set; }
        public string AuxAttributeSetCode { get; set; }
        public string AuxAttributeSetName { get; set; }
        public string ProductName { get; set; }
        public string ProductFullName { get; set; }
        public string ProductSpec { get; set; }
        public int QtyDecimal { get; set; }
        public decimal UnitQty { get; set; }
        public decimal Qty { get; set; }
        public decimal BaseQty { get; set; }
        public decimal BaseStockQty { get; set; }
        public int KInId { get; set; } // 默认仓库
        public string KInFullName { get; set; } // 默认仓库
    }
}
