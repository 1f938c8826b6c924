/*
 * Carries the header of a sale goods exchange bill together with its lines, as settable properties
 * with no behaviour. Lines sit in two lists of SaleGoodsExchangeBillDetailEntity, DetailsIn and
 * DetailsOut, and header totals such as TotalMoney or CompleteTotal are separate fields that
 * nothing here derives from those lines. Multi-account rows, user-defined index and detail data,
 * and a file id string travel in the same object. Dates and times are strings here, whereas
 * SaleGoodsExchangeBillOutputEntity holds several of them as DateTime.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain
{
    public class SaleGoodsExchangeBillEntity
    {
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// The only nullable id on the header, so an unset value reads as null rather than 0.
        /// </summary>
        public int? AID { get; set; }
        public string AFullName { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        /// <summary>
        /// Each stock side has its own id and name, while each detail line carries a single KID and
        /// KFullName.
        /// </summary>
        public int KInID { get; set; }
        public string KInFullName { get; set; }
        public int KOutID { get; set; }
        public string KOutFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }
        public Decimal Rate { get; set; }
        /// <summary>
        /// Each user id is stored beside a separate name string; setting one does not update the
        /// other.
        /// </summary>
        public int Maker { get; set; }
        public string MakerName { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        /// <summary>
        /// Timestamps are plain strings, so ordering or comparing them depends on the format the
        /// caller writes.
        /// </summary>
        public string CreateDate { get; set; }
        public string LastUpdateTime { get; set; }
        public string CheckTime { get; set; }
        public string Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal DiscountMoney { get; set; }
        public decimal NDiscountMoney { get; set; }
        public decimal ServiceDiscountMoney { get; set; }
        public decimal NServiceDiscountMoney { get; set; }
        public decimal TaxMoney { get; set; }
        public decimal NTaxMoney { get; set; }
        public decimal TotalInMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public int ChargeOffBID { get; set; }
        public int ChargeOffType { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal TotalQty { get; set; }
        public decimal Discount { get; set; }
        public decimal Tax { get; set; }
        public int Period { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// Typed as the IfAuditStatus enum here, but as a plain int on
        /// SaleGoodsExchangeBillOutputEntity.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public bool IsIni { get; set; }
        public bool IfStopMoney { get; set; }
        /// <summary>
        /// The explicit 0 matches the int default; the output entity holds SettleStyle, SettleState
        /// and PrePriceNum as strings.
        /// </summary>
        public int SettleStyle { get; set; } = 0;

        public int SettleState { get; set; } = 0;
        public int PrePriceNum { get; set; } = 0;
        public int AlertDay { get; set; }
        public int IsInvoiceRefer { get; set; }
        public decimal InvoiceMoney { get; set; }
        public decimal NInvoiceMoney { get; set; }
        public int FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public bool CostSale { get; set; }
        public bool IsLend { get; set; }
        public bool IsFromPos { get; set; }
        public int ATID { get; set; }

        public int ARAPACID { get; set; }
        /// <summary>
        /// Starts at -999 instead of 0, so code reading it can tell a value that was never assigned
        /// from an explicit 0.
        /// </summary>
        public int ImportType { get; set; } = -999;

        // 物流运输信息
        public string WayBillcode { get; set; }
        public string ArticlesNumber { get; set; }
        public string PackWay { get; set; }
        public int CarrierUnitID { get; set; }
        public string DeliveryAddress { get; set; }

        public int Reverser { get; set; }

        public string ReverseDate { get; set; }

        public decimal ARTotal { get; set; }
        public decimal APTotal { get; set; }
        public decimal PreARTotal { get; set; }
        public decimal PreAPTotal { get; set; }
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// None of the list properties is initialised, so each is null until assigned and must be
        /// checked before enumerating.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// Both sides share one line type; which list a line is in is the only thing here that
        /// separates incoming from outgoing lines.
        /// </summary>
        public List<SaleGoodsExchangeBillDetailEntity> DetailsIn { get; set; }
        public List<SaleGoodsExchangeBillDetailEntity> DetailsOut { get; set; }
        public int CheckIndex { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// Both flags default to false when the caller does not set them.
        /// </summary>
        public bool SkipVirtualStock { get; set; }
        public bool SkipCostPrice { get; set; }
        /// <summary>
        /// A single string; nothing in this class splits or checks its contents.
        /// </summary>
        public string FileIDList { get; set; }
    }
}
