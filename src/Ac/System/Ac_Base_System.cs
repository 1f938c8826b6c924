using System;

namespace System
{
    /// <summary>
    /// 缓存级别
    /// </summary>
    [Serializable]
    public enum CacheLevel
    {
        /// <summary>
        /// Sets how widely a cached value is shared: the whole application, one tenant or one
        /// session.
        /// </summary>
        Application=0,
        Tenant=1,
        Session =2,
    }

    /// <summary>
    /// 小数类型
    /// </summary>
    [Serializable]
    public enum DigitType
    {
        /// <summary>
        /// Selects the decimal precision setting used for quantity, price, amount or exchange rate.
        /// </summary>
        Qty=0,
        Price=1,
        Total=2,
        ExchangeRate=3
    }

    /// <summary>
    /// 应用程序基础类型 是枚举 所有种类
    /// </summary>
    public enum BasType
    {
        /// <summary>
        /// Values are fixed codes; 14 to 19, 25 to 29 and 31 to 34 are unused.
        /// </summary>
        Etype = 1,
        Ptype = 2,
        Btype = 3,
        Dtype = 4,
        Rtype = 5,
        Ktype = 6,
        Atype=7,
        OtherInOutType=8,
        AcItem=9,
        AtypeShortName=10,
        Currency=11,
        PtypeUnit=12,
        Workshop=13,

        /// <summary>
        /// Asset kinds use 20 to 24, apart from the general base kinds.
        /// </summary>
        AssetClass = 20,//资产类别
        AssetChangeType = 21,//变动类型
        AssetUseState = 22,//使用状态
        AssetAddress = 23,//地点
        AssetInfo = 24,//基础档案
        CashProject = 30,//现金流量项目
        SettlementType = 35,//结算方式 

        /// <summary>
        /// The names the cashier journal and bill import lists pass for staff, trading units,
        /// departments (their Did columns) and accounts.
        /// </summary>
        GetBasStaff = Etype,
        GetBasTrader = Btype,
        GetBasStorehouse = Dtype,
        GetBasAccount = Atype,

        /// <summary>
        /// The names the asset services pass: the use state, the asset card (code and name), and
        /// the depreciation allocation account (an Ac_Bas_Account id).
        /// </summary>
        AssetState = AssetUseState,
        AssetCode = AssetInfo,
        AssetAllocation = Atype,
        Allocation = Atype,

        /// <summary>
        /// 总账套账: the accounting book's account-set id (Sid 2 in the transfer list SQL of
        /// IntelligentTransferList and the default of PeriodService.CurrentPeriod)
        /// </summary>
        Sob_Ac = 2,

        /// <summary>
        /// The counterparty (客商, Bid) of bank statement rows.
        /// </summary>
        UserS = Btype,
        /// <summary>
        /// The counterparty (客商, Bid) of cashier journal rows.
        /// </summary>
        Batch = Btype,
        /// <summary>
        /// The account (Aid) and counterparty (Bid) of bank reconciliation rows, and the staff
        /// (Eid) and counterparty of cashier check rows.
        /// </summary>
        Subject = Atype,
        Billsowner = Btype,
        Empl = Etype,
        Business = Btype,

        /// <summary>
        /// The lookups VoucherBusinessBillListService passes for the bill columns: BID the trading
        /// unit, DID the department, woutid the workshop, otherinouttype the in/out kind.
        /// </summary>
        供应商 = Btype,
        单据用户 = Dtype,
        仓管员 = Workshop,
        分店 = OtherInOutType,

        /// <summary>
        /// The products (Pid) and business kinds of the business-bill import lists
        /// </summary>
        Items = Ptype,
        BusinessCategory = OtherInOutType,

        /// <summary>
        /// 品牌: the brand (Brid) of the auxiliary reports; names found through no service yet.
        /// </summary>
        // numbers not shown by the project
        PP = 36,

        /// <summary>
        /// The asset bills' names: their account rows' items, settlement units, change types and
        /// departments
        /// </summary>
        Item = AcItem,
        Project_Items = AcItem,
        Entor = Btype,
        Customer = Btype,
        BillDevalChange = AssetChangeType,
        Archives = Dtype,
    }
     
    /// <summary>
    /// 单据相关查询控制
    /// </summary>
    [Serializable]// AllCurrency  允许传入Currency=-1参数BillTransalate翻译时做特殊处理
    [Flags]
    public enum SourceType
    {
        /// <summary>
        /// A Flags enum, yet None is 1 rather than 0, so a value of 0 matches no member and None
        /// can be combined with other flags.
        /// </summary>
        None =1,
        PeriodQuery =2,
        /// <summary>
        /// AllCurrency lets a caller pass Currency = -1; bill translation treats that case
        /// specially.
        /// </summary>
        AllCurrency =4,
        Currency =8,
        PtypeuUnit =16,
        OnePeriodQuery =32,//查询某个会计期间
        OneQuarterQuery = 64,//查询某个会计季度
        SettlementType=128,
        /// <summary>
        /// The members below are named by the pages that pass them; no branch of the query
        /// condition or grid column set-up reads them, so they add no data source of their own.
        /// </summary>
        CashierCommon = 256,
        Db = 512,
        Memory = 1024,
        AccountBalanceTable = 2048,
        AccountSummary = 4096,
        GeneralLedger = 8192,
        MultiColumnLedger = 16384,
        KeepTrace = 32768,
        SupplementaryAccountingBalanceTable = 65536,
        SubsidiaryLedger = 131072,
        SupplementaryAccountingSummaryDataSource = 262144,
        BalanceSheetQuery = 524288,
        ProfitStatementQuery = 1048576,
        CashFlow = 2097152,
        ZCZJD = 4194304,
        Cashier6 = 8388608,
        报表列表 = 16777216,
        data = 33554432,
        // numbers not shown by the project
        AccountingRulesMaintenance = 67108864,
        // numbers not shown by the project (the voucher's business-bill list, which sets its bill
        // type column's source itself)
        Billtype = 134217728
    }

    /// <summary>
    /// 客户系统类型
    /// </summary>
    [Serializable]
    public enum SystemType
    {
        /// <summary>
        /// S3 and D9 share the same label; their numbers keep them distinct.
        /// </summary>
        None = 0,
        /// <summary>
        /// 商流
        /// </summary>
        S3 = 1,
        /// <summary>
        /// 商流
        /// </summary>
        D9 =2,
        /// <summary>
        /// 财务
        /// </summary>
        Ac=3
    }

    /// <summary>
    /// 会计科目类型   
    /// </summary>
    public enum BasAccountType
    { 
        /// <summary>
        /// 科目子项
        /// </summary>
        no = 0,
        /// <summary>
        /// 资产
        /// </summary>
        assets = 1,
        /// <summary>
        /// 负债
        /// </summary>
        liabilities = 2,
        /// <summary>
        /// 损益
        /// </summary>
        ProfitAndLoss =3,
        /// <summary>
        /// 成本
        /// </summary>
        Cost = 4,
        /// <summary>
        /// 权益
        /// </summary>
        RightsAndInterests = 5,
        /// <summary>
        /// Common has no label; the other values keep their labels.
        /// </summary>
        Common=6
    }
}
