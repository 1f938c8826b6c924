/*
 * Holds one card row of a batch top-up bill and maps to VipAddMoneyBatchBillDetailEntity. The row
 * validator reads its amounts, expiry date and row index.
 */
using System;
using Galbenia.AutoMappers;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Domain;

namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos
{
    [CreateMapTo(typeof(VipAddMoneyBatchBillDetailEntity))]
    public class VipAddMoneyBatchBillInputDetail
    {
        /// <summary>
        /// This index is zero-based, and validation messages show it plus one, so index 4 is
        /// reported as row 5.
        /// </summary>
        public int __RowIndex { get; set; }
        public long? BillNumberId { get; set; }
        public int? Id { get; set; }
        public int VipId { get; set; }
        public string VipCardCode { get; set; }
        public DateTime ExpiryDate { get; set; }
        public decimal BeforeChargeMoney { get; set; }
        public decimal AfterChargeMoney { get; set; }
        public decimal ChargeMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal TotalInMoney { get; set; }
        public string Remarks { get; set; }
    }
}
