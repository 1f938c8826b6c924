/*
 * Row of the lower detail table. BillDetail_B_DTSave writes one database row per item: its
 * BillNumberID and ID go in as the source bill and source row, along with FromBillType, ShareFee,
 * Remarks, RedWord and IsIni, and __RowIndex becomes ShowOrder.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    public class BuyExpenseDistributionBillBuyOrDerDetailEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        public int ID { get; set; }
        public decimal ShareFee { get; set; }
        public string Remarks { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public bool IsIni { get; set; }
    }
}
