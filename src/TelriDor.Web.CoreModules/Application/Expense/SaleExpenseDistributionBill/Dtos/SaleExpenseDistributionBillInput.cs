/*
 * Carries a sale expense distribution bill from the client into Save and Pass of
 * SaleExpenseDistributionBillAppService: the header fields, the detailsin fee rows, the detailsout
 * sale rows and the bill-definition data. The DataAnnotations on the header and the three attached
 * validators decide validity, and the service returns early through AsResult when the input is not
 * valid. On the save path the service then changes this object in place before mapping it to
 * SaleExpenseDistributionBillEntity. It may replace Maker and makername, passes each lower row's
 * ShareFee through ToTotal and overwrites TotalMoney with their sum, so a TotalMoney sent by the
 * client is not kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill.Dtos
{
    /// <summary>
    ///销售运费分摊单输入对象
    /// </summary>
    [CreateMapTo(typeof(SaleExpenseDistributionBillEntity))]
    [Validator(typeof(Validation.SaleExpenseDistributionBillHeaderValidator))]
    [Validator(typeof(Validation.SaleExpenseDistributionBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SaleExpenseDistributionBillInput : BillEntityDto
    {
        #region order header

        /// <summary>
        /// Nullable and not marked Required, unlike BillDate and BillCode; the service passes it to
        /// the mapper unchanged.
        /// </summary>
        public long? BillNumberId { get; set; }
        /// <summary>
        ///单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        ///<summary>
        ///单据编号
        ///</summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        ///<summary>
        ///单据类型
        ///</summary>
        public BillType BillType { get; set; }
        ///<summary>
        ///经手人ID
        ///</summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        /// <summary>
        /// Display name for EID; only the id carries [Required], so this may arrive empty.
        /// DFullName and SFullName pair with DID and SID in the same way.
        /// </summary>
        public string EFullName { get; set; }
        ///<summary>
        ///部门ID
        ///</summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        public string DFullName { get; set; }
        ///<summary>
        ///机构ID
        ///</summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        public string SFullName { get; set; }
        ///<summary>
        ///制单人ID
        ///</summary>
        public int? Maker { get; set; }
        /// <summary>
        /// Read by DealChecke: when non-empty it is looked up through
        /// PublicAppCaculator.FetchCheckeId, and both Maker and this field are overwritten with the
        /// lookup's id and full name. When it is empty, Maker is left as sent.
        /// </summary>
        public string makername { get; set; }
        ///<summary>
        ///修改人ID
        ///</summary>
        public int? Reviser { get; set; }
        ///<summary>
        ///复核人ID
        ///</summary>
        public int? Poster { get; set; }

        /// <summary>
        /// Display names for Reviser and Poster; unlike makername, the service does no lookup on
        /// them.
        /// </summary>
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        ///<summary>
        ///创建日期
        ///</summary>
        public DateTime CreateDate { get; set; }
        ///<summary>
        ///最后修改日期
        ///</summary>
        public DateTime LastUpdateTime { get; set; }
        ///<summary>
        ///最后复核日期
        ///</summary>
        public DateTime CheckTime { get; set; }
        ///<summary>
        ///记账日期
        ///</summary>
        public DateTime Posttime { get; set; }
        ///<summary>
        ///总金额
        ///</summary>
        public decimal? TotalMoney { get; set; }
        ///<summary>
        ///会计期间
        ///</summary>
        public int? Period { get; set; }
        ///<summary>
        ///备注
        ///</summary>
        public string Explain { get; set; }
        ///<summary>
        ///摘要
        ///</summary>
        public string Comment { get; set; }
        ///<summary>
        ///红冲原因
        ///</summary>
        public string RedReason { get; set; }
        ///<summary>
        ///是否草稿
        ///</summary>
        public bool Draft { get; set; }
        ///<summary>
        ///辅助审核状态
        ///</summary>
        public int? IfAudit { get; set; }
        ///<summary>
        ///IsRedWord
        ///</summary>
        public int? RedWord { get; set; }
        ///<summary>
        ///状态
        ///</summary>
        public int? ShareMode { get; set; }
        /// <summary>
        ///核销状态
        /// </summary>
        public int? WriteOff { get; set; }
        /// <summary>
        ///核销时间
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// Plain flags that the service neither reads nor sets; they only travel through the
        /// mapping.
        /// </summary>
        public bool IsRevisedAfterChecked { get; set; }
        public bool IsAppended { get; set; }
        /// <summary>
        ///单据时间
        /// </summary>
        public DateTime BillTime { get; set; }

        #endregion

        #region 表体
        /// <summary>
        ///明细
        /// </summary>
        public List<SaleExpenseDistributionBillFeeInputDetail> detailsin { get; set; }
        /// <summary>
        /// Lower-grid rows. The detail validator requires at least one row and a ShareFee on every
        /// row, and CaculateMoney enumerates this list without a null check, relying on that
        /// validation having run first.
        /// </summary>
        public List<SaleExpenseDistributionBillSaleInputDetail> detailsout { get; set; }
        #endregion

        #region 单据定义
        /// <summary>
        /// Held as entity types here, whereas SaleExpenseDistributionBillOutput uses the Dto types
        /// for the same bill-definition data.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        #endregion
    }
}
