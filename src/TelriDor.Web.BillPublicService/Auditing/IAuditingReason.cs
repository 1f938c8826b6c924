using AutoMapper;
using AutoMapper.Configuration.Annotations;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 审核原因参数
    /// </summary>
    [Serializable]
    public class AuditingReasonDetailsParams : IDto
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public int? PID { get; set; }

        /// <summary>
        /// 调出
        /// </summary>
        public string Fullname { get; set; }

        /// <summary>
        /// 调入
        /// </summary>
        public string CFullname { get; set; }

        /// <summary>
        /// Left as the name stands. Its meaning is not described here.
        /// </summary>
        public string AFullname { get; set; }

        /// <summary>
        /// 会员卡
        /// </summary>
        public string VipCardCode { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int? MUID { get; set; }

        /// <summary>
        /// 基础资料的UID
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 折后单价
        /// </summary>
        public decimal? DiscountPrice { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal? MPrice { get; set; }

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal? MTaxPrice { get; set; }

        /// <summary>
        /// 折后含税单价
        /// </summary>
        public decimal? MDiscountPrice { get; set; }

        /// <summary>
        /// 核算部门ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal? Qty { get; set; }

        /// <summary>
        /// 来源（调拨单用）
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 锁定源单单号
        /// </summary>
        public long FromBillNumberId { get; set; }

        /// <summary>
        /// 锁定源从单类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 锁定源源单
        /// </summary>
        public long FromBillId { get; set; }

        /// <summary>
        /// 订单单号
        /// </summary>
        public long OrderBillNumberId { get; set; }

        /// <summary>
        /// 订单类型，预留，订单用的预留字段
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 订单单Id，预留，订单用的预留字段
        /// </summary>
        public long OrderBillId { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 费用AID,预制
        /// </summary>
        public int FeeAID { get; set; }
    }

    /// <summary>
    /// 审核理由查询参数
    /// </summary>
    [Serializable]
    public class AuditingReasonParams : IAuditingReasonParamsDto
    {
        /// <summary>
        /// 操作人
        /// </summary>
        public int? Maker { get; set; }
        /// <summary>
        /// 单据唯一号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 系统ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// BID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来客户
        /// </summary>
        public int? DealBID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal? TotalQty { get; set; }

        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal? DiscountMoney { get; set; }
        //总服务折扣金额
        public decimal? ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 总成本金额
        /// </summary>
        public decimal? TotalInMoney { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal? TotalMoney { get; set; }
        /// <summary>
        /// 订单表头折扣金额最小值
        /// </summary>
        public decimal? MinDiscountMoney { get; set; }

        /// <summary>
        /// 订单表头折扣金额最大值
        /// </summary>
        public decimal? MaxDiscountMoney { get; set; }

        /// <summary>
        /// 订单表头总优惠额最小值
        /// </summary>
        public decimal? MinTotalMoney { get; set; }

        /// <summary>
        /// 订单表头总优惠额最大值
        /// </summary>
        public decimal? MaxTotalMoney { get; set; }

        /// <summary>
        /// 预估产成品数量
        /// </summary>
        public decimal? ProductTotalQty { get; set; }

        /// <summary>
        /// 预估材数量
        /// </summary>
        public decimal? MaterialTotalQty { get; set; }

        /// <summary>
        /// 预估直接人工
        /// </summary>
        public decimal? DirectLaborTotalMoney { get; set; }

        /// <summary>
        /// 预估辅助生产
        /// </summary>
        public decimal? AssistProductionTotalMoney { get; set; }

        /// <summary>
        /// 预估制造费用
        /// </summary>
        public decimal? ManufacturingCostsTotalMoney { get; set; }

        /// <summary>
        /// 预估其他费用
        /// </summary>
        public decimal? OtherFeesTotalMoney { get; set; }
        /// <summary>
        /// 预估加工费
        /// </summary>
        public decimal? ProcessingTotalMoney { get; set; }

        /// <summary>
        /// 预估加工费
        /// </summary>
        public decimal? ProcessingFeeTotalMoney { get; set; }

        /// <summary>
        /// 实际其他费用
        /// </summary>
        public decimal? OtherProcessingFeeTotalMoney { get; set; }

        /// <summary>
        /// 优惠额：工资单（收款单）
        /// </summary>
        public decimal? PreferenceMoney { get; set; }

        /// <summary>
        /// 账面实计：工资单（工资计算器）
        /// </summary>
        public decimal? SalarySum { get; set; }

        /// <summary>
        /// 未成交金额
        /// </summary>
        public decimal? NtotalMoney { get; set; }

        /// <summary>
        /// 未成交成本
        /// </summary>
        public decimal? NtotalInMoney { get; set; }

        /// <summary>
        /// 未成交费用
        /// </summary>
        public decimal? NTotalFee { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        public IList<AuditingReasonDetailsParams> Details { get; set; }

        /// <summary>
        /// Context shared with reason checks so that they can read within the caller's connection.
        /// </summary>
        public IDbContext dbContext { get; set; }


        /// <summary>
        /// 是否初始化
        /// </summary>
        public bool IsIni { get; set; } = false;
        /// <summary>
        /// 是否跳过审核
        /// </summary>
        public bool IfSkipAudit { get; set; } = false;
        /// <summary>
        /// 源单明细
        /// </summary>
        public IList<AuditingReasonDetailsParams> SourceDetails { get; set; } = new List<AuditingReasonDetailsParams>();

        /// <summary>
        /// AutoMapper skips this when mapping, so the value must be set by hand after mapping.
        /// </summary>
        [Ignore]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; } = new UserDefineBillIndexEntity();

        [Ignore]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; } = new List<UserDefineBillDetailEntity>();
    }


    /// <summary>
    /// Carries the outcome of a submission check for one document, with the reason items that
    /// fired.
    /// </summary>
    [Serializable]
    public class AuditingVerifyDto : IDto
    {
        public int AuditingID { get; set; }

        public long BillNumberID { get; set; }

        public BillType BillType { get; set; }

        public int AuditingType { get; set; }

        public IList<AuditingReasonVerifyDto> ReasonItems { get; set; }
    }

    /// <summary>
    /// One reason that matched during the check, tagged with its step and approval level.
    /// </summary>
    [Serializable]
    public class AuditingReasonVerifyDto : IDto
    {
        public long AuditingID { get; set; }


        public int AuditingStepID { get; set; }

        /// <summary>
        /// 审核理由
        /// </summary>
        public string Reason { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// Holds the matched value as an object, so its type depends on the reason that set it.
        /// </summary>
        public object ReasonValue { get; set; }
        /// <summary>
        /// 审核级别
        /// </summary>
        public int AuditingLevel { get; set; }
    }
}
