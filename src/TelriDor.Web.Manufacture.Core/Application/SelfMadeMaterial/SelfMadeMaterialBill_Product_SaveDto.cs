/*
 * Holds one product row of a self-made material requisition bill as plain settable properties with
 * no logic of its own, so any behaviour comes from the code that fills and reads it. It links the
 * row to its own bill, to a task bill and to a source bill. It carries the quantity in a base form
 * and a float-unit form, batch and date text, and a region of fields carried along with the
 * product row when a requisition bill is generated. Draft is the only property given an initial
 * value.
 */
using System;
using System.Collections.Generic;
using TelriDor.Repository;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial
{
    /// <summary>
    /// Runtime serialization needs this attribute; every member is an auto-property, so each
    /// property value is part of the serialized state.
    /// </summary>
    [Serializable]
    public class SelfMadeMaterialBill_Product_SaveDto : IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsFloatQtyPropertyAgreeOn
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public int ID { get; set; }
        public long TaskBillNumberID { get; set; }
        public int TaskBillType { get; set; }
        public int TaskBillID { get; set; }
        public string TaskBillCode { get; set; }

        /// <summary>
        /// These three source-bill fields are separate from the Task fields above, and nothing here
        /// keeps the two groups consistent.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }

        /// <summary>
        /// 自制品领料单类型  1:计划领料 2:订单领料 3:补料
        /// </summary>
        public int SelfMadeType { get; set; }
        /// <summary>
        /// An unset SelfMadeType stays 0, which matches none of the codes 1 to 3 listed above;
        /// nothing here rejects other values.
        /// </summary>
        public int SID { get; set; }
        public int PID { get; set; }
       
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public decimal Qty { get; set; }
        public int UID { get; set; }

               
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// Nothing here derives FloatQty from Qty and FloatUnitRate. A caller that changes one must
        /// update the other, or the two quantities will disagree.
        /// </summary>
        public decimal FloatQty { get; set; }

        public string GoodsNumber { get; set; }
        /// <summary>
        /// ProduceDate and ValidDate are strings, so no date format or ordering between them is
        /// checked here.
        /// </summary>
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
        /// Draft starts as true, so a row built without setting it counts as a draft; every other
        /// property starts at its type default.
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

        #region 生成领料单时随产品行带过去的栏位
        public string SFullName { get; set; }
        public string WFullname { get; set; }
        public string FromBillCode { get; set; }
        public int WID { get; set; }
        public int PaintID { get; set; }
        public int OriginalID { get; set; }
        public int ClassID { get; set; }
        public int MISDefectID { get; set; }
        public int PIdeaID { get; set; }
        public string Seating { get; set; }
        public string Surface { get; set; }
        public string TechCode { get; set; }
        public string TechFullname { get; set; }
        public string TextureType { get; set; }
        public string PaintFullname { get; set; }
        public string PaintDesc { get; set; }
        public string OriginalFullname { get; set; }
        public string ClassFullname { get; set; }
        public string Configuration { get; set; }
        public string DefectPart { get; set; }
        /// <summary>
        /// Price and the amounts below are plain decimals; no rounding or range rule is applied
        /// here.
        /// </summary>
        public decimal Price { get; set; }
        public int RelativeRecordRowID { get; set; }
        public int CID { get; set; }
        public int SCID { get; set; }
        public int ColorID { get; set; }
        public int SizeColorID { get; set; }
        public int BrandID { get; set; }
        public int CollectCount { get; set; }
        public string ColorFullName { get; set; }
        public string SizeColorFullName { get; set; }
        public string SCBatch { get; set; }
        public string BarCode { get; set; }
        public string SCode { get; set; }
        public string RealCode { get; set; }
        public string SkuCode { get; set; }
        public string BrandFullname { get; set; }
        public string StepName { get; set; }
        public string OrderProductRemark { get; set; }
        public decimal BoxNum { get; set; }
        public decimal PlanBackQty { get; set; }
        public decimal PlanBackGQty { get; set; }
        public decimal SizeColorCoeff { get; set; }
        public decimal Factor { get; set; }
        public decimal TaxRate { get; set; }
        public decimal PriceAmountSI_RP { get; set; }
        public decimal ValueAmountSI_RP { get; set; }
        public decimal HalfGQty { get; set; }
        public decimal PackQty { get; set; }
        public decimal QtyKX { get; set; }
        public decimal PriceAmountSI_RP_RMATax { get; set; }
        public decimal ValueAmountSI_RP_RMATax { get; set; }
        public decimal MarginRatio { get; set; }
        #endregion
    }
}
