/*
 * Adds bill-selection filters to what PageBaseParams supplies: an int type code, ids paired with
 * display names for the supplier and the buying unit, and a dispatch warehouse name. It also adds
 * a bill number, a state, and comment, explain and cid strings. The type here is an int, while
 * InvoiceSelectBillDetailsQueryParam holds nType as a string, so passing one to the other needs a
 * conversion.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.DataValidate.Billings.Invoice
{
    [Serializable]
    public class InvoiceSelectBillPageParam : PageBaseParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int ntype { get; set; }

        public int DealBID { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public string dealbname { get; set; }

        public int BID { get; set; }
        /// <summary>
        /// 购货单位
        /// </summary>
        public string bfullname { get; set; }

        /// <summary>
        /// 发货仓库
        /// </summary>
        public string sfullname { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string billnumberid { get; set; }

        public int SID { get; set; }

        public int PID { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public int state { get; set; }

        public string comment { get; set; }

        public string explain { get; set; }

        public string cid { get; set; }
    }
}
