/*
 * Holds one detail row of a voucher bill; the attribute maps it to AccountCredenceBillEntityDetail
 * when Save or Pass map the header DTO.
 */
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain;
using Galbenia.AutoMappers;
namespace TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill.Dtos
{
    [CreateMapTo(typeof(AccountCredenceBillEntityDetail))]
    public class AccountCredenceBillInputDetail
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public int AID { get; set; }
        public string CUserCode { get; set; }
        /// <summary>
        /// The first row's value names the bill in the automatically generated comment.
        /// </summary>
        public string CFullName { get; set; }
        public int? BID { get; set; }
        /// <summary>
        /// Debit and credit amounts are nullable and pass to the entity through the attribute map.
        /// </summary>
        public decimal? J_Total { get; set; }
        public decimal? D_Total { get; set; }
        public string Remarks { get; set; }
        public int TeamNo { get; set; }
        public int? ID { get; set; }
        public int? SID { get; set; }
        public decimal? NJ_Total { get; set; }
        public decimal? ND_Total { get; set; }
        public int? CID { get; set; }
        public decimal? Rate { get; set; }
        public int RedWord { get; set; }
        public bool Draft { get; set; }
        public int ShowOrder { get; set; }

        public AccountCredenceBillInputDetail()
        {
        }
    }
}
