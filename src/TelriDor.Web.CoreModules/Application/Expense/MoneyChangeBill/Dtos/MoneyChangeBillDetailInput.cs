/*
 * Defines one detail row of a money change bill as posted by the client. The CreateMapTo attribute
 * marks it to be mapped onto the detail entity, and MoneyChangeBillInput holds a list of these
 * rows in Details.
 */
using Galbenia.AutoMappers;

using TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain;

using ValidatorAttribute = TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.ValidatorAttribute;

namespace TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill.Dtos
{
    [CreateMapTo(typeof(MoneyChangeBillDetailEntity))]
    public class MoneyChangeBillDetailInput
    {
        public long BillNumberID { get; set; }

        public string Remarks { get; set; }

        public int? AID { get; set; }

        public decimal? Total { get; set; }

        public int? ID { get; set; }

        public int? SID { get; set; }

        public decimal? NTotal { get; set; }

        public int? ShowOrder { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// RedWord here is a nullable int, while Draft is a plain bool, so a row that omits Draft
        /// maps as false.
        /// </summary>
        public int? RedWord { get; set; } 

        public bool IsIni { get; set; }

        public int? BillType { get; set; }
    }
}
