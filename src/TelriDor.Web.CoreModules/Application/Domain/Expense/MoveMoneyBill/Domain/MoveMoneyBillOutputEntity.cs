using TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain
{
    /// <summary>
    /// 转账单据的输出实体类
    /// </summary>
    public class MoveMoneyBillOutputEntity: BillBase_IndexModel
    {

        /// <summary>
        /// 是否存在附件
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来单位端
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 是否有多个账套
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 逾期预警天数
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// 转出账户
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 转出账户端
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 转入往来单位
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 转入往来单位
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 部门员工
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 部门员工
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 业务部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 业务部门
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 账套
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 账套
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 表身当前段，账户币别的id
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 表身当前段，账户币别的端
        /// </summary>
        public string CFullName { get; set; }


        /// <summary>
        /// 汇率
        /// </summary>
        public Decimal Rate { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 按账人端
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
        /// 关闭原因
        /// </summary>
        public string RedReason { get; set; }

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
        public int IfAudit { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否年初余额
        /// </summary>
        public int IfYearBill { get; set; }
        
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
        /// 小金库表的ID
        /// 仓库表
        /// </summary>
        public int Atid { get; set; }

        /// <summary>
        /// ARAPAC表ID
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 核销部分状态： 1：表示未核销,2=表示部分核销，3：表示全部核销
        /// </summary>      
        public int WriteOff { get; set; }


        /// <summary>
        /// 全部核销时间
        /// </summary>
        public DateTime WriteOffDate { get; set; }


        /// <summary>
        /// 是否需要过账
        /// </summary>
        public int IsCheckAccount { get; set; }

        /// <summary>
        /// 对账状态
        /// </summary>
        public int Reconciliation { get; set; }

        /// <summary>
        /// 账套
        /// </summary>
        public int FeeAid { get; set; }

        /// <summary>
        /// 账套
        /// </summary>
        public string FeeAfullname { get; set; }

        /// <summary>
        /// 表身明细
        /// </summary>
        public List<MoveMoneyBillDetailOutputEntity> Details = new List<MoveMoneyBillDetailOutputEntity>();

        /// <summary>
        /// The default of -999 matches MoveMoneyBillEntity.ImportType, so a bill whose import type
        /// was never set reads the same in both shapes.
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// Unlike Details, which starts as an empty list, outdetails stays null until it is
        /// assigned. Consumers must handle null here.
        /// </summary>
        public List<MoveMoneyOutBillDetailOutputEntity> outdetails { get; set; }
    }
}
