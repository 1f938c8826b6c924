using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    /// <summary>
    /// Receipt header returned to callers. ImportType starts at -999, meaning no source document,
    /// so a receipt built without setting it reads as having none. Details are the receipt lines,
    /// GoodsDetails the sales deliveries it settles and BillDetails the expense documents it
    /// settles; all three lists start null, since the constructor never creates them.
    /// </summary>
    public class GatheringBillOutputEntity : BillBase_IndexModel
    {
        /// <summary>
        /// 避免id字段重复
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 交易摘要id
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// e发票类型id
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 部门id
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 业务员id  
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 客户id  
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 税率 
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 经手人id
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 审核日期 
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 制单时间 
        /// </summary>
        public DateTime Posttime { get; set; }
        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 不含税价税合计
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 不含税优惠金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 帐期
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否作废
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 是否红冲蓝冲（0：正常单据，1：红冲单据，2：蓝冲单据）
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 是否年结单
        /// </summary>
        public bool IfYearBill { get; set; }
        /// <summary>
        /// 折让方式
        /// </summary>
        public int SettleStyle { get; set; }
        /// <summary>
        /// 折让状态
        /// </summary>
        public int SettleState { get; set; }
        /// <summary>
        /// 往来科目id
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 往来科目id
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 是否冲销
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期，冲销币种总账需要此字段
        /// </summary>
        public DateTime WriteOffDate { get; set; }


        /// <summary>
        /// Display names paired with the id fields above: SFullName goes with SID, DealbName with
        /// DealBID, and the rest follow by prefix; FullName has no prefix and carries the customer
        /// name for CID.
        /// </summary>
        public string SFullName { get; set; }
        public string DealbName { get; set; }

        public string DFullName { get; set; }

        public string BFullName { get; set; }

        public string EFullName { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// 往来科目名称
        /// </summary>
        public string ArapacidName { get; set; }


        /// <summary>
        /// OrderBillCode on the header is separate from OrderBillCode on each line, and nothing
        /// here keeps the two in step.
        /// </summary>
        public string AuditorName { get; set; }
        public string OrderBillCode { get; set; }

        /// <summary>
        /// Stays null unless filled, so code that reads it must handle null as well as an empty
        /// list.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        #region 明细和引用总额
        public List<GatheringBillDetailOutputEntity> Details { get; set; }


        /// <summary>
        /// 日常费用
        /// </summary>
        public List<CompleteTotalByBillOutputEntity> BillDetails { get; set; }

        /// <summary>
        /// 销售发货单
        /// </summary>
        public List<CompleteTotalByGoodsOutputEntity> GoodsDetails { get; set; }
        /// <summary>
        /// 单据来源类型
        /// -999：无来源单据
        /// -1：来源于零售收款单
        /// </summary>
        public int ImportType { get; set; } = -999;
        #endregion 
        /// <summary>
        /// Sets no defaults beyond the property initialisers, so every collection stays null.
        /// </summary>
        public GatheringBillOutputEntity()
        {
        }
    }
}
