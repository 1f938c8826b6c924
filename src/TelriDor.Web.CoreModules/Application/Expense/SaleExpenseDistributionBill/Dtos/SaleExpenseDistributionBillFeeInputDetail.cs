/*
 * Carries one upper-grid fee row of a bill sent to Save or Pass; it is mapped onto
 * SaleExpenseDistributionBillFeeDetailEntity together with the rest of the input.
 */
using Galbenia.AutoMappers;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain;
using TelriDor.Web.Models;


namespace TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill.Dtos
{
    [CreateMapTo(typeof(SaleExpenseDistributionBillFeeDetailEntity))]
    public class SaleExpenseDistributionBillFeeInputDetail
    {
        public int __RowIndex { get; set; }
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }

        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int? ID { get; set; }
        public int? RedWord { get; set; }
        public string Comment { get; set; }
        public int? ShowOrder { get; set; }
        /// <summary>
        /// Not checked per row by the detail validator and not added into TotalMoney; only the
        /// lower rows' ShareFee feeds that total.
        /// </summary>
        public decimal? Total { get; set; }
    }
}
