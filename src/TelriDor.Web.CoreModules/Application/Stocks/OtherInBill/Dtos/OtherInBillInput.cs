using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.OtherBills;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using CommonValidate= TelriDor.Web.CommonModules.Validation;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos
{
    /// <summary>
    /// Input DTO for a stock-receipt bill; mapped onto OtherInBillEntity for saving, and checked by
    /// header, detail and user-defined-field validators before that. The data annotations only
    /// check presence and length; existence of referenced records is checked by the validators.
    /// </summary>
    [CreateMapTo(typeof(OtherInBillEntity))]
    [Validator(typeof(OtherInBillHeaderValidator))]
    [Validator(typeof(OtherInBillDetailValidator))]
    [Validator(typeof(CommonValidate.UserParam.BillDefineValidator))]
    public class OtherInBillInput: BillInputDto
    { 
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
        /// UserCode往来
        /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// 往来
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 结算往来
        /// </summary>
        public int? DealBID { get; set; }
        /// <summary>
        /// 结算往来
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 入货仓库
        /// </summary>
        [Required(ErrorMessage = "入货仓库不能为空！")]
        public int? KInID { get; set; }
        /// <summary>
        /// 仓库全名
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 出货仓库
        /// </summary>
        public int? KOutID { get; set; }
        /// <summary>
        /// 仓库全名
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int? DID { get; set; }
        /// <summary>
        /// 部门名
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 分支机构
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int? Maker { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int? Reviser { get; set; }
        /// <summary>
        ///  审核人
        /// </summary>
        public int? Poster { get; set; }
        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        ///  最后修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        ///  审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        ///  记账时间
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal? TotalMoney { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal? TotalQty { get; set; }
        /// <summary>
        /// 会计期间
        /// </summary>
        public int? Period { get; set; }
        /// <summary>
        ///  摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 存草稿0，不是1
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 蓝红单标记
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 业务类别
        /// </summary>
        [Required(ErrorMessage = "业务类别不能为空！")]
        public int? OtherInOutType { get; set; }
        /// <summary>
        /// 会计类别
        /// </summary>
        public int? ATID { get; set; }
        /// <summary>
        /// 应收应付标识
        /// </summary>
        public int? ARAPACID { get; set; }
        /// <summary>
        /// 核销
        /// </summary>
        public int? WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 红单识别标识
        /// </summary>
        public int? IsRevisedAfterChecked { get; set; }
        /// <summary>
        /// 追加单据的标识
        /// </summary>
        public int? IsAppended { get; set; }
        /// <summary>
        ///  单据时间
        /// </summary>
        public DateTime BillTime { get; set; }
        /// <summary>
        /// Flag carried with the header; the detail validator does not read it, so storage slot
        /// checks depend only on ImportType, not on this value.
        /// </summary>
        public bool IfCargo { get; set; }

        /// <summary>
        /// 多类型明细表
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 医疗仓库单据明细信息
        /// </summary>
        public List<OtherInBillInputDetail> Details { get; set; }

        #region 自定义字段
        /// <summary>
        /// 自定义字段-表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义字段-表体
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        #endregion

        //附件ID列表
        public string FileIDList { get; set; }
        /// <summary>
        /// 是否启用多次记账新模式功能
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// Defaults to -999, meaning no import. The detail validator tests for 1060 (balance
        /// import, with cost price 0) to skip storage slot validation on each line; any other
        /// value, null included, keeps that check.
        /// </summary>
        public int? ImportType { get; set; } = -999;//-999 无操作 1060结余导入（成本价为0） 
    }

    /// <summary>
    /// One line of the bill; mapped onto OtherInBillDetailEntity. Validation messages number lines
    /// as __RowIndex + 1, so __RowIndex is expected to be zero based.
    /// </summary>
    [CreateMapTo(typeof(OtherInBillDetailEntity))]
    public class OtherInBillInputDetail
    {
        /// <summary>
        /// Zero-based position of the line as sent by the client; used only to build the one-based
        /// row number in error results.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        ///  随机标识
        /// </summary>
        public long BillNumberID { get; set; }      //这个字段来区别Details2中的多条记录，用于录入序列号时判断是哪个货物的序列号,它在转化数据时进行赋值
        /// <summary>
        /// Line-level bill type; the detail validator uses the header BillType, not this value.
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 帐套商品ID
        /// </summary>
        public int? PID { get; set; }
        /// <summary>
        /// Costing method of the product, passed to the product and batch checks, so it has to
        /// match the product's setting for those checks to pass.
        /// </summary>
        public int CostingMethod { get; set; }//计价方法
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        ///  商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 库位（仓库类型）
        /// </summary>
        public int? KID { get; set; }
        /// <summary>
        /// Display name of the line warehouse; the stock check reports the header KInFullName
        /// instead.
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        ///  备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// Existing detail row id when editing; left null for new lines.
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        ///  手工输入的成本单价
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 批号成本排序号
        /// </summary>
        public int? GoodsCostOrder { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 成本价格
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否手工输入的成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// Line-level red/blue flag, nullable here while the output detail stores it as a byte.
        /// </summary>
        public int? RedWord { get; set; }
        /// <summary>
        /// 所属分支机构
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal? Qty { get; set; }//基本单位的数量
        /// <summary>
        ///  成本单价
        /// </summary>
        public decimal? Price { get; set; }//采购单位单价，基本单位的成本价
        /// <summary>
        /// Carried with the line but not checked by the detail validator.
        /// </summary>
        public decimal? NPrice { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Total { get; set; }//数量*单价
        /// <summary>
        /// Whether the entered unit is the base unit; not read by the validator, which checks UID
        /// and MUID separately.
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 基本计量单位ID
        /// </summary>
        public int? UID { get; set; }
        /// <summary>
        /// 使用单位
        /// </summary>
        public int? MUID { get; set; }
        /// <summary>
        ///  使用单位数量
        /// </summary>
        public decimal? MQty { get; set; }
        /// <summary>
        ///  换算率
        /// </summary>
        public decimal? MUnitRate { get; set; }
        /// <summary>
        /// Display text for the unit conversion rate; not validated.
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        ///  使用单位价格
        /// </summary>
        public decimal? MPrice { get; set; }
        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public int? FloatUID { get; set; }
        /// <summary>
        /// 浮动换算率
        /// </summary>
        public decimal? FloatUnitRate { get; set; }
        /// <summary>
        /// 浮动换算描述
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 浮动计量单位
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 浮动数量
        /// </summary>
        public decimal? FloatQty { get; set; }
        /// <summary>
        /// 货位ID
        /// </summary>
        public int? CargoID { get; set; }
        /// <summary>
        /// 货位备注
        /// </summary>
        public string CargoFullname { get; set; }
        /// <summary>
        /// 自由项
        /// </summary>
        public int? ItemID { get; set; }
        /// <summary>
        /// 预留项：显示次序
        /// </summary>
        public int? ShowOrder { get; set; }
        /// <summary>
        /// 预留项
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 预留字段：
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 是否启用序列号管理
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// Not nullable, so it is 0 when the client omits it.
        /// </summary>
        public int PBUsercodeID { get; set; }

    }

    /// <summary>
    /// Read model for showing a saved bill; built from OtherInBillOutputEntity. Unlike the input,
    /// ids and totals are non-nullable, so missing values read as 0.
    /// </summary>
    [CreateMapFrom(typeof(OtherInBillOutputEntity)) ]
    [EntityClass(LowerCaseKey = true)]
    public class OtherInBillOutput: OtherBill_IndexBaseModel
    {
        #region 隐藏属性
        /// <summary>
        /// 入货仓库
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 仓库全名
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 出货仓库
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 仓库全名
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 带附属文件Attachment  0 否 1是
        /// </summary>
        public int WithFile { get; set; }
        #endregion
        /// <summary>
        /// 金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 蓝红单标记
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 会计类别
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 应收应付标识
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 核销
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 红单识别标识
        /// </summary>
        public int IsRevisedAfterChecked { get; set; }
        /// <summary>
        /// 追加单据的标识
        /// </summary>
        public int IsAppended { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;//-999 无操作

        /// <summary>
        /// 多类型明细表
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 医疗仓库单据明细信息
        /// </summary>
        public List<OtherInBillDetailOutput> Details { get; set; }

        #region 自定义字段
        /// <summary>
        /// 自定义字段-表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义字段-表体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        #endregion

        /// <summary>
        /// 是否启用多次记账新模式功能
        /// </summary>
        public int PrePriceNum { get; set; }


    }

    /// <summary>
    /// 其他入库单明细
    /// </summary>
    [CreateMapFrom(true, typeof(OtherInBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class OtherInBillDetailOutput : OtherBill_DetailsBaseDto, IBillSerialEntityAgreeOn
    {
        /// <summary>
        ///  手工输入的成本单价
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 批号成本排序号
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 成本价格
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否手工输入的成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// Byte here but int? on the input detail; values must stay within 0..255 to round-trip.
        /// </summary>
        public byte RedWord { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 是否启用序列号管理
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        #region 隐藏属性
        /// <summary>
        /// 可用库存
        /// </summary>
        public decimal? VirtualstockQty { get; set; }
        /// <summary>
        /// 账面数
        /// </summary>
        public decimal? AccountQty { get; set; }
        #endregion

    }
}
