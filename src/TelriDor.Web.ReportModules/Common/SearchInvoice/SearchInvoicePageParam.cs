/*
 * Holds the filters for the invoice search page. SearchInvoiceDataProvider.Query reads each field
 * and passes it to one procedure parameter. ID lists such as DIDS, EIDS and BIDS are single
 * strings passed on unchanged. Type drives the sale/buy split in both the controller and the
 * provider.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Common.SearchInvoice
{
    [Serializable]
    public class SearchInvoicePageParam: PageBaseParams
    {
        /// <summary>
        /// 类型标识 sale 销售查询 buy 采购查询
        /// </summary>
        public string Type {get; set;}

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillTypes {get; set;}

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate {get; set;}

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate {get; set;}
        
        /// <summary>
        /// 发票类型 
        /// </summary>
        public string InvoiceTypes {get; set;}

        /// <summary>
        /// 发票单号
        /// </summary>
        public string BillCode {get; set;}

        /// <summary>
        /// 部门Id集合 
        /// </summary>
        public string DIDS {get; set;}
        
        /// <summary>
        /// 业务员IDS
        /// </summary>
        public string EIDS {get; set;}

        /// <summary>
        /// 往来单位ID集合
        /// </summary>
        public string BIDS {get; set;}

        /// <summary>
        /// 发票号
        /// </summary>
        public string InvoiceCode {get; set;}

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment {get; set;}

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain {get; set;}

        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit {get; set;}

        public  string invoicemethods { get; set; }

        public int CID { get; set; }
    }
}
