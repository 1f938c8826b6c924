/*
 * Carries a money-transfer bill sent in for saving. MoveMoneyBillInput holds the header, and each
 * row is a MoveMoneyBillInputDetail in either Details or OutDetails, where OutDetails holds the
 * transfer-out accounts. Checks come in two layers: DataAnnotations attributes on single
 * properties, and the two validator types attached to the class. Ids travel with their display
 * names, totals and user-defined data, so one object holds everything a save needs. Going by the
 * existing comments, an N-prefixed amount is the original-currency twin of the unprefixed one.
 */
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos.Validation;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos
{
    [Validator(typeof(MoveMoneyBillValidator))]//录入类型为正常录入时执行的验证
    [Validator(typeof(BillDefineValidator))]
    public class MoveMoneyBillInput : BillInputDto
    {
        #region 基本属性
        /// <summary>
        /// Required on a string rejects null, and because AllowEmptyStrings is false by default it
        /// also rejects empty or whitespace-only text; the date is plain text, so this attribute
        /// does not check its format.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// A 200-character code passes and a 201-character code fails StringLength; an empty code
        /// passes StringLength but still fails Required.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// Required on an int? rejects only null, so this attribute alone lets 0 or a negative id
        /// through; the same holds for BID, EID, DID and SID below.
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int? DealBID { get; set; }
        public string DealBName { get; set; }
        [Required(ErrorMessage = "结算单位不能为空！")]
        public int? BID { get; set; }
        public string BFullName { get; set; }
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// A new instance starts with AlertDay 9999 rather than null, and keeps it unless the
        /// incoming data sets another value or an explicit null.
        /// </summary>
        public int? AlertDay { get; set; } = 9999;
        /// <summary>
        /// AID is a plain int with no Required check, so an account that is left out reads as 0.
        /// </summary>
        public int AID { get; set; }
        public string AFullName { get; set; }
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        public string EFullName { get; set; }
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        public string DFullName { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        public string SFullName { get; set; }
        public string FileIDList { get; set; }
        public int? CID { get; set; }
        public string CFullName { get; set; }
        public bool AutoBillCode { get; set; }
        /// <summary>
        /// Rate is nullable so that Required can catch a missing exchange rate; a rate that is
        /// present but 0 still passes.
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }
        public int? Maker { get; set; }

        public string makername { get; set; }
        public int? Reviser { get; set; }
        public int? Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public DateTime? CheckTime { get; set; }
        public DateTime? PostTime { get; set; }
        /// <summary>
        ///单据总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        ///单据总金额原币
        /// </summary>
        public decimal? NTotalMoney { get; set; }

        public decimal? TotalInMoney { get; set; }
        /// <summary>
        ///单据总金额
        /// </summary>
        public decimal? BillTotalMoney { get; set; }
        /// <summary>
        ///单据总金额原币
        /// </summary>
        public decimal? NTotalInMoney { get; set; }

        /// <summary>
        ///优惠前金额
        /// </summary>
        public decimal? PreferenceMoney { get; set; }

        /// <summary>
        ///优惠前金额原币
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        ///优惠折扣
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        ///优惠折扣原币
        /// </summary>
        public decimal? NCompleteTotal { get; set; }
        public int? ChargeOffBID { get; set; }
        public int? ChargeOffType { get; set; }
        public decimal? NChargeOffTotal { get; set; }
        public decimal? ChargeOffTotal { get; set; }
        /// <summary>
        ///统购统销期
        /// </summary>
        public int? Period { get; set; }
        /// <summary>
        ///备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        ///草稿单据标记
        /// </summary>
        public bool? Draft { get; set; }
        /// <summary>
        ///1是0否
        /// </summary>
        public int? IfStopMoney { get; set; }
        /// <summary>
        /// 1已审核0未审核2信息不完整
        /// </summary>
        public int? IfAudit { get; set; }

        /// <summary>
        /// 0无 1被红冲，2 红字
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 1是0否
        /// </summary>
        public int? IfYearBill { get; set; }

        public bool IsIni { get; set; }
        /// <summary>
        /// 完结日
        /// </summary>
        public int? SettleStyle { get; set; }

        /// <summary>
        /// 结案状态
        /// </summary>
        public int? SettleState { get; set; }

        public int? Atid { get; set; }
        /// <summary>
        /// 该往来账的期初ID，如果b.IsIni=false，该值等于BillNumberId
        /// </summary>
        public int? ARAPACID { get; set; }

        /// <summary>
        ///核销标记，0未核销，1全核销，2部分核销
        /// </summary>
        public int? WriteOff { get; set; }

        /// <summary>
        ///核销日期
        /// </summary>
        public DateTime? WriteOffDate { get; set; }

        /// <summary>
        ///是否对账
        /// </summary>
        public int? IsCheckAccount { get; set; }

        /// <summary>
        ///是否已对账标记,与对账单据的SerialKey对应相等
        /// </summary>
        public int? Reconciliation { get; set; }

        /// <summary>
        /// 是否修改已审核单据中预设
        /// </summary>
        public int? ModifyAuditBill { get; set; }

        /// <summary>
        /// Neither row list has an initializer, so each stays null unless the incoming data
        /// supplies it; code that reads them has to allow for null as well as for an empty list.
        /// </summary>
        public List<MoveMoneyBillInputDetail> Details { get; set; }
        /// <summary>
        /// 转出账户明细
        /// </summary>
        public List<MoveMoneyBillInputDetail> OutDetails { get; set; }
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// The fee account and fee totals are non-nullable, so a bill that sends no fee carries
        /// account 0 and amounts of 0.
        /// </summary>
        public int FeeAID { get; set; }
        public string FeeAFullName { get; set; }
        public decimal TotalFee { get; set; }
        public decimal NTotalFee { get; set; }
        /// <summary>
        /// Defaults to an empty string, so it is non-null unless it is explicitly set to null.
        /// </summary>
        public string RedReason { get; set; } = "";
        /// <summary>
        /// 导入标记
        /// </summary>
        public int? ImportType { get; set; } = -999;
        #endregion
    }
    #region 明细表
    /// <summary>
    /// One row type serves both Details and OutDetails, so it carries the plain Total/NTotal pair
    /// alongside the fee and in-money amounts.
    /// </summary>
    public class MoveMoneyBillInputDetail
    {
        public int __RowIndex { get; set; }
        public long? BillNumberId { get; set; }
        public BillType BillType { get; set; }
        public int? AID { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public decimal Total { get; set; }
        public string Remarks { get; set; } = "";
        public string TeamNo { get; set; }
        public int? ID { get; set; }
        public int? SID { get; set; }
        public decimal NTotal { get; set; }
        public int? DID { get; set; }
        public int? EID { get; set; }
        public int? ShowOrder { get; set; }
        public bool? Draft { get; set; }
        public bool IsIni { get; set; }
        /// <summary>
        /// 0无 1被红冲，2 红字
        /// </summary>
        public int? RedWord { get; set; }
        public int InOrOut { get; set; } = 0;
        /// <summary>
        /// The fee and in-money amounts are non-nullable decimals, so a row that leaves them out
        /// carries 0 and sums over them need no null handling.
        /// </summary>
        public decimal FeeRate { get; set; }
        public decimal FeeTotalInMoney { get; set; }
        public decimal NFeeTotalInMoney { get; set; }
        public decimal TotalInMoney { get; set; }
        public decimal NTotalInMoney { get; set; }

    }
    #endregion
}
