/*
 * Describes one product row as sent in for saving, listed in the save DTO's Products. Unlike the
 * other row types, it inherits no base model, so it declares its own ID, BillNumberID and a
 * __RowIndex for the row's position on the client.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.Save
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]

    public class SubcontractMaterialBill_Product_SaveDto : IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn
    {
        /// <summary>
        /// 前端行号
        /// </summary>
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        public int ID { get; set; }

        public long TaskBillNumberID { get; set; }

        public int TaskBillType { get; set; }

        public long TaskBillID { get; set; }

        public string TaskBillCode { get; set; }
        /// <summary>
        /// 委外加工厂商ID
        /// </summary>
        public int ClientBID { get; set; }

        /// <summary>
        /// 委外类别
        /// </summary>
        public int SubcontractType { get; set; }

        public int SID { get; set; }

        public int PID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// ItemID is nullable here, so an absent item stays null rather than becoming zero as it
        /// does on the other row types.
        /// </summary>
        public int? ItemID { get; set; }

        public string ItemName { get; set; }

        public decimal Qty { get; set; }

        public int UID { get; set; }

        public decimal FloatQty { get; set; }

        public decimal FloatUnitRate { get; set; }

        public int FloatUID { get; set; }

        public string FloatUnitMsg { get; set; }
        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public string Remarks { get; set; }

        public int RedWord { get; set; }

        /// <summary>
        /// ShowOrder appears only on this row type among the bill's rows.
        /// </summary>
        public int ShowOrder { get; set; }

        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// Starts true, like Draft on the other row types.
        /// </summary>
        public bool Draft { get; set; } = true;
    }
}
