using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Domain
{
    /// <summary>
    /// 应付追减单模型
    /// </summary>
    public class PayReduceBillEntity
    {

       /// <summary>
        /// 单据内码
       /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 职员
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 职员姓名
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 交易往来单位
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 交易往来单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 结算方式名称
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
        /// 制单人姓名
        /// </summary>
        public string makername { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 记账人
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 审核人姓名
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 记账人姓名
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
        /// 记账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 原币优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 本币优惠金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 已核销的往来单位内码（非预付单传0）
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 核销方式(1：按往来单位核销；0：按单据核销)
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 核销原币总额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 核销本币总额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 应付款余额（原币）
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 应付款余额（本币）
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 账期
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
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        /// <summary>
        /// 红冲蓝冲 红 = 1,蓝 = 0
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 年初余额
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 是否停止计息
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 结算方式类型
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 结算状态（是/否）
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 单据导入方式
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// 现金流量恒等号
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 单位往来核算明细ID
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 是否核销
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 是否对账
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 是否对账
        /// </summary>
        public int Reconciliation { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 修改审核单据
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 账户类型
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 应付追减单单据行
        /// </summary>
        public List<PayReduceBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 自定义栏目
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义栏目行
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 附件
        /// </summary>
        public string FileIDList { get; set; }
    }
}
