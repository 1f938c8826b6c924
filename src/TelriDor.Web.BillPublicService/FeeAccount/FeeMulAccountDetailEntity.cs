/*
 * A serializable row for one payer on a fee account. FeeAccountEntity.FeeMulAccountDetails holds
 * these rows. It carries the account and payer ids as long, the money totals, and the payer's name
 * and code.
 */
using Galbenia.Web.Ajax;
using System;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.FeeAccount
{
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class FeeMulAccountDetailEntity : IDto, IModel, IEntity
    {
        // Properties
        public long BillNumberID { get; set; }

        public BillType BillType { get; set; }

        public long FeeAccountID { get; set; }

        public long FeePayAID { get; set; }

        public decimal TotalInMoney { get; set; }

        public decimal NTotalInMoney { get; set; }

        public string FullName { get; set; }

        public string UserCode { get; set; }
    }
}
