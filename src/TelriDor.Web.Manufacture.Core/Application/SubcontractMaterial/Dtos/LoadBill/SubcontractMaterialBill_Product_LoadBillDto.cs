/*
 * Describes one product row of a loaded subcontract material bill, as listed in the index DTO's
 * Products collection. Compared with a material row, it adds price, tax, reach quantities and sale
 * order links and drops the Serial string and the cost fields.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill
{
    /// <summary>
    /// Only BillBase_DetailsModel is inherited; unlike the material row, it implements none of the
    /// bill-detail interfaces.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialBill_Product_LoadBillDto : BillBase_DetailsModel
    {
        /// <summary>
        /// 物料默认计价方式
        /// </summary>
        public int CostingMethod { get; set; }

        public decimal FloatQty { get; set; }

        public int FloatUID { get; set; }

        public string FloatUnit { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FullName { get; set; }

        public int IfSerial { get; set; }

        public bool IfUseGoodsNum { get; set; }

        public string SubcontractNo { get; set; }

        public bool IsService { get; set; }

        public int PID { get; set; }

        public decimal Qty { get; set; }

        /// <summary>
        /// TaskQty and ReachQty each sit beside a Float-prefixed counterpart, matching the pair Qty
        /// and FloatQty.
        /// </summary>
        public decimal TaskQty { get; set; }

        public decimal TaskFloatQty { get; set; }

        public decimal ReachQty { get; set; }

        public decimal ReachFloatQty { get; set; }

        public int SerialLength { get; set; }


        /// <summary>
        /// 计量单位ID
        /// </summary>
        public int UID { get; set; }

        public string Unit { get; set; }

        public string MunitCode { get; set; }

        public string UserCode { get; set; }

        /// <summary>
        /// Starts true like the material row's Draft, so a row whose value is never set reads as a
        /// draft.
        /// </summary>
        public bool Draft { get; set; } = true;


        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }



        public long TaskBillNumberID { get; set; }

        public int TaskBillType { get; set; }

        public int TaskBillID { get; set; }

        public string TaskBillCode { get; set; }

        public string TaskBillDate { get; set; }



        public long PlanBillNumberID { get; set; }

        public int PlanBillType { get; set; }

        public string PlanBillCode { get; set; }


        /// <summary>
        /// Only product rows carry a sale order link; material rows stop at the task and plan bill
        /// links.
        /// </summary>
        public long SaleOrderBillNumberID { get; set; }

        public int SaleOrderBillType { get; set; }

        public string SaleOrderBillcode { get; set; }

        public int ItemID { get; set; }
        public int ItemTypeid { get; set; }
        public string ItemName { get; set; }

        /// <summary>
        /// 验退厂商ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 厂商
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 领取仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 领取仓库
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 货位
        /// </summary>
        public string CargoFullName { get; set; }

        public int SubcontractType { get; set; }

        /// <summary>
        /// The N-prefixed amounts pair with the unprefixed ones the way NTotalMoney pairs with
        /// TotalMoney on the index DTO, whose comment marks that total as original currency.
        /// </summary>
        public decimal Price { get; set; }

        public decimal NTotal { get; set; }

        public decimal Total { get; set; }

        public decimal Tax { get; set; }

        public decimal NPrice { get; set; }

        public decimal TaxPrice { get; set; }

        public decimal NTaxPrice { get; set; }

        public decimal TaxTotal { get; set; }

        public decimal NTaxTotal { get; set; }

        public decimal TaxMoney { get; set; }

        public decimal NTaxMoney { get; set; }

        public string FloatUnitMsg { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public string Remarks { get; set; }

        public int SID { get; set; }

        public int RedWord { get; set; }

        public int RelativeProductRowID { get; set; }

        public int TaskProductID { get; set; }

        /// <summary>
        /// Defaults to true; the material row type has no such property, so only a serialized
        /// product row carries it.
        /// </summary>
        public bool IsProduct { get; set; } = true;
    }
}
