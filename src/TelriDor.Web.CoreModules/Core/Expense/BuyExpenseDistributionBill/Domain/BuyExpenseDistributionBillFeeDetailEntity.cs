/*
 * Row of the upper detail table. BillDetail_A_DTSave sends its BillNumberId and ID as the source
 * bill and source row, along with RedWord and Comment, and uses __RowIndex as ShowOrder.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    public class BuyExpenseDistributionBillFeeDetailEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int ID { get; set; }
        public int RedWord { get; set; }
        public string Comment { get; set; }
        public int ShowOrder { get; set; }
        public decimal? Total { get; set; }
    }
}
