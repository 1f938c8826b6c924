/*
 * Carries one fee row of a BuyExpenseDistributionBill to the page. It holds the owning bill's
 * header fields, the source bill it came from (FromBillNumberID, FromBillID), ID and name pairs
 * for the referenced records, and the row's Total. The class has no logic of its own.
 */
using TelriDor.Web.Models;
using AutoMapper;
using CommonDomain = TelriDor.Web.CoreModules.Core.Common.Domain;
using CommonValidation = TelriDor.Web.CoreModules.Core.Common.Validation;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    public class BuyExpenseDistributionBillFeeDetailOutputEntity
    {
        /// <summary>
        /// 行标志（前端用）
        /// </summary>
        public int __RowIndex { get; set; }

        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型(和BillNumber一致)
        /// </summary>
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
        /// Each reference is an int ID paired with its display name, for example DealBID with
        /// DealBName and EID with EFullName.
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
