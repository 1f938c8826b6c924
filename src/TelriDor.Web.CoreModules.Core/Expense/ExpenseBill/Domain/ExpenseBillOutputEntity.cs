using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Enum;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain
{
    /// <summary>
    /// 费用单主表实体。
    /// 表名：BillEFee
    /// BillType：20
    /// 列表名：Core_BillEFeeIndex
    /// 页面名：{费用单}
    /// </summary>
    public class ExpenseBillOutputEntity : BillBase_IndexModel
    {
        #region 字段(表结构栏位)

        /// <summary>
        /// 往来单位id
        /// </summary>
        public int BID { get; set; }
     
        /// <summary>
        /// Display name for BID.
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// When true, MultAType holds the payment accounts.
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 预警天数
        /// </summary>
        public int? AlertDay { get; set; }
    
        /// <summary>
        /// 支出账户id
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// Display name for AID.
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 往来单位(经手人)
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// Display name for DealBID.
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// Display name for EID.
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// Display name for DID.
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Display name for SID.
        /// </summary>
        public string SFullName { get; set; }
         /// <summary>
         /// 币种
         /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// Display name for CID.
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// 汇率
        /// 默认值为:1
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 过账人
        /// 默认值为:0
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// Display name for Poster.
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 复核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime PostTime { get; set; }

        /// <summary>
        /// 外币金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 本位币金额
        /// 默认值为:0
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 外币实付
        /// 默认值为:0
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 本位币实付
        /// 默认值为:0
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 折扣外币
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 折扣本币
        /// 默认值为:0
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 核销外币
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 核销本币
        /// 默认值为:0
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 优惠方往来单 
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 现款处理方式
        /// 默认值为:0
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 本币优惠额
        /// 默认值为:0
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 外币优惠额
        /// 默认值为:0
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 期间标识
        /// 默认值为:0
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 冲销理由
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 草稿标志
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 挂账标志
        /// 默认值为:0
        /// </summary>
        public int IfStopMoney { get; set; }

        /// <summary>
        /// 审核状态(0,1,2)默认0,单据审核
        /// 默认值为:0
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// Key由 RedWord 字段标识---单据红冲标识
        /// 默认值为:0
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 年度结转单据标识
        /// 默认值为:0
        /// </summary>
        public int IfYearBill { get; set; }

        /// <summary>
        /// 单据核销类型【值(0,1,2 ...)；默认为 0 或 1】
        /// 默认值为:0
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 单据核销状态(0,1)
        /// 默认值为:0
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 采购员id
        /// CHECK1 : SO_Emp.EID 的字段不能为NULL ( 对应T_EmployeeDetail: 所有员工
        /// )
        /// (参考 员工)
        /// </summary>
        public int Atid { get; set; }

      

        /// <summary>
        /// 费用科目id
        /// 默认值为:0
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// The write-off flag and its date are carried as read; no rule in the validator uses them.
        /// </summary>
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// These are account-check and reconciliation markers kept for output.
        /// </summary>
        public int IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }

        /// <summary>
        /// 账户ID与账户费用，多账户需要 根据账户ID查不同的币种
        /// </summary>
        public List<TelriDor.Web.BillPublicService.MultipleAccount.ATypeDetailEntity> MultAType { get; set; }

        #endregion

        #region 子表DTO

        /// <summary>
        /// -999 is the default when no import type is set. The request entity uses the same value.
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 明细集合 -- 属性名若不指定，默认 Details
        /// </summary>
        public List<ExpenseBillDetailOutputEntity> Details = new List<ExpenseBillDetailOutputEntity>();

        #endregion

    }
}
