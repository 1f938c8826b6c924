using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Application.Arap.InvoiceBill
{
    /// <summary>
    /// 发票信息出参
    /// </summary>
    [CreateMapFrom(typeof(InvoiceBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class InvoiceBillOutput : BillBase_IndexModel, IBillUserDefineIndexAgreeOn
    {
        /// <summary>
        /// 开发票模式
        /// </summary>
        public int InvoiceMode { get; set; }

        /// <summary>
        /// 制单模式
        /// </summary>
        public int MakeOutMode { get; set; }

        /// <summary>
        ///是否保存附件
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 发票号码
        /// </summary>
        public string InvoiceCode { get; set; }

        /// <summary>
        ///客户ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 客户全称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        ///操作员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 操作员全称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        ///分店ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 分店全称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// Nullable, so a bill that was never checked carries no time instead of a default date.
        /// </summary>
        public DateTime? CheckTime { get; set; }

        /// <summary>
        ///税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 数量合计
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// Total in the bill currency; NTotalMoney below is the same total in the base currency.
        /// </summary>
        public decimal TotalMoney { get; set; }
        public decimal TaxTotalMoney { get; set; }
        /// <summary>
        ///部门
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Display name paired with SID.
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        ///外币字段
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// Display name paired with CID.
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        ///汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        ///本位币合计
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int Auditor { get; set; }
        /// <summary>
        /// Display name paired with Auditor.
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        ///是否年初建账
        /// </summary>
        public int IfYearBill { get; set; }

        /// <summary>
        /// 是否已审核发货
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// The three detail lists are initialized here, so they are empty rather than null when
        /// nothing is filled in.
        /// </summary>
        public List<InvoiceBillDetailOutput> Details = new List<InvoiceBillDetailOutput>();
        public List<InvoiceBillDetailOutput> PtypeDetails = new List<InvoiceBillDetailOutput>();
        public List<InvoiceBillDetailOutput> HandmadeDetails = new List<InvoiceBillDetailOutput>();
    }
}
