/*
 * Passes bills to a page. BillInfoParam holds a list of BillInfoDetails, and each entry identifies
 * one bill by id, type, code and date, with optional related ids and a total.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class BillInfoParam : PageBaseParams
    {
        /// <summary>
        /// Null until the caller assigns a list.
        /// </summary>
        public List<BillInfoDetails> BillParams { get; set; }
    }

    [Serializable]
    public class BillInfoDetails : PageBaseParams
    {
        public long BillNumberId { get; set; }
        public int BillType { get; set; }
        public string BillCode { get; set; }
        public DateTime BillDate { get; set; }
        public int? DealBID { get; set; }
        public int? BID { get; set; }
        public int? EID { get; set; }
        public int? DID { get; set; }
        public decimal? NTotalMoney { get; set; }
        /// <summary>
        /// MinValue is also the DateTime default, so an unset time reads as MinValue while the
        /// nullable fields above read as null.
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.MinValue;
    }
}
