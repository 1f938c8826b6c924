/*
 * Carries an expense bill submitted for saving: header fields, the list of expense rows, an
 * optional multi-account split and user-defined fields, all mapped onto ExpenseBillEntity. Before
 * use it passes the attribute checks and the listed validators: ExpenseBillHeaderValidator checks
 * the header, partly against the details, and ExpenseBillDetailValidator checks each row. Many ids
 * are paired with a name field that only carries display text but is also handed to the
 * validators, which check id and name together. The header validator also writes back into this
 * object, turning a null AlertDay into 9999.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Validation.UserParam;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos
{
    /// <summary>
    /// The header and detail validators each stop at their first failure, so a user sees one error
    /// at a time. ExpenseBillHeaderValidator also reads the stored department of an existing bill
    /// when IfAudit is 6 and refuses a changed DID.
    /// </summary>
    [CreateMapTo(typeof(ExpenseBillEntity))]
    [Validator(typeof(ExpenseBillHeaderValidator))]
    [Validator(typeof(ExpenseBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class ExpenseBillInput : BillInputDto
    {
        #region 基本信息

        /// <summary>
        /// Kept as a string; Required rejects null, empty or blank text, and no date format is
        /// checked in this class.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// 单号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        /// <summary>
        /// Nullable so a missing choice arrives as null and fails Required; the header validator
        /// then checks the id against DealBName as the counterparty.
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public Nullable<int> DealBID { get; set; }
        public string DealBName { get; set; }//页面显示字段
        [Required(ErrorMessage = "结算单位不能为空！")]
        public Nullable<int> BID { get; set; }
        public string BFullName { get; set; }//页面显示字段
        /// <summary>
        /// 是否多账户结算
        /// </summary>
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 账户分摊信息
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// Payment account, paired with NTotalInMoney by the header validator: AID null or 0 with
        /// NTotalInMoney 50 fails on aid, AID 3 with NTotalInMoney 0 or null fails on
        /// ntotalinmoney, and both empty or both set passes.
        /// </summary>
        public Nullable<int> AID { get; set; }
        public string AFullName { get; set; }//页面显示字段
        [Required(ErrorMessage = "经手人不能为空！")]
        public Nullable<int> EID { get; set; }
        public string EFullName { get; set; }//页面显示字段
        [Required(ErrorMessage = "部门不能为空！")]
        public Nullable<int> DID { get; set; }
        public string DFullName { get; set; }//页面显示字段
        /// <summary>
        /// 分支机构
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public Nullable<int> SID { get; set; }
        public string SFullName { get; set; }//页面显示字段
        /// <summary>
        /// 附件id
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// Not marked Required; the header validator passes CID ?? 0 with CFullName to the currency
        /// check.
        /// </summary>
        public Nullable<int> CID { get; set; }
        public string CFullName { get; set; }//页面显示字段
        /// <summary>
		/// 是否自动编号
		/// </summary>
		public bool AutoBillCode { get; set; }
        /// <summary>
        /// Required rejects only null; the header validator also rejects 0 with the same message.
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public Nullable<decimal> Rate { get; set; }
        /// <summary>
        /// 建档人
        /// </summary>
        public Nullable<int> Maker { get; set; }
        public string makername { get; set; }
        /// <summary>
        /// 最后更改人
        /// </summary>
        public Nullable<int> Reviser { get; set; }
        /// <summary>
        /// 过账人
        /// </summary>
        public Nullable<int> Poster { get; set; }

        public string ReviserName { get; set; }

        public string PosterName { get; set; }
        /// <summary>
        /// 建档日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后更改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime PostTime { get; set; }


        public decimal TotalMoney
            { get; set; }
        public Nullable<decimal> NTotalMoney
            { get; set; }
        public Nullable<decimal> TotalInMoney
            { get; set; }

        public Nullable<decimal> BillTotalMoney
            { get; set; }
        /// <summary>
        /// Original-currency amount actually paid; see AID for how the two must be set together.
        /// </summary>
        public Nullable<decimal> NTotalInMoney
           { get; set; }
        public Nullable<decimal> PreferenceMoney
            { get; set; }
        public Nullable<decimal> NPreferenceMoney
            { get; set; }
        /// <summary>
        /// For opening bills (IsIni), the header validator rejects this when its absolute value
        /// exceeds the absolute sum of the detail NTotal values; NChargeOffTotal is held to the
        /// same limit.
        /// </summary>
        public Nullable<decimal> CompleteTotal
            { get; set; }
        public Nullable<decimal> NCompleteTotal
            { get; set; }
        /// <summary>
        /// 核销往来单位
        /// </summary>
        public Nullable<int> ChargeOffBID
            { get; set; }
        /// <summary>
        /// 核销类型
        /// </summary>
        public Nullable<int> ChargeOffType
            { get; set; }
        /// <summary>
        /// 已核销原币
        /// </summary>
        public Nullable<decimal> NChargeOffTotal
            { get; set; }
        /// <summary>
        /// 已核销本位币
        /// </summary>
        public Nullable<decimal> ChargeOffTotal
            { get; set; }
        /// <summary>
        /// 核销期间
        /// </summary>
        public Nullable<int> Period
            { get; set; }
        /// <summary>
        /// 留言备注
        /// </summary>
        public string Comment
            { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain
            { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason
            { get; set; }
        public Nullable<bool> Draft { get; set; }

        /// <summary>
        /// 单据是否止付
        /// </summary>
        public Nullable<int> IfStopMoney
            { get; set; }
        /// <summary>
        /// 是否自动发起审批流
        /// </summary>
        public Nullable<int> IfAudit
            { get; set; }
        /// <summary>
        /// 0为非红冲1为被红冲2为红冲
        /// </summary>
        public Nullable<int> RedWord
            { get; set; }
        /// <summary>
        /// 是否跨年单据
        /// </summary>
        public Nullable<int> IfYearBill
            { get; set; }
        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni
            { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public Nullable<int> SettleStyle { get; set; }
        /// <summary>
        /// 结算状态
        /// </summary>
        public Nullable<int> SettleState { get; set; }
        public Nullable<int> Atid { get; set; }
        public Nullable<int> ARAPACID { get; set; }
        /// <summary>
        /// 回写
        /// </summary>
        public Nullable<int> WriteOff { get; set; }
        /// <summary>
        /// 回写日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 是否对账
        /// </summary>
        public Nullable<int> IsCheckAccount { get; set; }
        /// <summary>
        /// 是否取消对账
        /// </summary>
		public Nullable<int> Reconciliation { get; set; }

        /// <summary>
        /// Must hold at least one row: ExpenseBillDetailValidator reports an error on usercode when
        /// this is null or empty, and the header validator sums the rows' NTotal for the
        /// opening-bill limits.
        /// </summary>
        public List<ExpenseBillInputDetail> Details { get; set; }
        /// <summary>
        /// 自定义字段表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        ///  自定义字段表体
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 付款期限
        /// </summary>
        public Nullable<int> AlertDay { get; set; } = 9999;
        /// <summary>
        /// 修改审核单据
        /// </summary>
        public Nullable<int> ModifyAuditBill { get; set; }
        #endregion 基本信息

        /// <summary>
        /// Defaults to -999 when the caller sends no value; ExpenseBillOutput uses the same
        /// default.
        /// </summary>
        public Nullable<int> ImportType { get; set; } = -999;
    }
}
