/*
 * Carries a voucher bill's header, detail rows and user-defined fields into the app service, which
 * maps it to AccountCredenceBillEntity for saving or posting. Besides the Required checks on date
 * and code, the class attributes attach three validators: header, detail and bill definition.
 */
using Galbenia.AutoMappers;
using System.Collections.Generic;
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain;
using TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill.Dtos.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UserDefine.Dto;

namespace TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill.Dtos
{
    [CreateMapTo(typeof(AccountCredenceBillEntity))]
    [Validator(typeof(AccountCredenceBillHeadValidator))]
    [Validator(typeof(AccountCredenceBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class AccountCredenceBillInput : BillEntityDto
    {
        /// <summary>
        /// Zero or less means the bill has not been saved yet, and Auditing rejects such input.
        /// </summary>
        public long BillNumberId { get; set; }
        #region 单据表头
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int? EID { get; set; }
        public string EFullName { get; set; }
        public int? DID { get; set; }
        public string DFullName { get; set; }
        public int? SID { get; set; }
        public string SFullName { get; set; }
        public int? CID { get; set; }
        public string CFullName { get; set; }
        public decimal? Rate { get; set; }
        /// <summary>
        /// When MakerName is non-empty, PrepareData replaces both Maker and MakerName with the
        /// values the calculator resolves from that name.
        /// </summary>
        public int? Maker { get; set; }
        public string MakerName { get; set; }
        public int? Reviser { get; set; }
        public string ReviserName { get; set; }
        public int? Poster { get; set; }
        public string PosterName { get; set; }
        /// <summary>
        /// Starts at -999 unless the caller sets it.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public string FileIDList { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        public decimal? TotalMoney { get; set; }
        /// <summary>
        /// Auditing logs this amount with each operation, using 0 when null.
        /// </summary>
        public decimal? NTotalMoney { get; set; }
        public int Period { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// When empty, PrepareData may generate it from the first detail row's CFullName and
        /// EFullName.
        /// </summary>
        public string Comment { get; set; }
        public string RedReason { get; set; }
        /// <summary>
        /// A draft is never auto-posted by Auditing and always gets the "submitted for audit"
        /// message.
        /// </summary>
        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public int BillIsAuto { get; set; }

        public int CheckIndex { get; set; }

        #endregion
        #region 单据明细
        /// <summary>
        /// Must hold at least one row, since PrepareData reads the first one.
        /// </summary>
        public List<AccountCredenceBillInputDetail> Details { get; set; }
        #endregion

        /// <summary>
        /// 单据表头自定义项
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 单据表体自定义项
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        public AccountCredenceBillInput()
        {
        }
    }
}
