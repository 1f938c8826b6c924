/*
 * Maps one row of the Bill_SelfMadeShareFeeBill table, the detail line of the cost summary bill;
 * SelfMadeShareFeeIndexEntity carries a list of these rows in Details. Property initializers give
 * each new row its own bill type, a linked receive-bill type, -1 in the ids until they are
 * assigned, and draft status.
 */
using System;

using TelriDor;
using TelriDor.Web.Models;

using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeShareFee.Entity
{
    /// <summary>
    /// (自制)专用成本汇总单实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeShareFeeBill")]
    public class SelfMadeShareFeeBillEntity
    {
        /// <summary>
        /// Stays -1 until set, like the index entity's BillNumberID.
        /// </summary>
        public long BillNumberId { get; set; } = -1;

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; } = (int)TelriDor.Web.Models.BillType.SELFMADE_SHAREFEEBILL_VCHTYPE;

        /// <summary>
        /// Along with ReceiveBillType and ReceiveBillId, links this row to a line of a receive
        /// bill; both ids stay -1 until set.
        /// </summary>
        public long ReceiveBillNumberId { get; set; } = -1;

        public int ReceiveBillType { get; set; } = (int)TelriDor.Web.Models.BillType.SELFMADE_RECEIVEBILL_VCHTYPE;

        public int ReceiveBillId { get; set; } = -1;

        public int Id { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 兼产品ID
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// 完工入库单ID
        /// </summary>
        public int Wid { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 直接人工
        /// </summary>
        public decimal DirectLabour { get; set; }

        /// <summary>
        /// 辅助生产
        /// </summary>
        public decimal AidedProduction { get; set; }

        /// <summary>
        /// 制造费用
        /// </summary>
        public decimal FatoryBurden { get; set; }

        /// <summary>
        /// 其他费用
        /// </summary>
        public decimal OtherFee { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Fee { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string Remarks { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to 2, the same default as the index entity's SID.
        /// </summary>
        public int Sid { get; set; } = 2;

        /// <summary>
        /// New rows start as drafts, matching the index entity's Draft default.
        /// </summary>
        public bool Draft { get; set; } = true;

        public int RedWord { get; set; }

        public int ShowOrder { get; set; }


        /// <summary>
        /// 界面行号
        /// </summary>
        public int __RowIndex { get; set; }

        public string PFullName { get; set; }
    }
}
