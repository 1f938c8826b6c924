/*
 * Describes one upper-grid row of a loaded sale expense distribution bill, listed in
 * SaleExpenseDistributionBillOutput.detailsin. It is filled from
 * SaleExpenseDistributionBillFeeDetailOutputEntity by the mapping the attributes declare, and
 * holds the row's links and amount plus id and name pairs for display.
 */
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(SaleExpenseDistributionBillFeeDetailOutputEntity))]
    public class SaleExpenseDistributionBillFeeDetailOutput
    {
        public int __RowIndex { get; set; }
        /// <summary>
        /// Spelled BillNumberId here but BillNumberID on the lower-grid output row, so code that
        /// reads both kinds of row by property name must use each spelling.
        /// </summary>
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }

        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int ID { get; set; }
        public int RedWord { get; set; }
        public string Comment { get; set; }
        public int ShowOrder { get; set; }

        public string BillDate { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// Each id from here down sits next to its name field: DealBID/DealBName, EID/EFullName,
        /// DID/DFullName and AID/AFullName.
        /// </summary>
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int AID { get; set; }
        public string AFullName { get; set; }
        public decimal Total { get; set; }
    }
}
