/*
 * Defines the header of a combination sales order as Save receives it, with combination rows,
 * goods rows and user-defined fields nested inside. Validation comes from three class-level
 * validators plus Required and StringLength annotations. Save refuses the input while the
 * inherited IsValid is false. Before the input is mapped to CombinationOrderBillEntity, TotalQty,
 * TotalMoney and NTotalMoney are always recomputed, and Comment, MultAType, TotalinMoney, Maker
 * and MakerName can be replaced, so client values for these may not reach the entity.
 */
namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill.Dtos
{
    using System.Collections.Generic;
    using TelriDor.Web.BillPublicService.UserDefine.Dto;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain;
    using TelriDor.Web.FrameWorks.Dtos;
    using Galbenia.AutoMappers;
    using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
    using TelriDor.Web.Models;
    using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
    using System.ComponentModel.DataAnnotations;
    using TelriDor.Web.CommonModules.Validation.UserParam;
    using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill.Dtos.Validation;

    /// <summary>
    /// 组合品销售订货单
    /// </summary>
    [CreateMapToAttribute(typeof(CombinationOrderBillEntity))]
    [ValidatorAttribute(typeof(CombinationOrderBillDetailValidator))]
    [ValidatorAttribute(typeof(CombinationOrderBillHeaderValidator))]
    [ValidatorAttribute(typeof(BillDefineValidator))]
    public class CombinationOrderBillInput: BillEntityDto
    {
        public long? BillNumberId { get; set; }

        public bool IfMulAccount { get; set; } = false;

        /// <summary>
        /// Together with MultAType, this decides whether the multi-account conversion runs. Only a
        /// null MultAType with AID equal to 0 skips it; a null AID does not.
        /// </summary>
        public int? AID { get; set; }

        public int? BID { get; set; }

        public string BFullName { get; set; }

        /// <summary>
        /// Required on a nullable int fails only on null, so 0 passes this check.
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        /// <summary>
        /// This is the last value in the generated comment.
        /// </summary>
        public string EFullName { get; set; }

        [Required(ErrorMessage = "出货仓库不能为空！")]
        public int? KID { get; set; }

        public string KFullName { get; set; }

        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        public string SFullName { get; set; }

        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        public string ReachDate { get; set; }

        /// <summary>
        /// Empty or null fails Required, and more than 200 characters fails StringLength. The
        /// service also writes this code into its failure logs.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string Billcode { get; set; }

        public BillType Billtype { get; set; }

        public string CreateDate { get; set; }

        public string LastUpdateTime { get; set; }

        /// <summary>
        /// TotalMoney, NTotalMoney and TotalQty are reset and re-summed from Details, so any values
        /// sent here are discarded.
        /// </summary>
        public decimal? TotalMoney { get; set; }

        public decimal? NTotalMoney { get; set; }

        public decimal? TotalQty { get; set; }

        public int? Period { get; set; }

        /// <summary>
        /// Kept when non-empty; otherwise replaced by a generated summary or an empty string.
        /// </summary>
        public string Comment { get; set; }

        public string Explain { get; set; }

        public int? Maker { get; set; }

        /// <summary>
        /// When non-empty, the service resolves it to a user id stored in Maker and replaces it
        /// with the user name it gets back.
        /// </summary>
        public string MakerName { get; set; }

        public int? Reviser { get; set; }

        public string ReviserName { get; set; }

        public decimal? Discount { get; set; }

        public decimal? Tax { get; set; }

        public int? BillStatus { get; set; }

        public string WayMode { get; set; }

        public string WayBillCode { get; set; }

        public string ArticlesNumber { get; set; }

        public string PackWay { get; set; }

        public int? CarrierUnitID { get; set; }

        public int IfAudit { get; set; }

        /// <summary>
        /// 结算账户
        /// </summary>
        public int? DID { get; set; }

        /// <summary>
        /// 结算账户
        /// </summary>
        public string DFullName { get; set; }

        public bool CanAlert { get; set; } = false;

        public string DelayType { get; set; }

        public int? DelayDay { get; set; }

        public string DelayDate { get; set; }

        public long? FromBillNumberID { get; set; }

        public decimal? Deposit { get; set; }

        public decimal? NDeposit { get; set; }

        /// <summary>
        /// Passed to the multi-account conversion together with Rate; a null CID is sent as 0.
        /// </summary>
        public int? CID { get; set; }

        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }

        public int? PrePriceNum { get; set; }

        public int? DealBID { get; set; }

        /// <summary>
        /// This is the middle value of the generated comment.
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// Overwritten with the amount accumulated by the multi-account conversion whenever that
        /// runs; NTotalinMoney is never touched.
        /// </summary>
        public decimal? TotalinMoney { get; set; }

        public decimal? NTotalinMoney { get; set; }

        /// <summary>
        /// ///多币种数据
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        public int VipId { get; set; }

        public bool IsStop { get; set; }

        public bool IsGoodsBillRefer { get; set; }

        public bool IsMoneyBillRefer { get; set; }

        public bool IsDone { get; set; }

        public int CheckIndex { get; set; }

        /// <summary>
        /// The first entry's FullName goes into the generated comment, so Save fails unless this
        /// list holds at least one row.
        /// </summary>
        public List<CombinationOrderBillDetailCombineInput> DetailsCombination { get; set; }

        /// <summary>
        /// Must be non-null, since every row's Qty, TaxTotal and NTaxTotal are summed into the
        /// header totals.
        /// </summary>
        public List<CombinationOrderBillDetailInput> Details { get; set; }

        /// <summary>
        /// ///单据自定义的显示信息内容
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// ///单据自定义的显示信息内容
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 单据是否跳过设置虚拟库存
        /// </summary>
        public bool SkipVirtualStock { get; set; } = false;

        /// <summary>
        /// 修改审核单据标记 0：正常 1：修改审核单据 2：修改审核单据并且撤消审核
        /// </summary>
        public int ModifyAuditBill { get; set; } = 0;
    }
}
