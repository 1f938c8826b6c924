/*
 * Carries one lower-grid row of a bill sent to Save or Pass; it is mapped onto
 * SaleExpenseDistributionBillSaleDetailEntity.
 */
using Galbenia.AutoMappers;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain;
using TelriDor.Web.Models;


namespace TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill.Dtos
{
    [CreateMapTo(typeof(SaleExpenseDistributionBillSaleDetailEntity))]
    public class SaleExpenseDistributionBillSaleInputDetail
    {
        /// <summary>
        /// Zero-based: the detail validator reports __RowIndex + 1, so index 0 appears to the user
        /// as row 1.
        /// </summary>
        public int __RowIndex { get; set; }

        public long? BillNumberId { get; set; }
        public BillType BillType { get; set; }

        public long? FromBillNumberID { get; set; }
        public int? FromBillID { get; set; }

        public int? FromBillType { get; set; }

        public int? ID { get; set; }
        /// <summary>
        /// Must have a value or validation fails. CaculateMoney then passes it through ToTotal and
        /// adds it into TotalMoney, so rows of 10 and 5.5 give 15.5 if ToTotal leaves them as they
        /// are.
        /// </summary>
        public decimal? ShareFee { get; set; }
        public string Remarks { get; set; }
        public int? ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int? RedWord { get; set; }
        public bool IsIni { get; set; }
    }
}
