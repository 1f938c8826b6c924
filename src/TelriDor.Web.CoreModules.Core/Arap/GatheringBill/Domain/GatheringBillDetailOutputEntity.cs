using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    /// <summary>
    /// One receipt line. RedWord uses the same codes as the header: 0 normal, 1 red reversal, 2
    /// blue reversal.
    /// </summary>
    public class GatheringBillDetailOutputEntity : BillBase_DetailsModel
    {
        /// <summary>
        /// 科目ID
        /// </summary>
        public int AID { get; set; }


        /// <summary>
        /// FullName and UserCode describe the account named by AID; SFullName goes with SID.
        /// </summary>
        public string FullName { get; set; }

        public string UserCode { get; set; }

        public string Remarks { get; set; }

        public int TeamNo { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public int VipID { set; get; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string VipCardCode { set; get; }
        /// <summary>
        /// 会员余额卡的冲抵金额  
        /// </summary>
        public decimal BalanceChargeMoney { set; get; }
        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderBillType { set; get; }

        /// <summary>
        /// 价税合计本币
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 不含税价款
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否红冲蓝冲（0：正常单据，1：红冲单据，2：蓝冲单据）
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 销售订单编号
        /// </summary>
        public string OrderBillCode { get; set; }
        /// <summary>
        /// 销售订单 Id 目前用于应收
        /// </summary>
        public int OrderBillId { set; get; } = -1;
        /// <summary>
        /// 销售订单明细 RecID
        /// 目前用于应收
        /// </summary>
        public int OrderBillNumberID { set; get; } = -1;

        /// <summary>
        /// OrderBillId and OrderBillNumberID default to -1, meaning no sales order is linked; code
        /// that checks for a link must test for -1, not 0.
        /// </summary>
        public GatheringBillDetailOutputEntity()
        {
        }
    }
}
