/*
 * Read model for one expense bill detail row, filled by mapping from ExpenseBillDetailOutputEntity
 * and returned in the Details list of ExpenseBillOutput. It holds the expense item, its amounts,
 * and the branch, department and handler ids with their display names.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos
{
    [CreateMapFrom(true, typeof(ExpenseBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class ExpenseBillDetailOutput : BillBase_DetailsModel
    {
        public BillType BillType { get; set; }
        public int AID { get; set; }

        public string FullName { get; set; }

        public string UserCode { get; set; }
        public decimal Total { get; set; }

        public string Remarks { get; set; }

        public string TeamNo { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }

        /// <summary>
        /// NTotal is the original-currency amount and Total the base-currency amount, matching the
        /// detail input row.
        /// </summary>
        public decimal NTotal { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public bool Draft { get; set; }

        public int RedWord { get; set; }

        public bool IsSettle { get; set; }
        /// <summary>
        /// 费用分摊的独立拷贝单据
        /// </summary>
        public bool IsShareFee { get; set; }

    }
}
