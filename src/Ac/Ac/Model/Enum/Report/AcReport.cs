using System;

namespace Ac.Model.Enum.Report
{ 
    /// <summary>
    /// 运算符
    /// </summary>
    [Serializable]
    public enum ReportOperator
    { 
        /// <summary>
        /// 减
        /// </summary>
        Subtract = 0, 
        /// <summary>
        /// 乘
        /// </summary>
        Multiplication = 1,
        /// <summary>
        /// 加: the formula lines add on 1 and subtract on any other value (the transfer
        /// formulas compare Operator == 1), under the names the report services use.
        /// </summary>
        Add = 1,
        Addition = 1,
        加法 = 1,
    } 

    /// <summary>
    /// 建立方式
    /// </summary>
    [Serializable]
    public enum ReportFormulaType
    { 
        /// <summary>
        /// 无
        /// </summary>
        None = 0, 
        /// <summary>
        /// (预置) 科目余额表类
        /// </summary>
        Atype = 1,
        /// <summary>
        /// 列表法
        /// </summary>
        Cells = 2, 
        /// <summary>
        /// 表达式法
        /// </summary>
        Project = 3,
        /// <summary>
        /// The names the report services and edit pages use: no value (manual entry), the
        /// account formula lines, the cell formula text, and the cash flow project lines.
        /// 追加 and 优化 are the two kinds of formula lines the cash flow edit saves.
        /// </summary>
        无 = None,
        空值 = None,
        手工录入 = None,
        无计算 = None,
        公式 = Atype,
        Common = Atype,
        科目计算 = Atype,
        追加 = Atype,
        常量 = Cells,
        Express = Cells,
        键值计算 = Cells,
        表格计算 = Cells,
        覆盖 = Cells,
        其他计算 = Project,
        优化 = Project
    }

    /// <summary>
    /// 数取自源据类型  0 表示取 借方期末余额-贷方期末余额  1 表示取 借方期末余额 2 表示取 贷方期末余额  
    /// </summary>
    [Serializable]
    public enum ReportValueSource
    {
        //0 余额(借-贷) 1 借方余额 2 贷方余额 3 借方余额(正数) 4 贷方余额(负数)
        Total = 0,
        /// <summary>
        /// Each value picks which balance a report cell takes; per the listed rules, 3 is the debit
        /// balance and 4 the credit balance.
        /// </summary>
        BorrowTotal = 1,
        LoanTotal = 2,
        CheckBorrowTotal=3,
        CheckLoanTotal = 4,
        /// <summary>
        /// The names the statement services use: 0 the net balance (净额/余额), 1 the debit
        /// side, 3 and 4 the debit and credit sums of the auxiliary groups (辅助核算借方/贷方余额).
        /// </summary>
        Value = Total,
        Both = Total,
        DebitForward = BorrowTotal,
        BorrowOnly = BorrowTotal,
        CheckBeginTotal = CheckBorrowTotal,
        CheckEndTotal = CheckLoanTotal
    } 

    /// <summary>
    /// 数据来源类型
    /// </summary>
    [Serializable]
    public enum QuerySchemeType
    {
        //0无 1明细账 2总账 3多栏账 4科目余额表 5科目汇总表 6辅助核算汇总表 7辅助核算余额表 8部门收支明细表 9年度收支表 10分配明细表
        None = 0,
        /// <summary>
        /// Values 1 to 10 follow the report order, in the same sequence as the report rights from
        /// 5001.
        /// </summary>
        SubsidiaryLedger = 1,
        GeneralLedger = 2,
        MultiColumnLedger = 3,
        AccountBalanceTable = 4,
        AccountSummary = 5,
        SupplementaryAccountingSummary = 6,
        SupplementaryAccountingBalanceTable = 7,
        DepartmentalIncomeStatement = 8,
        YearIncomeStatement = 9,
        /// <summary>
        /// 10 is the distribution list, the only cash flow entry in this low range.
        /// </summary>
        FlowDataDistributionList = 10,
        /// <summary>
        /// 11 科目分析表, 12 凭证汇总表: these pages pass their class names.
        /// </summary>
        AccountAnalysisTable = 11,
        VoucherSummaryList = 12,
        /// <summary>
        /// 501 会计凭证列表
        /// </summary>
        AccountingVoucherList = 501,
        /// <summary>
        /// 502 业务单据列表
        /// </summary>
        BusinessBillVoucherImport = 502,
        /// <summary>
        /// 503 财务业务往来对账查询 (the page passes its class name)
        /// </summary>
        FinancialBusinessReconciliation = 503,
        /// <summary>
        /// 5000 科目引用
        /// </summary>
        AccountSelect = 5000,
         
