using System;
using SqlSugar;

namespace Ac.Model.Cashier.Bill
{

    /// <summary>
    /// 凭证业务关联出纳日记账日 表实体
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Voucher_Cashier")]
    public class Ac_Bill_Voucher_Cashier_Db
    {
        /// <summary>
        /// 凭证Id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public long Id { get; set; }

        /// <summary>
        /// 凭证条目Id
        /// </summary>
        public long VoucherItemId { get; set; }

        /// <summary>
        /// 关联出纳业务凭证状态
        /// </summary>
        public int CashierCheckState { get; set; }

        /// <summary>
        /// 关联出纳业务凭证日期
        /// </summary>
        public DateTime CashierCheckDate { get; set; }
    }
}
