using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using JalviTec.ORM;
using Galbenia.AutoMappers;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    /// <summary>
    /// 采购入库单信息类
    /// </summary>
    [ValidatorAttribute(typeof(BuyBillHeaderValidator))]
    [ValidatorAttribute(typeof(BuyBillDetailValidator))]
    [ValidatorAttribute(typeof(BillDefineValidator))]
    [CreateMapTo(new Type[] { typeof(BuyBillEntity) })]
    public class BuyBillInput : BillEntityDto
    {
        /// <summary>
        /// 事务标识
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 代号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 是否多账户
        /// </summary>
        public Boolean IfMulAccount { get; set; }

        /// <summary>
        /// 账户ID
        /// </summary>
        public int? AID { get; set; }

        /// <summary>
        /// 账户名称
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int? DealBID { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 结算单位ID
        /// </summary>
        [Required(ErrorMessage = "结算单位不能为空！")]
        public int? BID { get; set; }

        /// <summary>
        /// 结算单位名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        /// <summary>
        /// 经手人姓名
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        [Required(ErrorMessage = "入库仓库不能为空！")]
        public int? KInID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 机构ID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 币种ID
        /// </summary>
        public int? CID { get; set; }

        /// <summary>
        /// 币种名称
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? Rate { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int? Reviser { get; set; }
        /// <summary>
        /// 审核人名称
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 记账人ID
        /// </summary>
        public int? Poster { get; set; }
        /// <summary>
        /// 记账人名称
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 创建日期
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
        /// 记账日期
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 原币总金额
        /// </summary>
        public decimal? TotalMoney { get; set; }

        /// <summary>
        /// 本币总金额
        /// </summary>
        public decimal? NTotalMoney { get; set; }

        /// <summary>
        /// 原币总折扣额            
        /// </summary>
        public decimal? DiscountMoney { get; set; }

        /// <summary>
        /// 本币总折扣额            
        /// </summary>
        public decimal? NDiscountMoney { get; set; }

        /// <summary>
        /// 原币总服务费折扣额       
        /// </summary>
        public decimal? ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 本币总服务费折扣额       
        /// </summary>
        public decimal? NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 原币总税额            
        /// </summary>
        public decimal? TaxMoney { get; set; }

        /// <summary>
        /// 本币总税额            
        /// </summary>
        public decimal? NTaxMoney { get; set; }

        /// <summary>
        /// 原币总符合金额          
        /// </summary>
        public decimal? TotalInMoney { get; set; }

        /// <summary>
        /// 本币总符合金额          
        /// </summary>
        public decimal? NTotalInMoney { get; set; }

        /// <summary>
        /// 原币初始已结算金额       
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }

        /// <summary>
        /// 本币初始已结算金额       
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }

        /// <summary>
        /// 原币已结算金额         
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        /// 本币已结算金额         
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 原币优惠金额          
        /// </summary>
        public decimal? PreferenceMoney { get; set; }

        /// <summary>
        /// 本币优惠金额          
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// 发票往来单位          
        /// </summary>
        public int? ChargeOffBID { get; set; }

        /// <summary>
        /// 发票类型            
        /// </summary>
        public int? ChargeOffType { get; set; }

        /// <summary>
        /// 原币发票金额          
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }

        /// <summary>
        /// 本币发票金额          
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal? TotalQty { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; } = 0;

        /// <summary>
        /// 账期
        /// </summary>
        public int Period { get; set; } = 0;

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红单原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否为草稿
        /// </summary>
        public Boolean Draft { get; set; }

        /// <summary>
        /// 审核进度
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 是否红单
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否年结单
        /// </summary>
        public Boolean IfYearBill { get; set; }

        /// <summary>
        /// 是否初始单据
        /// </summary>
        public Boolean IsIni { get; set; }

        /// <summary>
        /// 是否冻结金额
        /// </summary>
        public Boolean IfStopMoney { get; set; }

        /// <summary>
        /// 往来类型
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 往来状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 是否检查预算
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 提前N天提醒
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// 是否红冲发票
        /// </summary>
        public int? IsInvoiceRefer { get; set; }

        /// <summary>
        /// 原币关联发票金额
        /// </summary>
        public decimal? InvoiceMoney { get; set; }

        /// <summary>
        /// 本币关联发票金额
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// 源单事务标识
        /// </summary>
        public Int64 FromBillNumberID { get; set; }

        /// <summary>
        /// 源单单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 是否调拔
        /// </summary>
        public Boolean IsLend { get; set; } = false;

        /// <summary>
        /// 是否POS节点生单
        /// </summary>
        public Boolean IsFromPos { get; set; } = false;

        /// <summary>
        /// 交易类型ID
        /// </summary>
        public int? ATID { get; set; }

        /// <summary>
        /// 应收应付账目类型               
        /// </summary>
        public int? ARAPACID { get; set; }

        /// <summary>
        /// 运单号
        /// </summary>
        public string WayBillcode { get; set; }

        /// <summary>
        /// 物品件数
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 承运单位Id
        /// </summary>
        public int? CarrierUnitID { get; set; }

        /// <summary>
        /// 配送地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 冲账
        /// </summary>
        public int? WriteOff { get; set; }

        /// <summary>
        /// 冲帐日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 修改单据
        /// </summary>
        public int ModifyAuditBill { get; set; } = 0;

        /// <summary>
        /// 修改标识
        /// </summary>
        public Boolean IsAllModify { get; set; } = false;

        /// <summary>
        /// 文件列表
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 单据序号
        /// </summary>
        public int CheckIndex { get; set; }


        /// <summary>
        /// 原币服务费总计
        /// </summary>
        public Nullable<decimal> TotalFee { get; set; }

        /// <summary>
        /// 本币服务费总计
        /// </summary>
        public Nullable<decimal> NTotalFee { get; set; }

        /// <summary>
        /// 原币服务费总件
        /// </summary>
        public Nullable<decimal> FeeTotalInMoney { get; set; }

        /// <summary>
        /// 本币服务费总件
        /// </summary>
        public Nullable<decimal> NFeeTotalInMoney { get; set; }

        #region 多账户实体
        /// <summary>
        /// 多账户实体类
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        #endregion

        #region 服务费账户实体
        /// <summary>
        /// 服务费账户实体类
        /// </summary>
        public List<FeeAccountEntity> FeeAccount { get; set; }
        #endregion

        #region 服务费明细实体
        /// <summary>
        /// 服务费明细实体类
        /// </summary>
        public List<FeeDetailEntity> FeeDetails { get; set; }
        #endregion

        /// <summary>
        /// 明细实体列表
        /// </summary>
        public List<BuyBillInputDetail> Details { get; set; }

        #region 单据模版支持

        /// <summary>
        /// 单据模版表头类
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 单据模版明细类
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 单据模版服务费账户类
        /// </summary>
        public List<UserDefineFeeAccountDto> UserDefineFeeAccount { get; set; }

        #endregion

        #region 单据导入接口
        /// <summary>
        /// 是否跳过保存
        /// </summary>
        public bool IfSkipSave
        {
            // Import flag. When it is true the import path does not save the bill. It defaults to
            // false, so a normal entry always saves.
            get; set;
        } = false;

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType
        {
            // It defaults to -999 so that "no import type set" can be told apart from any real
            // type, including 0. Code that checks for imports must compare against this value.
            get;set;
        } = -999;

        /// <summary>
        /// 是否跳过审核
        /// </summary>
        public bool IfSkipAudit
        {
            // Import flag that skips the audit step. It defaults to false, so bills entered by
            // hand still go through audit.
            get; set;
        } = false;
        #endregion

        /// <summary>
        /// 单号自动生成
        /// </summary>
        public bool AutoBillCode { get; set; }
    }
}
