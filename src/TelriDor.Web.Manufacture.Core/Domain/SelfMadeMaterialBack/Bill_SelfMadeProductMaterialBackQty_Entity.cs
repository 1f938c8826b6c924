/*
 * Maps one row of Bill_SelfMadeMaterialBackBill_Product_GetMaterialQty, which holds a procedure's
 * material quantity under a material-back product line.
 */
using TelriDor.Web.Models;
using System;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack
{
    [Serializable]
    [TableMapper("Bill_SelfMadeMaterialBackBill_Product_GetMaterialQty", "")]
    public class Bill_SelfMadeProductMaterialBackQty_Entity : IEntity, IModel
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        /// <summary>
        /// Set to the product's ShowOrder before insert, then rewritten in the database to the
        /// product row ID.
        /// </summary>
        public long BillID { get; set; }
        public int ID { get; set; }
        public int ShowOrder { get; set; }
        public int ProcedureID { get; set; }
        public decimal Qty { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Together with FromBillType and FromBillId, it identifies the
        /// Bill_SelfMadeTaskBill_ProcedureFlow row whose IsMaterialBackRefer flag this entry
        /// drives.
        /// </summary>
        public long FromBillnumberId { get; set; }
        public BillType FromBillType { get; set; }
        public long FromBillId { get; set; }

    }
}
