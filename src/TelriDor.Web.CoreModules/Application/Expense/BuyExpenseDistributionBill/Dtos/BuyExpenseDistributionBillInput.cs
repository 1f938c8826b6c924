/*
 * Carries a bill submitted for Save or Pass: the header fields, a fee grid (detailsin), a grid of
 * rows that share the fee (detailsout), and user-defined header and detail models. Each class is
 * marked to map onto its domain entity. The header class names three validators. Before mapping,
 * the service rewrites Maker, makername, TotalMoney and each ShareFee on this object.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings.Validation;

namespace TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill.Dtos
{
    /// <summary>
    /// The header validator checks SID, EID and DID in that order. The detail validator requires
    /// both grids to be non-empty and every detailsout row to have a ShareFee.
    /// </summary>
    [CreateMapTo(typeof(BuyExpenseDistributionBillEntity))]
    [Validator(typeof(BuyExpenseDistributionBillHeaderValidator))]
    [Validator(typeof(BuyExpenseDistributionBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class BuyExpenseDistributionBillInput : BillEntityDto
    {
        public long? BillNumberId { get; set; }

        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// Required and limited to 200 characters. The service also writes it into its error log
        /// messages.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        public BillType BillType { get; set; }       
        
        /// <summary>
        /// These ids are nullable so that Required can reject a missing value, since a plain int
        /// would always pass.
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        public string EFullName { get; set; }

        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        public string DFullName { get; set; }

        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        public string SFullName { get; set; }

        /// <summary>
        /// Overwritten by the service whenever makername is non-empty. The name is looked up, Maker
        /// takes the id found, and makername takes the full name.
        /// </summary>
        public int? Maker { get; set; }

        public string makername { get; set; }

        public int? Reviser { get; set; }

        public int? Poster { get; set; }

        public string ReviserName { get; set; }

        public string PosterName { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime Posttime { get; set; }

        /// <summary>
        /// Ignored on input, because the service sets it to the sum of the detailsout ShareFee
        /// values.
        /// </summary>
        public decimal? TotalMoney { get; set; }

        public int? Period { get; set; }
        
        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        public int? IfAudit { get; set; }

        public int? RedWord { get; set; }

        public int? ShareMode { get; set; }

        public int? WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public bool IsRevisedAfterChecked { get; set; }

        /// <summary>
        /// 是否补单
        /// </summary>
        public bool IsAppended { get; set; }

        public DateTime BillTime { get; set; }

        /// <summary>
        /// Fee rows. At least one row is required, but their Total values are not summed into
        /// TotalMoney.
        /// </summary>
        public List<BuyExpenseDistributionBillFeeInputDetail> detailsin { get; set; }

        /// <summary>
        /// Rows that share the fee. At least one row is required, and each must have a ShareFee.
        /// </summary>
        public List<BuyExpenseDistributionBillBuyOrDerInputDetail> detailsout { get; set; }


        /// <summary>
        /// 单头自定义模型
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 单身自定义模型
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// Fee row, mapped onto BuyExpenseDistributionBillFeeDetailEntity. Its non-nullable link fields
    /// hold 0 when they are not set.
    /// </summary>
    [CreateMapTo(typeof(BuyExpenseDistributionBillFeeDetailEntity))]
    public class BuyExpenseDistributionBillFeeInputDetail
    {     
        public int __RowIndex { get; set; }

        public long BillNumberId { get; set; }

        public BillType BillType { get; set; }

        public long FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int? ID { get; set; }

        public int? RedWord { get; set; }

        public string Comment { get; set; }

        public int? ShowOrder { get; set; }

        public decimal? Total { get; set; }
       
      
    }

    [CreateMapTo(typeof(BuyExpenseDistributionBillBuyOrDerDetailEntity))]
    public class BuyExpenseDistributionBillBuyOrDerInputDetail
    {
        /// <summary>
        /// Zero-based position in the grid. The detail validator adds 1 when it reports a row to
        /// the user.
        /// </summary>
        public int __RowIndex { get; set; }

        public long? BillNumberId { get; set; }

        public BillType BillType { get; set; }

        public long? FromBillNumberID { get; set; }

        public int? FromBillID { get; set; }

        public int? FromBillType { get; set; }

        public int? ID { get; set; }

        /// <summary>
        /// Required on every row by the detail validator. The service normalizes it with ToTotal
        /// and adds it to the header TotalMoney.
        /// </summary>
        public decimal? ShareFee { get; set; }

        public string Remarks { get; set; }

        public int? ShowOrder { get; set; }

        public bool Draft { get; set; }

        public int? RedWord { get; set; }

        public bool IsIni { get; set; }       
    }

}
