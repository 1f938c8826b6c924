/*
 * Data holder mapped to the Bill_SubcontractTaskBill table. Each instance carries its bill's
 * BillNumberID and BillType, its own ID, several quantity fields and unit-conversion and
 * floating-unit fields. It also holds four reference flags that start as false. There is no logic;
 * every value is whatever the caller or the ORM sets.
 */
using TelriDor;
using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractTask
{
    /// <summary>
    /// Serializable and an IEntity. The empty constructor leaves every property at its initializer
    /// or type default.
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractTaskBill")]
    public class Bill_SubcontractTaskBill_Entity : IEntity
    {
        public Bill_SubcontractTaskBill_Entity()
        {
        }

        public long BillNumberID { get; set; }

        public int BillType { get; set; }

        public long ID { get; set; }

        public int SID { get; set; }

        public int KID { get; set; }

        public int CargoID { get; set; }

        public int PID { get; set; }

        public int ItemID { get; set; }

        public string GoodsNumber { get; set; }

        /// <summary>
        /// ProduceDate and ValidDate are strings rather than DateTime, so no format or date check
        /// applies to them here.
        /// </summary>
        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        /// <summary>
        /// Qty, MaterialQty, MaterialBackQty and UseQty are non-nullable decimals, so an unset
        /// quantity reads as 0.
        /// </summary>
        public decimal Qty { get; set; }

        public int UID { get; set; }

        public decimal MaterialQty { get; set; }

        public decimal MaterialBackQty { get; set; }

        public decimal UseQty { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// 换算单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 是否基础单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 换算后的数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 换算的换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动单位的换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位的数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 相关生产行ID
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 入库行是否完
        /// </summary>
        public bool IsReceive { get; set; }

        /// <summary>
        /// 入库行是否已被参照
        /// </summary>
        public bool IsReceiveRefer { get; set; } = false;

        /// <summary>
        /// 出库行是否已被出库
        /// </summary>
        public bool IsMaterialRefer { get; set; } = false;

        /// <summary>
        /// 退库行是否已被参照
        /// </summary>
        public bool IsMaterialBackRefer { get; set; } = false;

        /// <summary>
        /// 物料来源
        /// </summary>
        public string MaterialSource { get; set; }

        /// <summary>
        /// BOM推算所得数量
        /// </summary>
        public decimal BomRefQty { get; set; }
    }

}
