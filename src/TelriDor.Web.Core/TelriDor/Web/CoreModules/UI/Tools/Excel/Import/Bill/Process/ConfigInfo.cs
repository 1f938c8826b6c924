/*
 * Holds the settings for one Excel bill import: the match mode, price choice, BOM flags, header
 * warehouse and counterparty fields, and unit, discount and tax column names. Callers set
 * BaseInfoKey first and then call SetBillType. SetBillType takes a snapshot of the match mode into
 * tip and picks the unit, discount and tax names from the bill type. Most other members are plain
 * settable values with defaults. EID has no storage and is read live from the session.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 导入excel实体类，用来保存operator操作的相关信息。
    /// </summary>
    public class ConfigInfo
    {
        private bool bybtypemulticode = false;
        /// <summary>
        /// Backed by baseInforKey. SetBillType reads that field when it runs, so a key set after
        /// that call does not change tip.
        /// </summary>
        public BaseInfoCheckerKey BaseInfoKey { get => baseInforKey; set => baseInforKey = value; }
        public PriceSelect PriceSelect { get => priceSelect; set => priceSelect = value; }
       
        public bool Bybtypemulticode { get => bybtypemulticode; set => bybtypemulticode = value; }

        private bool bybtypeentrycode = false;
        public bool Bybtypeentrycode { get => bybtypeentrycode; set => bybtypeentrycode = value; }

        private bool ismaterialbomimport = false;
        public bool IsMaterialBomImport
        {
            get => ismaterialbomimport;
            set => ismaterialbomimport = value;
        }

        public int ifGetLastMatr { get; set; } = 0;

        private bool isprocedurebomimport = false;
        public bool IsProcedureBomImport
        {
            get => isprocedurebomimport;
            set => isprocedurebomimport = value;
        }
        public bool IsDetail { get; set; } = false;
        public int DealBid { get; set; }
        public int CID { get; set; }
        public decimal? Rate { get; set; } = null;
        /// <summary>
        /// Get-only and not stored. Each read returns SessionManager.EID at that moment, so the
        /// value follows the current session and cannot be overridden here.
        /// </summary>
        public int EID
        {
            get
            {
                return SessionManager.EID;
            }
        }
        public bool ischeckservice { get; set; } = false;
        public int PriceType { get; set; } = 0;
        public string ImportType { get; set; } = "";
        /// <summary>
        /// Starts empty and is replaced, not appended to, on each SetBillType call. The prefix it
        /// holds reflects the match key at the time of the last call.
        /// </summary>
        public string tip = "";
        public ExcelType billtype { get; set; }
        public string DesignaTion = "产成品";
        /// <summary>
        /// Stores the bill type and rebuilds tip from the current match key. It then assigns the
        /// unit key and label for one of four unit groups: purchase, sale, stock or base unit. Only
        /// the purchase and sale groups also set DiscountName and TaxName.
        /// </summary>
        public void SetBillType(ExcelType billtype)
        {
            this.billtype = billtype;
            // ByCode (匹配编号, the enum's default) gives the match-by-code prefix, any other key
            // the match-by-name one.
            if (baseInforKey == BaseInfoCheckerKey.ByCode)
            {
                tip = "按编号匹配导入情况下：";
            }
            else tip = "按名称匹配导入情况下：";
            // A bill type with no matching case leaves munitid and munitname as they were, which
            // is null on a fresh instance. After SALE_VCHTYPE, a call with an unlisted type keeps
            // "saleunitid".
            switch (this.billtype)
            {
                case ExcelType.BUY_VCHTYPE:
                case ExcelType.BUYGOODS_EXCHANGE_VCHTYPE:
                case ExcelType.BUYBACK_VCHTYPE:
                case ExcelType.COMMISSION_BUY_SEND_VCHTYPE:
                case ExcelType.COMMISSION_BUY_GATHERING_VCHTYPE:
                case ExcelType.COMMISSION_BUY_BACK_VCHTYPE:
                case ExcelType.COMMISSION_BUY_CHANGE_PRICE_VCHTYPE:
                case ExcelType.PRICEQUERY_VCHTYPE:
                case ExcelType.BUYREQUESTBILL_VCHTYPE:
                case ExcelType.BUYBACK_VCHTYPE_DETAIL:
                case ExcelType.BUYORDER_VCHTYPE:
                case ExcelType.BUYORDER_VCHTYPE_DETAIL:
                case ExcelType.BUY_VCHTYPE_DETAIL:
                case ExcelType.GIVEME_VCHTYPE:
                case ExcelType.INVOICE_BUY_VCHTYPE:
                case ExcelType.APPRAISAL_VCHTYPE:
                case ExcelType.APPRAISAL_BACK_VCHTYPE:
                case ExcelType.BUY_RECEIPT_VCHTYPE:
                case ExcelType.IniStock:
                case ExcelType.IniWorkShop:
                case ExcelType.BUYREQUEST_VCHTYPE_DETAIL:
                case ExcelType.ASKPRICE_VCHTYPE_DETAIL:
                case ExcelType.LIMIT_STORAGE_STOCKINBILL_QUERY:
                    // Purchase-side bills, including IniStock, IniWorkShop and the purchase detail
                    // views, use the purchase unit. They also use the BuyDiscount and BuyTax
                    // names.
                    munitid = "buyunitid";
                    munitname = "采购单位";
                    DiscountName = "BuyDiscount";
                    TaxName = "BuyTax";
                    break;
                case ExcelType.SALE_VCHTYPE:
                case ExcelType.SALEGOODS_EXCHANGE_VCHTYPE:
                case ExcelType.SALEBACK_VCHTYPE:
                case ExcelType.COMMISSION_SALE_SEND_VCHTYPE:
                case ExcelType.COMMISSION_SALE_GATHERING_VCHTYPE:
                case ExcelType.COMMISSION_SALE_BACK_VCHTYPE:
                case ExcelType.COMMISSION_SALE_CHANGE_PRICE_VCHTYPE:
                case ExcelType.RETAILSALE_VCHTYPE:
                case ExcelType.PRICERESPONSE_VCHTYPE:
                case ExcelType.SALEORDER_VCHTYPE:
                case ExcelType.SALEBACK_VCHTYPE_DETAIL:
                case ExcelType.GIVE_VCHTYPE:
                case ExcelType.INVOICE_SALE_VCHTYPE:
                case ExcelType.RetailBackBill:
                case ExcelType.SEND_VCHTYPE:
                case ExcelType.SEND_BACK_VCHTYPE:
                case ExcelType.SALE_RECEIPT_VCHTYPE:
                case ExcelType.COMBINATION_ORDERBILL_VCHTYPE:
                case ExcelType.COMBINATION_SALEBILL_VCHTYPE:
                case ExcelType.COMBINATION_SALEBACKBILL_VCHTYPE:
                case ExcelType.IniSubcontractMaterial:
                case ExcelType.LIMIT_STORAGE_STOCKOUTBILL_QUERY:
                case ExcelType.SALE_VCHTYPE_DETAIL:
                case ExcelType.SALEORDER_VCHTYPE_DETAIL:
                case ExcelType.PRICERESPONSE_VCHTYPE_DETAIL:
                    // Sale-side bills, including retail, send, combination and
                    // IniSubcontractMaterial, get the sale unit and the SaleDiscount and SaleTax
                    // names.
                    munitid = "saleunitid";
                    munitname = "销售单位";
                    DiscountName = "SaleDiscount";
                    TaxName = "SaleTax";
                    break;
                case ExcelType.ALLOT_VCHTYPE:
                case ExcelType.ALLOT_VCHTYPE_DETAIL:
                case ExcelType.PRICE_ALLOT_VCHTYPE:
                case ExcelType.PRICE_ALLOT_VCHTYPE_DETAIL:
                case ExcelType.STYPE_ALLOTOUT_VCHTYPE:
                case ExcelType.STYPE_ALLOTIN_VCHTYPE:
                case ExcelType.OTHEROUTBILL_VCHTYPE:
                case ExcelType.OTHERINBILLL_VCHTYPE:
                case ExcelType.LOSE_VCHTYPE:
                case ExcelType.StockCheck_VCHTYPE:
                case ExcelType.GET_VCHTYPE:
                case ExcelType.LIMIT_STORAGE_ALLOTBILL_QUERY:
                case ExcelType.SelfMadeCheck_VCHTYPE:
                case ExcelType.SubContractCheck_VCHTYPE:
                case ExcelType.PACKET_VCHTYPE_DETAIL:
                    // Transfer, other in/out, loss, stock-check and packet bills change only the
                    // unit fields. DiscountName and TaxName stay "" on a first call, or keep the
                    // values from an earlier purchase or sale call. For example, SALE_VCHTYPE
                    // followed by ALLOT_VCHTYPE leaves "SaleTax".
                    munitid = "stockunitid";
                    munitname = "库存单位";
                    break;
                case ExcelType.CHANGE_PRICE_VCHTYPE:
                case ExcelType.CHANGE_PRICE_VCHTYPE_DETAIL:
                case ExcelType.SELFMADE_TASKBILL_VCHTYPE_DETAIL:
                case ExcelType.SELFMADE_TASKBILL_VCHTYPE:
                case ExcelType.SUBCONTRACT_TASKBILL_VCHTYPE:
                case ExcelType.SUBCONTRACT_TASKBILL_VCHTYPE_DETAIL:
                    // Price-change and task bills use the base unit and also leave the discount
                    // and tax names untouched.
                    munitid = "baseunitid";
                    munitname = "基本计量单位";
                    break;
            }         
        }
        /// <summary>
        /// Empty-string defaults, here and on the other header name properties, mean a missing name
        /// reads as "" rather than null.
        /// </summary>
        public string HeadDealBFullName
        {
            get;
            set;
        } = "";
        /// <summary>
        /// 对应表头仓库的Kid
        /// </summary>
        public int HeadKid
        {
            get;
            set;
        }
        public string HeadKFullName
        {
            get;
            set;
        } = "";
        /// <summary>
        /// 对应表头另一个仓库的Kid
        /// </summary>
        public int HeadKInid
        {
            get;
            set;
        }
        public string HeadKInFullName
        {
            get;
            set;
        } = "";
        /// <summary>
        /// DiscountName and TaxName are written only by the purchase and sale branches of
        /// SetBillType. Tax and Discount below are separate numeric values that this class never
        /// changes.
        /// </summary>
        public string DiscountName
        {
            get;set;
        } = "";
        public string TaxName
        {
            get;set;
        } = "";
        public decimal Tax { get; set; } = 0;
        public decimal Discount { get; set; } = 0;
        /// <summary>
        /// No initializer, so munitid is null until SetBillType reaches one of its four groups.
        /// munitname behaves the same way.
        /// </summary>
        public string munitid { get; set; }
        public int BaseqtyType { get; set; } = 0;
        public string munitname { get; set; }
        public string ResultKeyId { get; set; }
        public string ModelKeyId { get; set; }
        public string RequestDate { get; set; }
        public string SuggestorderDate { get; set; }
        public bool IfSerialCheck { get; set; }
        public string StartDate{ get; set; }
        public string EndDate { get; set; }
        public int RulePrice { get; set; } = 0;
        /// <summary>
        /// Read directly by SetBillType rather than through BaseInfoKey. It holds the enum's
        /// default value until a caller sets the property.
        /// </summary>
        private BaseInfoCheckerKey baseInforKey;
        private PriceSelect priceSelect;
        public int AdJustType { get; set; } = 0;
    }     
}
