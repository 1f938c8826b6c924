using TelriDor.Web.BillPublicService.UserDefine.Entity;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain
{
    /// <summary>
    /// Read shape of a pre-settlement bill. Common header fields come from BillBase_IndexModel, so
    /// only the bill-specific ones are declared here.
    /// </summary>
    public class PreSettleBillOutputEntity : Models.Bill.BillBase_IndexModel
    {
        /// <summary>
        /// 客户
        /// </summary>
        public int BID
        {
            get;
            set;
        }

        /// <summary>
        /// 客户
        /// </summary>
        public string BFullName
        {
            get;
            set;
        }

        
        /// <summary>
        /// 供应商
        /// </summary>
        public int EID
        {
            get;
            set;
        }

        /// <summary>
        /// 供应商
        /// </summary>
        public string EFullName
        {
            get;
            set;
        }

        
        /// <summary>
        /// An int rather than a bool, so it can carry more than two states.
        /// </summary>
        public int WithFile
        {
            get;
            set;
        }

        /// <summary>
        /// 供销部门
        /// </summary>
        public int DID
        {
            get;
            set;
        }

        /// <summary>
        /// 供销部门
        /// </summary>
        public string DFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int DealBID
        {
            get;
            set;
        }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBName
        {
            get;
            set;
        }

        /// <summary>
        /// 操作员
        /// </summary>
        public int SID
        {
            get;
            set;
        }

        /// <summary>
        /// 操作员
        /// </summary>
        public string SFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 币种
        /// </summary>
        public int CID
        {
            get;
            set;
        }

        /// <summary>
        /// 币种
        /// </summary>
        public string CName
        {
            get;
            set;
        }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate
        {
            get;
            set;
        }

        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster
        {
            get;
            set;
        }

        /// <summary>
        /// 过账人
        /// </summary>
        public string PosterName
        {
            get;
            set;
        }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime
        {
            get;
            set;
        }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime Posttime
        {
            get;
            set;
        }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 外币合计金额
        /// </summary>
        public decimal NTotalMoney
        {
            // Foreign-currency counterpart of TotalMoney.
            get; set;
        }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PreferenceMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 外币优惠金额
        /// </summary>
        public decimal NPreferenceMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 核销单ID
        /// </summary>
        public int ChargeOffBID
        {
            get;
            set;
        }

        /// <summary>
        /// 核销单类型
        /// </summary>
        public int ChargeOffType
        {
            get;
            set;
        }

        /// <summary>
        /// 核销总金额
        /// </summary>
        public decimal ChargeOffTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 核销总外币金额
        /// </summary>
        public decimal NChargeOffTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 完成总金额
        /// </summary>
        public decimal CompleteTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 外币完成总金额
        /// </summary>
        public decimal NCompleteTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 账期
        /// </summary>
        public int Period
        {
            get;
            set;
        }        

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason
        {
            get; set;
        }

        /// <summary>
        /// 单据状态
        /// </summary>
        public bool Draft
        {
            get;
            set;
        }

        /// <summary>
        /// 单据状态
        /// </summary>
        public int IfAudit
        {
            // An int here but the IfAuditStatus enum on the input entity, so values have to be
            // converted when copied across.
            get; set;
        }

        /// <summary>
        /// 红冲类型
        /// </summary>
        public int RedWord
        {
            get;
            set;
        }

        public bool IfYearBill
        {
            get; set;
        }

        /// <summary>
        /// 金额冻结标志
        /// </summary>
        public bool IfStopMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle
        {
            get; set;
        }

        /// <summary>
        /// 结算标志
        /// </summary>
        public int SettleState
        {
            get;
            set;
        }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType
        {
            get;
            set;
        }

        /// <summary>
        /// 账套ID
        /// </summary>
        public int ATID
        {
            // Carries the same account-set label as ARAPACID.
            get;
            set;
        }

        /// <summary>
        /// 账套ID
        /// </summary>
        public int ARAPACID
        {
            get;
            set;
        }

        /// <summary>
        /// 任务核销;调并账核销
        /// 标记: 1.发起核销 2.核销完毕 3.驳回
        /// </summary>
        public int WriteOff
        {
            get;
            set;
        }

        /// <summary>
        /// 核销处理的日期
        /// </summary>
        public DateTime WriteOffDate
        {
            get;
            set;
        }

        /// <summary>
        /// 是否对账
        /// </summary>
        public bool IsCheckAccount
        {
            get;
            set;
        }

        /// <summary>
        /// 销售对账标志
        /// </summary>
		public int Reconciliation
        {
            get;
            set;
        }
        
        /// <summary>
        /// Left null unless the caller assigns it.
        /// </summary>
        public List<PreSettleBillDetailOutputEntity> Details { get; set; }
    }

    /// <summary>
    /// Read shape of a bill line. Common line fields come from BillBase_DetailsModel.
    /// </summary>
    public class PreSettleBillDetailOutputEntity:Models.Bill.BillBase_DetailsModel
    {
        public Models.BillType BillType { get; set; }

        public string Remarks { get; set; }
    
        /// <summary>
        /// 预收类型
        /// </summary>
        public int AID
        {
            get;
            set;
        }

        /// <summary>
        /// 预收类型
        /// </summary>
        public string AFullName
        {
            get;
            set;
        }

        /// <summary>
        ///     客户名称
        /// </summary>
        public string FullName
        {
            // PascalCase FullName and UserCode here, but fullname and usercode on the input line,
            // so a name-based mapper will not pair them.
            get;
            set;
        }

        /// <summary>
        ///     客户编码
        /// </summary>
        public string UserCode
        {
            get;
            set;
        }

        /// <summary>
        /// 本位币发生额合计
        /// </summary>
        public decimal Total
        {
            get;
            set;
        }

        /// <summary>
        /// 核销组号
        /// </summary>
        public int TeamNo { get; set; }


        /// <summary>
        /// 操作员
        /// </summary>
        public int SID
        {
            get;
            set;
        }

        /// <summary>
        /// Vip
        /// </summary>
        public int VipID
        {
            get;
            set;
        }

        /// <summary>
        /// 初始单据来源启用方式
        /// </summary>
        public int OrderBillType
        {
            get;
            set;
        }

        /// <summary>
        /// 初始单据来源ID
        /// </summary>
        public long OrderBillNumberID
        {
            get;
            // Starts at -1 rather than 0, so "no source bill" is not read as id 0.
            set;
        } = -1;

        /// <summary>
        /// 初始单据来源ID
        /// </summary>
        public int OrderBillId
        {
            get;
            // Also starts at -1.
            set;
        } = -1;

        public decimal NTotal { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// 红冲类型
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// Code of the source bill, shown next to its id; the input line has no such field.
        /// </summary>
        public string OrderBillCode { get; set; }
    }
}
