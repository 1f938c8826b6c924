/*
 * Holds the header and rows of an other-outbound stock bill sent to create or edit it, and maps
 * them onto OtherOutBillEntity and OtherOutBillDetailEntity. The class is tagged with three
 * validators. OtherOutBillHeaderValidator and OtherOutBillDetailValidator each cast the target
 * back to OtherOutBillInput and stop at the first error. The header one checks branch, warehouse,
 * handler, department, category and accounts. The detail one walks Details row by row.
 * Data-annotation attributes on BillDate, BillCode, EID, KOutID, SID and OtherInOutType add
 * required and length rules. Each row error is placed at __RowIndex plus one, so callers should
 * number rows from zero.
 */
using Galbenia.AutoMappers;

using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos
{
    /// <summary>
    /// 新增/修改 用的输入模型
    /// </summary>
    [CreateMapTo(typeof(OtherOutBillEntity))]
    [Validator(typeof(OtherOutBillHeaderValidator))]
    [Validator(typeof(OtherOutBillDetailValidator))]
    [Validator(typeof(TelriDor.Web.CommonModules.Validation.UserParam.BillDefineValidator))]
    public class OtherOutBillInput : BillInputDto
    {
        /// <summary>
        /// BillDate is plain text. Required rejects null, empty or whitespace-only values, but
        /// nothing in these validators checks the date format.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate
        {
            get;
            set;
        }

        /// <summary>
        /// BillCode must be non-empty and at most 200 characters. A 201-character code fails with
        /// the length message, not the required one.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int? BID
        {
            get;
            set;
        }

        public string BFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int? DealBID
        {
            get;
            set;
        }

        public string DealBName
        {
            get;
            set;
        }

        /// <summary>
        /// 经手人ID
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID
        {
            // Required on a nullable int fails only on null, so an EID of 0 passes this attribute.
            // EID is then passed to EtypeValidator along with EFullName, which supplies the name
            // shown in the error.
            get;
            set;
        }

        public string EFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 转入仓库
        /// </summary>
        public int? KInID
        {
            get;
            set;
        }

        public string KInFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 出库仓库ID
        /// </summary>
        [Required(ErrorMessage = "出货仓库不能为空！")]
        public int? KOutID
        {
            // KOutID is read in two places. The header validator checks it as the outbound
            // warehouse with SID. The detail validator passes its value with every row's KID to
            // StockValidator.NewValidate.
            get;
            set;
        }

        public string KOutFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int? DID
        {
            get;
            set;
        }

        public string DFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 无分支机构取0
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID
        {
            // Only null fails Required here, so 0 passes. The header validator passes SID itself
            // to the branch and warehouse checks, and SID ?? 0 to CheckOtherType and
            // CheckStypeAccount.
            get;
            set;
        }

        public string SFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int? Maker
        {
            get;
            set;
        }

        /// <summary>
        /// 制单人姓名
        /// </summary>
        public string MakerName
        {
            get;
            set;
        }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int? Reviser
        {
            get;
            set;
        }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int? Poster
        {
            get;
            set;
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate
        {
            // CreateDate and the other DateTime fields below are non-nullable. When a request
            // leaves them out they hold DateTime.MinValue rather than null, and no validator here
            // looks at them.
            get;
            set;
        }

        /// <summary>
        /// 最后一次修改时间
        /// </summary>
        public DateTime LastUpdateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime
        {
            get;
            set;
        }

        /// <summary>
        /// 登帐时间
        /// </summary>
        public DateTime PostTime
        {
            get;
            set;
        }

        /// <summary>
        /// 调整金额
        /// </summary>
        public decimal? TotalMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 数量合计
        /// </summary>
        public decimal? TotalQty
        {
            get;
            set;
        }

        /// <summary>
        /// 会计期间
        /// </summary>
        public int? Period
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Explain
        {
            get;
            set;
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// 是否红冲 0-正常 1-红冲 2-已红冲
        /// </summary>
        public string RedReason
        {
            get;
            set;
        }

        /// <summary>
        /// The header's Draft is what the detail validator forwards to the product check and the
        /// batch-number check of every row. Each row's own Draft is not used for those checks.
        /// </summary>
        public bool Draft
        {
            get;
            set;
        }

        public int IfAudit
        {
            get;
            set;
        }

        /// <summary>
        /// 红冲单是否已加入统计
        /// </summary>
        public int RedWord
        {
            get;
            set;
        }

        /// <summary>
        /// 往来帐类型
        /// </summary>
        [Required(ErrorMessage = "业务类别不能为空！")]
        public int? OtherInOutType
        {
            // Required rejects a null category. CheckOtherType then receives the value as
            // OtherInOutType ?? 0, together with BillType and SID.
            get;
            set;
        }

        public int? ATID
        {
            get;
            set;
        }

        /// <summary>
        /// 往来帐款结构ID
        /// </summary>
        public int? ARAPACID
        {
            get;
            set;
        }

        /// <summary>
        /// 是否核销
        /// </summary>
        public int? WriteOff
        {
            get;
            set;
        }

        /// <summary>
        /// 核销时间
        /// </summary>
        public DateTime WriteOffDate
        {
            get;
            set;
        }

        /// <summary>
        /// 核销后修改
        /// </summary>
        public int? IsRevisedAfterChecked
        {
            get;
            set;
        }

        /// <summary>
        /// 终止
        /// </summary>
        public int? IsAppended
        {
            get;
            set;
        }

        /// <summary>
        /// 单据录入时间
        /// </summary>
        public DateTime BillTime
        {
            get;
            set;
        }

        /// <summary>
        /// 库存生成单据对象
        /// </summary>
        public bool IfCargo
        {
            get;
            set;
        }

        /// <summary>
        /// 多账户分配值
        /// </summary>
        public List<ATypeDetailEntity> MultAType
        {
            // CheckStypeAccount first receives the whole list with SID, even when it is null. Then
            // each entry's AID and AFullName go to AtypeValidator in list order. A null or empty
            // list skips that per-entry loop.
            get;
            set;
        }

        public List<OtherOutBillInputDetail> Details
        {
            // A null or empty list fails in the detail validator before any row is examined. It
            // gets a product-selection error placed on row 1 under the usercode key.
            get;
            set;
        }

        public UserDefineBillIndexDto UserDefineIndex
        {
            get;
            set;
        }

        public List<UserDefineBillDetailDto> UserDefineDetail
        {
            get;
            set;
        }


        /// <summary>
        /// 是否跳过虚拟库存检查
        /// </summary>
        public bool SkipVirtualStock
        {
            get;
            set;
        }

        /// <summary>
        /// 是否跳过成本价检查
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;

        public string FileIDList { get; set; }

        /// <summary>
        /// 单据导入类型
        /// </summary>
        public int? ImportType { get; set; } = -999;
    }


    /// <summary>
    /// 单据明细
    /// </summary>
    [CreateMapTo(typeof(OtherOutBillDetailEntity))]
    public class OtherOutBillInputDetail
    {

        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex
        {
            // Zero-based. Every detail error message and position uses __RowIndex + 1, so a row
            // with index 2 is reported as row 3.
            get;
            set;
        }

        /// <summary>
        /// 来源单据绑定的定单ID
        /// </summary>
        public long BillNumberID
        {
            get;
            set;
        }

        public int BillType
        {
            get;
            set;
        }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int? PID
        {
            // PID goes unchanged to PTypeValidator. The unit, batch-number, free-item and
            // service-product checks receive PID ?? 0 instead, so a missing product is looked up
            // as 0 there.
            get;
            set;
        }

        /// <summary>
        /// 成本计算方式
        /// </summary>
        public int CostingMethod
        {
            // CostingMethod goes with GoodsCostPrice to the product check and with GoodsNumber to
            // the batch-number check. That lets both checks judge the row by how its cost is
            // computed.
            get;
            set;
        }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode
        {
            get;
            set;
        }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName
        {
            get;
            set;
        }

        /// <summary>
        /// 仓库
        /// </summary>
        public int? KID
        {
            // A null KID is passed as 0 to both StockValidator.NewValidate and CargoValidator. The
            // cargo position is checked within that warehouse value.
            get;
            set;
        }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Remarks
        {
            get;
            set;
        }

        public int? ID
        {
            get;
            set;
        }

        /// <summary>
        /// 输入的商品成本价
        /// </summary>
        public decimal InputCostPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 商品成本计算订单（用于保存商品成本价）
        /// </summary>
        public int? GoodsCostOrder
        {
            get;
            set;
        }

        /// <summary>
        /// 货位具体商品批号
        /// </summary>
        public string GoodsNumber
        {
            get;
            set;
        }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate
        {
            get;
            set;
        }

        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate
        {
            get;
            set;
        }

        /// <summary>
        /// 商品成本价
        /// </summary>
        public decimal? GoodsCostPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 是否允许修改商品成本价，前台显示用
        /// </summary>
        public bool IsInputCostPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 是否红字 0-正常 1-红字 2-已红冲 -1不需要红冲
        /// </summary>
        public int? RedWord
        {
            get;
            set;
        }

        public int? SID
        {
            get;
            set;
        }

        /// <summary>
        /// 基本数量（基本=）
        /// </summary>
        public decimal? Qty
        {
            // Qty is always required. Null or 0 fails as missing and a negative value fails with
            // its own message. Both are keyed to qty.
            get;
            set;
        }

        /// <summary>
        /// 基本单据
        /// </summary>
        public decimal? Price
        {
            // Only a null Price fails. A row with Qty 5 and Price 0 passes and moves on to the
            // floating-unit checks.
            get;
            set;
        }

        public decimal? NPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 基本金额
        /// </summary>
        public decimal? Total
        {
            get;
            set;
        }

        /// <summary>
        /// 销售单据明细表包含4个基本单位ID、销售单位ID、辅助单位ID及浮动单位ID，抽象出点击单位，就叫主单位及副单位，所以主单位ID和副单位ID就对应基本单位ID和浮动单位ID了。为兼容其它单据模块明细表，故依此沿用。为兼容其它单据模块，故沿用猛干的后分两位来描述，数字兼容性
        /// </summary>
        public bool IsBaseUnitID
        {
            get;
            set;
        }

        /// <summary>
        /// UID and MUID each go through CommonAppValidator.CheckUnit against PID ?? 0. UID is
        /// checked first and is the only one called with the extra true argument.
        /// </summary>
        public int? UID
        {
            get;
            set;
        }

        /// <summary>
        /// 猛干的单位ID
        /// </summary>
        public int? MUID
        {
            get;
            set;
        }

        /// <summary>
        /// 猛干单位数量
        /// </summary>
        public decimal? MQty
        {
            // MQty is checked only when UserConfigSetting.DoubleUnit is on, and before Qty. Then
            // null or 0 fails as missing and a negative value as negative. With the setting off,
            // MQty is not checked at all.
            get;
            set;
        }

        /// <summary>
        /// 猛干的换算率
        /// </summary>
        public decimal? MUnitRate
        {
            get;
            set;
        }

        /// <summary>
        /// 猛干的换算描述
        /// </summary>
        public string MUnitMsg
        {
            get;
            set;
        }

        /// <summary>
        /// 猛干的价格
        /// </summary>
        public decimal? NMPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 猛干单据
        /// </summary>
        public decimal? MPrice
        {
            get;
            set;
        }

        /// <summary>
        /// When DoubleUnit is on and FloatUID is above zero, FloatUnitRate and then FloatQty must
        /// be non-null. A null, zero or negative FloatUID skips both checks.
        /// </summary>
        public int? FloatUID
        {
            get;
            set;
        }

        /// <summary>
        /// 浮动换算率
        /// </summary>
        public decimal? FloatUnitRate
        {
            get;
            set;
        }

        public string FloatUnitMsg
        {
            get;
            set;
        }

        public string FloatUnit
        {
            get;
            set;
        }

        /// <summary>
        /// 浮动单位数量
        /// </summary>
        public decimal? FloatQty
        {
            get;
            set;
        }

        /// <summary>
        /// 货位
        /// </summary>
        public int? CargoID
        {
            // CargoID is checked against KID only when the header ImportType is not 1060.
            // ImportType starts at -999, so the cargo check runs unless a caller sets it to 1060.
            get;
            set;
        }

        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName
        {
            get;
            set;
        }

        /// <summary>
        /// ItemID is sent as ItemID ?? 0, with PID, to CommonAppValidator.CheckFreeItem. That check
        /// runs after the batch-number check and before the warehouse check.
        /// </summary>
        public int? ItemID
        {
            get;
            set;
        }

        public int? ShowOrder
        {
            get;
            set;
        }

        public bool Draft
        {
            get;
            set;
        }

        public bool IsIni
        {
            get;
            set;
        }

        /// <summary>
        /// 商品序列号字符串
        /// </summary>
        public string Serial
        {
            get;

            set;

        }

        /// <summary>
        /// 0,1自动生成,2不自动生成
        /// </summary>
        public int IfSerial
        {
            get;

            set;

        }

        /// <summary>
        /// 整个序列号字符串长度
        /// </summary>
        public int SerialLength
        {
            get;

            set;

        }

        /// <summary>
        /// 商品说明
        /// </summary>

        public string Remarks1
        {
            get;
            set;
        }

        /// <summary>
        /// 商品摘要文本
        /// </summary>
        public string Remarks2
        {
            get;
            set;
        }

        /// <summary>
        /// 用于同步调整单据的值
        /// </summary>
        public int PBUsercodeID { get; set; }

    }
}
