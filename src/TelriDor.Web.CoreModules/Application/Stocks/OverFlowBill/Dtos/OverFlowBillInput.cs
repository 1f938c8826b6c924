using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos
{
    /// <summary>
    ///保存录入界面传输实体类
    /// </summary>
    [CreateMapTo(typeof(OverFlowBillEntity))]
    [Validator(typeof(OverFlowBillHeaderValidator))]
    [Validator(typeof(OverFlowBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class OverFlowBillInput : BillEntityDto
    {

        /// <summary>
        /// 单据标识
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
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// 往来单位全名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 对方单位Id
        /// </summary>
        public int? DealBID { get; set; }
        /// <summary>
        /// 对方单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        /// <summary>
        /// 经手人全名称
        /// </summary>
        public string EFullName { get; set; }


        /// <summary>
        /// 入库仓库
        /// </summary>
        [Required(ErrorMessage = "入货仓库不能为空！")]
        public int? KInID { get; set; }
        /// <summary>
        /// 入库仓库全名称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 出值仓库Id
        /// </summary>
        public int? KOutID { get; set; }
        /// <summary>
        /// 出值仓库名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int? DID { get; set; }
        /// <summary>
        /// 部门全名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 经营机构Id
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// 经营机构名称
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
        /// 修改人ID
        /// </summary>
        public int? Reviser { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int? Poster { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 确认日期
        /// </summary>
        public DateTime PostTime { get; set; }

        /// <summary>
        /// 总计金额
        /// </summary>
        public decimal? TotalMoney { get; set; }

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal? TotalQty { get; set; }

        /// <summary>
        /// 会计期间
        /// </summary>
        public int? Period { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注说明
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核签字
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 红冲蓝冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 出入库类型
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        /// 项目Id
        /// </summary>
        public int? ATID { get; set; }

        /// <summary>
        /// 核算项目
        /// </summary>
        public int? ARAPACID { get; set; }

        /// <summary>
        /// 核销标记。表示未核销，部分核销，全额核销
        /// </summary>
        public int? WriteOff { get; set; }

        /// <summary>
        /// Carries no attribute, so nothing in the validators shown reads it; the detail validator
        /// checks every line's cargo location against the inbound warehouse whatever this flag
        /// holds.
        /// </summary>
        public bool IfCargo { get; set; }

        /// <summary>
        /// Non-nullable, so an input that omits it binds to DateTime.MinValue rather than null; the
        /// same holds for CreateDate, LastUpdateTime, CheckTime and PostTime above.
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 多账户
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 单据表体
        /// </summary>
        public List<OverFlowInputDetail> Details { get; set; }

        /// <summary>
        /// 自定义列名称
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义列表体
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// Attachment list is carried as a single string rather than a collection; its format is
        /// whatever the caller sends, and no validator shown looks at it.
        /// </summary>
        public string FileIDList { get; set; } //附件列

        /// <summary>
        /// 价格保留小数位
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// Hides the base ImportType with "new", so code holding this object as BillEntityDto reads
        /// the base member, not this one. The default -999 is what any request that leaves the
        /// field out will carry.
        /// </summary>
        public new int? ImportType { get; set; } = -999;
    }

    /// <summary>
    /// 表体的时候单据行
    /// </summary>
    [CreateMapTo(typeof(OverFlowBillDetailEntity))]
    public class OverFlowInputDetail
    {
        /// <summary>
        /// 单据行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据表头标识
        /// </summary>
        public long? BillNumberId  { get; set; }
        /// <summary>
        /// 商品Id
        /// </summary>
        public int? PID { get; set; }
        /// <summary>
        /// 成本方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 表体行Id
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 录入单价
        /// </summary>
        public decimal? InputCostPrice { get; set; }

        /// <summary>
        /// 商品费用 排序方式，0-按数量，1-按金额
        /// </summary>
        public int? GoodsCostOrder { get; set; }

        /// <summary>
        /// 序列ID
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
        /// 成本单价
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }

        /// <summary>
        /// 调过价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 分支机构Id
        /// </summary>
        public int? SID { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        [Required(ErrorMessage = "数量不能为空！")]
        public decimal? Qty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 是否基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 商品单位ID
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// 商品单位Id
        /// </summary>
        public int? MUID { get; set; }

        /// <summary>
        /// 基本单位数量
        /// </summary>
        public decimal? MQty { get; set; }

        /// <summary>
        /// 展示单位的换算关系
        /// </summary>
        public decimal? MUnitRate { get; set; }

        /// <summary>
        /// 展示单位的换算关系说明
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 单位价格
        /// </summary>
        public decimal? MPrice { get; set; }

        /// <summary>
        /// 浮动单位换算关系编码
        /// </summary>
        public int? FloatUID { get; set; }

        /// <summary>
        /// 浮动单位换算关系
        /// </summary>
        public decimal? FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位换算关系说明
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 浮动单位全称
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 浮动单位数量
        /// </summary>
        public decimal? FloatQty { get; set; }

        /// <summary>
        /// 货位Id
        /// </summary>
        public int? CargoID { get; set; }

        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 自由项编码
        /// </summary>
        public int? ItemID { get; set; }

        /// <summary>
        /// 其他出入库序号
        /// </summary>
        public int? ShowOrder { get; set; }

        /// <summary>
        /// 其他出入库草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        ///  期初标识
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 红蓝冲标识
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 商品保管卡项ID
        /// </summary>
        public int? KID { get; set; }

        /// <summary>
        /// 商品维修标识
        /// </summary>
        public int? IfRepair { get; set; }

        /// <summary>
        /// 商品序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
    }

}
