using System;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Domain
{
    /// <summary>
    /// One member's line in a batch top-up, with the balance before and after the charge.
    /// </summary>
    public class VipAddMoneyBatchBillDetailEntity
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据唯一索引
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 固定分录
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public int VipId { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// 充值前余额
        /// </summary>
        public decimal BeforeChargeMoney { get; set; }

        /// <summary>
        /// 充值后余额
        /// </summary>
        public decimal AfterChargeMoney { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal ChargeMoney { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 在手金额
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string VipCardCode { get; set; }
    }
}
