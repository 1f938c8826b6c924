using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain
{
    /// <summary>
    /// 调整单
    /// </summary>
    public class ProcessingFeeReduceBillEntity
    {
        #region TBarBillnumber

        /// <summary>
        /// Identifier of the bill header; the detail rows carry the same value in BillNumberID, and
        /// the validator passes it to the bill code checks alongside the code so the bill's own
        /// record can be told apart from another bill using the same code.
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号 自动生成
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 业务往来
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 营销员
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 营销员
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门名
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 开票单位
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 开票单位
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 单据 账套
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 账套名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 币种名称
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 审核人名称
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 记账人名称
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后一次更新时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 原币 合计 应收 （收款+余额） 或 应付 （付款+余额）
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 本位币 合计 应收 （收款+余额） 或 应付 （付款+余额）
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// Original-currency prepayment total; the add-bill validator checks this together with
        /// NPreferenceMoney and Maker before saving, so both currency amounts must be filled in
        /// consistently with Rate.
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 本位币
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 代垫收往来
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 垫款类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 代垫款
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 代垫款
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 实收
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 本位币
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 结算期限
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
        /// 为草稿单据 保存是否确认
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 红冲张数
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否年结数据
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 是否期初单据
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 是否挂起
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 结算状态
        /// 0：不存在结算款 2：已全部结算  1：部分结算
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 导入标志 是否为从外部导入引入 更新账套余额表时判断 
        /// 有导入 无导入
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// 科目类型
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 账套科目表ID（TD_ARAPACItems）
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 核销状态
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 参与对账与否
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 往来对账状态
        /// </summary>
        public int Reconciliation { get; set; }

        /// <summary>
        /// 单据开始日期
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 修改已审核单据
        /// 1-已修改
        /// </summary>
        public int ModifyAuditBill { get; set; }
        #endregion

        /// <summary>
        /// 多科目
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 明细数据
        /// </summary>
        public List<ProcessingFeeReduceBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 自定义查询字段
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义列
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 文件ID集合
        /// </summary>
        public string FileIDList { get; set; }
    }
}
