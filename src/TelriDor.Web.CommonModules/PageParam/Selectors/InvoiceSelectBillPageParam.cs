/*
 * Extends SelectBillPageBaseParams with the bill, party, shop, product and invoice-direction
 * filters an invoice bill picker is opened with.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 发票核销预览单据选择窗--参数
    /// </summary>
    [Serializable]
    public class InvoiceSelectBillPageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// A single bill type and bill ID travel as numbers, while BillTypes and BillNumberIDs
        /// carry text forms alongside them; nothing here keeps each pair in step.
        /// </summary>
        public int BillType { get; set; }
        public string BillTypes { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public string SFullName { get; set; }
        public long BillNumberID { get; set; }
        public string BillNumberIDs { get; set; }
        public int SID { get; set; }
        
        /// <summary>
        /// 存货
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// Text filters with no default, so they are null until set.
        /// </summary>
        public string State { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// 1款项往来科目
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 需要开发票的类型 0全部 1 销项票 2进项票
        /// </summary>
        public int InvoiceWay { get; set; }
    }
}
