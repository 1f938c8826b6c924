using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain {
    /// <summary>
    /// 输出预收/预付款单实体
    /// </summary>
    public class PreSettlePayBillOutputEntity : BillBase_IndexModel {
        /// <summary>
        ///文件附件标记
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        ///往来单位ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        ///往来单位名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        ///业务员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        ///业务员名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        ///内部单位ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        ///内部单位名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        ///往来单位Id
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        ///往来单位名称
        /// </summary>
        public string DealBName { get; set; }



        /// <summary>
        ///分支机构ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///分支机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        ///币种ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        ///币种名称
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        ///汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        ///过账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        ///过账人名称
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        ///复核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        ///过账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        ///原币金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        ///本位币金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        ///优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        ///本位币优惠金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        ///冲销往来单位
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        ///冲销类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        ///原币冲销总额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        ///本位币冲销总额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        ///原币完结总额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        ///本位币完结总额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        ///账期
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        ///红冲原因码
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        ///是否已暂存
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        ///3未送审，4送审中，没有审批为0
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        ///红冲前状态
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///年末单据
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        ///已停用款项
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        ///核销方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        ///核销状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        ///导入类型
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        ///账套ID
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        ///往来科目
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        ///已核销状态
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        ///预收预付核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        ///是否参与对账
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        ///对账状态
        /// </summary>
        public int Reconciliation { get; set; }

        /// <summary>
        ///预收预付款单表体实体集合
        /// </summary>
        public List<PreSettlePayBillDetailOutputEntity> Details { get; set; }
    }

    /// <summary>
    /// 预收预付款单表体输出实体
    /// </summary>
    public class PreSettlePayBillDetailOutputEntity : BillBase_DetailsModel {
        /// <summary>
        ///表类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        ///备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        ///账户ID
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        ///账户名称
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        ///userName
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        ///结算方式名称
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        ///总额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        ///支票编号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        ///分支机构
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///会员ID
        /// </summary>
        public int VipID { get; set; }

        /// <summary>
        ///订单类型
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        ///订单id
        /// </summary>
        public int OrderBillId { get; set; } = -1;

        /// <summary>
        ///订单code
        /// </summary>
        public string OrderBillCode { get; set; }

        /// <summary>
        ///订单号
        /// </summary>
        public long OrderBillNumberID { get; set; } = -1;

        /// <summary>
        ///本位币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        ///草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        ///红冲前状态
        /// </summary>
        public int RedWord { get; set; }
    }
}
