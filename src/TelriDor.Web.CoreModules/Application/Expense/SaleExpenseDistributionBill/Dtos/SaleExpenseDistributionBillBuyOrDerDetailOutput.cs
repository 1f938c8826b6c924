/*
 * Describes one lower-grid row of a loaded sale expense distribution bill.
 * SaleExpenseDistributionBillOutput.detailsout is a list of these rows. The attributes declare the
 * type as a map target from SaleExpenseDistributionBillBuyOrDerDetailOutputEntity, whose values
 * reach these properties by name in the AutoMapper manner.
 */
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(SaleExpenseDistributionBillBuyOrDerDetailOutputEntity))]
    public class SaleExpenseDistributionBillBuyOrDerDetailOutput
    {
        /// <summary>
        /// Row position in the grid; on the input side the detail validator reports this index plus
        /// one as the row number.
        /// </summary>
        public int __RowIndex { get; set; }

        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// Output counterpart of the ShareFee that each input row must supply; on save those fees,
        /// after ToTotal, add up to the bill's TotalMoney.
        /// </summary>
        public decimal ShareFee { get; set; }
        public string Remarks { get; set; }
        public decimal Qty { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public bool IsIni { get; set; }

        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Unit { get; set; }
        public decimal BillTotal { get; set; }
    }
}
