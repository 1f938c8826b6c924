/*
 * Carries one detail row of a subcontract stock bill being saved. SubcontractStockDtoValidator
 * reads the PID, unit IDs, quantities, price, batch, date and serial fields of each row and
 * reports any error against row __RowIndex + 1.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.Save
{
    public class SubcontractStockBillDetail_SaveDto : IBillDetailsIDAgreeOn<int>, IPtypeEntityAgreeOn_Int, IBillDetailsFloatQtyPropertyAgreeOn
    {
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public int ID { get; set; }
        //分支机构
        public int SID { get; set; }
        //委外加工单位
        public int DealBID { get; set; }
        public string DealBname { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        //所属仓库
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        //基本单位数量
        public decimal Qty { get; set; }
        //库存单位数量
        public decimal MQty { get; set; }
        //基本单位
        public int UID { get; set; }
        //库存单位
        public int MUID { get; set; }
        //换算率
        public decimal MUnitRate { get; set; }
        //单价
        public decimal? Price { get; set; }
        //金额
        public decimal? Total { get; set; }
        //备注
        public string Remarks { get; set; }
        public bool IsBaseUnitID { get; set; }
        //第一单位ID
        public int FloatUID { get; set; }
        /// <summary>
        /// FloatUID, FloatUnitRate and FloatQty go through CheckFloatQty for every row; when double
        /// units are on and FloatUID is above zero, the validator skips the positive Qty and MQty
        /// checks.
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        public decimal FloatQty { get; set; }
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// Zero-based grid row; the validator adds one for its messages, so 0 is reported as row 1.
        /// </summary>
        public int __RowIndex { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string ValidDate { get; set; }
        public string ProduceDate { get; set; }
        public int CostingMethod { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// Serial details are validated only when this is not null.
        /// </summary>
        public string Serial { get; set; }
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }

}
