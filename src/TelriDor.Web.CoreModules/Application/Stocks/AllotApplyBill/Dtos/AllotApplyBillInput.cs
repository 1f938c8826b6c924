using Galbenia.AutoMappers;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.StocksModules;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill.Dtos.Validation;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill.Dtos
{
    /// <summary>
    /// 调拨申请单（单据）
    /// </summary>
    [CreateMapTo(typeof(AllotApplyBillEntity))]
    [Validator(typeof(AllotApplyBillHeaderValidator))]
    [Validator(typeof(AllotApplyBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class AllotApplyBillInput : BillEntityDto
    {

        /// <summary>
        /// Bill number key carried alongside BillCode; nullable, so an input without it still
        /// passes the declared attribute checks.
        /// </summary>
        public long? BillNumberId { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// 到期日
        /// </summary>
        public string ReachDate { get; set; }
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
        /// 员工Id
        /// </summary>
        public int? EID { get; set; }
        /// <summary>
        /// 员工名
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 调入仓库Id
        /// </summary>
        [Required(ErrorMessage = "调入仓库不能为空！")]
        public int? KInID { get; set; }
        /// <summary>
        /// 调入仓库名
        /// </summary>
        public String KInFullName { get; set; }
        /// <summary>
        /// 调出仓库Id
        /// </summary>
        [Required(ErrorMessage = "调出仓库不能为空！")]
        public int? KOutID { get; set; }
        /// <summary>
        /// 调出仓库名
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 部门Id
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        /// <summary>
        /// 部门名
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 机构id
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// SFullName
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int? Maker { get; set; }
        /// <summary>
        /// 制单人名
        /// </summary>
        public string makername { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int? Reviser { get; set; }
        /// <summary>
        /// 填单时间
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
        /// 总数量
        /// </summary>
        public Decimal? TotalQty { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public Decimal? TotalMoney { get; set; }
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
        /// 是否审核过
        /// </summary>
        public int? IfAudit { get; set; }
        /// <summary>
        /// 相关附件id,多个用英文逗号分开
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }
        /// <summary>
        /// 状态，0正常1强制关闭
        /// </summary>
        public int? BillStatus { get; set; }

        /// <summary>
        /// Defaults to -999 rather than null, so an input that never sets it still carries a
        /// definite sentinel value to the mapped entity.
        /// </summary>
        public int? ImportType { get; set; } = -999;
        /// <summary>
        /// 当是销售订单转入是否允许修改数量
        /// </summary>
        public bool IsModifyVerifyMQty { get; set; } = false;

        /// <summary>
        /// 是否自动生成
        /// </summary>
        public bool IsAutoGenerate { get; set; }
        /// <summary>
        /// 是否已终止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 终止原因
        /// </summary>
        public string StopReason { get; set; }
        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 已被单据占用
        /// </summary>
        public bool IsBillRefer { get; set; }


        /// <summary>
        /// 子表业务单列表
        /// </summary>
        public List<AllotApplyBillInputDetail> Details { get; set; }

        #region 单据的自定义数据

        /// <summary>
        /// 单据自定义项账户
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 单据自定义项s
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        #endregion
    }

    /// <summary>
    /// Item row of the request; mapped onto AllotApplyBillDetailEntity, and each row is checked by
    /// AllotApplyBillDetailValidator before save.
    /// </summary>
    [CreateMapTo(typeof(AllotApplyBillDetailEntity))]
    public class AllotApplyBillInputDetail
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 明细表id
        /// <para>id=0 表示新增</para>
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// Row-level copy of the bill number key; nullable, so new rows may leave it unset.
        /// </summary>
        public long? BillNumberId { get; set; }

        /// <summary>
        /// Kept as a string like the header's ReachDate, so no date parsing happens on binding.
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 商品Id
        /// </summary>
        public int? PID { get; set; }

        /// <summary>
        /// Passed unchanged to the product validator together with PID, so it has to match the
        /// chosen product.
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品全名
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal? Qty { get; set; }
        /// <summary>
        /// 确认数量
        /// </summary>
        public decimal? VerifyQty { get; set; }
        /// <summary>
        /// 到货调拨数量
        /// </summary>
        public decimal? ReachAllotQty { get; set; }
        /// <summary>
        /// 单位确认数量
        /// </summary>
        public decimal? VerifyMQty { get; set; }
        /// <summary>
        /// 附属单位确认数量
        /// </summary>
        public decimal? VerifyFloatQty { get; set; }
        /// <summary>
        /// 单位销售订单数量
        /// </summary>
        public decimal? SaleOrderMQty { get; set; }
        /// <summary>
        /// 附属单位销售订单数量
        /// </summary>
        public decimal? SaleOrderQty { get; set; }
        /// <summary>
        /// 已调拨数量
        /// </summary>
        public decimal AllotQty { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public int? UID { get; set; }
        /// <summary>
        /// 是否是基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal? Total { get; set; }
        /// <summary>
        /// 主单位单价
        /// </summary>
        public decimal? MPrice { get; set; }
        /// <summary>
        /// 主单位Id
        /// </summary>
        public int? MUID { get; set; }
        /// <summary>
        /// 主单位数量
        /// </summary>
        public decimal? MQty { get; set; }
        /// <summary>
        /// 主单位换算比率
        /// </summary>
        public decimal MUnitRate { get; set; } = 1m;
        /// <summary>
        /// 主单位文本信息
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 附属单位Id
        /// </summary>
        public int? FloatUID { get; set; }
        /// <summary>
        /// 附属单位文本信息
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 附属单位名
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 附属单位数量
        /// </summary>
        public decimal? FloatQty { get; set; }
        /// <summary>
        /// 附属单位换算比率
        /// </summary>
        public decimal? FloatUnitRate { get; set; }
        /// <summary>
        /// 调入仓库Id
        /// </summary>
        public int? KInID { get; set; }
        /// <summary>
        /// 调入仓库名
        /// </summary>
        public String KInFullName { get; set; }
        /// <summary>
        /// 调出仓库Id
        /// </summary>
        public int? KOutID { get; set; }
        /// <summary>
        /// 调出仓库名
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 调入货位Id
        /// </summary>
        public int? InCargoID { get; set; }
        /// <summary>
        /// 调入货位名
        /// </summary>
        public string InCargoFullName { get; set; }
        /// <summary>
        /// 调出货位Id
        /// </summary>
        public int? OutCargoID { get; set; }
        /// <summary>
        /// 调出货位名
        /// </summary>
        public string OutCargoFullName { get; set; }
        /// <summary>
        /// 是否自由货位
        /// </summary>
        public bool IfCargo { get; set; }
        /// <summary>
        /// 明细需求量编号
        /// </summary>
        public int? ItemId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 终止标识：0-未终止；1-终止
        /// </summary>
        public int IsStop { get; set; }
        /// <summary>
        /// 终止原因
        /// </summary>
        public string StopReason { get; set; }
        /// <summary>
        /// 完成标识
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 已被其他单据占用
        /// </summary>
        public bool IsBillRefer { get; set; }
        /// <summary>
        /// 异地调货数量
        /// </summary>
        public decimal? CallQty { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int OrderBillID { get; set; } = -1;
        /// <summary>
        /// 来源单据编号ID
        /// </summary>
        public long OrderBillNumberID { get; set; } = -1;
    }
}
