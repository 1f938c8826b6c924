/*
 * Defines the data shapes the purchase invoice service works with. BuyInvoiceBillEntity and
 * BuyInvoiceBillDetailEntity are the input that Save writes through the index parameters and
 * detail table columns. BuyInvoiceBillOutputEntity and BuyInvoiceBillDetailOutputEntity are what
 * LoadBill fills from its header and detail query procedures. The input types carry several
 * properties that Save does not send, so changing those has no effect on what is stored. The
 * output types add display names, such as BFullName and SFullName, next to the matching ids.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System;

namespace TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Domain
{
    /// <summary>
    /// 购货发票单据实体
    /// </summary>
    public class BuyInvoiceBillEntity
    {
        /// <summary> 单据索引 </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// Kept as a string and passed to the procedures as given; the output type also holds it as
        /// a string.
        /// </summary>
        public string BillDate { get; set; }
        public string BillCode { get; set; }       
        /// <summary>
        /// Sent as the enum to the index procedures, but cast to int for the detail rows and the
        /// custom columns.
        /// </summary>
        public BillType BillType { get; set; }
        public int InvoiceType { get; set; }       
        public string InvoiceCode { get; set; }       
        /// <summary>
        /// ARAPACID and IsIni are not passed to any procedure by Save.
        /// </summary>
        public int ARAPACID { get; set; }       
        public bool IsIni { get; set; }
        public string Comment { get; set; }      
        public string Explain { get; set; }
   
        public int BID { get; set; }
        public int EID { get; set; }
        public int DID { get; set; }
        /// <summary>
        /// Maker and Reviser are not sent; Save passes the session's EID for both instead.
        /// </summary>
        public int Maker { get; set; }
        public int Reviser { get; set; }
        /// <summary>
        /// Not sent. On update, the procedure gets the server's current time instead.
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// A string here but a DateTime on the output type; Save does not send it.
        /// </summary>
        public string CheckTime { get; set; }
        /// <summary>
        /// Header totals such as this one are passed to the procedures as given; Save does not
        /// recompute them from Details.
        /// </summary>
        public decimal Tax { get; set; }
        public decimal TotalQty { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal TaxTotalMoney { get; set; }       
        public int SID { get; set; }      
        public decimal OtherTotal { get; set; }       
        /// <summary>
        /// Sent together with Rate below to both index procedures.
        /// </summary>
        public int CID { get; set; }
        public decimal Rate { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal NTaxTotalMoney { get; set; }      
        public int DealBID { get; set; }
        public int Auditor { get; set; }   
        /// <summary>
        /// Passed to both index procedures as the auditor.
        /// </summary>
        public int CheckerId { get; set; }        
        public int IfYearBill { get; set; }
        /// <summary> 单据标识符 </summary>
        public bool Draft { get; set; }

        /// <summary> 自定义索引 </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary> 自定义明细 </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary> 明细列表 </summary>
        public List<BuyInvoiceBillDetailEntity> Details = new List<BuyInvoiceBillDetailEntity>();
    }    
    /// <summary>
    /// 购货发票单据明细实体
    /// </summary>
    public class BuyInvoiceBillDetailEntity
    {
        /// <summary> 单据索引 </summary>
        public long BillNumberID { get; set; }       
        /// <summary>
        /// Ignored on save; each detail row takes BillType and BillNumberID from the header
        /// instead.
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// FullName, UserCode and IsCombined are not written to the detail table.
        /// </summary>
        public string FullName { get; set; }
        public string UserCode { get; set; }
        /// <summary>
        /// Copied to the ItemID column of the detail table.
        /// </summary>
        public int ItemID { get; set; }
        public string IsCombined { get; set; }
        public string GoodsNumber { get; set; }

        /// <summary> 来源单据编号 </summary>
        public long FromBillNumberID { get; set; }
        /// <summary> 来源单据类型 </summary>
        public int FromBillType { get; set; }
        /// <summary> 来源明细内码 </summary>
        public int FromBillID { get; set; }

        public int KID { get; set; }
        /// <summary>
        /// KFullName and CargoFullName are not written to the detail table; only KID and CargoID
        /// are.
        /// </summary>
        public string KFullName { get; set; }
        public string CargoFullName { get; set; }
        public int PID { get; set; }
        /// <summary>
        /// Not written to the detail table.
        /// </summary>
        public int CostingMethod { get; set; }
        public string Remarks { get; set; }

        /// <summary> 业务员内码 </summary>
        public int SID { get; set; }
        /// <summary>
        /// Copied as given into the RedWord column.
        /// </summary>
        public int RedWord { get; set; }
        public int CargoID { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal NPrice { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// A line's Rate is not copied to the detail table; only the header Rate reaches the
        /// procedures.
        /// </summary>
        public decimal Rate { get; set; }
        public decimal NTotal { get; set; }
        public decimal Discount { get; set; }
        /// <summary>
        /// ConversionRelationShip, AssistantUnit and CustomerAssistantUnit are not written by Save.
        /// </summary>
        public string ConversionRelationShip { get; set; }
        public string AssistantUnit { get; set; }
        public int CustomerAssistantUnit { get; set; }
        public decimal DiscountPrice { get; set; }
        public decimal NDiscountPrice { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal NDiscountTotal { get; set; }
        public decimal Tax { get; set; }
        public decimal TaxPrice { get; set; }
        public decimal NTaxPrice { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal NTaxTotal { get; set; }
        /// <summary> 税额 </summary>
        public decimal TaxMoney { get; set; }
        public decimal NTaxMoney { get; set; }

        /// <summary> 基本计量单位 </summary>
        public string MUnit { get; set; }
        public int MUID { get; set; }
        /// <summary>
        /// A bool stored in a string-typed detail column.
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        public decimal MQty { get; set; }
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// A decimal here, while FloatUnitMsg is a string; both end up in string-typed detail
        /// columns.
        /// </summary>
        public decimal MUnitMsg { get; set; }
        public decimal MPrice { get; set; }
        public decimal NMPrice { get; set; }
        public decimal MDiscountPrice { get; set; }
        public decimal NMDiscountPrice { get; set; }
        public decimal MTaxPrice { get; set; }
        public decimal NMTaxPrice { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        public decimal FloatQty { get; set; }
        /// <summary>
        /// Copied as given; Save does not renumber lines.
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// ProduceDate and ValidDate are strings and are written to the detail table as given.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        /// <summary> 单据标识符 </summary>
        public bool Draft { get; set; }
    }  

    /// <summary>
    /// 购货发票单据输出实体
    /// </summary>
    public class BuyInvoiceBillOutputEntity
    {
        /// <summary> 单据索引 </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// Filled from the header row returned by the index query procedure.
        /// </summary>
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int InvoiceType { get; set; }
        public string InvoiceCode { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int BID { get; set; }
        /// <summary>
        /// The name fields on this type, such as this one, come from the query procedure and have
        /// no counterpart on the input entity.
        /// </summary>
        public string BFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int Maker { get; set; }
        /// <summary>
        /// Only on the output type; the input entity has no matching name.
        /// </summary>
        public string MakerName { get; set; }
        public int Reviser { get; set; }
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// A DateTime here, unlike the string CheckTime on the input entity.
        /// </summary>
        public DateTime CheckTime { get; set; }
        public decimal Tax { get; set; }
        public decimal TotalQty { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal TaxTotalMoney { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public decimal OtherTotal { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }
        public decimal Rate { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal NTaxTotalMoney { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int Auditor { get; set; }
        /// <summary>
        /// Only on the output type, next to the Auditor id.
        /// </summary>
        public string AuditorName { get; set; }
        public int IfYearBill { get; set; }

        /// <summary> 明细列表 </summary>
        public List<BuyInvoiceBillDetailOutputEntity> Details = new List<BuyInvoiceBillDetailOutputEntity>();


    }

    /// <summary>
    /// 购货发票单据明细输出实体
    /// </summary>
    public class BuyInvoiceBillDetailOutputEntity
    {
        /// <summary> 单据索引 </summary>
        public long BillNumberID { get; set; } 
        /// <summary>
        /// Filled from the detail query procedure that LoadBill runs with the same bill id and type
        /// as the header.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary> 来源单据编号 </summary>
        public long FromBillNumberID { get; set; }
        /// <summary> 来源单据类型 </summary>
        public int FromBillType { get; set; }
        /// <summary> 来源明细内码 </summary>
        public int FromBillID { get; set; }

        public int KID { get; set; }
        public string KFullName { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Remarks { get; set; }

        /// <summary> 业务员内码 </summary>
        public int SID { get; set; }
        /// <summary>
        /// Only on the output type, next to the SID id.
        /// </summary>
        public string SFullName { get; set; }
        public int RedWord { get; set; }
        public int CargoID { get; set; }
        /// <summary>
        /// Named CargoName here, while the input line uses CargoFullName.
        /// </summary>
        public string CargoName { get; set; }
        public int ItemID { get; set; }
        /// <summary>
        /// ItemName and ItemTypeID appear only on the output line.
        /// </summary>
        public string ItemName { get; set; }
        public int ItemTypeID { get; set; }
        public string GoodsNumber { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal NPrice { get; set; }
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountPrice { get; set; }
        public decimal NDiscountPrice { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal NDiscountTotal { get; set; }
        public decimal Tax { get; set; }
        public decimal TaxPrice { get; set; }
        public decimal NTaxPrice { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal NTaxTotal { get; set; }
        /// <summary> 税额 </summary>
        public decimal TaxMoney { get; set; }
        public decimal NTaxMoney { get; set; }

        /// <summary> 基本计量单位 </summary>
        public int MUID { get; set; }
        /// <summary>
        /// Only on the output line as a value beside MUID; the input line holds MUnit but does not
        /// send it.
        /// </summary>
        public string MUnit { get; set; }
        public bool IsBaseUnitID { get; set; }
        public decimal MQty { get; set; }
        public decimal MUnitRate { get; set; }
        public decimal MUnitMsg { get; set; }
        public decimal MPrice { get; set; }
        public decimal NMPrice { get; set; }
        public decimal MDiscountPrice { get; set; }
        public decimal NMDiscountPrice { get; set; }
        public decimal MTaxPrice { get; set; }
        public decimal NMTaxPrice { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        public decimal FloatQty { get; set; }
        public int ShowOrder { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }        
    }
}
