using System;
using Ac.Model.Enum.Bill;
using SqlSugar;

namespace Ac.Model.Bill
{

    /// <summary>
    /// 凭证头表（Ac_Bill_Voucher_Index）存数据测试用  表实体
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Voucher_Index_Test")]
    public class Ac_Bill_Voucher_Index_Test_Db
    {
        /// <summary>
        /// 数据库的ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 凭证时间
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 年份
        /// </summary>
        public short FYear { get; set; }

        /// <summary>
        /// 月份
        /// </summary>
        public byte FMonth { get; set; }

        /// <summary>
        /// 凭证号
        /// </summary>
        public int VoucherNo { get; set; }
        /// <summary>
        /// 凭证号
        /// </summary>
        public int VoucherNoNew { get; set; }

        /// <summary>
        /// 凭证类型  0--》 业务凭证    1--》记账凭证   2--》收款凭证  3--》付款凭证  4--》转账凭证
        /// </summary>
        public BillVoucherType Type { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        [SugarColumn(IsOnlyIgnoreUpdate = true)]
        public virtual DateTime CreateDate { get; set; }
    }
}
