/*
 * Defines the data carried by a stock check bill. StockCheckBillEntity is the header, holding its
 * Details rows and user-defined header and row fields, and StockCheckBillDetailEntity is one row.
 * The output pair, StockCheckBillOutputEntity and StockCheckBillDetailOutputEntity, repeat those
 * fields and add display text such as names, unit names and codes, plus IfPass, Deleted and a list
 * of customassistantunits per row. The types hold no logic, and reference-typed members stay null
 * until set. StockCheckHZEntity has no access modifier, so it is internal to its assembly.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain
{
    public class StockCheckBillEntity
    {
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// BillDate is held as a string while the other header times are DateTime values, so its
        /// format is whatever the sender supplies.
        /// </summary>
        public string BillDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public int Maker { get; set; }
        public int Reviser { get; set; }
        public int IfAudit { get; set; }
        public string BillCode { get; set; }
        public int KID { get; set; }
        public int SID { get; set; }
        public int EID { get; set; }
        public string Comment { get; set; }
        public bool IfRepair { get; set; }
        public bool IfSerialCheck { get; set; }
        public bool IfCargo { get; set; }
        public DateTime StockQtyEndDate { get; set; }
        public bool IfRefreshStockSerial { get; set; }
        public DateTime BillTime { get; set; }
        /// <summary>
        /// A new instance has no row list: Details, UserDefineIndex and UserDefineDetail are all
        /// null until assigned.
        /// </summary>
        public List<StockCheckBillDetailEntity> Details { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    #region 单据表体

    public class StockCheckBillDetailEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public int PID { get; set; }
        /// <summary>
        /// This is spelled Stockmqty here but StockMQty on the output row. C# names are
        /// case-sensitive, so copying by exact property name would not pair them.
        /// </summary>
        public decimal Stockmqty { get; set; }
        public int CostingMethod { get; set; }
        public decimal Qty { get; set; }
        public decimal MQty { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal FloatQty { get; set; }
        public int ID { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public decimal StockQty { get; set; }
        public int RedWord { get; set; }
        public decimal StockFloatQty { get; set; }
        public int CargoID { get; set; }
        public int ItemID { get; set; }
        public int ShowOrder { get; set; }
        public BillType BillType { get; set; }
        public string Serial { get; set; }
        /// <summary>
        /// Serial text is kept here beside Serial; the output row has no such member.
        /// </summary>
        public string stockcheckserial { get; set; }
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public int SID { get; set; }

    }
    #endregion
    #region 输出表体

    public class StockCheckBillOutputEntity
    {
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }
        public bool Draft { get; set; }
        public string BillDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public int Maker { get; set; }
        public int Reviser { get; set; }
        public int IfAudit { get; set; }
        public string BillCode { get; set; }
        public int KID { get; set; }
        public int SID { get; set; }
        public int EID { get; set; }
        public string Comment { get; set; }
        public bool IfRepair { get; set; }
        /// <summary>
        /// IfPass exists only on the output header, not on StockCheckBillEntity.
        /// </summary>
        public bool IfPass { get; set; }
        public bool IfSerialCheck { get; set; }
        public bool IfCargo { get; set; }
        public DateTime StockQtyEndDate { get; set; }
        public DateTime BillTime { get; set; }
        public string EFullName { get; set; }
        public string KFullName { get; set; }
        public List<StockCheckBillDetailOutputEntity> Details { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    public class StockCheckBillDetailOutputEntity
    {
        public int __RowIndex { get; set; }
        /// <summary>
        /// Lower-case members such as ifusegoodsnum and munitrate exist only on the output row.
        /// </summary>
        public int ifusegoodsnum { get; set; }
        public decimal munitrate { get; set; }
        public long BillNumberID { get; set; }
        public int PID { get; set; }
        /// <summary>
        /// Deleted is likewise present only on output rows.
        /// </summary>
        public int Deleted { get; set; }
        public int CostingMethod { get; set; }
        public decimal Qty { get; set; }
        public decimal MQty { get; set; }
        public decimal FloatQty { get; set; }
        /// <summary>
        /// This is null until assigned; each entry holds assistantuid, assistantunit and
        /// assistantunitrate as strings.
        /// </summary>
        public List<customassistantunits> customassistantunits { get; set; }
        public int ID { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public decimal StockQty { get; set; }
        public decimal StockMQty { get; set; }
        public int RedWord { get; set; }
        public int KID { get; set; }
        public decimal StockFloatQty { get; set; }
        public int CargoID { get; set; }
        public int ItemID { get; set; }
        public int ShowOrder { get; set; }
        public BillType BillType { get; set; }
        public string Serial { get; set; }
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Munitcode { get; set; }
        public string CargoFullname { get; set; }
        public string Munit { get; set; }
        public string Unit { get; set; }
        public string FloatUnit { get; set; }
        public string ItemName { get; set; }
        public int ItemTypeID { get; set; }
        /// <summary>
        /// Output rows carry both floatuid and FloatUnitRate, while input rows spell the first one
        /// FloatUID, again differing only by case.
        /// </summary>
        public int floatuid { get; set; }
        public decimal FloatUnitRate { get; set; }
    }


    public class customassistantunits
    {
        public string assistantuid { get; set; }
        public string assistantunit { get; set; }
        /// <summary>
        /// The rate is text, so it must be parsed before any arithmetic.
        /// </summary>
        public string assistantunitrate { get; set; }
    }

    #endregion

    partial class StockCheckHZEntity
    {
    }
}
