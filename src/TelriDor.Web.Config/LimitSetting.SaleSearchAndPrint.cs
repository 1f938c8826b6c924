/*
 * Exposes one read-only static bool flag per operator limit. Each getter hands its own
 * OperatorLimit member to the class's static GetValue and returns the result unchanged. Each
 * property name is spelled the same as the member it reads, including irregular spellings. No
 * value is stored or cached here, so every read calls GetValue again and reflects whatever
 * GetValue sees at that moment. No call order is needed: any flag can be read at any time, and the
 * declaration order has no effect at runtime.
 */
using TelriDor.Web.Core;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 限制配置 名单属性
    /// </summary>
    public static partial class LimitSetting
    {
        /// <summary>
        /// GetValue is called without a class qualifier, so it must be a static member of
        /// LimitSetting itself. Its result is returned directly as bool. A new flag follows this
        /// shape: a getter-only property whose name equals the OperatorLimit member it passes.
        /// Without a matching OperatorLimit member the file does not compile.
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_CHANGE_PRICE_DELETE { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_CHANGE_PRICE_DELETE); } }
        public static bool LIMIT_COMMISSION_SALE_GATHERING_DELETE { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_GATHERING_DELETE); } }
        /// <summary>
        /// The same DIYPEIZHI root is used three times: this _DELETE flag, LIMIT_DIYPEIZHI_SEARCH
        /// further down, and LIMIT_DIYPEIZHI_SEARCH_PRINT in the print block. Each reads a
        /// different OperatorLimit member, so a true value from one says nothing about the others.
        /// </summary>
        public static bool LIMIT_DIYPEIZHI_DELETE { get { return GetValue(OperatorLimit.LIMIT_DIYPEIZHI_DELETE); } }
        public static bool LIMIT_RETAIL_BACK_DELETE { get { return GetValue(OperatorLimit.LIMIT_RETAIL_BACK_DELETE); } }
        public static bool LIMIT_SEND_DELETE { get { return GetValue(OperatorLimit.LIMIT_SEND_DELETE); } }
        public static bool LIMIT_SEND_BACK_DELETE { get { return GetValue(OperatorLimit.LIMIT_SEND_BACK_DELETE); } }
        /// <summary>
        /// The three COMBINATION_*_DELETE flags differ only in the word after COMBINATION_. Each
        /// passes its own member to GetValue, so order, sale and sale-back deletion are checked
        /// separately. LIMIT_COMBINATION_ORDER_SEARCH below is another independent flag on the same
        /// root.
        /// </summary>
        public static bool LIMIT_COMBINATION_ORDER_DELETE { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_ORDER_DELETE); } }
        public static bool LIMIT_COMBINATION_SALE_DELETE { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_DELETE); } }
        public static bool LIMIT_COMBINATION_SALE_BACK_DELETE { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_BACK_DELETE); } }
        public static bool LIMIT_SALE_GOODS_EXCHANGE_DELETE { get { return GetValue(OperatorLimit.LIMIT_SALE_GOODS_EXCHANGE_DELETE); } }
        /// <summary>
        /// The _SEARCH flags start here. Each has the same one-line getter as the _DELETE flags
        /// above, so the suffix only changes which OperatorLimit member is passed. Nothing in this
        /// class links a search flag to the delete or print flag with the same root.
        /// </summary>
        public static bool LIMIT_PRICE_MANAGE_INFO_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PRICE_MANAGE_INFO_SEARCH); } }
        /// <summary>
        /// Adds an STYPE_ prefix to the root of LIMIT_PRICE_MANAGE_INFO_SEARCH and reads its own
        /// member. A caller that should honour both the plain and the STYPE_ variant must read both
        /// properties.
        /// </summary>
        public static bool LIMIT_STYPE_PRICE_MANAGE_INFO_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STYPE_PRICE_MANAGE_INFO_SEARCH); } }
        /// <summary>
        /// Its print counterpart further down is named LIMIT_PRICE_TRACK_SEARCH_PRINT and keeps the
        /// _SEARCH part. So a print flag's name cannot always be built by replacing _SEARCH with
        /// _PRINT; look up the exact spelling.
        /// </summary>
        public static bool LIMIT_PRICE_TRACK_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PRICE_TRACK_SEARCH); } }
        public static bool LIMIT_SALE_PROMOTION_PRICE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_PROMOTION_PRICE_SEARCH); } }
        public static bool LIMIT_PRICE_BASEINFO_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PRICE_BASEINFO_SEARCH); } }
        public static bool LIMIT_PRICE_RULE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_SEARCH); } }
        /// <summary>
        /// Its print counterpart is spelled LIMIT_PRICE_PROMOTIONALRULESEARCH_PRINT, with no
        /// underscore before SEARCH. The property names copy the OperatorLimit members exactly, so
        /// neither spelling can change on one side alone without breaking the build.
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTIONALRULE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTIONALRULE_SEARCH); } }
        public static bool LIMIT_PRICE_RULE_PRIORITY_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_PRIORITY_SEARCH); } }
        public static bool LIMIT_PRICE_RESPONSE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PRICE_RESPONSE_SEARCH); } }
        public static bool LIMIT_SALE_ORDER_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_SEARCH); } }
        /// <summary>
        /// The four COMMISSION_*_STAT_SEARCH flags differ only in the letters after COMMISSION_
        /// (WBP, WB, WK, WJ). Each passes its own member to GetValue, so reading one grants nothing
        /// for the other three.
        /// </summary>
        public static bool LIMIT_COMMISSION_WBP_STAT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_WBP_STAT_SEARCH); } }
        public static bool LIMIT_COMMISSION_WB_STAT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_WB_STAT_SEARCH); } }
        public static bool LIMIT_COMMISSION_WK_STAT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_WK_STAT_SEARCH); } }
        public static bool LIMIT_COMMISSION_WJ_STAT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_WJ_STAT_SEARCH); } }
        /// <summary>
        /// GIVE_P, GIVE_B and GIVE_E are three separate flags that differ by one letter.
        /// LIMIT_GIVEME_LINK_SEARCH after them has a different root, and its print flag drops the
        /// _SEARCH part that the three GIVE_ print flags keep.
        /// </summary>
        public static bool LIMIT_GIVE_P_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GIVE_P_SEARCH); } }
        public static bool LIMIT_GIVE_B_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GIVE_B_SEARCH); } }
        public static bool LIMIT_GIVE_E_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GIVE_E_SEARCH); } }
        public static bool LIMIT_GIVEME_LINK_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GIVEME_LINK_SEARCH); } }
        public static bool LIMIT_SALE_DAY_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_DAY_SEARCH); } }
        /// <summary>
        /// The name reads MOTH and matches the OperatorLimit member of the same spelling; the print
        /// flag LIMIT_SALE_MOTH_PRINT uses the same root. Correcting the spelling in only one place
        /// breaks compilation.
        /// </summary>
        public static bool LIMIT_SALE_MOTH_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_MOTH_SEARCH); } }
        public static bool LIMIT_SALE_REPORT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_REPORT_SEARCH); } }
        public static bool LIMIT_GOODS_SALE_STAT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GOODS_SALE_STAT_SEARCH); } }
        public static bool LIMIT_CLIENT_SALE_STAT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_CLIENT_SALE_STAT_SEARCH); } }
        public static bool LIMIT_EMPLOYEE_SALE_STAT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_STAT_SEARCH); } }
        public static bool LIMIT_STOCK_SALE_STAT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCK_SALE_STAT_SEARCH); } }
        public static bool LIMIT_AREA_SALE_STAT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_AREA_SALE_STAT_SEARCH); } }
        public static bool LIMIT_SALE_COST_ASSAY_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_COST_ASSAY_SEARCH); } }
        public static bool LIMIT_PTYPE_SALE_SORT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PTYPE_SALE_SORT_SEARCH); } }
        public static bool LIMIT_CLIENT_SALE_SORT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_CLIENT_SALE_SORT_SEARCH); } }
        public static bool LIMIT_EMPLOYEE_SALE_SORT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_SORT_SEARCH); } }
        public static bool LIMIT_STOCK_SALE_SORT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCK_SALE_SORT_SEARCH); } }
        public static bool LIMIT_DEP_SALE_SORT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_DEP_SALE_SORT_SEARCH); } }
        public static bool LIMIT_SALE_DISTRIBUTING_STAT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_DISTRIBUTING_STAT_SEARCH); } }
        public static bool LIMIT_AREA_SALE_SORT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_AREA_SALE_SORT_SEARCH); } }
        public static bool LIMIT_SALABLE_PTYPE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALABLE_PTYPE_SEARCH); } }
        public static bool LIMIT_UNSALABLE_PTYPE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_UNSALABLE_PTYPE_SEARCH); } }
        public static bool LIMIT_BTYPE_SALE_DIST_SEARCH { get { return GetValue(OperatorLimit.LIMIT_BTYPE_SALE_DIST_SEARCH); } }
        public static bool LIMIT_EMPLOYEE_SALE_DIST_SEARCH { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_DIST_SEARCH); } }
        public static bool LIMIT_KTYPE_SALE_DIST_SEARCH { get { return GetValue(OperatorLimit.LIMIT_KTYPE_SALE_DIST_SEARCH); } }
        public static bool LIMIT_DEPARTMENT_SALE_DIST_SEARCH { get { return GetValue(OperatorLimit.LIMIT_DEPARTMENT_SALE_DIST_SEARCH); } }
        public static bool LIMIT_AREATYPE_SALE_DIST_SEARCH { get { return GetValue(OperatorLimit.LIMIT_AREATYPE_SALE_DIST_SEARCH); } }
        public static bool LIMIT_SINGLE_PRODUCT_ANALYSE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SINGLE_PRODUCT_ANALYSE_SEARCH); } }
        public static bool LIMIT_SALE_ORDER_ALERM_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_ALERM_SEARCH); } }
        public static bool LIMIT_SALE_PTYPEMONTH_COMP_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_PTYPEMONTH_COMP_SEARCH); } }
        /// <summary>
        /// Starts with IMIT_ rather than LIMIT_, like the OperatorLimit member it reads and the
        /// print flag IMIT_SALE_PTYPEMONTH_ANALYZE_PRINT. Searches for names starting LIMIT_ will
        /// not find these two.
        /// </summary>
        public static bool IMIT_SALE_PTYPEMONTH_ANALYZE_SEARCH { get { return GetValue(OperatorLimit.IMIT_SALE_PTYPEMONTH_ANALYZE_SEARCH); } }
        public static bool LIMIT_SALE_BTYPEMONTH_ANALYZE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_BTYPEMONTH_ANALYZE_SEARCH); } }
        public static bool LIMIT_SALE_CURRENT_CHART_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_CURRENT_CHART_SEARCH); } }
        public static bool LIMIT_LOSEBTYPEANSI_SEARCH { get { return GetValue(OperatorLimit.LIMIT_LOSEBTYPEANSI_SEARCH); } }
        public static bool LIMIT_SALE_STAT_STOCK_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_STAT_STOCK_SEARCH); } }
        public static bool LIMIT_EMPLOYEE_SALE_REVIEW_SEARCH { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_REVIEW_SEARCH); } }
        public static bool LIMIT_SALE_ORDER_SUMINFO_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_SUMINFO_SEARCH); } }
        public static bool LIMIT_SALE_ORDER_GROUPMX_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_GROUPMX_SEARCH); } }
        public static bool LIMIT_PTYPE_SALE_SUM_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PTYPE_SALE_SUM_SEARCH); } }
        public static bool LIMIT_CLIENT_SALE_SUM_SEARCH { get { return GetValue(OperatorLimit.LIMIT_CLIENT_SALE_SUM_SEARCH); } }
        public static bool LIMIT_SALE_PREFERENCEMONEY_SUM_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_PREFERENCEMONEY_SUM_SEARCH); } }
        public static bool LIMIT_NOTCOMPLETE_SALE_ORDER_SEARCH { get { return GetValue(OperatorLimit.LIMIT_NOTCOMPLETE_SALE_ORDER_SEARCH); } }
        public static bool LIMIT_SALE_PLAN_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_PLAN_SEARCH); } }
        public static bool LIMIT_SALE_PLAN_EXEC_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_PLAN_EXEC_SEARCH); } }
        public static bool LIMIT_SALE_PLAN_DATERANGE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_PLAN_DATERANGE_SEARCH); } }
        public static bool LIMIT_STYPE_SALE_INFO_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STYPE_SALE_INFO_SEARCH); } }
        public static bool LIMIT_DTYPE_SALE_INFO_SEARCH { get { return GetValue(OperatorLimit.LIMIT_DTYPE_SALE_INFO_SEARCH); } }
        public static bool LIMIT_ETYPE_SALE_INFO_SEARCH { get { return GetValue(OperatorLimit.LIMIT_ETYPE_SALE_INFO_SEARCH); } }
        /// <summary>
        /// Independent of LIMIT_DIYPEIZHI_DELETE above: each reads a different member. A screen
        /// that lists records and also deletes them needs both checks.
        /// </summary>
        public static bool LIMIT_DIYPEIZHI_SEARCH { get { return GetValue(OperatorLimit.LIMIT_DIYPEIZHI_SEARCH); } }
        public static bool LIMIT_EMPLOYEE_SALETYPE_ANALYZE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALETYPE_ANALYZE_SEARCH); } }
        public static bool LIMIT_PTYPE_SALETYPE_ANALYZE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PTYPE_SALETYPE_ANALYZE_SEARCH); } }
        public static bool LIMIT_SINGLE_PTYPE_ANALYZE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SINGLE_PTYPE_ANALYZE_SEARCH); } }
        public static bool LIMIT_FREEITEM_SALE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_FREEITEM_SALE_SEARCH); } }
        public static bool LIMIT_COMMISSIONSALEGATHERING_DETAIL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_COMMISSIONSALEGATHERING_DETAIL_SEARCH); } }
        /// <summary>
        /// From here to the end of the search block the flags cover store, POS, cashier,
        /// combination, serial and deposit reports. They use the same getter shape, and their
        /// position in the list does not affect lookup.
        /// </summary>
        public static bool LIMIT_SALE_STORESALESTATISTICS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_STORESALESTATISTICS_SEARCH); } }
        public static bool LIMIT_SALE_POSSALESTATISTICS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_POSSALESTATISTICS_SEARCH); } }
        public static bool LIMIT_SALE_CASHIERSALESTATISTICS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_CASHIERSALESTATISTICS_SEARCH); } }
        public static bool LIMIT_SALE_STORESALESTATISTICSDETAIL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALE_STORESALESTATISTICSDETAIL_SEARCH); } }
        public static bool LIMIT_SALEREPORT_SENDPTYPESTATISTICS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALEREPORT_SENDPTYPESTATISTICS_SEARCH); } }
        public static bool LIMIT_SALESMAN_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALESMAN_SEARCH); } }
        /// <summary>
        /// Shares the COMBINATION_ORDER root with LIMIT_COMBINATION_ORDER_DELETE above but reads a
        /// separate member. A true search flag does not imply that deletion is allowed, and the
        /// reverse also holds.
        /// </summary>
        public static bool LIMIT_COMBINATION_ORDER_SEARCH { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_ORDER_SEARCH); } }
        public static bool LIMIT_COMBINATION_ORDER_SUM_SEARCH { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_ORDER_SUM_SEARCH); } }
        public static bool LIMIT_COMBINATION_STATISTICS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_STATISTICS_SEARCH); } }
        public static bool LIMIT_COMBINATION_STATISTICSDETAILS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_STATISTICSDETAILS_SEARCH); } }
        public static bool LIMIT_COMBINATION_STOCK_SEARCH { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_STOCK_SEARCH); } }
        public static bool LIMIT_SERIAL_SALESSTATISTICS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SERIAL_SALESSTATISTICS_SEARCH); } }
        public static bool LIMIT_STOREMONTHLYSALESANALYSISREPORT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOREMONTHLYSALESANALYSISREPORT_SEARCH); } }
        public static bool LIMIT_STOREDEPOSITSTATISTICS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOREDEPOSITSTATISTICS_SEARCH); } }
        public static bool LIMIT_STOREDEPOSITDETAILS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOREDEPOSITDETAILS_SEARCH); } }
        /// <summary>
        /// The print flags start here. Each print getter calls GetValue with its own member and
        /// never consults the matching search flag. A caller that should allow printing only when
        /// searching is also allowed must read both properties and combine them itself.
        /// </summary>
        public static bool LIMIT_PRICE_MANAGE_INFO_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_MANAGE_INFO_PRINT); } }
        public static bool LIMIT_STYPE_PRICE_MANAGE_INFO_PRINT { get { return GetValue(OperatorLimit.LIMIT_STYPE_PRICE_MANAGE_INFO_PRINT); } }
        /// <summary>
        /// Keeps the _SEARCH part in a print flag name, as do several neighbours
        /// (LIMIT_PRICE_BASEINFO_SEARCH_PRINT, LIMIT_PRICE_RULE_SEARCH_PRINT). Others, such as
        /// LIMIT_SALE_PROMOTION_PRICE_PRINT, do not. Each name must match its OperatorLimit member
        /// exactly.
        /// </summary>
        public static bool LIMIT_PRICE_TRACK_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_TRACK_SEARCH_PRINT); } }
        public static bool LIMIT_SALE_PROMOTION_PRICE_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_PROMOTION_PRICE_PRINT); } }
        public static bool LIMIT_PRICE_BASEINFO_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_BASEINFO_SEARCH_PRINT); } }
        public static bool LIMIT_PRICE_RULE_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_SEARCH_PRINT); } }
        /// <summary>
        /// PROMOTIONALRULESEARCH is written without an underscore here but as
        /// PROMOTIONALRULE_SEARCH in the search flag. The two names are independent identifiers and
        /// must each match their own member.
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTIONALRULESEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTIONALRULESEARCH_PRINT); } }
        public static bool LIMIT_PRICE_RULE_PRIORITY_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_PRIORITY_SEARCH_PRINT); } }
        public static bool LIMIT_PRICE_RESPONSE_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_RESPONSE_SEARCH_PRINT); } }
        public static bool LIMIT_SALE_ORDER_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_SEARCH_PRINT); } }
        /// <summary>
        /// These four commission print flags mirror the four search flags with _PRINT added after
        /// _SEARCH. As above, each reads a separate member, so the letter codes are never
        /// interchangeable.
        /// </summary>
        public static bool LIMIT_COMMISSION_WBP_STAT_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_WBP_STAT_SEARCH_PRINT); } }
        public static bool LIMIT_COMMISSION_WB_STAT_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_WB_STAT_SEARCH_PRINT); } }
        public static bool LIMIT_COMMISSION_WK_STAT_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_WK_STAT_SEARCH_PRINT); } }
        public static bool LIMIT_COMMISSION_WJ_STAT_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_WJ_STAT_SEARCH_PRINT); } }
        /// <summary>
        /// The three GIVE_ print flags end in _SEARCH_PRINT. The next flag,
        /// LIMIT_GIVEME_LINK_PRINT, ends in plain _PRINT even though its search flag ends in
        /// _SEARCH, so the naming pattern changes within this small group.
        /// </summary>
        public static bool LIMIT_GIVE_P_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_GIVE_P_SEARCH_PRINT); } }
        public static bool LIMIT_GIVE_B_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_GIVE_B_SEARCH_PRINT); } }
        public static bool LIMIT_GIVE_E_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_GIVE_E_SEARCH_PRINT); } }
        public static bool LIMIT_GIVEME_LINK_PRINT { get { return GetValue(OperatorLimit.LIMIT_GIVEME_LINK_PRINT); } }
        public static bool LIMIT_SALE_DAY_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_DAY_PRINT); } }
        public static bool LIMIT_SALE_MOTH_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_MOTH_PRINT); } }
        public static bool LIMIT_SALE_REPORT_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_REPORT_PRINT); } }
        public static bool LIMIT_GOODS_SALE_STAT_PRINT { get { return GetValue(OperatorLimit.LIMIT_GOODS_SALE_STAT_PRINT); } }
        public static bool LIMIT_CLIENT_SALE_STAT_PRINT { get { return GetValue(OperatorLimit.LIMIT_CLIENT_SALE_STAT_PRINT); } }
        public static bool LIMIT_EMPLOYEE_SALE_STAT_PRINT { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_STAT_PRINT); } }
        public static bool LIMIT_STOCK_SALE_STAT_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCK_SALE_STAT_PRINT); } }
        public static bool LIMIT_AREA_SALE_STAT_PRINT { get { return GetValue(OperatorLimit.LIMIT_AREA_SALE_STAT_PRINT); } }
        public static bool LIMIT_SALE_COST_ASSAY_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_COST_ASSAY_PRINT); } }
        public static bool LIMIT_PTYPE_SALE_SORT_PRINT { get { return GetValue(OperatorLimit.LIMIT_PTYPE_SALE_SORT_PRINT); } }
        public static bool LIMIT_CLIENT_SALE_SORT_PRINT { get { return GetValue(OperatorLimit.LIMIT_CLIENT_SALE_SORT_PRINT); } }
        public static bool LIMIT_EMPLOYEE_SALE_SORT_PRINT { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_SORT_PRINT); } }
        public static bool LIMIT_STOCK_SALE_SORT_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCK_SALE_SORT_PRINT); } }
        public static bool LIMIT_DEP_SALE_SORT_PRINT { get { return GetValue(OperatorLimit.LIMIT_DEP_SALE_SORT_PRINT); } }
        public static bool LIMIT_SALE_DISTRIBUTING_STAT_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_DISTRIBUTING_STAT_PRINT); } }
        public static bool LIMIT_AREA_SALE_SORT_PRINT { get { return GetValue(OperatorLimit.LIMIT_AREA_SALE_SORT_PRINT); } }
        public static bool LIMIT_SALABLE_PTYPE_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALABLE_PTYPE_PRINT); } }
        public static bool LIMIT_UNSALABLE_PTYPE_PRINT { get { return GetValue(OperatorLimit.LIMIT_UNSALABLE_PTYPE_PRINT); } }
        public static bool LIMIT_BTYPE_SALE_DIST_PRINT { get { return GetValue(OperatorLimit.LIMIT_BTYPE_SALE_DIST_PRINT); } }
        public static bool LIMIT_EMPLOYEE_SALE_DIST_PRINT { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_DIST_PRINT); } }
        public static bool LIMIT_KTYPE_SALE_DIST_PRINT { get { return GetValue(OperatorLimit.LIMIT_KTYPE_SALE_DIST_PRINT); } }
        public static bool LIMIT_DEPARTMENT_SALE_DIST_PRINT { get { return GetValue(OperatorLimit.LIMIT_DEPARTMENT_SALE_DIST_PRINT); } }
        public static bool LIMIT_AREATYPE_SALE_DIST_PRINT { get { return GetValue(OperatorLimit.LIMIT_AREATYPE_SALE_DIST_PRINT); } }
        public static bool LIMIT_SINGLE_PRODUCT_ANALYSE_PRINT { get { return GetValue(OperatorLimit.LIMIT_SINGLE_PRODUCT_ANALYSE_PRINT); } }
        public static bool LIMIT_SALE_ORDER_ALERM_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_ALERM_PRINT); } }
        public static bool LIMIT_SALE_PTYPEMONTH_COMP_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_PTYPEMONTH_COMP_PRINT); } }
        /// <summary>
        /// Keeps the IMIT_ prefix of its search flag. It reads
        /// OperatorLimit.IMIT_SALE_PTYPEMONTH_ANALYZE_PRINT, a member separate from the search one,
        /// so granting the search does not grant printing.
        /// </summary>
        public static bool IMIT_SALE_PTYPEMONTH_ANALYZE_PRINT { get { return GetValue(OperatorLimit.IMIT_SALE_PTYPEMONTH_ANALYZE_PRINT); } }
        public static bool LIMIT_SALE_BTYPEMONTH_ANALYZE_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_BTYPEMONTH_ANALYZE_PRINT); } }
        public static bool LIMIT_LOSEBTYPEANSI_PRINT { get { return GetValue(OperatorLimit.LIMIT_LOSEBTYPEANSI_PRINT); } }
        public static bool LIMIT_SALE_STAT_STOCK_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_STAT_STOCK_PRINT); } }
        public static bool LIMIT_EMPLOYEE_SALE_REVIEW_PRINT { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_REVIEW_PRINT); } }
        public static bool LIMIT_SALE_ORDER_SUMINFO_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_SUMINFO_PRINT); } }
        public static bool LIMIT_SALE_ORDER_GROUPMX_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_GROUPMX_PRINT); } }
        public static bool LIMIT_PTYPE_SALE_SUM_PRINT { get { return GetValue(OperatorLimit.LIMIT_PTYPE_SALE_SUM_PRINT); } }
        public static bool LIMIT_CLIENT_SALE_SUM_PRINT { get { return GetValue(OperatorLimit.LIMIT_CLIENT_SALE_SUM_PRINT); } }
        public static bool LIMIT_SALE_PREFERENCEMONEY_SUM_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_PREFERENCEMONEY_SUM_PRINT); } }
        public static bool LIMIT_NOTCOMPLETE_SALE_ORDER_PRINT { get { return GetValue(OperatorLimit.LIMIT_NOTCOMPLETE_SALE_ORDER_PRINT); } }
        public static bool LIMIT_SALE_PLAN_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_PLAN_PRINT); } }
        public static bool LIMIT_SALE_PLAN_EXEC_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_PLAN_EXEC_PRINT); } }
        public static bool LIMIT_SALE_PLAN_DATERANGE_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_PLAN_DATERANGE_PRINT); } }
        public static bool LIMIT_STYPE_SALE_INFO_PRINT { get { return GetValue(OperatorLimit.LIMIT_STYPE_SALE_INFO_PRINT); } }
        public static bool LIMIT_DTYPE_SALE_INFO_PRINT { get { return GetValue(OperatorLimit.LIMIT_DTYPE_SALE_INFO_PRINT); } }
        public static bool LIMIT_ETYPE_SALE_INFO_PRINT { get { return GetValue(OperatorLimit.LIMIT_ETYPE_SALE_INFO_PRINT); } }
        /// <summary>
        /// Completes the DIYPEIZHI trio with the delete and search flags. Its name keeps _SEARCH
        /// before _PRINT, unlike the STYPE/DTYPE/ETYPE print flags just above it, which end in
        /// _INFO_PRINT.
        /// </summary>
        public static bool LIMIT_DIYPEIZHI_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_DIYPEIZHI_SEARCH_PRINT); } }
        /// <summary>
        /// The last flag uses the same getter shape as every other entry. A new entry placed after
        /// it needs only a same-named OperatorLimit member, because GetValue is looked up by that
        /// member alone and not by position.
        /// </summary>
        public static bool LIMIT_EMPLOYEE_SALETYPE_ANALYZE_PRINT { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALETYPE_ANALYZE_PRINT); } }
    }
}
