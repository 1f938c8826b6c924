/*
 * One card row of a loaded batch top-up bill, filled from VipAddMoneyBatchBillOutputDetailEntity.
 * It repeats the input row's amounts and expiry date and adds a card state and a name.
 */
using System;
using Galbenia.AutoMappers;
using TelriDor.Web.Models.Bill;
using Galbenia.Web.Ajax;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Domain;

namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos
{
    [CreateMapFrom(true, typeof(VipAddMoneyBatchBillOutputDetailEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class VipAddMoneyBatchBillOutputDetail: BillBase_DetailsModel
    {
        public int VipId { get; set; }

        public string VipCardCode { get; set; }

        public string BName { get; set; }

        /// <summary>
        /// The card state is held as text, not as a number or enum.
        /// </summary>
        public string CardState { get; set; }

        public DateTime ExpiryDate { get; set; }

        public decimal BeforeChargeMoney { get; set; }

        public decimal AfterChargeMoney { get; set; }

        public decimal ChargeMoney { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal TotalInMoney { get; set; }

        public string  Remarks { get; set; }
    }
}
