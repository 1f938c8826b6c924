using System;
using System.Collections.Generic;

using JalviTec.ORM;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain
{
    /// <summary>
    /// 转账单据的实体类
    /// </summary>
    [TableMapper("Bill_FundIndex")]
    public class MoveMoneyBillEntity : IEntity
    {

        #region 私有字段定义

        /// <summary>
        /// 提前预警天数
        /// </summary>
        public int AlertDay { get; set; } = 9999;


        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; } = "";

        /// <summary>
        /// 导入方式 
        /// NC,HN=NC/HANA 10=K3 8=WMS 7=汇云 35=U9 12=AX 
        /// 9=WMG（EXCEL）  5=鼎捷 4=埃森 2=ERP4（EXCEL） 1=速达 
        /// 25=富通 24=金蝶 23=速科 22=和丰 21=义精联 20=番茄 19=元度  
        /// 17=T6 14=E10 15=C8
        /// </summary>
        public int ImportType { get; set; } = -999;


        #endregion

        #region 公共属性

        /// <summary>
        /// 转账单据号码唯一系统编码
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编码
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
        /// 往来单位端
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string BFullName { get; set; }

        /// <summary>
        /// 是否有多个账套
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 转出账户
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 转出账户端
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string AFullName { get; set; }

        /// <summary>
        /// 转入往来单位
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 转入往来单位
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string DealBName { get; set; }

        /// <summary>
        /// 部门员工
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 附件id
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string FileIDList { get; set; }

        /// <summary>
        /// 部门员工
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string EFullName { get; set; }


        /// <summary>
        /// 业务部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 业务部门
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string DFullName { get; set; }


        /// <summary>
        ///账套
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 账套
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string SFullName { get; set; }

        /// <summary>
        /// 表身当前段，账户币别的id
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 表身当前段，账户币别的端
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string CName { get; set; }


        /// <summary>
        /// 汇率
        /// </summary>
        public Decimal Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 制单人端
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string makername { get; set; }

        /// <summary>
        /// 复核人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        ///过账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 复核人端
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string ReviserName { get; set; }

        /// <summary>
        /// 按账人端
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string PosterName { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 复核时间
        /// </summary>
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime? PostTime { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 本位币金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 合计入账
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 合计本位币入账
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 优惠本位币金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
		/// 品项表头中的合计金额
		/// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
		/// 本位币下，品项表头中的合计金额
		/// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
		/// 冲借款单行id为借入记录关联的借款单id
		/// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
		/// 借款单id为借入记录关联借的款单，此字段标记这笔借款的记录的剩余金额用
        /// 0表示：全款，1表示标记表身总金额作为剩余金额，2表示标记表身本位币总金额作为剩余金额
		/// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 冲销借款当前本位币总金额（转账单作为还款单据）
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 冲销借款当前总金额（转账单作为还款单据）
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 期初期末标志
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否停用
        /// </summary>
        public int IfStopMoney { get; set; }

        /// <summary>
        /// 是否启用审批流程,1=审批中，2=审批驳回,3=已审批
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否年初余额
        /// </summary>
        public int IfYearBill { get; set; }

        /// <summary>
        /// 是否期初被引入，=1表示是,0表示还不是
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 结算方式 从哪个表取
        /// System_PaymentStyle表的ID字段
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 是否来自导入
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public bool IsImport { get; set; }

        /// <summary>
        /// 小金库表的ID
        /// 仓库表
        /// </summary>
        public int Atid { get; set; }

        /// <summary>
        /// ARAPAC表ID
        /// 表尾核算明细项目
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 核销部分状态： 1：表示未核销,2=表示部分核销，3：表示全部核销
        /// </summary>      
        public int WriteOff { get; set; }


        /// <summary>
        /// 全部核销时间
        /// </summary>
        public DateTime? WriteOffDate { get; set; }

        /// <summary>
        /// 是否需要过账
        /// </summary>
        public int IsCheckAccount { get; set; }

        /// <summary>
        /// 是否对账,0=未对账，1=部分对账，2已对账
        /// </summary>
        public int Reconciliation { get; set; }

        /// <summary>
        /// 表身明细
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<MoveMoneyBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 表身明细
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<MoveMoneyBillDetailEntity> OutDetails { get; set; }


        /// <summary>
        /// 是否修改表尾
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public bool IsAllModify { get; set; } = false;

        /// <summary>
        /// 是否修改核心数据
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public bool IsCoreDataModify { get; set; } = false;

        /// <summary>
        /// 表1关联
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 表2关联
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 来源单号类型
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// 来源单号ID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 分摊金额
        /// </summary>
        public decimal ShareFee { get; set; }

        /// <summary>
        /// 手续费账户ID
        /// </summary>
        public int FeeAID { get; set; }

        /// <summary>
        /// Fee totals for the fee account (FeeAID). Unlike the name fields above, they have no
        /// IsIgnored mark, so the ORM maps them to Bill_FundIndex columns. Following the pairs in
        /// this class, the N-prefixed field holds the home-currency amount and the plain one the
        /// bill-currency amount, so the two should move together with Rate.
        /// </summary>
        public decimal TotalFee { get; set; }

        /// <summary>
        /// Home-currency counterpart of TotalFee. Keep it in step when TotalFee changes, as
        /// NTotalMoney is kept with TotalMoney.
        /// </summary>
        public decimal NTotalFee { get; set; }

        #endregion
    }
}
