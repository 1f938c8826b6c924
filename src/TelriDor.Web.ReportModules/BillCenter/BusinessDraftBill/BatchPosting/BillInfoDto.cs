/*
 * Shape of a batch-posting request: a list of bill entries plus a bill-code check flag, each entry
 * carrying identifiers, type, code, dates and an optional total amount.
 */
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public class BillInfoDto
    {
        /// <summary>
        /// This has no initializer, so it stays null until it is set.
        /// </summary>
        public List<BillInfoDetail> BillInfos { get; set; }
        public bool IfCheckBillCode { get; set; } = true; //默认检查
    }
    public class BillInfoDetail
    {
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public string BillCode { get; set; }
        public DateTime BillDate { get; set; }
        /// <summary>
        /// This is set explicitly to DateTime.MinValue, the same value an unset BillDate holds.
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.MinValue;
        public int BillCategory { get; set; }
        public int? DealBID { get; set; }
        public int? BID { get; set; }
        public int? EID { get; set; }
        public int? DID { get; set; }
        //单据合计金额
        public decimal? NTotalMoney { get; set; }
    }
}
