/*
 * Carries one detail row of a self-made stock check bill when the bill is loaded, as plain
 * settable properties with no logic of its own. Each row pairs the entered quantities and serial
 * data with stock-side counterparts (StockQty, StockMQty, StockFloatQty, StockSerial and its
 * remarks), and holds child lists for serials, stock serials and custom assistant units. Instances
 * are the element type of the details list on SelfMadeStockCheckBillIndex_LoadBillDto.
 */
using System.Collections.Generic;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.LoadBill
{
    /// <summary>
    /// 自制品盘点单明细表
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SelfMadeStockCheckBillDetail_LoadBillDto : TelriDor.Web.Models.Bill.BillBase_DetailsModel, TelriDor.Web.Models.IBillSerialEntityAgreeOn
    {
        public int WID { get; set; }
        public string WFullName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int SelfMadeType { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnit { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatQty { get; set; }
        public string Remarks { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// Starts as an empty string, unlike every other string property here, which stays null
        /// until assigned.
        /// </summary>
        public string EfullName { get; set; } = "";
        public int ItemTypeid { get; set; }
        public int UID { get; set; }
        public int MUID { get; set; }
        public string MUnit { get; set; }
        public string MunitCode { get; set; }
        public decimal MUnitRate { get; set; }
        public string Unit { get; set; }
        public decimal Qty { get; set; }
        public decimal MQty { get; set; }
        public decimal StockQty { get; set; }
        public decimal StockMQty { get; set; }
        public decimal StockFloatQty { get; set; }
        public int CostingMethod { get; set; }
        /// <summary>
        /// These flags are ints, not bools, so callers compare them with numbers, while IsService
        /// and IfUseGoodsNum below are true bools.
        /// </summary>
        public int IfSerial { get; set; }
        public int Deleted { get; set; }
        public int SerialCount { get; set; }
        public int Iscombinationproduct { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string StockSerial { get; set; }
        public string StockRemarks1 { get; set; }
        public string StockRemarks2 { get; set; }
        public int SerialLength { get; set; }
        public int StockSerialLength { get; set; }
        public bool IsService { get; set;}
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// Nullable, so a row can carry no value here at all, which is distinct from zero.
        /// </summary>
        public decimal? WorkShopQty { get; set; }
        public string ConversionRelationShip { get; set; }
        /// <summary>
        /// Neither serial list has an initializer, so each is null until something assigns it; code
        /// that walks a row's serials should check for null first.
        /// </summary>
        public List<Bill_SelfMadeStockCheckBillSerial_Entity> Serials { get; set; }
        public List<Bill_SelfMadeStockCheckBillStockSerial_Entity> StockSerials { get; set; }
        public List<TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain.customassistantunits> CustoMassisTantUnits { get; set; }
        public int GoodsCostOrder { get; set; }
        public decimal GoodsCostPrice { get; set; }
    }
}
