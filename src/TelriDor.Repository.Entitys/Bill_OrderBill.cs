/*
 * Maps one row of the Bill_OrderBill table onto an object. TableMapper names the table, and each
 * public property carries a ColumnMapper attribute from JalviTec.ORM that gives its column name
 * and SQL type, which the ORM reads to move values between rows and instances. The class holds no
 * logic of its own: the parameterless constructor and the public setters let the mapper create an
 * instance and fill it one property at a time. Most values come in families that share a suffix,
 * such as Price, NPrice, MPrice and NMPrice, so changing one member of a family means checking the
 * others.
 */
using System;
using JalviTec.ORM;
namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// Marked Serializable as well as mapped. Every property is an int, long, bool, decimal, string
    /// or DateTime, so the whole row can be serialized as it stands, and any property added later
    /// should keep to such types.
    /// </summary>
    [TableMapper("Bill_OrderBill", "")]
    [Serializable]
    public class Bill_OrderBill
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public Bill_OrderBill()
        {
        }
        
        /// <summary>
        /// BIGINT column held in a long. FromBillNumberID and FromBillType further down use the
        /// same two types as BillNumberID and BillType, so values can be copied between them
        /// without conversion.
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberID", ColumnDataType = "BIGINT")]
        public long BillNumberID { set; get; }
                
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT")]
        public int BillType { set; get; }
                
        [ColumnMapper(ColumnName = "BillDate", ColumnDataType = "DATETIME")]
        public DateTime BillDate { set; get; }
                
        /// <summary>
        /// The only member flagged IsPrimaryKey and IsIdentity, so the database assigns its value
        /// on insert. The property is long but the column is declared INT, so stored values stay
        /// within INT's limit of 2,147,483,647 even though the property could hold more.
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true)]
        public long ID { set; get; }
                
        /// <summary>
        /// PID, KID, SID and UID are plain INT columns with no key or identity flags, and this
        /// class places no rule on their values.
        /// </summary>
        [ColumnMapper(ColumnName = "PID", ColumnDataType = "INT")]
        public int PID { set; get; }
                
        [ColumnMapper(ColumnName = "KID", ColumnDataType = "INT")]
        public int KID { set; get; }
                
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT")]
        public int SID { set; get; }
                
        [ColumnMapper(ColumnName = "UID", ColumnDataType = "INT")]
        public int UID { set; get; }
                
        /// <summary>
        /// Every NUMERIC(28,8) column keeps 8 digits after the point and at most 20 before it. A
        /// decimal such as 1.123456789 therefore loses its ninth fractional digit in the column,
        /// and any value whose magnitude reaches 10^20 does not fit, even though a C# decimal can
        /// hold it.
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Qty { set; get; }
                
        [ColumnMapper(ColumnName = "Price", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Price { set; get; }
                
        /// <summary>
        /// Price and NPrice start the pattern of a plain column paired with an N-prefixed twin. The
        /// same pairing runs through the discount, tax, M-prefixed price, Reach, Back and fee
        /// columns, so a new money column usually needs both halves.
        /// </summary>
        [ColumnMapper(ColumnName = "NPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NPrice { set; get; }
                
        [ColumnMapper(ColumnName = "Total", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Total { set; get; }
                
        [ColumnMapper(ColumnName = "NTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTotal { set; get; }
                
        [ColumnMapper(ColumnName = "Discount", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Discount { set; get; }
                
        [ColumnMapper(ColumnName = "DiscountPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal DiscountPrice { set; get; }
                
        [ColumnMapper(ColumnName = "NDiscountPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NDiscountPrice { set; get; }
                
        [ColumnMapper(ColumnName = "DiscountTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal DiscountTotal { set; get; }
                
        [ColumnMapper(ColumnName = "NDiscountTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NDiscountTotal { set; get; }
                
        /// <summary>
        /// Tax stands alone with no N-prefixed twin, like Discount above, unlike TaxPrice, TaxTotal
        /// and TaxMoney, which each have one.
        /// </summary>
        [ColumnMapper(ColumnName = "Tax", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Tax { set; get; }
                
        [ColumnMapper(ColumnName = "TaxPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TaxPrice { set; get; }
                
        [ColumnMapper(ColumnName = "NTaxPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTaxPrice { set; get; }
                
        [ColumnMapper(ColumnName = "TaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TaxTotal { set; get; }
                
        [ColumnMapper(ColumnName = "NTaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTaxTotal { set; get; }
                
        [ColumnMapper(ColumnName = "TaxMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TaxMoney { set; get; }
                
        [ColumnMapper(ColumnName = "NTaxMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTaxMoney { set; get; }
                
        /// <summary>
        /// MUID through NMTaxPrice form a second set of unit, quantity and price columns, all
        /// M-prefixed. IsBaseUnitID maps a BIT column to bool, and MUnitMsg is text limited to 100
        /// characters by its NVARCHAR(100) column.
        /// </summary>
        [ColumnMapper(ColumnName = "MUID", ColumnDataType = "INT")]
        public int MUID { set; get; }
                
        [ColumnMapper(ColumnName = "IsBaseUnitID", ColumnDataType = "BIT")]
        public bool IsBaseUnitID { set; get; }
                
        [ColumnMapper(ColumnName = "MQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MQty { set; get; }
                
        [ColumnMapper(ColumnName = "MUnitRate", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MUnitRate { set; get; }
                
        [ColumnMapper(ColumnName = "MUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public string MUnitMsg { set; get; }
                
        [ColumnMapper(ColumnName = "MPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MPrice { set; get; }
                
        [ColumnMapper(ColumnName = "NMPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NMPrice { set; get; }
                
        [ColumnMapper(ColumnName = "MDiscountPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MDiscountPrice { set; get; }
                
        [ColumnMapper(ColumnName = "NMDiscountPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NMDiscountPrice { set; get; }
                
        [ColumnMapper(ColumnName = "MTaxPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MTaxPrice { set; get; }
                
        [ColumnMapper(ColumnName = "NMTaxPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NMTaxPrice { set; get; }
                
        /// <summary>
        /// FloatUID, FloatUnitRate, FloatUnitMsg and FloatQty repeat the unit id, rate, message and
        /// quantity shape of the M-prefixed set. The Float-prefixed quantity reappears as
        /// ReachFloatQty, BackFloatQty, RequestFloatQty and the task and BuyBill FloatQty columns.
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUID", ColumnDataType = "INT")]
        public int FloatUID { set; get; }
                
        [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatUnitRate { set; get; }
                
        [ColumnMapper(ColumnName = "FloatUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public string FloatUnitMsg { set; get; }
                
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatQty { set; get; }
                
        /// <summary>
        /// ReachDate is a non-nullable DateTime, so a row with no date set still carries DateTime's
        /// default value rather than null. DelayDate behaves the same way.
        /// </summary>
        [ColumnMapper(ColumnName = "ReachDate", ColumnDataType = "DATETIME")]
        public DateTime ReachDate { set; get; }
                
        /// <summary>
        /// ReachQty, ReachFloatQty and the six Reach totals mirror Qty, FloatQty, Total, NTotal,
        /// DiscountTotal, NDiscountTotal, TaxTotal and NTaxTotal one for one. The Back-prefixed
        /// columns further down repeat the same eight.
        /// </summary>
        [ColumnMapper(ColumnName = "ReachQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachQty { set; get; }
                
        [ColumnMapper(ColumnName = "ReachFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachFloatQty { set; get; }
                
        [ColumnMapper(ColumnName = "ReachTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachTotal { set; get; }
                
        [ColumnMapper(ColumnName = "ReachNTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachNTotal { set; get; }
                
        [ColumnMapper(ColumnName = "ReachDiscountTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachDiscountTotal { set; get; }
                
        [ColumnMapper(ColumnName = "ReachNDiscountTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachNDiscountTotal { set; get; }
                
        [ColumnMapper(ColumnName = "ReachTaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachTaxTotal { set; get; }
                
        [ColumnMapper(ColumnName = "ReachNTaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachNTaxTotal { set; get; }
                
        /// <summary>
        /// ReferQty sits with the IsGoodsBillRefer and IsDone flags below, in the same
        /// quantity-plus-flags shape that the allot, self-made, subcontract and buy-bill groups
        /// use.
        /// </summary>
        [ColumnMapper(ColumnName = "ReferQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReferQty { set; get; }
                
        /// <summary>
        /// Remarks and StopReason allow up to 600 characters, and GoodsNumber, PriceSource,
        /// ProduceDate and ValidDate allow up to 200. Longer strings exceed the declared column
        /// size.
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)")]
        public string Remarks { set; get; }
                
        [ColumnMapper(ColumnName = "CargoID", ColumnDataType = "INT")]
        public int CargoID { set; get; }
                
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "BIGINT")]
        public long FromBillNumberID { set; get; }
                
        /// <summary>
        /// FromBillID is int while this class's own ID is long. A key copied from an ID into
        /// FromBillID therefore needs an explicit narrowing cast and must fit in int.
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT")]
        public int FromBillID { set; get; }
                
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT")]
        public int FromBillType { set; get; }
                
        [ColumnMapper(ColumnName = "ItemID", ColumnDataType = "INT")]
        public int ItemID { set; get; }
                
        [ColumnMapper(ColumnName = "GoodsCostPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal GoodsCostPrice { set; get; }
                
        [ColumnMapper(ColumnName = "GoodsCostOrder", ColumnDataType = "INT")]
        public int GoodsCostOrder { set; get; }
                
        [ColumnMapper(ColumnName = "GoodsNumber", ColumnDataType = "NVARCHAR(200)")]
        public string GoodsNumber { set; get; }
                
        /// <summary>
        /// ProduceDate and ValidDate are NVARCHAR text rather than DATETIME. Sorting or comparing
        /// them in code or SQL follows string order unless they are parsed first.
        /// </summary>
        [ColumnMapper(ColumnName = "ProduceDate", ColumnDataType = "NVARCHAR(200)")]
        public string ProduceDate { set; get; }
                
        [ColumnMapper(ColumnName = "ValidDate", ColumnDataType = "NVARCHAR(200)")]
        public string ValidDate { set; get; }
                
        [ColumnMapper(ColumnName = "IsGift", ColumnDataType = "BIT")]
        public bool IsGift { set; get; }
                
        [ColumnMapper(ColumnName = "IfPromotion", ColumnDataType = "BIT")]
        public bool IfPromotion { set; get; }
                
        [ColumnMapper(ColumnName = "IsService", ColumnDataType = "BIT")]
        public bool IsService { set; get; }
                
        [ColumnMapper(ColumnName = "IsStop", ColumnDataType = "BIT")]
        public bool IsStop { set; get; }
                
        [ColumnMapper(ColumnName = "IsGoodsBillRefer", ColumnDataType = "BIT")]
        public bool IsGoodsBillRefer { set; get; }
                
        [ColumnMapper(ColumnName = "IsDone", ColumnDataType = "BIT")]
        public bool IsDone { set; get; }
                
        [ColumnMapper(ColumnName = "ReferCostPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReferCostPrice { set; get; }
                
        [ColumnMapper(ColumnName = "PriceSource", ColumnDataType = "NVARCHAR(200)")]
        public string PriceSource { set; get; }
                
        [ColumnMapper(ColumnName = "StopReason", ColumnDataType = "NVARCHAR(600)")]
        public string StopReason { set; get; }
                
        /// <summary>
        /// ShowOrder is INT in this table, whereas the transfer bill class maps its ShowOrder as
        /// NUMERIC(28,8). Code that handles both must not assume one type.
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { set; get; }
                
        [ColumnMapper(ColumnName = "IsStopAlarm", ColumnDataType = "BIT")]
        public bool IsStopAlarm { set; get; }
                
        /// <summary>
        /// DelayType is a TINYINT held in an int, so only 0 to 255 fit the column although the
        /// property accepts any int. BOMType, IsRequest and PQType follow the same rule.
        /// </summary>
        [ColumnMapper(ColumnName = "DelayType", ColumnDataType = "TINYINT")]
        public int DelayType { set; get; }
                
        [ColumnMapper(ColumnName = "DelayDay", ColumnDataType = "INT")]
        public int DelayDay { set; get; }
                
        [ColumnMapper(ColumnName = "DelayDate", ColumnDataType = "DATETIME")]
        public DateTime DelayDate { set; get; }
                
        [ColumnMapper(ColumnName = "CanAlert", ColumnDataType = "BIT")]
        public bool CanAlert { set; get; }
                
        [ColumnMapper(ColumnName = "PriceRuleID", ColumnDataType = "INT")]
        public int PriceRuleID { set; get; }
                
        [ColumnMapper(ColumnName = "PriceDetailID", ColumnDataType = "INT")]
        public int PriceDetailID { set; get; }
                
        /// <summary>
        /// AllotQty pairs with the IsAllotBillRefer and IsAllotDone flags. The self-made,
        /// subcontract and buy-bill groups below follow the same shape: quantities plus a Refer
        /// flag and a Done flag.
        /// </summary>
        [ColumnMapper(ColumnName = "AllotQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal AllotQty { set; get; }
                
        [ColumnMapper(ColumnName = "IsAllotBillRefer", ColumnDataType = "BIT")]
        public bool IsAllotBillRefer { set; get; }
                
        [ColumnMapper(ColumnName = "IsAllotDone", ColumnDataType = "BIT")]
        public bool IsAllotDone { set; get; }
                
        /// <summary>
        /// BuyOrderReferQty and BuyOrderReferFloatQty have no flag of their own, unlike the BuyBill
        /// columns at the end of this run.
        /// </summary>
        [ColumnMapper(ColumnName = "BuyOrderReferQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BuyOrderReferQty { set; get; }
                
        [ColumnMapper(ColumnName = "BuyOrderReferFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BuyOrderReferFloatQty { set; get; }
                
        [ColumnMapper(ColumnName = "SelfMadeTaskQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal SelfMadeTaskQty { set; get; }
                
        [ColumnMapper(ColumnName = "BOMType", ColumnDataType = "TINYINT")]
        public int BOMType { set; get; }
                
        [ColumnMapper(ColumnName = "IsSelfMadeDone", ColumnDataType = "BIT")]
        public bool IsSelfMadeDone { set; get; }
                
        [ColumnMapper(ColumnName = "SubcontractTaskQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal SubcontractTaskQty { set; get; }
                
        [ColumnMapper(ColumnName = "IsSubcontractDone", ColumnDataType = "BIT")]
        public bool IsSubcontractDone { set; get; }
                
        [ColumnMapper(ColumnName = "SelfMadeTaskFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal SelfMadeTaskFloatQty { set; get; }
                
        [ColumnMapper(ColumnName = "SubcontractTaskFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal SubcontractTaskFloatQty { set; get; }
                
        [ColumnMapper(ColumnName = "IsSelfMadeTaskRefer", ColumnDataType = "BIT")]
        public bool IsSelfMadeTaskRefer { set; get; }
                
        [ColumnMapper(ColumnName = "IsSubcontractTaskRefer", ColumnDataType = "BIT")]
        public bool IsSubcontractTaskRefer { set; get; }
                
        /// <summary>
        /// IsMRPRefer is a lone BIT flag with no quantity column beside it.
        /// </summary>
        [ColumnMapper(ColumnName = "IsMRPRefer", ColumnDataType = "BIT")]
        public bool IsMRPRefer { set; get; }
                
        [ColumnMapper(ColumnName = "IsBuyBillRefer", ColumnDataType = "BIT")]
        public bool IsBuyBillRefer { set; get; }
                
        [ColumnMapper(ColumnName = "IsBuyDone", ColumnDataType = "BIT")]
        public bool IsBuyDone { set; get; }
                
        /// <summary>
        /// The buy-bill group keeps both a Refer and a Reach count, each in a plain and a Float
        /// form. That gives four decimals for one pair of IsBuyBillRefer and IsBuyDone flags.
        /// </summary>
        [ColumnMapper(ColumnName = "BuyBillReferQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BuyBillReferQty { set; get; }
                
        [ColumnMapper(ColumnName = "BuyBillReachQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BuyBillReachQty { set; get; }
                
        [ColumnMapper(ColumnName = "BuyBillReferFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BuyBillReferFloatQty { set; get; }
                
        [ColumnMapper(ColumnName = "BuyBillReachFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BuyBillReachFloatQty { set; get; }
                
        [ColumnMapper(ColumnName = "PBUsercodeID", ColumnDataType = "INT")]
        public int PBUsercodeID { set; get; }
                
        /// <summary>
        /// The Back-prefixed quantity and totals follow the same eight-column layout as the Reach
        /// group, so anything added to one group usually needs the matching column in the other.
        /// </summary>
        [ColumnMapper(ColumnName = "BackQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackQty { set; get; }
                
        [ColumnMapper(ColumnName = "BackFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackFloatQty { set; get; }
                
        [ColumnMapper(ColumnName = "BackTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackTotal { set; get; }
                
        [ColumnMapper(ColumnName = "BackDiscountTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackDiscountTotal { set; get; }
                
        [ColumnMapper(ColumnName = "BackTaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackTaxTotal { set; get; }
                
        [ColumnMapper(ColumnName = "BackNTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackNTotal { set; get; }
                
        [ColumnMapper(ColumnName = "BackNDiscountTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackNDiscountTotal { set; get; }
                
        [ColumnMapper(ColumnName = "BackNTaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackNTaxTotal { set; get; }
                
        [ColumnMapper(ColumnName = "RequestQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal RequestQty { set; get; }
                
        [ColumnMapper(ColumnName = "RequestFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal RequestFloatQty { set; get; }
                
        /// <summary>
        /// IsRequest maps a TINYINT to int rather than a BIT to bool. It can therefore hold up to
        /// 256 distinct values, unlike the Is-prefixed BIT flags above, which map to two-state
        /// bools.
        /// </summary>
        [ColumnMapper(ColumnName = "IsRequest", ColumnDataType = "TINYINT")]
        public int IsRequest { set; get; }
                
        /// <summary>
        /// TotalFee and NTotalFee are the last plain and N-prefixed pair, and both keep 8 decimal
        /// places like the other NUMERIC(28,8) amounts.
        /// </summary>
        [ColumnMapper(ColumnName = "TotalFee", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TotalFee { set; get; }
                
        [ColumnMapper(ColumnName = "NTotalFee", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTotalFee { set; get; }
                
        /// <summary>
        /// PQType and PQRatio close the row. PQType is limited to 0 to 255 by its TINYINT column,
        /// and PQRatio, as NUMERIC(28,8), keeps at most 8 fractional digits.
        /// </summary>
        [ColumnMapper(ColumnName = "PQType", ColumnDataType = "TINYINT")]
        public int PQType { set; get; }
                
        [ColumnMapper(ColumnName = "PQRatio", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRatio { set; get; }
                
    }
}
