/*
 * Binds a member credits exchange bill from the client: header fields plus a list of detail rows.
 * Three Validator attributes attach the header, detail and BillDefineValidator checks on top of
 * the DataAnnotations on the properties. CreateMapTo maps the header to
 * VipCreditsExchangeBillEntity and each detail row to VipCreditsExchangeBillDetailEntity. The
 * detail validator reads Details, BillType, Draft and SID. The header validator reads the id and
 * name pairs such as SID and SFullName, DealBID and DealBName, and DID and DFullName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.AutoMappers;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.VipModules.Core.Billings.VipCreditsExchangeBill.Domain;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill.Dtos.Validation;

namespace TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill.Dtos
{
    /// <summary>
    /// 会员积分兑换单
    /// </summary>
    [CreateMapTo(typeof(VipCreditsExchangeBillEntity))]
    [Validator(typeof(VipCreditsExchangeBillHeaderValidator))]
    [Validator(typeof(VipCreditsExchangeBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class VipCreditsExchangeBillInput : BillEntityDto
    {
        /// <summary>
        /// A public field rather than a property, starting as false.
        /// </summary>
        public bool IsStockAlarmCheckPass = false;  //是否通过库存预警
                                                    //单据主表

        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        /// <summary>
        /// Checked by EtypeValidator in the header validator, together with EFullName.
        /// </summary>
        public int? EID { get; set; }

        /// <summary>
        /// Holds -999 unless a value is assigned.
        /// </summary>
        public int? ImportType { get; set; } = -999;

        public long? BillNumberId { get; set; }

        public bool IsIni { get; set; }

        /// <summary>
        /// Cast to int for PTypeValidator on every detail row.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// Checked by StypeValidator and also passed as the scope for both the header and the
        /// detail stock checks.
        /// </summary>
        public int? SID { get; set; }

        public string SFullName { get; set; }

        public int? KID { get; set; }

        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        public string EFullName { get; set; }

        public string KFullName { get; set; }

        public string FileIDList { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public int? Maker { get; set; }
        public string MakerName { get; set; }

        /// <summary>
        /// Required on a nullable int rejects only null, so a DID of 0 gets past this attribute and
        /// is left to DtypeValidator.
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        public string DFullName { get; set; }

        public string Comment { get; set; }
        public string Explain { get; set; }
        public int ModifyAuditBill { get; set; }
        public bool IsHaveAuditing { get; set; }

        public int CheckIndex { get; set; }  //单据审核状态：0 未审 1 已审
        public decimal? TotalQty { get; set; }
        /// <summary>
        /// Passed to PTypeValidator and CheckGoodsNumber for each detail row.
        /// </summary>
        public bool Draft { get; set; }   //是否草稿单

        /// <summary>
        /// DealBID and BID must be non-null here and are then checked again by BtypeValidator under
        /// their own field keys.
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int? DealBID { get; set; }
        public string DealBName { get; set; }

        [Required(ErrorMessage = "结算单位不能为空！")]
        public int? BID { get; set; }

        public string BFullName { get; set; }

        public int? CID { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// Required rejects only a null Rate; a Rate of 0 still passes this attribute.
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }

        public int? ARAPACID { get; set; }

        public int? Atid { get; set; }

        public int? Auditor { get; set; }

        public string AuditorName { get; set; }

        public int? VipId { get; set; }
        public string VipCardNo { get; set; }

        public string RedReason { get; set; }
        public int? WriteOff { get; set; }   //核销标识  0 未核销  1 已核销  最近一次已核销，取消核销后 也为0
        public int? Reviser { get; set; }
        public string ReviserName { get; set; }
        public int? Poster { get; set; }
        public string PosterName { get; set; }

        public int? RedWord { get; set; }  //红冲红字标识   1 表示原始单  2 表示红字 4 蓝字
        /// <summary>
        /// These DateTime properties are not nullable, so any the client omits hold
        /// DateTime.MinValue.
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }   //审核时间
        public DateTime PostTime { get; set; }    //过账时间
        public int IfAudit { get; set; }
        public int? Period { get; set; }
        public decimal Total { get; set; }
        public decimal TotalCent { get; set; }
        public decimal BeginCent { get; set; }
        public bool SkipVirtualStock { get; set; }
        /// <summary>
        /// Null or empty fails the detail validator with a single error on row 1.
        /// </summary>
        public List<VipCreditsExchangeBillInputDetail> Details { get; set; }

        /// <summary>
        /// 单据自定义项
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 单据自定义体
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// One row of the bill body, checked by VipCreditsExchangeBillDetailValidator and mapped to
    /// VipCreditsExchangeBillDetailEntity.
    /// </summary>
    [CreateMapTo(typeof(VipCreditsExchangeBillDetailEntity))]
    public class VipCreditsExchangeBillInputDetail
    {
        /// <summary>
        /// Validators report this plus one, so row 0 appears as row 1 in error messages.
        /// </summary>
        public int __RowIndex { get; set; }
        public long? BillNumberId { get; set; }  //主表NID
        public int? Id { get; set; }  //明细表ID

        public int? KID { get; set; }
        public string KFullName { get; set; }
        public int? CargoID { get; set; }
        public int? PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public bool IsService { get; set; }

        public string CargoFullName { get; set; }

        /// <summary>
        /// Required rejects only null; a quantity of 0 is rejected by the detail validator instead.
        /// </summary>
        [Required(ErrorMessage = "数量不能为空！")]
        public decimal? Qty { get; set; }
        /// <summary>
        /// Once Qty is set and non-zero, the detail validator fails the row if either Price or
        /// Total is null.
        /// </summary>
        public decimal? Total { get; set; }
        public decimal? Price { get; set; }
        /// <summary>
        /// A null ItemId is passed to CheckFreeItem as 0.
        /// </summary>
        public int? ItemId { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// A null UID is passed to CheckUnit as 0; FloatUID, FloatUnitRate and FloatQty are checked
        /// only under the double unit setting.
        /// </summary>
        public int? UID { get; set; }	//UnitID+
        //浮动换算单位
        public int? FloatUID { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        /// <summary>浮动单位数量</summary>
        public decimal? FloatQty { get; set; }
        /// <summary>浮动换算单位换算基本单位的比率</summary>
        public decimal? FloatUnitRate { get; set; }


        /// <summary>是否自定义成本价</summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>自定义成本单价</summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// Passed with CostingMethod to PTypeValidator for each row.
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        public int? GoodsCostOrder { get; set; }
        public string Serial { get; set; }
        /// <summary>
        /// 序列号类型,即不含序列号、只含序列号、必须全扫描类型
        /// <see cref="BillSerialEnum"/>
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度
        /// </summary>
        public int? SerialLength { get; set; }
        public string EntryCode { get; set; }
        public int? RedWord { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }

        /// <summary>拼音编号,自动保存使用+</summary>
        public int PBUsercodeID { get; set; } = 0;
    }
}
