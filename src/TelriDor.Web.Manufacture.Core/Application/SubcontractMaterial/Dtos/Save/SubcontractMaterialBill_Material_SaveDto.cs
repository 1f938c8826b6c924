/*
 * Describes one material row as sent in for saving, listed in the save DTO's Details. It keeps the
 * IDs, quantities, units, cost and batch fields of the loaded material row but leaves out fields
 * such as MFullName, MUnit and the task and add quantities.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.Save
{
    /// <summary>
    /// Implements the same interfaces as the loaded material row, so code typed against them
    /// handles both.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialBill_Material_SaveDto : BillBase_DetailsModel, IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn, IBillSerialEntityAgreeOn
    {
        /// <summary>
        /// Defaults to true, even though the save index DTO's own Draft starts false.
        /// </summary>
        public bool Draft { get; set; } = true;
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        public long TaskBillNumberID { get; set; }

        public int TaskBillType { get; set; }

        /// <summary>
        /// TaskBillID is long here but int on the loaded row.
        /// </summary>
        public long TaskBillID { get; set; }

        public string TaskBillCode { get; set; }

        public int PID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int ItemID { get; set; }

        public int ItemTypeid { get; set; }

        public string ItemName { get; set; }

        public decimal Qty { get; set; }

        public int KID { get; set; }

        public string KFullName { get; set; }

        public int CargoID { get; set; }

        public string CargoFullName { get; set; }

        public int SubcontractType { get; set; }

        public decimal CostPrice { get; set; }

        public decimal CostTotal { get; set; }


        public int UID { get; set; }

        public int MUID { get; set; }

        public bool IsBaseUnitID { get; set; }

        public decimal MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public decimal MQty { get; set; }

        public decimal FloatQty { get; set; }

        public decimal FloatUnitRate { get; set; }

        public int FloatUID { get; set; }

        public string FloatUnitMsg { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public string Remarks { get; set; }

        public int SID { get; set; }

        public int RedWord { get; set; }

        public int RelativeProductRowID { get; set; }

        public string Serial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        /// <summary>
        /// Has no initializer, so it starts at zero when a client omits it.
        /// </summary>
        public int CostingMethod { get; set; }
    }
}
