using System;
using System.Collections.Generic;
using TelriDor.Repository;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial
{
    /// <summary>
    /// Marked serializable so a saved line can be copied or carried as a whole; every member type
    /// must stay serializable too.
    /// </summary>
    [Serializable]
    public class SelfMadeMaterialBill_Product_SaveDto : IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsFloatQtyPropertyAgreeOn
    {
        /// <summary>
        /// Row position of this line in the edited bill.
        /// </summary>
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public int ID { get; set; }
        public long TaskBillNumberID { get; set; }
        public int TaskBillType { get; set; }
        public int TaskBillID { get; set; }
        public string TaskBillCode { get; set; }

        /// <summary>
        /// The source bill link (number, type and ID) is kept separate from the task bill link
        /// above.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }

        /// <summary>
        /// 自制品领料单类型  1:计划领料 2:订单领料 3:补料
        /// </summary>
        public int SelfMadeType { get; set; }
        public int SID { get; set; }
        public int PID { get; set; }
       
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public decimal Qty { get; set; }
        public int UID { get; set; }

               
        /// <summary>
        /// The float unit fields describe the same line in a second unit alongside Qty and UID; the
        /// rate links the two quantities.
        /// </summary>
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public decimal FloatQty { get; set; }

        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string Remarks { get; set; }
        public int RelativeProductRowID { get; set; }
        public int ShowOrder { get; set; }
        public int RedWord { get; set; }
        public int CostingMethod { get; set; }
        public  string UserCode { get; set; }
        public string FullName { get; set; }
        
        /// <summary>
        /// New instances start as drafts; a line is only marked final when a caller sets this to
        /// false explicitly.
        /// </summary>
        public bool Draft { get; set; } = true;
        /// <summary>
        /// 工序类型  0:一般工序 1:委外工序
        /// </summary>
        public int ProcedureType { get; set; }
        /// <summary>
        /// 检验材料
        /// </summary>
        public List<SelfMadeMaterialBillProductMaterialQtyDto> ProcedureMaterial { get; set; }
    }
}
