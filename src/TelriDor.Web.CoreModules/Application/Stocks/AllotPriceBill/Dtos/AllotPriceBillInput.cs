using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Configuration;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.AllotModules;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Security.AccessControl;
namespace TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos
{
    // <summary>
    // 表头输入模型
    // </summary>
    [CreateMapTo(typeof(AllotPriceBillEntity))]
    [Validator(typeof(AllotPriceBillHeaderValidator))]
    [Validator(typeof(AllotPriceBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class AllotPriceBillInput : BillEntityDto
    {
        /// <summary>
        /// 明细编号
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 职员ID
        /// </summary>
        public int? EID { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 调拨商
        /// </summary>
        public int? AllotAccepterID { get; set; }
        /// <summary>
        /// 调拨商名称
        /// </summary>
        public string AllotAccepterFullName { get; set; }
        /// <summary>
        /// 购进仓库ID
        /// </summary>
        public int? KInID { get; set; }

        /// <summary>
        /// 购进仓库名称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 销售仓库ID
        /// </summary>
        public int? KOutID { get; set; }
        /// <summary>
        /// 销售仓库名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 所属部门ID
        /// </summary>
        public int? DID { get; set; }
        /// <summary>
        /// 所属部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 商家ID
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// 商家名称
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
        /// 审核人
        /// </summary>
        public int? Poster { get; set; }

        /// <summary>
        /// 修改人名称
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 审核人名称
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime PostTime { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal? TotalMoney { get; set; }


        /// <summary>
        /// 总数量
        /// </summary>
        public decimal? TotalQty { get; set; }


        /// <summary>
        /// 月
        /// </summary>
        public int Period { get; set; }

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
        /// 是否已进入库存统计
        /// </summary>
        public bool IfCargo { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }


        /// <summary>
        /// 是否已审核
        /// </summary>
        public int IfAudit { get; set; }


        /// <summary>
        /// 是否红冲
        /// </summary>
        public int? RedWord { get; set; }
        /// <summary>
        /// 单据审核标记 大于0：通过工作流审核;=0:未审核（草单）;=-1:退回
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 核销状态：1 为部分核销，2 全部核销
        /// </summary>
        public int WriteOff { get; set; } = 0;
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 是否退回修改状态,0，正常状态 ，1已经发起退回修改，2已经退回修改
        /// </summary>
        public int ModifyAuditBill { get; set; } = 0;

        /// <summary>
        /// 审核后自动生成的价格调整单编号
        /// </summary>
        public int PrePriceNum { get; set; } = 0;
        /// <summary>
        /// 单据明细
        /// </summary>
        public List<AllotPriceBillInputDetail> Details { get; set; }

        /// <summary>
        /// 导入类型(NULL或-999：正常,大于等于0：导入)
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 自定义表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义表体
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 跳过仓储计算
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;

        /// <summary>
        /// 跳过虚拟库存检查
        /// </summary>
        public bool SkipVirtualStock { get; set; } = false;

        /// <summary>
        /// 附件信息json字符串[FilesUploadDto]
        /// </summary>
        public string FileIDList { get; set; }
    }

    // <summary>
    // 明细输入模型
    // </summary>
    [CreateMapTo(typeof(AllotPriceBillDetailEntity))]
    public class AllotPriceBillInputDetail
    {

        /// <summary>
        /// 序号标记
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// Each line carries its own bill number. __RowIndex above is zero-based: the validator
        /// adds one to it in every message, so the first line is reported as row 1.
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int? PID { get; set; }
        /// <summary>
        /// 仓储属性
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 商品自编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 输入单价
        /// </summary>
        public decimal? InputCostPrice { get; set; }
        /// <summary>
        /// 序列号验证标记
        /// </summary>
        public int GoodsOrder { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 指定单价（序列号商品指定单价）
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        /// <summary>
        /// 単価が入力されたか
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 商家ID
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// 商家名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal? Qty { get; set; }
        /// <summary>
        /// 已收货数量
        /// </summary>
        public decimal? ReceiveQty { get; set; }
        /// <summary>
        /// 已退货数量
        /// </summary>
        public decimal? RefundQty { get; set; }
        /// <summary>
        /// 到达数量
        /// </summary>
        public decimal? ReachAllotQty { get; set; }
        /// <summary>
        /// 已核销数量
        /// </summary>
        public decimal? VerifyQty { get; set; }
        /// <summary>
        /// 调拨价格
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 以基本单位计?ture
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// 高级单位ID
        /// </summary>
        public int? MUID { get; set; }

        /// <summary>
        /// 高级单位数量
        /// </summary>
        public decimal? MQty { get; set; }

        /// <summary>
        /// 收货高级单位数量
        /// </summary>
        public decimal? ReceiveMQty { get; set; }

        /// <summary>
        /// 退货高级单位数量
        /// </summary>
        public decimal? RefundMQty { get; set; }
        /// <summary>
        /// 核销高级单位数量
        /// </summary>
        public decimal? VerifyMQty { get; set; }

        /// <summary>
        /// 高级单位换算率
        /// </summary>
        public decimal? MUnitRate { get; set; }

        /// <summary>
        /// 高级单位换算文本
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 高级单位单价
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
        /// 浮动换算率文本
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
        /// 浮动单位收货数量
        /// </summary>
        public decimal? ReceiveFloatQty { get; set; }

        /// <summary>
        /// 浮动单位退货数量
        /// </summary>
        public decimal? RefundFloatQty { get; set; }
        /// <summary>
        /// 浮动单位核销数量
        /// </summary>
        public decimal? VerifyFloatQty { get; set; }

        /// <summary>
        /// 入货货位
        /// </summary>
        public int? InCargoID { get; set; }
        /// <summary>
        /// 货位名称
        /// </summary>
        public string InCargoFullName { get; set; }

        /// <summary>
        /// 红冲标记
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 出货货位
        /// </summary>
        public int? OutCargoID { get; set; }

        /// <summary>
        /// 货位名称
        /// </summary>
        public string OutCargoFullName { get; set; }
        /// <summary>
        /// 自由项ID
        /// </summary>
        public int? ItemID { get; set; }
        /// <summary>
        /// 自由项名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 调拨单明细表编号(无则新建)
        /// </summary>
        public long AllotBillNumberID { get; set; }
        /// <summary>
        /// 调拨单单据编号(无则新建)
        /// </summary>
        public int AllotBillID { get; set; }
        /// <summary>
        /// 表体显示顺序，针对于一个单据的多个明细
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 目前不起作用
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 入库仓库
        /// </summary>
        public int? KInID { get; set; }

        /// <summary>
        /// 入库仓库名称
        /// </summary>
        public string KInFullName { get; set; }


        /// <summary>
        /// 出库仓库
        /// </summary>
        public int? KOutID { get; set; }

        /// <summary>
        /// 出库仓库名称
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 序例号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备用1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备用2
        /// </summary>
        public string Remarks2 { get; set; }
    }

}
