/*
 * Row shape of Bill_OrderBill_PreferMoney: one preference amount that a bill draws from an order
 * or price-ask bill, returned to callers as a serializable DTO.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using System;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.MultiplePreference
{
    [TableMapper("Bill_OrderBill_PreferMoney")]
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class PreferenceDetailEntity:IDto
    {
        public long ID { get; set; }
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public long OrderBillNumberID { get; set; }
        public int OrderBillType { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public int ShowOrder { get; set; }

        /// <summary>
        /// These IgnoreColumn fields are not table columns; BillPreferenceService fills them from
        /// the joined header and bill-name columns through its query aliases.
        /// </summary>
        [IgnoreColumn]
        public string BillName { get; set; }
        [IgnoreColumn]
        public decimal? NtotalMoney { get; set; }
        [IgnoreColumn]
        public DateTime BillDate { get; set; }
        [IgnoreColumn]
        public decimal? UsedNPreferenceMoney { get; set; }
        [IgnoreColumn]
        public string BillCode { get; set; }
        [IgnoreColumn]
        public decimal? BillNPreferenceMoney { get; set; }
    }
}