        /// <summary>
        /// (资管)6000 资产类别
        /// </summary>
        AssetClassList = 6000,
        /// <summary>
        /// (资管)6001 资产变动类型
        /// </summary>
        AssetChangeTypeList = 6001,
        /// <summary>
        /// (资管)6002 资产地点
        /// </summary>
        AssetAddressList = 6002,
        /// <summary>
        /// (资管)6003 资产使用状态
        /// </summary>
        AssetStateList = 6003,
        /// <summary>
        /// (资管)6004 资产原始录入
        /// </summary>
        AssetInitiDataList = 6004,
        /// <summary>
        /// (资管)6005 资产盘点单
        /// </summary>
        AssetInventoryList = 6005,
        /// <summary>
        /// (资管)6006 资产入账单
        /// </summary>
        AssetEntryList = 6006,
        /// <summary>
        /// (资管)6007 资产变更单
        /// </summary>
        AssetChangeList = 6007,
        /// <summary>
        /// (资管)6008 资产折旧计提单
        /// </summary>
        ImpairmentProvisionList = 6008,
        /// <summary>
        /// (资管)6009 资产计提单
        /// </summary>
        ProvisionForDepreciationList = 6009,
        /// <summary>
        /// (资管)6010 资产处置单
        /// </summary>
        AssetDecreaseList = 6010,
        /// <summary>
        /// (资管)6020 资产折旧表
        /// </summary>
        AssetDepreciationScheduleList = 6020,

        /// <summary>
        /// (出纳)7000 出纳账户表
        /// </summary>
        CashierAccountList = 7000,
        /// <summary>
        /// (出纳)7001 出纳日记账
        /// </summary>
        CashierJournalList = 7001,
        /// <summary>
        /// (出纳)7002 出纳账对账单
        /// </summary>
        CashierAccountiTeconciliationList = 7002,
        /// <summary>
        /// (出纳)7003 出纳账单
        /// </summary>
        CashierAccountBillList = 7003,
        /// <summary>
        /// (出纳)7004 银行存款余额调解表
        /// </summary>
        CashierBankReconciliationList = 7004,
        /// <summary>
        /// (出纳)7005 出纳资金表
        /// </summary>
        CashierBalanceSheet = 7005,
        /// <summary>
        /// (出纳)7006 出纳资金日报表
        /// </summary>
        CashierFundDailyReport = 7006,
        /// <summary>
        /// (出纳)7007 银行存款余额表
        /// </summary>
        BankBalanceTablel = 7007
    }

    /// <summary>
    /// 账面格式  0无格式  1合计  2数量合计 3外币合计 
    /// </summary>
    public enum BookFormat
    { 
        /// <summary>
        /// 0无格式  
        /// </summary>
        Nono=0,
        /// <summary>
        /// 1合计  
        /// </summary>
        Total=1,
        /// <summary>
        /// 2数量合计
        /// </summary>
        QtyTotal=2,
        /// <summary>
        /// 3外币合计
        /// </summary>
        CurrencyTotal=3,
        /// <summary>
        /// The names the ledger services use, by the columns they query: amounts only (本位币,
        /// 两栏式 is the per-currency amount book), quantities with amounts, and original-currency
        /// amounts grouped by currency.
        /// </summary>
        本位币 = Total,
        外币 = QtyTotal,
        Foreign_currency_amount_and_quantity = QtyTotal,
        数量金额式 = QtyTotal,
        NumberColumnAmount = QtyTotal,
        全部 = CurrencyTotal,
        Multi_currency = CurrencyTotal,
        多栏式 = CurrencyTotal,
        两栏式 = CurrencyTotal,
        OriginalCurrenceyMoney = CurrencyTotal
    }
}
