using Galbenia.Data;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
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
    public class ExpenseBillEntity
    {
        #region 字段(UI的录入界面表头需要的DTO字段)

        /// <summary>
        /// 单据编号id
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型编号
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 往来单位id
        /// </summary>
        public int BID { get; set; }
    
        /// <summary>
        /// Display name for BID.
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// Marks a bill paid from several accounts, which are listed in MultAType.
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// Each entry carries a payment account. The validator rejects AID 27 for client
        /// counterparties when expensetoar is 1, and it loops over this list without a null check.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 支出账户id
        /// </summary>
        public int AID { get; set; }
        
        /// <summary>
        /// Display name for AID.
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 往来单位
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
        /// File ids are kept as a single string; its format is not checked here.
        /// </summary>
        public string FileIDList { get; set; }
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
        /// Currency name for CID.
        /// </summary>
        public string CName { get; set; }
        /// <summary>
        /// 汇率
        /// 默认值为:1
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// Maker name; the lower-case name differs from the other name fields and may matter for
        /// binding.
        /// </summary>
        public string makername { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 过账人
        /// 默认值为:0
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 修改人名
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 复核人名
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
        /// 单据备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 单据说明
        /// </summary>
        public string Explain { get; set; }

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
        public IfAuditStatus IfAudit { get; set; }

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
        /// 期初单据标识
        /// </summary>
        public bool IsIni { get; set; }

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
        /// 预警天数
        /// </summary>
        public int AlertDay { get; set; } = 9999;

        /// <summary>
        /// 费用科目id
        /// 默认值为:0
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// The write-off flag and its date; the validator does not read them.
        /// </summary>
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// Account-check, reconciliation and audit-modify markers; none is checked by the
        /// validator.
        /// </summary>
        public int IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 存储当前导入的单据类型，此处用于处理另存为
        /// </summary>
        public int ImportType { get; set; } = -999;

        #endregion

        #region UI特殊栏位
        /// <summary>
        /// 明细集合
        /// </summary>
        public List<ExpenseBillDetailEntity> Details { get; set; }

        #endregion

        #region 本地化
        /// <summary>
        /// 表头自定义
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        #endregion

    }
}
