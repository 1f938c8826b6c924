/*
 * Input for saving an invoice bill: InvoiceBillValidator and the Required annotations check it,
 * and it maps onto Bill_InvoiceIndex_Entity. Header fields such as date, code, units, staff,
 * totals and tax sit beside three detail lists for linked source bills, hand-made sales lines and
 * product lines, plus user-defined header and detail fields and attached file IDs. The three
 * detail lists start empty, so an omitted list arrives as an empty list rather than null, while
 * the user-defined fields have no initializer and stay null when omitted.
 */
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice.Validation;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice
{
    [ValidatorAttribute(typeof(InvoiceBillValidator))]
    [CreateMapTo(typeof(Bill_InvoiceIndex_Entity))]
    public class Bill_InvoiceIndexInput: BillEntityDto, IBillIndexAgreeOn
    {
        public long BillNumberID { get; set; }

        /// <summary>
        /// BillType is the enum that Bind converts to an integer with ToInt when it points a
        /// configuration at one bill type.
        /// </summary>
        public BillType BillType { get; set; }

        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }
        /// <summary>
        /// SID is nullable, so a request that omits it is rejected by this Required check.
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        public string SFullName { get; set; }

        [Required(ErrorMessage = "结算单位不能为空！")]
        public int BID { get; set; }
        public string BFullName { get; set; }

        [Required(ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }
        public string EFullName { get; set; }

        [Required(ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }
        public string DFullName { get; set; }

        public int CID { get; set; }
        public string CFullName { get; set; }
        public decimal? TotalQty { get; set; }
        public int IfAudit { get; set; }
        public string MakerName { get; set; }
        public int Reviser { get; set; }

        /// <summary>
        /// Defaults to -999 rather than 0 when the caller does not set it.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public string ReviserName { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// 整单说
        /// </summary>
        public string Explain { get; set; }
        public decimal? TotalMoney { get; set; }
        public decimal? NTotalMoney { get; set; }
        public DateTime? CheckTime { get; set; }
        /*开票方式*/
        public int InvoiceMode { get; set; }
        /*发票号*/
        public string InvoiceCode { get; set; }
        /*开票方式*/
        public int MakeOutMode { get; set; }
        /*本币税额*/
        public decimal? Tax { get; set; }
        public int? Auditor { get; set; }
        public decimal? Rate { get; set; }
        #region 实体关联数据
        /*单据明细*/
        public List<Bill_InvoiceWithBillIndex> Details { get; set; } = new List<Bill_InvoiceWithBillIndex>();

        /*单据手工销售明细*/
        public List<Bill_InvoiceWithHandMadeDetails> HandMadeDetails { get; set; } = new List<Bill_InvoiceWithHandMadeDetails>();

        /*单据商品销售明细*/
        public List<Bill_InvoiceWithPtypeDetails> PtypeDetails { get; set; } = new List<Bill_InvoiceWithPtypeDetails>();

        /*收付款单自定义字段*/
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /*收付款单自定义字段明细*/
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        #endregion
        public int Maker { get; set; }
        public bool Draft { get; set; }
        #region 文件上传
        public string FileIDList { get; set; }
        #endregion
        /// <summary>
        /// Set to the local time at which the object is constructed, unless the caller supplies a
        /// value.
        /// </summary>
        public DateTime CreateDate { get; set; } = System.DateTime.Now;
    }
}
