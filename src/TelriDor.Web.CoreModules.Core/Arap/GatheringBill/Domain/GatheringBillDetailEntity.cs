using System;
using TelriDor.Web.BaseModules.BaseDataService.DataObjects.Vip.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    /// <summary>
    /// 收款单明细细表
    /// </summary>
    public class GatheringBillDetailEntity
    {
        /// <summary>
        /// 单据编号ID
        /// </summary>
        public Int64 BillNumberID { get; set; }
        /// <summary>
        /// 往来科目ID
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 关联来源销售领用单批次编号
        /// </summary>
        public int TeamNo { get; set; }
        /// <summary>
        /// 收款单ID标识
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 现金账号
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// VIP卡ID
        /// </summary>
        public int VipID { get; set; }

        /// <summary>
        /// VIP卡消费
        /// </summary>
        public decimal? CZYEMoney { get; set; }

        /// <summary>
        /// VIP卡积分折现金
        /// </summary>
        public decimal? BalanceChargeMoney { get; set; }
        /// <summary>
        /// 源单类型
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 外币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 草稿标记
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 红冲标记
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 期初明细
        /// </summary>
        public bool IsIni { get; set; } = false;
        /// <summary>
        /// 源单ID（报销单ID）
        /// </summary>
        public int OrderBillId { get; set; } = -1;
        /// <summary>
        /// 源单编号（报销单编号）
        /// </summary>
        public int OrderBillNumberID { get; set; } = -1;
    }
}
