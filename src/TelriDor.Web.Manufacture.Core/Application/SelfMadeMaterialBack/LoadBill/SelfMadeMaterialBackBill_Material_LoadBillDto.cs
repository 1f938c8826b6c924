/*
 * Holds one material row loaded back into the bill: the source task bill with its number, type,
 * code and row IDs, plus the item, workshop, warehouse and cargo location, quantities in three
 * units, cost figures, and batch, serial and procedure data. It has no logic, and every member is
 * a plain auto-property, so all values and their consistency depend on whoever fills it.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack.LoadBill
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeMaterialBackBill_Material_LoadBillDto : BillBase_DetailsModel
    {
        /// <summary>
        /// BillType is an int here and TaskBillType uses the BillType type.
        /// SelfMadeMaterialBackBillDetailDto declares them the other way round, so copying rows
        /// between the two needs an explicit cast each way.
        /// </summary>
        public int BillType { get; set; }
        public long TaskBillNumberID { get; set; }
        public BillType TaskBillType { get; set; }
        public long ProductDetailID { get; set; }

        /// <summary>
        /// TaskBillID is a long, as in SelfMadeMaterialBackBillDetailDto, but an int in
        /// SelfMadeMaterialBackBill_Product_LoadBillDto, so values from a product row widen
        /// implicitly but cannot go back without a cast.
        /// </summary>
        public long TaskBillID { get; set; }
        public int SID { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string MUserCode { get; set; }
        public string MFullName { get; set; }
        public int ItemID { get; set; }
        public int ItemTypeid { get; set; }
        public string ItemName { get; set; }
        public decimal BackMQty { get; set; }
        public decimal BackQty { get; set; }
        public decimal TaskQty { get; set; }
        public decimal TaskFloatQty { get; set; }
        public decimal AddBackQty { get; set; }
        public decimal AddBackFloatQty { get; set; }



        public int MUID { get; set; }
        public string MUnit { get; set; }
        public string MunitCode { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }

        /// <summary>
        /// MQty pairs with MUID, MUnit and MUnitRate, Qty with UID and Unit, and FloatQty further
        /// down with FloatUID and FloatUnitRate; nothing in this class recomputes one quantity when
        /// another changes.
        /// </summary>
        public decimal MQty { get; set; }
        public decimal Qty { get; set; }
        public string Remarks { get; set; }


        public int SelfMadeType { get; set; }
        public bool IsBaseUnitID { get; set; }
        public decimal MUnitRate { get; set; }
        public int FloatUID { get; set; }
        public string FloatUnit { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal FloatQty { get; set; }
        public string TaskBillCode { get; set; }
        public int CostingMethod { get; set; }
        public int RelativeProductRowID { get; set; }
        public string MaterialSource { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }
        public int CargoID { get; set; }
        public string CargoFullName { get; set; }

        /// <summary>
        /// SerialLength is a plain int here but nullable in SelfMadeMaterialBackBillDetailDto, so a
        /// null length there has no direct counterpart here.
        /// </summary>
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public bool IsService { get; set; }



        public int TaskProductID { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string GoodsNumber { get; set; }
        public string ProcedureUsercode { get; set; }
        public string ProcedureFullname { get; set; }
        public int ProcedureID { get; set; }

        public decimal CostPrice { get; set; }

        public decimal CostTotal { get; set; }
        /// <summary>
        /// WorkShopQty is nullable, so null stays distinct from a workshop quantity of zero.
        /// </summary>
        public decimal? WorkShopQty { get; set; }
    }
}
