using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using TelriDor.Web.CommonModules.Validation.UserParam;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos
{
    ///<summary>
    /// 其他往来单据
    ///</summary>
    [CreateMapToAttribute(typeof(GatherAddBillEntity))]
    [Validator(typeof(GatherAddBillHeaderValidator))]
    [Validator(typeof(GatherAddBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class GatherAddBillInput : BillEntityDto
    {
        /// <summary>
        /// 单据号
        /// </summary>
        public long? BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型ID
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// Partner on the bill header; unlike the handler, department and branch it carries no
        /// Required attribute, and the header validator does not check it.
        /// </summary>
        public int? BID { get; set; }
        public string BFullName { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        /// <summary>
        /// 经手人名字
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        /// <summary>
        /// Display name sent along with DID; the header validator passes it with the ID when
        /// checking the department.
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 收款单位
        /// </summary>
        public int? DealBID { get; set; }
        /// <summary>
        /// Display name paired with DealBID; nothing in the validators reads it.
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// Display name sent with SID; the branch validator receives it together with the ID.
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int? CID { get; set; }
        /// <summary>
        /// Passed to the currency check with CID; CName is a separate field and the check never
        /// reads it.
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// Short currency name; the output carries only this one, not CFullName.
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }

        /// <summary>
        /// 录入人ID
        /// </summary>
        public int? Maker { get; set; }
        /// <summary>
        /// Lower-case name kept as it stands; renaming it changes the bound field name and can
        /// break mapping or binding that relies on it.
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int? Reviser { get; set; }
        /// <summary>
        /// Display name for Reviser.
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 过账人ID
        /// </summary>
        public int? Poster { get; set; }
        /// <summary>
        /// Display name for Poster.
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 录入日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        ///<summary>
        /// 审核时间
        ///</summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 原币合计
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 本币合计
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 原币优惠合计
        /// </summary>
        public decimal? PreferenceMoney { get; set; }

        /// <summary>
        /// 本币优惠合计
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// 核销单号
        /// </summary>
        public int? ChargeOffBID { get; set; }

        /// <summary>
        /// 核销类型
        /// </summary>
        public int? ChargeOffType { get; set; }

        /// <summary>
        /// 核销额
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }

        /// <summary>
        /// 本币核销额
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }

        ///<summary>
        /// 发生额（原币）
        ///</summary>
        public decimal? CompleteTotal { get; set; }
        /// <summary>
        /// Local-currency partner of CompleteTotal.
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 账期
        /// </summary>
        public int? Period { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否草稿(不入账)
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否已审核
        /// </summary>
        public int? IfAudit { get; set; }

        /// <summary>
        /// 蓝红单(1:蓝单，-1:红单)
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 年度结转单据
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 年初余额
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 是否停算资金
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int? SettleStyle { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        public int? SettleState { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public int? ATID { get; set; }

        /// <summary>
        /// 账套ID
        /// </summary>
        public int? ARAPACID { get; set; }
        /// <summary>
        /// 核销序号
        /// </summary>
        public int? WriteOff { get; set; }
        /// <summary>
        /// 最后核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 是否已对账
        /// </summary>
        public bool IsCheckAccount { get; set; }
        /// <summary>
        /// 有无对账及对账状态
        /// </summary>
        public int? Reconciliation { get; set; }

        /// <summary>
        /// 录入时间
        /// </summary>
        public DateTime BillTime { get; set; }
        /// <summary>
        /// 是否修改被审核过的单据
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 多账套业务类型集合
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 单据明细
        /// </summary>
        public List<GatherAddBillInputDetail> Details { get; set; }

        /// <summary>
        /// 自定义表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义明细
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// Attachment IDs held in a single string; the format is not set here.
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 是否期初 1 期初 ，0 非期初
        /// </summary>
        public int IsAssetInit { get; set; }
        /// <summary>
        /// -999 表示非导入
        /// 1 表示导入
        /// 2 表示重新导入
        /// </summary>
        public int? ImportType { get; set; } = -999;
    }

    /// <summary>
    /// One line of the bill; the detail validator requires at least one, and each is mapped to
    /// GatherAddBillDetailEntity.
    /// </summary>
    [CreateMapTo(typeof(GatherAddBillDetailEntity))]
    public class GatherAddBillInputDetail
    {
        /// <summary>
        /// Zero-based row position; error messages and result positions add one so the user sees
        /// rows counted from 1.
        /// </summary>
        public int __RowIndex { set; get; }
        /// <summary>
        /// Not set or read by the validators shown.
        /// </summary>
        public long? BillNumberId { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 往来单位代码
        /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// Partner display name; passed to the partner check with BID so the error can name it.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 分录行号
        /// </summary>
        public int? TeamNo { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int? SID { get; set; }

        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal? NTotal { get; set; }


        /// <summary>
        /// Settled amounts for the line; the validator rejects NCompleteTotal greater than NTotal,
        /// and a null on either side passes because lifted comparison yields false.
        /// </summary>
        public decimal? CompleteTotal { get; set; }
        /// <summary>
        /// Compared against NTotal; for example 120 against an NTotal of 100 is rejected.
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        ///<summary>
        /// 当前往来已结算金额
        ///</summary>
        public decimal? IniCompleteTotal { get; set; }
        /// <summary>
        /// Local-currency partner of IniCompleteTotal.
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }

        /// <summary>
        /// 原币核销额
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }

        /// <summary>
        /// 本币核销额
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int? ShowOrder { get; set; }

        /// <summary>
        /// 是否停算资金
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否年初余额
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 收款期限
        /// </summary>
        public int? AlertDay { get; set; } = 9999;
        /// <summary>
        /// Edit state of this line; the header's ModifyAuditBill flags an edit of an audited bill.
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
