/*
 * Holds one finished-product row loaded into the bill: the task, plan and sales order bills it
 * traces to, and the item with its units and quantities. It also carries the procedure materials
 * attached to the row. Through IBillProcedureMaterialEntityAgreeOn it exposes ProcedureType and
 * the ProcedureMaterial list to code that works against that interface.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.GetProcedureMaterial.AgreeOn;
using TelriDor.Web.BillPublicService.GetProcedureMaterial.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack.LoadBill
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeMaterialBackBill_Product_LoadBillDto : BillBase_DetailsModel,
        IBillProcedureMaterialEntityAgreeOn
    {
        /// <summary>
        /// 工序关
        /// 1-工序单号或工序编号
        /// 2-工序名称及工序代码
        /// </summary>
        public int ProcedureType { get; set; }

        /// <summary>
        /// ProcedureMaterial has no initializer, so it is null until assigned, and callers must
        /// check it before enumerating.
        /// </summary>
        public IList<ProcedureMaterialEntity> ProcedureMaterial { get; set; }
        public int BillType { get; set; }
        public long TaskBillNumberID { get; set; }
        /// <summary>
        /// TaskBillType and TaskBillID are both ints here, unlike the material row, where
        /// TaskBillType uses BillType and TaskBillID is a long.
        /// </summary>
        public int TaskBillType { get; set; }

        public int TaskBillID { get; set; }
        public int SID { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }
        public string TaskBillCode { get; set; }
        public string TaskBillDate { get; set; }
        public long PlanBillNumberID { get; set; }
        public int PlanBillType { get; set; }
        public string PlanBillCode { get; set; }
        public int EID { get; set; }
        public string EfullName { get; set; }
        public string DealFullName { get; set; }
        public int SelfMadeType { get; set; }
        public long SaleOrderBillNumberID { get; set; }
        public int SaleOrderBillType { get; set; }
        public string SaleOrderBillcode { get; set; }

        /// <summary>
        /// IsProduct starts true, which marks every new instance as a product row unless a caller
        /// clears it.
        /// </summary>
        public bool IsProduct { get; set; } = true;
        public decimal TaskQty { get; set; }
        public decimal TaskFloatQty { get; set; }
        public decimal ReachQty { get; set; }
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// Qty is nullable while TaskQty, ReachQty and FloatQty are not, so an unset quantity reads
        /// as null rather than 0.
        /// </summary>
        public decimal? Qty { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnit { get; set; }
        public decimal FloatQty { get; set; }
        public string Remarks { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int ItemID { get; set; }
        public int ItemTypeid { get; set; }
        public string ItemName { get; set; }
        public int UID { get; set; }
        public string MunitCode { get; set; }
        public string Unit { get; set; }
        public int CostingMethod { get; set; }
        public int RelativeProductRowID { get; set; }
        public int TaskProductID { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public string GoodsNumber { get; set; }
    }
}
