/*
 * Carries one edited row of a purchase bill's detail grid as it is posted back from the client. It
 * is declared with CreateMapTo so it can be turned into a BuyBillEntityDetail. It holds data only
 * and has no logic of its own. It inherits from GridRowDataEntity and adds item, warehouse,
 * quantity, cost, invoice, fee-sharing and source-bill link fields. Nullable members let a row
 * leave a value unsent, while non-nullable ones fall back to the C# default of 0, false or null.
 */
using System;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using Galbenia.AutoMappers;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    [CreateMapTo(typeof(BuyBillEntityDetail))]
    public class BuyBillInputDetail : GridRowDataEntity
    {
        public int __RowIndex { get; set; }
        public Int64 BillNumberId { get; set; }
        public int? PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public bool IsService { get; set; }
        public string Remarks { get; set; }
        public int TeamNo { get; set; }
        /// <summary>
        /// ID is nullable, like PID, so a row that carries no ID can be told apart from a row whose
        /// ID is 0.
        /// </summary>
        public int? ID { get; set; }
        public Int64? OrderBillNumberID { get; set; }
        public int? OrderBillID { get; set; }
        public int? OrderBillType { get; set; }
        public Decimal? InputCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public Decimal? BackQty { get; set; }
        public Decimal? BackFloatQty { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public Decimal? IniCompleteQTY { get; set; }
        public Decimal? IniCompleteTotal { get; set; }
        public Decimal? IniNCompleteTotal { get; set; }
        public Decimal? CompleteQTY { get; set; }
        public Decimal? CompleteTotal { get; set; }
        public Decimal? NCompleteTotal { get; set; }
        public Decimal? GoodsCostPrice { get; set; }
        public bool IsInputCostPrice { get; set; }

        public int? KID { get; set; }
        public string KFullName { get; set; }
        public int? SID { get; set; }
        /// <summary>
        /// Each source link pairs an Int64 bill number id with an Int32 row id, for FromBill,
        /// OrderBill, AskBill and LendBill alike. Both halves are nullable, so either half can be
        /// absent on its own.
        /// </summary>
        public Int64? FromBillNumberID { get; set; }
        public int? FromBillID { get; set; }
        public int? FromBillType { get; set; }
        public int? FromFailBillID { get; set; }
        public bool IsBaseUnitID { get; set; }
        public string MUnitMsg { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        public int? CargoID { get; set; }
        public string CargoFullName { get; set; }
        public int? ItemID { get; set; }
        public Decimal? InvoiceQty { get; set; }
        public Decimal? InvoiceMoney { get; set; }
        public Decimal? NInvoiceMoney { get; set; }
        public int ShowOrder { get; set; }
        public Decimal? InFlowQty { get; set; }
        public Decimal? InFactQty { get; set; }
        public bool Draft { get; set; }
        public bool IsIni { get; set; }
        public int RedWord { get; set; }
        public string PriceSource { get; set; }
        public Int64? AskBillNumberID { get; set; }
        public int? AskBillID { get; set; }
        public Int64? LendBillNumberID { get; set; }
        public int? LendBillID { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        /// <summary>
        /// Unlike most money fields here, the fee and shared-price totals are non-nullable
        /// decimals, so an omitted value arrives as 0 rather than null.
        /// </summary>
        public decimal TotalFee { get; set; }
        public decimal NTotalFee { get; set; }
        public decimal ShareFee { get; set; }
        public decimal NShareFee { get; set; }
        public decimal SumSharedPrice { get; set; }
        public decimal SumSharedTotal { get; set; }
        public decimal NSumSharedPrice { get; set; }
        public decimal NSumSharedTotal { get; set; }

        /// <summary>
        /// PBUsercodeID is a plain int, so it reads 0 when it is not supplied.
        /// </summary>
        public int PBUsercodeID { get; set; }

        public string FromBillCode { get; set; }
        /// <summary>
        /// 区期单明细ID
        /// </summary>
        public int QqdID { get; set; }
    }
}
