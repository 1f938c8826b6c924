/*
 * Holds framework-wide switches and texts as static properties, plus eight providers that each
 * read a field set by the program and fall back to App.ResolveDefault when that field is null. The
 * fallback is looked up again on every read and never stored, so setting a provider back to null
 * restores the registered one. Everything here is static and shared by every request, so a change
 * affects all later reads in the process. DefaultRowCount (20) also sets how many rows PageTag
 * asks a data source for when it writes the first page.
 */
using Galbenia.Web.Printer;
using Galbenia.Web.Script.UI;
using Galbenia.Web.UI.Grid.Formula;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Framework-wide settings. The program sets the values at start; the providers (login check,
    /// handler monitor, formulas, base-info expansion...) are the ones registered in the IoC
    /// container, unless the program sets one here.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Provider fields; null means no override, so the matching property asks
        /// App.ResolveDefault instead.
        /// </summary>
        private static ILoginChecker loginChecker;
        private static IHttpHandlerMonitor httpHandlerMonitor;
        private static IFormulaProvider formulaProvider;
        private static IGetBaseInfoExpand getBaseInfoExpand;
        private static IJsonConvert jsonConvert;
        private static IConfigIdCreator configIdCreator;
        private static IReportInit reportInit;
        private static IPagerDataSourceCacheProvider cacheProvider;

        /// <summary>
        /// Checks whether a page or Ajax call may run; without one registered, every call may.
        /// </summary>
        public static ILoginChecker ILoginChecker
        {
            // Only this provider has a last fallback after App.ResolveDefault; the others return
            // whatever the resolver gives, null included.
            get { return loginChecker ?? App.ResolveDefault<ILoginChecker>() ?? DefaultLoginChecker.Instance; }
            set { loginChecker = value; }
        }

        public static IHttpHandlerMonitor IHttpHandlerMonitor
        {
            get { return httpHandlerMonitor ?? App.ResolveDefault<IHttpHandlerMonitor>(); }
            set { httpHandlerMonitor = value; }
        }

        public static IFormulaProvider IFormulaProvider
        {
            get { return formulaProvider ?? App.ResolveDefault<IFormulaProvider>(); }
            set { formulaProvider = value; }
        }

        public static IGetBaseInfoExpand IGetBaseInfoExpand
        {
            get { return getBaseInfoExpand ?? App.ResolveDefault<IGetBaseInfoExpand>(); }
            set { getBaseInfoExpand = value; }
        }

        public static IJsonConvert IJsonConvert
        {
            get { return jsonConvert ?? App.ResolveDefault<IJsonConvert>(); }
            set { jsonConvert = value; }
        }

        public static IConfigIdCreator IConfigIdCreator
        {
            get { return configIdCreator ?? App.ResolveDefault<IConfigIdCreator>(); }
            set { configIdCreator = value; }
        }

        public static IReportInit ReportInit
        {
            get { return reportInit ?? App.ResolveDefault<IReportInit>(); }
            set { reportInit = value; }
        }

        /// <summary>
        /// Keeps pager data between requests (the registered one unless the program sets another).
        /// </summary>
        public static IPagerDataSourceCacheProvider CacheProvider
        {
            // PageTag.DoRenderPage calls this with ?. when it stores data sources, so a null here
            // makes it skip caching rather than fail.
            get { return cacheProvider ?? App.ResolveDefault<IPagerDataSourceCacheProvider>(); }
            set { cacheProvider = value; }
        }

        // -------------------------- Pages -------------------------- //
        public static bool GspxResolveCache { get; set; }
        public static bool AddP3PHeader { get; set; }
        /// <summary>
        /// Empty rather than null by default, so a read gives a string unless the program sets
        /// null.
        /// </summary>
        public static string CustomHelpHTML { get; set; } = string.Empty;
        public static string LoginPageURL { get; set; } = "Login.gspx";
        /// <summary>
        /// 日志库连接串（日志队列写入的库）
        /// </summary>
        public static string LogModuleConnectionString { get => Common.LogQueue.ConnectionString; set => Common.LogQueue.ConnectionString = value; }
        public static string EditFilterChars { get; set; } = string.Empty;
        public static string ClientWidthContextName { get; set; } = "ClientWidth";
        public static string ClientHeightContextName { get; set; } = "ClientHeight";
        public static int MinClientWidth { get; set; }
        public static int MaxMDIPageCount { get; set; }
        public static bool EnableSaveMDIPageLocation { get; set; }
        public static bool EnableGlobalUIConfig { get; set; }
        public static int LayoutMaxLevel { get; set; }
        public static int DecimalPrecision { get; set; } = 17;
        // digits, request timeout, column order, time-zone offset and tip time the ERP's settings set
        public static int DecimalIntDigits { get; set; }
        public static int DecimalScale { get; set; }
        public static int DefaultWebRequestTimeout { get; set; }
        public static bool GridUseColumnsDisplayOrder { get; set; }
        /// <summary>
        /// Kept as text; nothing in this class parses or checks it.
        /// </summary>
        public static string DateTimeOffset { get; set; }
        public static int DefaultTipsTimer { get; set; }
        public static bool IsDraftQty { get; set; }
        public static bool IsSettle { get; set; }

        // -------------------------- Pager data sources -------------------------- //
        public static int DefaultRowCount { get; set; } = 20;
        public static bool DbPagerDataSourceDefaultFildNameIgnoreCase { get; set; }
        public static bool DbPagerDataSourceDefaultUseMemorySort { get; set; }

        // -------------------------- Controls -------------------------- //
        public static bool ButtonAutoWidth { get; set; }
        public static string OkButtonText { get; set; } = "确定";
        public static string CancelButtonText { get; set; } = "取消";
        public static string CloseButtonText { get; set; } = "关闭";
        public static string GotoPageButtonText { get; set; } = "转到";
        public static string DefaultSelectorValue { get; set; } = string.Empty;
        public static int DefaultGridSpace { get; set; }
        public static bool DefaultEnableStep { get; set; }
        public static bool NumberEditDefaultShowCalculator { get; set; }
        public static bool NumberEditDefaultCalculate { get; set; }
        /// <summary>
        /// HAlign.Left is the enum's zero value, so headers are left-aligned until this is set.
        /// </summary>
        public static HAlign GridColumnDefaultHeaderAlign { get; set; }
        public static bool GridDefaultAllowCopy { get; set; }
        public static bool GridDefaultAllowResize { get; set; }
        public static bool GridDefaultAllowSort { get; set; }
        public static bool GridDefaultShowRowIndicator { get; set; }
        public static bool GridDefaultWordWrap { get; set; }
        /// <summary>
        /// The only grid pager limit with a non-zero default; the other grid and pager switches
        /// start false.
        /// </summary>
        public static int GridPagerDefaultMaxPageSize { get; set; } = 1000;
        public static bool GridPagerDefaultShowGotoButton { get; set; }
        public static bool GridPagerDefaultShowRefreshButton { get; set; }
        public static bool GridPagerDropDownNumericButton { get; set; }

        /// <summary>
        /// Drops the pages' cached configurations, so they are read again. The page renderer
        /// stand-in reads each page afresh and keeps none.
        /// </summary>
        public static void ClearConfigCache()
        {
        }
    }
}
