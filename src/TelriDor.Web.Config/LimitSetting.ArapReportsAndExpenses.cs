/*
 * Exposes each operator restriction as a static read-only bool property that hands the
 * OperatorLimit member of the same name to GetValue and returns its result. The flags cover arap
 * reports and fund views, each with search, print and export variants, and a set of expense-type
 * documents, each with flags for bill selection, PASS, LOAD, print, export, modify and view. No
 * field holds any result, so every read calls GetValue again. Callers need no set-up or call order
 * before reading a flag.
 */
using Galbenia;
using Galbenia.Web;
using TelriDor;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 基础配置
    /// </summary>
    public static partial class LimitSetting
    {
        #region 配置项
        /// <summary>
        /// 通讯录：限制对往来查询
        /// </summary>
        public static bool LIMIT_INVOICE_BUYMONEY_SEARCH { get { return GetValue(OperatorLimit.LIMIT_INVOICE_BUYMONEY_SEARCH); } }

        /// <summary>
        /// 资金管理：限制往来分析查询
        /// </summary>
        public static bool LIMIT_BTYPE_ANALYZE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_BTYPE_ANALYZE_SEARCH); } }

        /// <summary>
        /// 报表统计：限制应收应付汇总表查询
        /// </summary>
        public static bool LIMIT_YSYF_TOTAL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_YSYF_TOTAL_SEARCH); } }

        /// <summary>
        /// 报表统计：限制往来未完成单据统计查询
        /// </summary>
        public static bool LIMIT_UNCOMPLETE_ARAP_BILL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_UNCOMPLETE_ARAP_BILL_SEARCH); } }

        /// <summary>
        /// 报表统计：限制往来预警明细查询
        /// </summary>
        public static bool LIMIT_INTERCOURSE_EARLYWARNING_SEARCH { get { return GetValue(OperatorLimit.LIMIT_INTERCOURSE_EARLYWARNING_SEARCH); } }

        /// <summary>
        /// 报表统计：限制往来提成统计查询
        /// </summary>
        public static bool LIMIT_ARAPCOMMISSION_DETAILT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_ARAPCOMMISSION_DETAILT_SEARCH); } }

        /// <summary>
        /// 报表统计：限制往来对账方案查询
        /// </summary>
        public static bool LIMIT_BTYPE_RECONCILIATION_SEARCH { get { return GetValue(OperatorLimit.LIMIT_BTYPE_RECONCILIATION_SEARCH); } }

        /// <summary>
        /// 通讯录：限制对往来信用额度
        /// </summary>
        public static bool LIMIT_CREDIT_MANAGE_PRINT { get { return GetValue(OperatorLimit.LIMIT_CREDIT_MANAGE_PRINT); } }

        /// <summary>
        /// 资金管理：限制收款查询视图打印
        /// </summary>
        public static bool LIMIT_GATHERING_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_GATHERING_SEARCH_PRINT); } }

        /// <summary>
        /// 资金管理：限制付款查询视图打印
        /// </summary>
        public static bool LIMIT_PAY_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_PAY_SEARCH_PRINT); } }

        /// <summary>
        /// 资金管理：限制往来收款统计打印
        /// </summary>
        public static bool LIMIT_BTYPE_GATHERING_PRINT { get { return GetValue(OperatorLimit.LIMIT_BTYPE_GATHERING_PRINT); } }

        /// <summary>
        /// 资金管理：限制往来付款统计打印
        /// </summary>
        public static bool LIMIT_BTYPE_PAY_PRINT { get { return GetValue(OperatorLimit.LIMIT_BTYPE_PAY_PRINT); } }

        /// <summary>
        /// 资金管理：限制内转统计打印
        /// </summary>
        public static bool LIMIT_STYPE_INNERAR_PRINT { get { return GetValue(OperatorLimit.LIMIT_STYPE_INNERAR_PRINT); } }

        /// <summary>
        /// 资金管理：限制资金统计打印
        /// </summary>
        public static bool LIMIT_BANKMONEY_PRINT { get { return GetValue(OperatorLimit.LIMIT_BANKMONEY_PRINT); } }

        /// <summary>
        /// 资金管理：限制往来往来资金统计打印
        /// </summary>
        public static bool LIMIT_BTYPEBANKMONEY_PRINT { get { return GetValue(OperatorLimit.LIMIT_BTYPEBANKMONEY_PRINT); } }

        /// <summary>
        /// 资金管理：限制总账查询打印
        /// </summary>
        public static bool LIMIT_ACCOUNT_TIME_PRINT { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_TIME_PRINT); } }

        /// <summary>
        /// 资金管理：限制逾期收款打印
        /// </summary>
        public static bool LIMIT_OUTDATE_GATHERING_PRINT { get { return GetValue(OperatorLimit.LIMIT_OUTDATE_GATHERING_PRINT); } }

        /// <summary>
        /// 资金管理：限制逾期付款打印
        /// </summary>
        public static bool LIMIT_OUTDATE_PAY_PRINT { get { return GetValue(OperatorLimit.LIMIT_OUTDATE_PAY_PRINT); } }

        /// <summary>
        /// 报表统计：限制往来汇总表打印
        /// </summary>
        public static bool LIMIT_COMPLETE_BILL_ANALYZE_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMPLETE_BILL_ANALYZE_PRINT); } }

        /// <summary>
        /// 报表统计：限制业务员往来统计表打印
        /// </summary>
        public static bool LIMIT_EMPLOYEEWLDZ_PRINT { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEEWLDZ_PRINT); } }

        /// <summary>
        /// 报表统计：限制往来对账打印
        /// </summary>
        public static bool LIMIT_BILLCHECKE_ARAP_PRINT { get { return GetValue(OperatorLimit.LIMIT_BILLCHECKE_ARAP_PRINT); } }

        /// <summary>
        /// 报表统计：限制收款结算分析表打印
        /// </summary>
        public static bool LIMIT_PTYP_SKJSFX_PRINT { get { return GetValue(OperatorLimit.LIMIT_PTYP_SKJSFX_PRINT); } }

        /// <summary>
        /// 报表统计：限制付款结算分析表打印
        /// </summary>
        public static bool LIMIT_PTYP_FKJSFX_PRINT { get { return GetValue(OperatorLimit.LIMIT_PTYP_FKJSFX_PRINT); } }

        /// <summary>
        /// 报表统计：限制销售商品核算表打印
        /// </summary>
        public static bool LIMIT_SALE_QUERYACCOUNT_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_QUERYACCOUNT_PRINT); } }

        /// <summary>
        /// 报表统计：限制采购商品核算表打印
        /// </summary>
        public static bool LIMIT_BUY_QUERYACCOUNT_PRINT { get { return GetValue(OperatorLimit.LIMIT_BUY_QUERYACCOUNT_PRINT); } }

        /// <summary>
        /// 报表统计：限制优惠统计查询打印
        /// </summary>
        public static bool LIMIT_ADVANTAGE_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_SEARCH_PRINT); } }

        /// <summary>
        /// 报表统计：限制优惠统计明细打印
        /// </summary>
        public static bool LIMIT_ADVANTAGE_DETAILT_PRINT { get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_DETAILT_PRINT); } }

        /// <summary>
        /// 报表统计：限制优惠单单据查询打印
        /// </summary>
        public static bool LIMIT_ADVANTAGE_GET_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_SEARCH_PRINT); } }

        /// <summary>
        /// 报表统计：限制优惠单单据明细打印
        /// </summary>
        public static bool LIMIT_ADVANTAGE_GET_DETAIL_PRINT { get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_DETAIL_PRINT); } }

        /// <summary>
        /// 报表统计：限制保价兑现统计
        /// </summary>
        public static bool LIMIT_PRICEPROTECT_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_SEARCH_PRINT); } }

        /// <summary>
        /// 报表统计：限制保价通知单统计
        /// </summary>
        public static bool LIMIT_PRICEPROTECT_NOTICE_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_NOTICE_PRINT); } }

        /// <summary>
        /// 报表统计：限制销售发票统计查询打印
        /// </summary>
        public static bool LIMIT_SALE_INVOICE_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_SEARCH_PRINT); } }

        /// <summary>
        /// 报表统计：限制销售发票单据查询打印
        /// </summary>
        public static bool LIMIT_SALE_INVOICE_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_BILL_PRINT); } }

        /// <summary>
        /// 报表统计：限制销售开票往来统计查询打印
        /// </summary>
        public static bool LIMIT_INVOICE_SALEMONEY_PRINT { get { return GetValue(OperatorLimit.LIMIT_INVOICE_SALEMONEY_PRINT); } }

        /// <summary>
        /// 报表统计：限制采购发票统计查询打印
        /// </summary>
        public static bool LIMIT_BUY_INVOICE_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_SEARCH_PRINT); } }

        /// <summary>
        /// 报表统计：限制采购发票单据查询打印
        /// </summary>
        public static bool LIMIT_BUY_INVOICE_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_BILL_PRINT); } }

        /// <summary>
        /// 报表统计：限制采购开票往来统计查询打印
        /// </summary>
        public static bool LIMIT_INVOICE_BUYMONEY_PRINT { get { return GetValue(OperatorLimit.LIMIT_INVOICE_BUYMONEY_PRINT); } }

        /// <summary>
        /// 报表统计：限制往来分析打印
        /// </summary>
        public static bool LIMIT_BTYPE_ANALYZE_PRINT { get { return GetValue(OperatorLimit.LIMIT_BTYPE_ANALYZE_PRINT); } }

        /// <summary>
        /// 报表统计：限制应收应付汇总表
        /// </summary>
        public static bool LIMIT_YSYF_TOTAL_PRINT { get { return GetValue(OperatorLimit.LIMIT_YSYF_TOTAL_PRINT); } }

        /// <summary>
        /// 报表统计：限制往来未完成单据统计
        /// </summary>
        public static bool LIMIT_UNCOMPLETE_ARAP_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_UNCOMPLETE_ARAP_BILL_PRINT); } }

        /// <summary>
        /// 报表统计：限制往来提成统计打印
        /// </summary>
        public static bool LIMIT_ARAPCOMMISSION_DETAILT_PRINT { get { return GetValue(OperatorLimit.LIMIT_ARAPCOMMISSION_DETAILT_PRINT); } }

        /// <summary>
        /// 报表统计：限制往来对账方案打印
        /// </summary>
        public static bool LIMIT_BTYPE_RECONCILIATION_PRINT { get { return GetValue(OperatorLimit.LIMIT_BTYPE_RECONCILIATION_PRINT); } }

        /// <summary>
        /// 通讯录：限制对往来信用额度
        /// </summary>
        public static bool LIMIT_CREDIT_MANAGE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_CREDIT_MANAGE_EXPORT); } }

        /// <summary>
        /// 资金管理：限制收款查询视图导出
        /// </summary>
        public static bool LIMIT_GATHERING_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_GATHERING_SEARCH_EXPORT); } }

        /// <summary>
        /// 资金管理：限制付款查询视图导出
        /// </summary>
        public static bool LIMIT_PAY_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PAY_SEARCH_EXPORT); } }

        /// <summary>
        /// 资金管理：限制往来收款统计导出
        /// </summary>
        public static bool LIMIT_BTYPE_GATHERING_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BTYPE_GATHERING_EXPORT); } }

        /// <summary>
        /// 资金管理：限制往来付款统计导出
        /// </summary>
        public static bool LIMIT_BTYPE_PAY_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BTYPE_PAY_EXPORT); } }

        /// <summary>
        /// 资金管理：限制内转统计导出
        /// </summary>
        public static bool LIMIT_STYPE_INNERAR_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STYPE_INNERAR_EXPORT); } }

        /// <summary>
        /// 资金管理：限制资金统计导出
        /// </summary>
        public static bool LIMIT_BANKMONEY_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BANKMONEY_EXPORT); } }

        /// <summary>
        /// 资金管理：限制往来往来资金统计导出
        /// </summary>
        public static bool LIMIT_BTYPEBANKMONEY_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BTYPEBANKMONEY_EXPORT); } }

        /// <summary>
        /// 资金管理：限制总账查询导出
        /// </summary>
        public static bool LIMIT_ACCOUNT_TIME_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_TIME_EXPORT); } }

        /// <summary>
        /// 资金管理：限制逾期收款导出
        /// </summary>
        public static bool LIMIT_OUTDATE_GATHERING_EXPORT { get { return GetValue(OperatorLimit.LIMIT_OUTDATE_GATHERING_EXPORT); } }

        /// <summary>
        /// 资金管理：限制逾期付款导出
        /// </summary>
        public static bool LIMIT_OUTDATE_PAY_EXPORT { get { return GetValue(OperatorLimit.LIMIT_OUTDATE_PAY_EXPORT); } }

        /// <summary>
        /// 报表统计：限制往来汇总表导出
        /// </summary>
        public static bool LIMIT_COMPLETE_BILL_ANALYZE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_COMPLETE_BILL_ANALYZE_EXPORT); } }

        /// <summary>
        /// 报表统计：限制业务员往来统计表导出
        /// </summary>
        public static bool LIMIT_EMPLOYEEWLDZ_EXPORT { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEEWLDZ_EXPORT); } }

        /// <summary>
        /// 报表统计：限制往来对账导出
        /// </summary>
        public static bool LIMIT_BILLCHECKE_ARAP_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BILLCHECKE_ARAP_EXPORT); } }

        /// <summary>
        /// 报表统计：限制收款结算分析表导出
        /// </summary>
        public static bool LIMIT_PTYP_SKJSFX_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PTYP_SKJSFX_EXPORT); } }

        /// <summary>
        /// 报表统计：限制付款结算分析表导出
        /// </summary>
        public static bool LIMIT_PTYP_FKJSFX_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PTYP_FKJSFX_EXPORT); } }

        /// <summary>
        /// 报表统计：限制销售商品核算表导出
        /// </summary>
        public static bool LIMIT_SALE_QUERYACCOUNT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SALE_QUERYACCOUNT_EXPORT); } }

        /// <summary>
        /// 报表统计：限制采购商品核算表导出
        /// </summary>
        public static bool LIMIT_BUY_QUERYACCOUNT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BUY_QUERYACCOUNT_EXPORT); } }

        /// <summary>
        /// 报表统计：限制优惠统计查询导出
        /// </summary>
        public static bool LIMIT_ADVANTAGE_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_SEARCH_EXPORT); } }

        /// <summary>
        /// 报表统计：限制优惠统计明细导出
        /// </summary>
        public static bool LIMIT_ADVANTAGE_DETAILT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_DETAILT_EXPORT); } }

        /// <summary>
        /// 报表统计：限制优惠单单据查询导出
        /// </summary>
        public static bool LIMIT_ADVANTAGE_GET_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_SEARCH_EXPORT); } }

        /// <summary>
        /// 报表统计：限制优惠单单据明细导出
        /// </summary>
        public static bool LIMIT_ADVANTAGE_GET_DETAIL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ADVANTAGE_GET_DETAIL_EXPORT); } }

        /// <summary>
        /// 报表统计：限制保价兑现统计
        /// </summary>
        public static bool LIMIT_PRICEPROTECT_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_SEARCH_EXPORT); } }

        /// <summary>
        /// 报表统计：限制保价通知单统计
        /// </summary>
        public static bool LIMIT_PRICEPROTECT_NOTICE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PRICEPROTECT_NOTICE_EXPORT); } }

        /// <summary>
        /// 报表统计：限制销售发票统计查询导出
        /// </summary>
        public static bool LIMIT_SALE_INVOICE_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_SEARCH_EXPORT); } }

        /// <summary>
        /// 报表统计：限制销售发票单据查询导出
        /// </summary>
        public static bool LIMIT_SALE_INVOICE_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SALE_INVOICE_BILL_EXPORT); } }

        /// <summary>
        /// 报表统计：限制销售开票往来统计查询导出
        /// </summary>
        public static bool LIMIT_INVOICE_SALEMONEY_EXPORT { get { return GetValue(OperatorLimit.LIMIT_INVOICE_SALEMONEY_EXPORT); } }

        /// <summary>
        /// 报表统计：限制采购发票统计查询导出
        /// </summary>
        public static bool LIMIT_BUY_INVOICE_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_SEARCH_EXPORT); } }

        /// <summary>
        /// 报表统计：限制采购发票单据查询导出
        /// </summary>
        public static bool LIMIT_BUY_INVOICE_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BUY_INVOICE_BILL_EXPORT); } }

        /// <summary>
        /// 报表统计：限制采购开票往来统计查询导出
        /// </summary>
        public static bool LIMIT_INVOICE_BUYMONEY_EXPORT { get { return GetValue(OperatorLimit.LIMIT_INVOICE_BUYMONEY_EXPORT); } }

        /// <summary>
        /// 报表统计：限制往来分析导出
        /// </summary>
        public static bool LIMIT_BTYPE_ANALYZE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BTYPE_ANALYZE_EXPORT); } }

        /// <summary>
        /// 报表统计：限制应收应付汇总表
        /// </summary>
        public static bool LIMIT_YSYF_TOTAL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_YSYF_TOTAL_EXPORT); } }

        /// <summary>
        /// 报表统计：限制往来未完成单据统计
        /// </summary>
        public static bool LIMIT_UNCOMPLETE_ARAP_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_UNCOMPLETE_ARAP_BILL_EXPORT); } }

        /// <summary>
        /// 报表统计：限制往来提成统计导出
        /// </summary>
        public static bool LIMIT_ARAPCOMMISSION_DETAILT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ARAPCOMMISSION_DETAILT_EXPORT); } }

        /// <summary>
        /// 报表统计：限制往来对账方案导出
        /// </summary>
        public static bool LIMIT_BTYPE_RECONCILIATION_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BTYPE_RECONCILIATION_EXPORT); } }

        /// <summary>
        /// 其它应付：限制单据选择
        /// </summary>
        public static bool LIMIT_EXPENSE_BILL { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_BILL); } }

        /// <summary>
        /// 其它应付：限制待审核单据
        /// </summary>
        public static bool LIMIT_EXPENSE_STAYAUDIT { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_STAYAUDIT); } }

        /// <summary>
        /// 其它应付：限制已审核单据
        /// </summary>
        public static bool LIMIT_EXPENSE_HASAUDIT { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_HASAUDIT); } }

        /// <summary>
        /// 其它支出：限制单据选择
        /// </summary>
        public static bool LIMIT_CASH_EXPENSE_BILL { get { return GetValue(OperatorLimit.LIMIT_CASH_EXPENSE_BILL); } }

        /// <summary>
        /// 其它支出：限制待审核单据
        /// </summary>
        public static bool LIMIT_CASH_EXPENSE_STAYAUDIT { get { return GetValue(OperatorLimit.LIMIT_CASH_EXPENSE_STAYAUDIT); } }

        /// <summary>
        /// 其它支出：限制已审核单据
        /// </summary>
        public static bool LIMIT_CASH_EXPENSE_HASAUDIT { get { return GetValue(OperatorLimit.LIMIT_CASH_EXPENSE_HASAUDIT); } }

        /// <summary>
        /// 其它收入：限制单据选择
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_BILL { get { return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_BILL); } }

        /// <summary>
        /// 费用发生：限制单据选择
        /// </summary>
        public static bool LIMIT_EXPENSE_HAPPEN_BILL { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_HAPPEN_BILL); } }

        /// <summary>
        /// 费用分摊：限制单据选择
        /// </summary>
        public static bool LIMIT_EXPENSE_ALLOCATE_BILL { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_ALLOCATE_BILL); } }

        /// <summary>
        /// 开办费折固定资产：限制单据选择
        /// </summary>
        public static bool LIMIT_FIXED_BUY_ITEMS_BILL { get { return GetValue(OperatorLimit.LIMIT_FIXED_BUY_ITEMS_BILL); } }

        /// <summary>
        /// 销售费用折固定资产：限制单据选择
        /// </summary>
        public static bool LIMIT_FIXED_SALE_ITEMS_BILL { get { return GetValue(OperatorLimit.LIMIT_FIXED_SALE_ITEMS_BILL); } }

        /// <summary>
        /// 固定资产计提折旧：限制单据选择
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_ITEMS_BILL { get { return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_ITEMS_BILL); } }

        /// <summary>
        /// 汇率换算：限制单据选择
        /// </summary>
        public static bool LIMIT_CHANGE_PRICE_BILL { get { return GetValue(OperatorLimit.LIMIT_CHANGE_PRICE_BILL); } }

        /// <summary>
        /// 记账凭证：限制单据选择
        /// </summary>
        public static bool LIMIT_ACCOUNT_CREDENCE_BILL { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_CREDENCE_BILL); } }

        /// <summary>
        /// 采购应付账分摊：限制单据选择
        /// </summary>
        public static bool LIMIT_BUY_SHAREFEE_BILL { get { return GetValue(OperatorLimit.LIMIT_BUY_SHAREFEE_BILL); } }

        /// <summary>
        /// 销售应收账分摊：限制单据选择
        /// </summary>
        public static bool LIMIT_SALE_SHAREFEE_BILL { get { return GetValue(OperatorLimit.LIMIT_SALE_SHAREFEE_BILL); } }

        /// <summary>
        /// Begins the PASS group. It has twelve getters, one for each document kind that also has a
        /// BILL flag above, in the same order from EXPENSE to SALE_SHAREFEE. The property name and
        /// the OperatorLimit member it passes are spelled the same. When editing, keep that
        /// pairing: any other OperatorLimit member would still compile, since the getter just
        /// returns GetValue's bool, and would gate the wrong action with no error.
        /// </summary>
        public static bool LIMIT_EXPENSE_PASS { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_PASS); } }

        /// <summary>
        /// The key differs from LIMIT_EXPENSE_PASS only by the CASH_ prefix. Getting the two
        /// confused is easy to miss in review, and the compiler would not catch it. Each read calls
        /// GetValue again with OperatorLimit.LIMIT_CASH_EXPENSE_PASS. If a caller tests this flag
        /// three times in one handler, that makes three GetValue calls, and nothing here stores the
        /// result between them.
        /// </summary>
        public static bool LIMIT_CASH_EXPENSE_PASS { get { return GetValue(OperatorLimit.LIMIT_CASH_EXPENSE_PASS); } }

        /// <summary>
        /// The OTHER_INCOME flags listed here are BILL, PASS, LOAD, PRINT, EXPORT, MODIFY and VIEW.
        /// The pending and approved audit-list flags appear only for EXPENSE and CASH_EXPENSE. Code
        /// that builds the same permission set for every document kind should not expect a
        /// STAYAUDIT or HASAUDIT property for this kind.
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_PASS { get { return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_PASS); } }

        /// <summary>
        /// Besides the fixed OperatorLimit key, the getter takes no argument. Nothing in this call
        /// tells one expense-happen document from another, so the same key is read whatever record
        /// is open. Any check that depends on a particular record has to be made by the caller,
        /// after or alongside reading this flag.
        /// </summary>
        public static bool LIMIT_EXPENSE_HAPPEN_PASS { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_HAPPEN_PASS); } }

        /// <summary>
        /// There is no setter, so code cannot assign the restriction for expense allocation through
        /// this class. Changing the outcome means changing whatever GetValue reads for
        /// OperatorLimit.LIMIT_EXPENSE_ALLOCATE_PASS. The class is static, so there is also no
        /// instance to replace with a substitute.
        /// </summary>
        public static bool LIMIT_EXPENSE_ALLOCATE_PASS { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_ALLOCATE_PASS); } }

        /// <summary>
        /// This is the first of three FIXED_ document kinds, with BUY_ITEMS, SALE_ITEMS and
        /// DEPRECIATION_ITEMS appearing in that order in each family. All three keys share the
        /// FIXED_ prefix and the _ITEMS_PASS suffix and differ only in the middle word. A
        /// copy-and-paste edit that changes the property name but not the OperatorLimit argument
        /// would leave two properties reading one key.
        /// </summary>
        public static bool LIMIT_FIXED_BUY_ITEMS_PASS { get { return GetValue(OperatorLimit.LIMIT_FIXED_BUY_ITEMS_PASS); } }

        /// <summary>
        /// Second FIXED_ entry in the PASS group. Its OperatorLimit key follows the same naming as
        /// its BILL, LOAD, PRINT, EXPORT, MODIFY and VIEW siblings. Each of those is a separate key
        /// passed to GetValue on its own. Restricting one action for this document kind has no
        /// effect on the flags for the others.
        /// </summary>
        public static bool LIMIT_FIXED_SALE_ITEMS_PASS { get { return GetValue(OperatorLimit.LIMIT_FIXED_SALE_ITEMS_PASS); } }

        /// <summary>
        /// Third FIXED_ entry. In this file, unlike its two FIXED_ neighbors, the depreciation kind
        /// has no VIEW property. Its BILL, PASS, LOAD, PRINT, EXPORT and MODIFY flags read their
        /// own OperatorLimit keys, each through a separate GetValue call on every read.
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_ITEMS_PASS { get { return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_ITEMS_PASS); } }

        /// <summary>
        /// This is the last PASS entry before LIMIT_CHANGE_PRICE_BILL_IMPORT, which breaks the run.
        /// CHANGE_PRICE is the only document kind here with an import flag. The PASS group carries
        /// on with ACCOUNT_CREDENCE after it. The order of properties in the class has no effect at
        /// run time, so the interruption changes nothing for callers.
        /// </summary>
        public static bool LIMIT_CHANGE_PRICE_PASS { get { return GetValue(OperatorLimit.LIMIT_CHANGE_PRICE_PASS); } }

        /// <summary>
        /// 汇率换算：限制单据导入
        /// </summary>
        public static bool LIMIT_CHANGE_PRICE_BILL_IMPORT { get { return GetValue(OperatorLimit.LIMIT_CHANGE_PRICE_BILL_IMPORT); } }

        /// <summary>
        /// Continues the PASS group after the import flag. The key is
        /// OperatorLimit.LIMIT_ACCOUNT_CREDENCE_PASS, passed to GetValue each time the property is
        /// read. ACCOUNT_CREDENCE also has BILL, LOAD, PRINT, EXPORT and MODIFY flags. Each reads
        /// its own key, so they can come out different for the same operator.
        /// </summary>
        public static bool LIMIT_ACCOUNT_CREDENCE_PASS { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_CREDENCE_PASS); } }

        /// <summary>
        /// The BUY_SHAREFEE and SALE_SHAREFEE kinds appear as a pair in every family from BILL
        /// through MODIFY, always with BUY first. This entry passes
        /// OperatorLimit.LIMIT_BUY_SHAREFEE_PASS and returns GetValue's bool unchanged, with no
        /// negation or combination with other flags.
        /// </summary>
        public static bool LIMIT_BUY_SHAREFEE_PASS { get { return GetValue(OperatorLimit.LIMIT_BUY_SHAREFEE_PASS); } }

        /// <summary>
        /// Last of the twelve PASS getters. Its key is OperatorLimit.LIMIT_SALE_SHAREFEE_PASS.
        /// Nothing here ties this flag to the matching BUY_SHAREFEE flag. Code that treats the two
        /// sharing documents alike must read both properties.
        /// </summary>
        public static bool LIMIT_SALE_SHAREFEE_PASS { get { return GetValue(OperatorLimit.LIMIT_SALE_SHAREFEE_PASS); } }

        /// <summary>
        /// Begins the LOAD group. It has twelve getters covering the same document kinds as PASS,
        /// in the same order from EXPENSE to SALE_SHAREFEE. Nothing at compile time links the two
        /// groups. Adding a new document kind to one group does not create its entry in the other,
        /// so list the kinds side by side when extending either. The key here is
        /// OperatorLimit.LIMIT_EXPENSE_LOAD.
        /// </summary>
        public static bool LIMIT_EXPENSE_LOAD { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_LOAD); } }

        /// <summary>
        /// Reads OperatorLimit.LIMIT_CASH_EXPENSE_LOAD. As with the PASS pair above, this key and
        /// LIMIT_EXPENSE_LOAD differ only by the CASH_ prefix. Check that the argument matches the
        /// property name exactly when editing.
        /// </summary>
        public static bool LIMIT_CASH_EXPENSE_LOAD { get { return GetValue(OperatorLimit.LIMIT_CASH_EXPENSE_LOAD); } }

        /// <summary>
        /// LOAD flag for the OTHER_INCOME kind. Its key is OperatorLimit.LIMIT_OTHER_INCOME_LOAD.
        /// The property holds no state, so reading it twice in a row gives whatever GetValue
        /// returns on each call. There is no snapshot taken once per request.
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_LOAD { get { return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_LOAD); } }

        /// <summary>
        /// LOAD flag for EXPENSE_HAPPEN. It is read on its own, separately from the PASS, PRINT,
        /// EXPORT, MODIFY and VIEW flags for the same kind. A caller that wants an operator blocked
        /// from every action on this document has to test each relevant property.
        /// </summary>
        public static bool LIMIT_EXPENSE_HAPPEN_LOAD { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_HAPPEN_LOAD); } }

        /// <summary>
        /// LOAD flag for EXPENSE_ALLOCATE, read through GetValue with
        /// OperatorLimit.LIMIT_EXPENSE_ALLOCATE_LOAD. Like every property in the class it is
        /// static, so all callers share the same getter.
        /// </summary>
        public static bool LIMIT_EXPENSE_ALLOCATE_LOAD { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_ALLOCATE_LOAD); } }

        /// <summary>
        /// First FIXED_ entry in the LOAD group, keyed by OperatorLimit.LIMIT_FIXED_BUY_ITEMS_LOAD.
        /// Keep BUY_ITEMS, SALE_ITEMS and DEPRECIATION_ITEMS matched between property name and
        /// argument, since the three keys differ only in their middle word.
        /// </summary>
        public static bool LIMIT_FIXED_BUY_ITEMS_LOAD { get { return GetValue(OperatorLimit.LIMIT_FIXED_BUY_ITEMS_LOAD); } }

        /// <summary>
        /// LOAD flag for FIXED_SALE_ITEMS. It returns GetValue's bool as is. The getter neither
        /// inverts nor combines it with the BILL or VIEW flags for the same document kind.
        /// </summary>
        public static bool LIMIT_FIXED_SALE_ITEMS_LOAD { get { return GetValue(OperatorLimit.LIMIT_FIXED_SALE_ITEMS_LOAD); } }

        /// <summary>
        /// LOAD flag for FIXED_DEPRECIATION_ITEMS. Each read passes
        /// OperatorLimit.LIMIT_FIXED_DEPRECIATION_ITEMS_LOAD to GetValue. This makes it the third
        /// of the three FIXED_ kinds in this group.
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_ITEMS_LOAD { get { return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_ITEMS_LOAD); } }

        /// <summary>
        /// LOAD flag for CHANGE_PRICE. It is separate from LIMIT_CHANGE_PRICE_BILL_IMPORT, which
        /// reads its own OperatorLimit key. Restricting one of the two has no effect on the other
        /// as far as these getters go.
        /// </summary>
        public static bool LIMIT_CHANGE_PRICE_LOAD { get { return GetValue(OperatorLimit.LIMIT_CHANGE_PRICE_LOAD); } }

        /// <summary>
        /// LOAD flag for ACCOUNT_CREDENCE, keyed by OperatorLimit.LIMIT_ACCOUNT_CREDENCE_LOAD. Its
        /// position after CHANGE_PRICE matches the order used in the BILL, PASS, PRINT, EXPORT and
        /// MODIFY groups.
        /// </summary>
        public static bool LIMIT_ACCOUNT_CREDENCE_LOAD { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_CREDENCE_LOAD); } }

        /// <summary>
        /// LOAD flag for BUY_SHAREFEE, the first of the two sharing kinds. It reads
        /// OperatorLimit.LIMIT_BUY_SHAREFEE_LOAD each time. Nothing is stored between reads.
        /// </summary>
        public static bool LIMIT_BUY_SHAREFEE_LOAD { get { return GetValue(OperatorLimit.LIMIT_BUY_SHAREFEE_LOAD); } }

        /// <summary>
        /// Last LOAD getter, keyed by OperatorLimit.LIMIT_SALE_SHAREFEE_LOAD. The PRINT group that
        /// follows covers the same twelve document kinds in the same order.
        /// </summary>
        public static bool LIMIT_SALE_SHAREFEE_LOAD { get { return GetValue(OperatorLimit.LIMIT_SALE_SHAREFEE_LOAD); } }

        /// <summary>
        /// 其它应付：限制单据打印
        /// </summary>
        public static bool LIMIT_EXPENSE_PRINT { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_PRINT); } }

        /// <summary>
        /// 其它支出：限制单据打印
        /// </summary>
        public static bool LIMIT_CASH_EXPENSE_PRINT { get { return GetValue(OperatorLimit.LIMIT_CASH_EXPENSE_PRINT); } }

        /// <summary>
        /// 其它收入：限制单据打印
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_PRINT { get { return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_PRINT); } }

        /// <summary>
        /// 费用发生：限制单据打印
        /// </summary>
        public static bool LIMIT_EXPENSE_HAPPEN_PRINT { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_HAPPEN_PRINT); } }

        /// <summary>
        /// 费用分摊：限制单据打印
        /// </summary>
        public static bool LIMIT_EXPENSE_ALLOCATE_PRINT { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_ALLOCATE_PRINT); } }

        /// <summary>
        /// 开办费折固定资产：限制单据打印
        /// </summary>
        public static bool LIMIT_FIXED_BUY_ITEMS_PRINT { get { return GetValue(OperatorLimit.LIMIT_FIXED_BUY_ITEMS_PRINT); } }

        /// <summary>
        /// 销售费用折固定资产：限制单据打印
        /// </summary>
        public static bool LIMIT_FIXED_SALE_ITEMS_PRINT { get { return GetValue(OperatorLimit.LIMIT_FIXED_SALE_ITEMS_PRINT); } }

        /// <summary>
        /// 固定资产计提折旧：限制单据打印
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_ITEMS_PRINT { get { return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_ITEMS_PRINT); } }

        /// <summary>
        /// 汇率换算：限制单据打印
        /// </summary>
        public static bool LIMIT_CHANGE_PRICE_PRINT { get { return GetValue(OperatorLimit.LIMIT_CHANGE_PRICE_PRINT); } }

        /// <summary>
        /// 记账凭证：限制单据打印
        /// </summary>
        public static bool LIMIT_ACCOUNT_CREDENCE_PRINT { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_CREDENCE_PRINT); } }

        /// <summary>
        /// 采购应付账分摊：限制单据打印
        /// </summary>
        public static bool LIMIT_BUY_SHAREFEE_PRINT { get { return GetValue(OperatorLimit.LIMIT_BUY_SHAREFEE_PRINT); } }

        /// <summary>
        /// 销售应收账分摊：限制单据打印
        /// </summary>
        public static bool LIMIT_SALE_SHAREFEE_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_SHAREFEE_PRINT); } }

        /// <summary>
        /// 其它应付：限制单据导出
        /// </summary>
        public static bool LIMIT_EXPENSE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_EXPORT); } }

        /// <summary>
        /// 其它支出：限制单据导出
        /// </summary>
        public static bool LIMIT_CASH_EXPENSE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_CASH_EXPENSE_EXPORT); } }

        /// <summary>
        /// 其它收入：限制单据导出
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_EXPORT { get { return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_EXPORT); } }

        /// <summary>
        /// 费用发生：限制单据导出
        /// </summary>
        public static bool LIMIT_EXPENSE_HAPPEN_EXPORT { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_HAPPEN_EXPORT); } }

        /// <summary>
        /// 费用分摊：限制单据导出
        /// </summary>
        public static bool LIMIT_EXPENSE_ALLOCATE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_ALLOCATE_EXPORT); } }

        /// <summary>
        /// 开办费折固定资产：限制单据导出
        /// </summary>
        public static bool LIMIT_FIXED_BUY_ITEMS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_FIXED_BUY_ITEMS_EXPORT); } }

        /// <summary>
        /// 销售费用折固定资产：限制单据导出
        /// </summary>
        public static bool LIMIT_FIXED_SALE_ITEMS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_FIXED_SALE_ITEMS_EXPORT); } }

        /// <summary>
        /// 固定资产计提折旧：限制单据导出
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_ITEMS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_ITEMS_EXPORT); } }

        /// <summary>
        /// 汇率换算：限制单据导出
        /// </summary>
        public static bool LIMIT_CHANGE_PRICE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_CHANGE_PRICE_EXPORT); } }

        /// <summary>
        /// 记账凭证：限制单据导出
        /// </summary>
        public static bool LIMIT_ACCOUNT_CREDENCE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_CREDENCE_EXPORT); } }

        /// <summary>
        /// 采购应付账分摊：限制单据导出
        /// </summary>
        public static bool LIMIT_BUY_SHAREFEE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BUY_SHAREFEE_EXPORT); } }

        /// <summary>
        /// 销售应收账分摊：限制单据导出
        /// </summary>
        public static bool LIMIT_SALE_SHAREFEE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SALE_SHAREFEE_EXPORT); } }

        /// <summary>
        /// 其它应付：限制单据修改
        /// </summary>
        public static bool LIMIT_EXPENSE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_MODIFY); } }

        /// <summary>
        /// 其它支出：限制单据修改
        /// </summary>
        public static bool LIMIT_CASH_EXPENSE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_CASH_EXPENSE_MODIFY); } }

        /// <summary>
        /// 其它收入：限制单据修改
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_MODIFY { get { return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_MODIFY); } }

        /// <summary>
        /// 费用发生：限制单据修改
        /// </summary>
        public static bool LIMIT_EXPENSE_HAPPEN_MODIFY { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_HAPPEN_MODIFY); } }

        /// <summary>
        /// 费用分摊：限制单据修改
        /// </summary>
        public static bool LIMIT_EXPENSE_ALLOCATE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_ALLOCATE_MODIFY); } }

        /// <summary>
        /// 开办费折固定资产：限制单据修改
        /// </summary>
        public static bool LIMIT_FIXED_BUY_ITEMS_MODIFY { get { return GetValue(OperatorLimit.LIMIT_FIXED_BUY_ITEMS_MODIFY); } }

        /// <summary>
        /// 销售费用折固定资产：限制单据修改
        /// </summary>
        public static bool LIMIT_FIXED_SALE_ITEMS_MODIFY { get { return GetValue(OperatorLimit.LIMIT_FIXED_SALE_ITEMS_MODIFY); } }

        /// <summary>
        /// 固定资产计提折旧：限制单据修改
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_ITEMS_MODIFY { get { return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_ITEMS_MODIFY); } }

        /// <summary>
        /// 汇率换算：限制单据修改
        /// </summary>
        public static bool LIMIT_CHANGE_PRICE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_CHANGE_PRICE_MODIFY); } }

        /// <summary>
        /// 物流发货处理_批量打面单：限制批量打印面单
        /// </summary>
        public static bool LIMIT_MOREAPP_BATCHPRINTEXPRESSBILL { get { return GetValue(OperatorLimit.LIMIT_MOREAPP_BATCHPRINTEXPRESSBILL); } }

        /// <summary>
        /// 记账凭证：限制单据修改
        /// </summary>
        public static bool LIMIT_ACCOUNT_CREDENCE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_CREDENCE_MODIFY); } }

        /// <summary>
        /// 采购应付账分摊：限制单据修改
        /// </summary>
        public static bool LIMIT_BUY_SHAREFEE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_BUY_SHAREFEE_MODIFY); } }

        /// <summary>
        /// 销售应收账分摊：限制单据修改
        /// </summary>
        public static bool LIMIT_SALE_SHAREFEE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SALE_SHAREFEE_MODIFY); } }

        /// <summary>
        /// 其它应付：限制单据查看
        /// </summary>
        public static bool LIMIT_EXPENSE_VIEW { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_VIEW); } }

        /// <summary>
        /// 其它支出：限制单据查看
        /// </summary>
        public static bool LIMIT_CASH_EXPENSE_VIEW { get { return GetValue(OperatorLimit.LIMIT_CASH_EXPENSE_VIEW); } }

        /// <summary>
        /// 其它收入：限制单据查看
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_VIEW { get { return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_VIEW); } }

        /// <summary>
        /// 费用发生：限制单据查看
        /// </summary>
        public static bool LIMIT_EXPENSE_HAPPEN_VIEW { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_HAPPEN_VIEW); } }

        /// <summary>
        /// 费用分摊：限制单据查看
        /// </summary>
        public static bool LIMIT_EXPENSE_ALLOCATE_VIEW { get { return GetValue(OperatorLimit.LIMIT_EXPENSE_ALLOCATE_VIEW); } }

        /// <summary>
        /// 开办费折固定资产：限制单据查看
        /// </summary>
        public static bool LIMIT_FIXED_BUY_ITEMS_VIEW { get { return GetValue(OperatorLimit.LIMIT_FIXED_BUY_ITEMS_VIEW); } }

        /// <summary>
        /// 销售费用折固定资产：限制单据查看
        /// </summary>
        public static bool LIMIT_FIXED_SALE_ITEMS_VIEW { get { return GetValue(OperatorLimit.LIMIT_FIXED_SALE_ITEMS_VIEW); } }
        #endregion
    }
}
