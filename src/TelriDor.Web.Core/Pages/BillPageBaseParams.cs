/*
 * Serializable parameter object for bill pages, marked EntityClass with LowerCaseKey set to true.
 * It carries the bill type and flags, the current bill number, source-bill and purchase-chain ids
 * and codes, and maker details, plus the OrderBy it inherits from PageBaseParams.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Core.Pages
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BillPageBaseParams : PageBaseParams
    {
        public BillType Billtype { get; set; }

        public int IsIni { get; set; }

        public int Ini { get; set; }

        public int ModifyAuditBill { get; set; }

        public int IsShow { get; set; }

        /// <summary>
        /// The bill number id defaults to -1, while every other numeric id here defaults to 0.
        /// </summary>
        public long BillNumberId { get; set; } = -1;
        public int PID { get; set; }

        /// <summary>
        /// String fields start empty rather than null, so reading them needs no null check unless a
        /// caller assigns null.
        /// </summary>
        public string PFullName { get; set; } = string.Empty;

        public string PUserCode { get; set; } = string.Empty;

        public string IFullName { get; set; } = string.Empty;

        public string ItemTypeFullName { get; set; } = string.Empty;

        public string ProduceDate { get; set; } = string.Empty;

        public string ValidDate { get; set; } = string.Empty;
        public string GoodsNumber { get; set;} = string.Empty;
        public long FromBillNumberId { get; set; }

        public int FromBillType { get; set; }

        public string FromBillCode { get; set; } = "";

        public long FromBillId { get; set; }

        public string BuyQCBillCode { get; set; } = string.Empty;

        public long BuyBillNumberID { get; set; }

        public long BuyQCBillNumberID { get; set; }

        public long BuySendBillNumberID { get; set; }

        public long BuyOrderBillNumberID { get; set; }

        public string BuySendBillCode { get; set; } = string.Empty;

        public string BuyOrderBillCode { get; set; } = string.Empty;

        public string BuyBillCode { get; set; } = string.Empty;

        public int Maker { get; set; }

        public string MakerName { get; set; } = string.Empty;
    }
}
