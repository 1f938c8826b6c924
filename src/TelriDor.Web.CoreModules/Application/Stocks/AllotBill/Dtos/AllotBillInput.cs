using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos.Validation;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos
{
    /// <summary>
    /// Input DTO for saving a stock transfer bill, mapped onto AllotBillEntity. The header, detail
    /// and user-defined validators attached here run against this object; the detail validator
    /// casts its target back to this type.
    /// </summary>
    [CreateMapTo(typeof(TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain.AllotBillEntity))]
    [Validator(typeof(AllotBillHeaderValidator))]
    [Validator(typeof(AllotBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class AllotBillInput : BillEntityDto
    {
        /// <summary>
        /// Long-typed bill number; the detail rows carry their own BillNumberId and
        /// AllotBillNumberID.
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据日期(如果草稿单据则为Time_Null)
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 业务ID
        /// </summary>
        public int? EID { get; set; }
        /// <summary>
        /// Display name paired with EID. The *FullName fields are only used to word validation
        /// messages and are not checked against the IDs.
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 物流单位
        /// </summary>
        public int? AllotAccepterID { get; set; }
        /// <summary>
        /// Display name for AllotAccepterID.
        /// </summary>
        public string AllotAccepterFullName { get; set; }
        /// <summary>
        /// 调入仓库
        /// </summary>
        public int? KInID { get; set; }
        /// <summary>
        /// Display name for the header's inbound warehouse. The detail validator reads KInID.Value,
        /// so KInID must not be null once there are detail rows, or validation throws.
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 调出仓库
        /// </summary>
        public int? KOutID { get; set; }
        /// <summary>
        /// Display name for the header's outbound warehouse. The detail validator also reads
        /// KOutID.Value, so the same non-null rule applies.
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int? DID { get; set; }
        /// <summary>
        /// Display name for DID.
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 业务员ID
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// Display name for SID. The header SID, not the row SID, is passed to the warehouse check
        /// for every row.
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int? Maker { get; set; }
        /// <summary>
        /// Display name for Maker.
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int? Reviser { get; set; }
        /// <summary>
        /// 过账人
        /// </summary>
        public int? Poster { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 货位状态
        /// </summary>
        public bool IfCargo { get; set; }
        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal? TotalMoney { get; set; }
        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal? TotalQty { get; set; }
        /// <summary>
        /// 会计月份
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 附加说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 红冲理由
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿标识
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 审核标识
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 红冲标记
        /// </summary>
        public int? RedWord { get; set; }
        /// <summary>
        /// 是否暂收，默认为0,1：代表已暂收 2：代表为暂调
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 是否核销单据, 1 为是 0为否
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期 yyyy-MM-dd
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 是否修改审核单据
        /// </summary>
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 1处理零售价红冲2不处理零售价红冲
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// Detail rows. When this is null or empty, the detail validator returns a single "select
        /// goods" error on row 1, so at least one row is required.
        /// </summary>
        public List<AllotBillInputDetail> Details { get; set; }
        /// <summary>
        /// 用户自定义信息
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// User-defined detail values, kept separate from the rows in Details.
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 保存时跳过虚拟库存控制 用于下推
        /// </summary>
        public bool SkipVirtualStock { get; set; }
        /// <summary>
        /// 导入类型 后台不需要传 
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 跳过单价处理用于下推，true为跳过，false为不跳过
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;
        /// <summary>
        /// 附件ID串
        /// </summary>
        public string FileIDList { get; set; }
    }




    /// <summary>
    /// One line of a transfer bill, mapped onto AllotBillDetailEntity. Each row names its own
    /// outbound and inbound warehouse and bin, so a single bill can mix pairings.
    /// </summary>
    [CreateMapTo(typeof(TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain.AllotBillDetailEntity))]
    public class AllotBillInputDetail
    {
        /// <summary>
        /// Zero-based position of the row on the client. Every error message and error row adds 1,
        /// so row 0 is reported as row 1.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// Long-typed bill number for the row; AllotBillNumberID further down holds the same kind
        /// of value.
        /// </summary>
        public long BillNumberId { get; set; }
        #region ==================用于产生拦位记录，跟数据库字段对应，无其他作用======

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        #endregion ======用于产生拦位记录，跟数据库字段对应，无其他作用======

        /// <summary>
        /// 商品
        /// </summary>
        public int? PID { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品全名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 业务ID(后台用)
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 录入成本
        /// </summary>
        public decimal? InputCostPrice { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public int GoodsOrder { get; set; }
        /// <summary>
        /// 商品批次
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效截至日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否有输入成本价，用于计算成本金额以及够买数量
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// Display name for the row's SID.
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal? Qty { get; set; }
        /// <summary>
        /// 入库数量(报损报溢单入库结果数量）
        /// </summary>
        public decimal? ReceiveQty { get; set; }
        /// <summary>
        /// 入库退货数量
        /// </summary>
        public decimal? RefundQty { get; set; }
        /// <summary>
        /// 核销数量
        /// </summary>
        public decimal? VerifyQty { get; set; }
        /// <summary>
        /// 已到货调拨数量
        /// </summary>
        public decimal? ReachAllotQty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Total { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal? CostPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal? CostTotal { get; set; }
        /// <summary>
        /// 是否基本单位（采销管理中使用）
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public int? UID { get; set; }
        /// <summary>
        /// 辅助数量单位
        /// </summary>
        public int? MUID { get; set; }
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal? MQty { get; set; }
        /// <summary>
        /// 入库辅助数量
        /// </summary>
        public decimal? ReceiveMQty { get; set; }
        /// <summary>
        /// 入库退货辅助数量
        /// </summary>
        public decimal? RefundMQty { get; set; }
        /// <summary>
        /// 核销辅助数量
        /// </summary>
        public decimal? VerifyMQty { get; set; }
        /// <summary>
        /// 辅助单位
        /// </summary>
        public decimal? MUnitRate { get; set; }
        /// <summary>
        /// 辅助换算率
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 辅助单位单价
        /// </summary>
        public decimal? MPrice { get; set; }
        /// <summary>
        /// 浮动单位
        /// </summary>
        public int? FloatUID { get; set; }
        /// <summary>
        /// 浮动换算率
        /// </summary>
        public decimal? FloatUnitRate { get; set; }
        /// <summary>
        /// 浮动单位信息
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 浮动单位名称
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 浮动单位数量
        /// </summary>
        public decimal? FloatQty { get; set; }
        /// <summary>
        /// 入库浮动单位数量
        /// </summary>
        public decimal? ReceiveFloatQty { get; set; }
        /// <summary>
        /// 入库退货浮动单位数量
        /// </summary>
        public decimal? RefundFloatQty { get; set; }
        /// <summary>
        /// 核销浮动单位数量
        /// </summary>
        public decimal? VerifyFloatQty { get; set; }
        /// <summary>
        /// 入库货位ID
        /// </summary>
        public int? InCargoID { get; set; }
        /// <summary>
        /// Display name for InCargoID. It is used only in the inbound bin error text.
        /// </summary>
        public string InCargoFullName{ get; set; }
        /// <summary>
        /// 为零售变价而生成的红冲记
        /// </summary>
        public int? RedWord { get; set; }
        /// <summary>
        /// 出货位ID
        /// </summary>
        public int? OutCargoID { get; set; }
        /// <summary>
        /// Display name for OutCargoID. It is used only in the outbound bin error text.
        /// </summary>
        public string OutCargoFullName { get; set; }
        /// <summary>
        /// 商品自定义项ID
        /// </summary>
        public int? ItemID { get; set; }
        /// <summary>
        /// 自定义项名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public long AllotBillNumberID { get; set; }
        /// <summary>
        /// 单据主表ID
        /// </summary>
        public int AllotBillID { get; set; }
        /// <summary>
        /// 显示次序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 草稿标识
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 调动商品 入货仓库
        /// </summary>
        public int? KInID { get; set; }
        /// <summary>
        /// Display name for the row's KInID. It is used only in the inbound warehouse error text.
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 调动商品 出货仓库
        /// </summary>
        public int? KOutID { get; set; }
        /// <summary>
        /// Display name for the row's KOutID. It is used only in the outbound warehouse error text.
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 串码
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 备注一
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注二
        /// </summary>
        public string Remarks2 { get; set; }

    }
}
