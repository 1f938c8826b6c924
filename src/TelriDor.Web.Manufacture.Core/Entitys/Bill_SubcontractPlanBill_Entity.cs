/*
 * Detail line of a subcontract order, mapped to the Bill_SubcontractPlanBill table. These lines
 * travel in Bill_SubcontractOrderIndex_Entity.Details. The save service turns that list into a
 * TB_Bill_SubcontractPlanBill table-valued parameter.
 */
using TelriDor.Web.Models;
using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Entitys
{
    /// <summary>
    /// Besides IEntity, it implements the two bill-detail quantity interfaces, which expose its
    /// quantity and floating-unit properties to code that works with those interfaces.
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractPlanBill")]
    public class Bill_SubcontractPlanBill_Entity : IEntity,IBillDetailsQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn
    {
        public Bill_SubcontractPlanBill_Entity()
        {
        }

        public long BillNumberID { get; set; }

        public int BillType { get; set; }

        public long ID { get; set; }

        public int SID { get; set; }

        public int PID { get; set; }

        public int ItemID { get; set; }

        public string GoodsNumber { get; set; }

        public decimal Qty { get; set; }

        public int UID { get; set; }

        /// <summary>
        /// StartDate and EndDate are nullable, so a line may omit either date.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public decimal TaskQty { get; set; }

        public string Remarks { get; set; }

        public bool IsDone { get; set; } 

        public bool IsStop { get; set; }

        public decimal PlanDay { get; set; }

        public bool IsBaseUnitID { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// FloatQty, FloatUnitRate and the other quantity fields are non-nullable decimals that
        /// read as 0 when unset.
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }

        public int DealBID { get; set; }

        public string SubcontractNo { get; set; }

        public string StopReason { get; set; }
        /// <summary>
        /// 是否为MRP生成的单据
        /// </summary>
        public bool IsMRPRefer { get; set; } = false;
        /// <summary>
        /// 是否已被单据参照
        /// </summary>
        public bool IsBillRefer { get; set; } = false;
    }
}
