/*
 * Exposes a flat set of static bool switches, each of which passes one OperatorLimit member to
 * GetValue and returns the answer unchanged. No property holds state or depends on another, so
 * reading one never changes the result of another and the order of reads does not matter. The
 * switches are grouped by action: report print switches, their export twins, price import and
 * modify, point-of-sale terminal and announcement actions, then purchasing documents split into
 * BILL, audit, PASS and LOAD switches. A caller gates each user action by reading the one property
 * that names it.
 */
using TelriDor.Web.Caches;

namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {
        /// <summary>
        /// Each property is expression-bodied, so GetValue runs on every read and this class keeps
        /// no result of its own. Read the property at the point of the check, not once at startup,
        /// so any change GetValue reports is picked up.
        /// </summary>
        public static bool LIMIT_PTYPE_SALETYPE_ANALYZE_PRINT => GetValue(OperatorLimit.LIMIT_PTYPE_SALETYPE_ANALYZE_PRINT);
        /// <summary>
        /// Each property name matches the OperatorLimit member it passes, character for character,
        /// so a search for either name finds this line. A copied line with only one side edited
        /// still compiles and quietly checks a different permission.
        /// </summary>
        public static bool LIMIT_SINGLE_PTYPE_ANALYZE_PRINT => GetValue(OperatorLimit.LIMIT_SINGLE_PTYPE_ANALYZE_PRINT);
        public static bool LIMIT_FREEITEM_SALE_SEARCH_PRINT => GetValue(OperatorLimit.LIMIT_FREEITEM_SALE_SEARCH_PRINT);
        public static bool LIMIT_COMMISSIONSALEGATHERING_DETAIL_SEARCH_PRINT => GetValue(OperatorLimit.LIMIT_COMMISSIONSALEGATHERING_DETAIL_SEARCH_PRINT);
        public static bool LIMIT_SALE_STORESALESTATISTICS_PRINT => GetValue(OperatorLimit.LIMIT_SALE_STORESALESTATISTICS_PRINT);
        /// <summary>
        /// Store, POS and cashier statistics each have their own print switch. A screen that shows
        /// several of these views has to read each one rather than infer one answer from another.
        /// </summary>
        public static bool LIMIT_SALE_POSSALESTATISTICS_PRINT => GetValue(OperatorLimit.LIMIT_SALE_POSSALESTATISTICS_PRINT);
        public static bool LIMIT_SALE_CASHIERSALESTATISTICS_PRINT => GetValue(OperatorLimit.LIMIT_SALE_CASHIERSALESTATISTICS_PRINT);
        public static bool LIMIT_SALE_STORESALESTATISTICSDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_SALE_STORESALESTATISTICSDETAIL_PRINT);
        public static bool LIMIT_SALEREPORT_SENDPTYPESTATISTICS_PRINT => GetValue(OperatorLimit.LIMIT_SALEREPORT_SENDPTYPESTATISTICS_PRINT);
        /// <summary>
        /// LIMIT_SALESMAN_PRINT has a matching LIMIT_SALESMAN_EXPORT in the export twins further
        /// down, and the two go through the same GetValue path.
        /// </summary>
        public static bool LIMIT_SALESMAN_PRINT => GetValue(OperatorLimit.LIMIT_SALESMAN_PRINT);
        /// <summary>
        /// The five COMBINATION entries from here cover order, order sum, statistics, statistics
        /// details and stock. Each resolves separately, so a summary view and its detail view can
        /// get different answers.
        /// </summary>
        public static bool LIMIT_COMBINATION_ORDER_PRINT => GetValue(OperatorLimit.LIMIT_COMBINATION_ORDER_PRINT);
        public static bool LIMIT_COMBINATION_ORDER_SUM_PRINT => GetValue(OperatorLimit.LIMIT_COMBINATION_ORDER_SUM_PRINT);
        public static bool LIMIT_COMBINATION_STATISTICS_PRINT => GetValue(OperatorLimit.LIMIT_COMBINATION_STATISTICS_PRINT);
        public static bool LIMIT_COMBINATION_STATISTICSDETAILS_PRINT => GetValue(OperatorLimit.LIMIT_COMBINATION_STATISTICSDETAILS_PRINT);
        public static bool LIMIT_COMBINATION_STOCK_PRINT => GetValue(OperatorLimit.LIMIT_COMBINATION_STOCK_PRINT);
        public static bool LIMIT_SERIAL_SALESSTATISTICS_SEARCH_PRINT => GetValue(OperatorLimit.LIMIT_SERIAL_SALESSTATISTICS_SEARCH_PRINT);
        /// <summary>
        /// The store monthly analysis entry and the two store deposit entries close the print
        /// block. Each has an export twin at the end of the export block, with the same name except
        /// that EXPORT replaces PRINT.
        /// </summary>
        public static bool LIMIT_STOREMONTHLYSALESANALYSISREPORT_PRINT => GetValue(OperatorLimit.LIMIT_STOREMONTHLYSALESANALYSISREPORT_PRINT);
        public static bool LIMIT_STOREDEPOSITSTATISTICS_PRINT => GetValue(OperatorLimit.LIMIT_STOREDEPOSITSTATISTICS_PRINT);
        public static bool LIMIT_STOREDEPOSITDETAILS_PRINT => GetValue(OperatorLimit.LIMIT_STOREDEPOSITDETAILS_PRINT);
        /// <summary>
        /// This is where the export switches start. They mirror many of the print switches above,
        /// but each has its own OperatorLimit member, so allowing printing says nothing about
        /// allowing export.
        /// </summary>
        public static bool LIMIT_PRICE_MANAGE_INFO_EXPORT => GetValue(OperatorLimit.LIMIT_PRICE_MANAGE_INFO_EXPORT);
        /// <summary>
        /// Price management export comes in two forms, this STYPE one and the plain one above it.
        /// The same split appears in the import and modify group, where only the STYPE form has an
        /// import switch.
        /// </summary>
        public static bool LIMIT_STYPE_PRICE_MANAGE_INFO_EXPORT => GetValue(OperatorLimit.LIMIT_STYPE_PRICE_MANAGE_INFO_EXPORT);
        /// <summary>
        /// The price entries from here through the response search each guard a separate export,
        /// and none is derived from another. Granting rule search export, for example, leaves the
        /// promotional rule and priority exports to their own members.
        /// </summary>
        public static bool LIMIT_PRICE_TRACK_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_PRICE_TRACK_SEARCH_EXPORT);
        public static bool LIMIT_SALE_PROMOTION_PRICE_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_PROMOTION_PRICE_EXPORT);
        public static bool LIMIT_PRICE_BASEINFO_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_PRICE_BASEINFO_SEARCH_EXPORT);
        public static bool LIMIT_PRICE_RULE_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_PRICE_RULE_SEARCH_EXPORT);
        public static bool LIMIT_PRICE_PROMOTIONALRULESEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_PRICE_PROMOTIONALRULESEARCH_EXPORT);
        public static bool LIMIT_PRICE_RULE_PRIORITY_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_PRICE_RULE_PRIORITY_SEARCH_EXPORT);
        public static bool LIMIT_PRICE_RESPONSE_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_PRICE_RESPONSE_SEARCH_EXPORT);
        /// <summary>
        /// This sale order search export is distinct from the SUMINFO, GROUPMX and NOTCOMPLETE sale
        /// order exports further down, and each is checked on its own.
        /// </summary>
        public static bool LIMIT_SALE_ORDER_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_ORDER_SEARCH_EXPORT);
        /// <summary>
        /// The four commission statistics exports differ only in the WBP, WB, WK and WJ part of
        /// their names. Each one maps to the OperatorLimit member with exactly the same name.
        /// </summary>
        public static bool LIMIT_COMMISSION_WBP_STAT_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_COMMISSION_WBP_STAT_SEARCH_EXPORT);
        public static bool LIMIT_COMMISSION_WB_STAT_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_COMMISSION_WB_STAT_SEARCH_EXPORT);
        public static bool LIMIT_COMMISSION_WK_STAT_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_COMMISSION_WK_STAT_SEARCH_EXPORT);
        public static bool LIMIT_COMMISSION_WJ_STAT_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_COMMISSION_WJ_STAT_SEARCH_EXPORT);
        /// <summary>
        /// The GIVE entries for P, B and E and the GIVEME link entry are four separate members, and
        /// none of them stands in for the others.
        /// </summary>
        public static bool LIMIT_GIVE_P_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_GIVE_P_SEARCH_EXPORT);
        public static bool LIMIT_GIVE_B_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_GIVE_B_SEARCH_EXPORT);
        public static bool LIMIT_GIVE_E_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_GIVE_E_SEARCH_EXPORT);
        public static bool LIMIT_GIVEME_LINK_EXPORT => GetValue(OperatorLimit.LIMIT_GIVEME_LINK_EXPORT);
        /// <summary>
        /// Like the ALERM, LOSEBTYPEANSI and DIYPEIZHI entries below, LIMIT_SALE_MOTH_EXPORT is
        /// spelled the same way on both sides of the call, and callers must use that spelling.
        /// </summary>
        public static bool LIMIT_SALE_DAY_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_DAY_EXPORT);
        public static bool LIMIT_SALE_MOTH_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_MOTH_EXPORT);
        public static bool LIMIT_SALE_REPORT_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_REPORT_EXPORT);
        /// <summary>
        /// The STAT exports from here are split by dimension: goods, client, employee, stock and
        /// area. The SORT and DIST groups below repeat the split under their own members.
        /// </summary>
        public static bool LIMIT_GOODS_SALE_STAT_EXPORT => GetValue(OperatorLimit.LIMIT_GOODS_SALE_STAT_EXPORT);
        public static bool LIMIT_CLIENT_SALE_STAT_EXPORT => GetValue(OperatorLimit.LIMIT_CLIENT_SALE_STAT_EXPORT);
        public static bool LIMIT_EMPLOYEE_SALE_STAT_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_STAT_EXPORT);
        public static bool LIMIT_STOCK_SALE_STAT_EXPORT => GetValue(OperatorLimit.LIMIT_STOCK_SALE_STAT_EXPORT);
        public static bool LIMIT_AREA_SALE_STAT_EXPORT => GetValue(OperatorLimit.LIMIT_AREA_SALE_STAT_EXPORT);
        public static bool LIMIT_SALE_COST_ASSAY_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_COST_ASSAY_EXPORT);
        /// <summary>
        /// The SORT exports mirror the STAT exports above, with a department entry added. The area
        /// sort entry comes after the distribution statistics entry rather than beside the other
        /// sort entries, and this has no effect because each property stands alone.
        /// </summary>
        public static bool LIMIT_PTYPE_SALE_SORT_EXPORT => GetValue(OperatorLimit.LIMIT_PTYPE_SALE_SORT_EXPORT);
        public static bool LIMIT_CLIENT_SALE_SORT_EXPORT => GetValue(OperatorLimit.LIMIT_CLIENT_SALE_SORT_EXPORT);
        public static bool LIMIT_EMPLOYEE_SALE_SORT_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_SORT_EXPORT);
        public static bool LIMIT_STOCK_SALE_SORT_EXPORT => GetValue(OperatorLimit.LIMIT_STOCK_SALE_SORT_EXPORT);
        public static bool LIMIT_DEP_SALE_SORT_EXPORT => GetValue(OperatorLimit.LIMIT_DEP_SALE_SORT_EXPORT);
        public static bool LIMIT_SALE_DISTRIBUTING_STAT_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_DISTRIBUTING_STAT_EXPORT);
        public static bool LIMIT_AREA_SALE_SORT_EXPORT => GetValue(OperatorLimit.LIMIT_AREA_SALE_SORT_EXPORT);
        /// <summary>
        /// Salable and unsalable goods exports are two separate members, so the answer for one list
        /// says nothing about the other.
        /// </summary>
        public static bool LIMIT_SALABLE_PTYPE_EXPORT => GetValue(OperatorLimit.LIMIT_SALABLE_PTYPE_EXPORT);
        public static bool LIMIT_UNSALABLE_PTYPE_EXPORT => GetValue(OperatorLimit.LIMIT_UNSALABLE_PTYPE_EXPORT);
        /// <summary>
        /// The DIST group covers BTYPE, employee, KTYPE, department and AREATYPE, and each goes to
        /// GetValue under its own member.
        /// </summary>
        public static bool LIMIT_BTYPE_SALE_DIST_EXPORT => GetValue(OperatorLimit.LIMIT_BTYPE_SALE_DIST_EXPORT);
        public static bool LIMIT_EMPLOYEE_SALE_DIST_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_DIST_EXPORT);
        public static bool LIMIT_KTYPE_SALE_DIST_EXPORT => GetValue(OperatorLimit.LIMIT_KTYPE_SALE_DIST_EXPORT);
        public static bool LIMIT_DEPARTMENT_SALE_DIST_EXPORT => GetValue(OperatorLimit.LIMIT_DEPARTMENT_SALE_DIST_EXPORT);
        public static bool LIMIT_AREATYPE_SALE_DIST_EXPORT => GetValue(OperatorLimit.LIMIT_AREATYPE_SALE_DIST_EXPORT);
        public static bool LIMIT_SINGLE_PRODUCT_ANALYSE_EXPORT => GetValue(OperatorLimit.LIMIT_SINGLE_PRODUCT_ANALYSE_EXPORT);
        public static bool LIMIT_SALE_ORDER_ALERM_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_ORDER_ALERM_EXPORT);
        /// <summary>
        /// This month comparison export and the month analysis exports on the next lines are
        /// separate members. The PTYPE analysis export is reached through the IMIT_ spelling, while
        /// the BTYPE one uses the usual LIMIT_ prefix.
        /// </summary>
        public static bool LIMIT_SALE_PTYPEMONTH_COMP_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_PTYPEMONTH_COMP_EXPORT);
        /// <summary>
        /// The property and the OperatorLimit member share this spelling exactly. Renaming only one
        /// side breaks the build, and renaming both changes the name callers use.
        /// </summary>
        public static bool IMIT_SALE_PTYPEMONTH_ANALYZE_EXPORT => GetValue(OperatorLimit.IMIT_SALE_PTYPEMONTH_ANALYZE_EXPORT);
        public static bool LIMIT_SALE_BTYPEMONTH_ANALYZE_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_BTYPEMONTH_ANALYZE_EXPORT);
        public static bool LIMIT_LOSEBTYPEANSI_EXPORT => GetValue(OperatorLimit.LIMIT_LOSEBTYPEANSI_EXPORT);
        public static bool LIMIT_SALE_STAT_STOCK_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_STAT_STOCK_EXPORT);
        public static bool LIMIT_EMPLOYEE_SALE_REVIEW_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALE_REVIEW_EXPORT);
        /// <summary>
        /// The SUMINFO and GROUPMX sale order exports are separate members, so an operator can get
        /// different answers for the summary export and the grouped export.
        /// </summary>
        public static bool LIMIT_SALE_ORDER_SUMINFO_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_ORDER_SUMINFO_EXPORT);
        public static bool LIMIT_SALE_ORDER_GROUPMX_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_ORDER_GROUPMX_EXPORT);
        /// <summary>
        /// Sum exports exist for goods, client and preference money only. Unlike the STAT and SORT
        /// groups, this group has no employee, stock or area entry.
        /// </summary>
        public static bool LIMIT_PTYPE_SALE_SUM_EXPORT => GetValue(OperatorLimit.LIMIT_PTYPE_SALE_SUM_EXPORT);
        public static bool LIMIT_CLIENT_SALE_SUM_EXPORT => GetValue(OperatorLimit.LIMIT_CLIENT_SALE_SUM_EXPORT);
        public static bool LIMIT_SALE_PREFERENCEMONEY_SUM_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_PREFERENCEMONEY_SUM_EXPORT);
        public static bool LIMIT_NOTCOMPLETE_SALE_ORDER_EXPORT => GetValue(OperatorLimit.LIMIT_NOTCOMPLETE_SALE_ORDER_EXPORT);
        /// <summary>
        /// The three sale plan entries cover the plan itself, its execution and a date range view,
        /// and each has its own member.
        /// </summary>
        public static bool LIMIT_SALE_PLAN_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_PLAN_EXPORT);
        public static bool LIMIT_SALE_PLAN_EXEC_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_PLAN_EXEC_EXPORT);
        public static bool LIMIT_SALE_PLAN_DATERANGE_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_PLAN_DATERANGE_EXPORT);
        /// <summary>
        /// The STYPE, DTYPE and ETYPE sale info exports follow the same one-member-per-property
        /// pattern and are read independently.
        /// </summary>
        public static bool LIMIT_STYPE_SALE_INFO_EXPORT => GetValue(OperatorLimit.LIMIT_STYPE_SALE_INFO_EXPORT);
        public static bool LIMIT_DTYPE_SALE_INFO_EXPORT => GetValue(OperatorLimit.LIMIT_DTYPE_SALE_INFO_EXPORT);
        public static bool LIMIT_ETYPE_SALE_INFO_EXPORT => GetValue(OperatorLimit.LIMIT_ETYPE_SALE_INFO_EXPORT);
        public static bool LIMIT_DIYPEIZHI_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_DIYPEIZHI_SEARCH_EXPORT);
        /// <summary>
        /// The employee sale type analysis export has no print entry in the print block, while the
        /// PTYPE export on the next line does. So only the PTYPE variant can be checked for both
        /// actions.
        /// </summary>
        public static bool LIMIT_EMPLOYEE_SALETYPE_ANALYZE_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_SALETYPE_ANALYZE_EXPORT);
        public static bool LIMIT_PTYPE_SALETYPE_ANALYZE_EXPORT => GetValue(OperatorLimit.LIMIT_PTYPE_SALETYPE_ANALYZE_EXPORT);
        /// <summary>
        /// These export entries pair with the print entries near the top of the class. Keep the two
        /// lists in step when a report gains or loses one action.
        /// </summary>
        public static bool LIMIT_SINGLE_PTYPE_ANALYZE_EXPORT => GetValue(OperatorLimit.LIMIT_SINGLE_PTYPE_ANALYZE_EXPORT);
        /// <summary>
        /// From here the export entries follow the print block in the same order, one for one, so
        /// the two blocks can be compared line by line to find a missing twin.
        /// </summary>
        public static bool LIMIT_FREEITEM_SALE_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_FREEITEM_SALE_SEARCH_EXPORT);
        public static bool LIMIT_COMMISSIONSALEGATHERING_DETAIL_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_COMMISSIONSALEGATHERING_DETAIL_SEARCH_EXPORT);
        public static bool LIMIT_SALE_STORESALESTATISTICS_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_STORESALESTATISTICS_EXPORT);
        public static bool LIMIT_SALE_POSSALESTATISTICS_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_POSSALESTATISTICS_EXPORT);
        public static bool LIMIT_SALE_CASHIERSALESTATISTICS_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_CASHIERSALESTATISTICS_EXPORT);
        public static bool LIMIT_SALE_STORESALESTATISTICSDETAIL_EXPORT => GetValue(OperatorLimit.LIMIT_SALE_STORESALESTATISTICSDETAIL_EXPORT);
        public static bool LIMIT_SALEREPORT_SENDPTYPESTATISTICS_EXPORT => GetValue(OperatorLimit.LIMIT_SALEREPORT_SENDPTYPESTATISTICS_EXPORT);
        public static bool LIMIT_SALESMAN_EXPORT => GetValue(OperatorLimit.LIMIT_SALESMAN_EXPORT);
        /// <summary>
        /// These five COMBINATION exports line up with the five COMBINATION print entries, and each
        /// export answer is independent of its print twin.
        /// </summary>
        public static bool LIMIT_COMBINATION_ORDER_EXPORT => GetValue(OperatorLimit.LIMIT_COMBINATION_ORDER_EXPORT);
        public static bool LIMIT_COMBINATION_ORDER_SUM_EXPORT => GetValue(OperatorLimit.LIMIT_COMBINATION_ORDER_SUM_EXPORT);
        public static bool LIMIT_COMBINATION_STATISTICS_EXPORT => GetValue(OperatorLimit.LIMIT_COMBINATION_STATISTICS_EXPORT);
        public static bool LIMIT_COMBINATION_STATISTICSDETAILS_EXPORT => GetValue(OperatorLimit.LIMIT_COMBINATION_STATISTICSDETAILS_EXPORT);
        public static bool LIMIT_COMBINATION_STOCK_EXPORT => GetValue(OperatorLimit.LIMIT_COMBINATION_STOCK_EXPORT);
        public static bool LIMIT_SERIAL_SALESSTATISTICS_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_SERIAL_SALESSTATISTICS_SEARCH_EXPORT);
        public static bool LIMIT_STOREMONTHLYSALESANALYSISREPORT_EXPORT => GetValue(OperatorLimit.LIMIT_STOREMONTHLYSALESANALYSISREPORT_EXPORT);
        public static bool LIMIT_STOREDEPOSITSTATISTICS_EXPORT => GetValue(OperatorLimit.LIMIT_STOREDEPOSITSTATISTICS_EXPORT);
        /// <summary>
        /// This entry closes the export block, and the next entry begins a different action on
        /// price data.
        /// </summary>
        public static bool LIMIT_STOREDEPOSITDETAILS_EXPORT => GetValue(OperatorLimit.LIMIT_STOREDEPOSITDETAILS_EXPORT);
        /// <summary>
        /// This is where the import and modify switches for price management start. Each action is
        /// checked separately from the export of the same data.
        /// </summary>
        public static bool LIMIT_STYPE_PRICE_MANAGE_INFO_IMPORT => GetValue(OperatorLimit.LIMIT_STYPE_PRICE_MANAGE_INFO_IMPORT);
        /// <summary>
        /// Modify comes in plain and STYPE forms, while import has only the STYPE form, so plain
        /// price management import has no switch in this group.
        /// </summary>
        public static bool LIMIT_PRICE_MANAGE_INFO_MODIFY => GetValue(OperatorLimit.LIMIT_PRICE_MANAGE_INFO_MODIFY);
        public static bool LIMIT_STYPE_PRICE_MANAGE_INFO_MODIFY => GetValue(OperatorLimit.LIMIT_STYPE_PRICE_MANAGE_INFO_MODIFY);
        /// <summary>
        /// From here down the entries cover point-of-sale terminals and public announcements.
        /// Search, add, modify, stop, delete, print, export and import are all distinct
        /// permissions, so a caller must read the one matching the exact action.
        /// </summary>
        public static bool LIMIT_NPOS_TERMINALMANAGE_SEARCH => GetValue(OperatorLimit.LIMIT_NPOS_TERMINALMANAGE_SEARCH);
        /// <summary>
        /// The NPOS entries cover terminal management, batch money settings and flow data. Flow
        /// data detail is a separate search from the flow data list.
        /// </summary>
        public static bool LIMIT_NPOS_BATCHSET_GETMONEY_SEARCH => GetValue(OperatorLimit.LIMIT_NPOS_BATCHSET_GETMONEY_SEARCH);
        public static bool LIMIT_NPOS_FLOWDATA_SEARCH => GetValue(OperatorLimit.LIMIT_NPOS_FLOWDATA_SEARCH);
        public static bool LIMIT_NPOS_FLOWDATA_DETAIL_SEARCH => GetValue(OperatorLimit.LIMIT_NPOS_FLOWDATA_DETAIL_SEARCH);
        /// <summary>
        /// Announcement entries are placed among the terminal entries by action rather than grouped
        /// by subject. The order has no meaning because each property resolves alone.
        /// </summary>
        public static bool LIMIT_SYSTEM_PUBLICANNOUNCEMENT_SEARCH => GetValue(OperatorLimit.LIMIT_SYSTEM_PUBLICANNOUNCEMENT_SEARCH);
        /// <summary>
        /// For terminals, add is separate from modify. Announcements have an add entry but no
        /// modify entry.
        /// </summary>
        public static bool LIMIT_NPOS_TERMINALMANAGE_ADD => GetValue(OperatorLimit.LIMIT_NPOS_TERMINALMANAGE_ADD);
        public static bool LIMIT_SYSTEM_PUBLICANNOUNCEMENT_ADD => GetValue(OperatorLimit.LIMIT_SYSTEM_PUBLICANNOUNCEMENT_ADD);
        public static bool LIMIT_NPOS_TERMINALMANAGE_MODIFY => GetValue(OperatorLimit.LIMIT_NPOS_TERMINALMANAGE_MODIFY);
        /// <summary>
        /// Stop is checked apart from modify and delete. Granting either of those does not imply
        /// this one.
        /// </summary>
        public static bool LIMIT_NPOS_TERMINALMANAGE_STOP => GetValue(OperatorLimit.LIMIT_NPOS_TERMINALMANAGE_STOP);
        public static bool LIMIT_NPOS_TERMINALMANAGE_DELETE => GetValue(OperatorLimit.LIMIT_NPOS_TERMINALMANAGE_DELETE);
        /// <summary>
        /// Announcement delete is its own member, independent of the terminal delete on the line
        /// above.
        /// </summary>
        public static bool LIMIT_SYSTEM_PUBLICANNOUNCEMENT_DELETE => GetValue(OperatorLimit.LIMIT_SYSTEM_PUBLICANNOUNCEMENT_DELETE);
        /// <summary>
        /// Print and export each have one terminal entry and one announcement entry, four members
        /// in all, each checked separately.
        /// </summary>
        public static bool LIMIT_NPOS_TERMINALMANAGE_PRINT => GetValue(OperatorLimit.LIMIT_NPOS_TERMINALMANAGE_PRINT);
        public static bool LIMIT_SYSTEM_PUBLICANNOUNCEMENT_PRINT => GetValue(OperatorLimit.LIMIT_SYSTEM_PUBLICANNOUNCEMENT_PRINT);
        public static bool LIMIT_NPOS_TERMINALMANAGE_EXPORT => GetValue(OperatorLimit.LIMIT_NPOS_TERMINALMANAGE_EXPORT);
        public static bool LIMIT_SYSTEM_PUBLICANNOUNCEMENT_EXPORT => GetValue(OperatorLimit.LIMIT_SYSTEM_PUBLICANNOUNCEMENT_EXPORT);
        /// <summary>
        /// Terminal management has an import switch, but the announcement entries have no matching
        /// import property here.
        /// </summary>
        public static bool LIMIT_NPOS_TERMINALMANAGE_IMPORT => GetValue(OperatorLimit.LIMIT_NPOS_TERMINALMANAGE_IMPORT);
        /// <summary>
        /// These BILL entries start the purchasing document switches. Each document kind has its
        /// own permission, separate from the PASS and LOAD entries below.
        /// </summary>
        public static bool LIMIT_BUY_REQUEST_BILL => GetValue(OperatorLimit.LIMIT_BUY_REQUEST_BILL);
        /// <summary>
        /// Buy request and ask price have BILL entries but no audit, PASS or LOAD entries in this
        /// class.
        /// </summary>
        public static bool LIMIT_ASK_PRICE_BILL => GetValue(OperatorLimit.LIMIT_ASK_PRICE_BILL);
        /// <summary>
        /// The buy order BILL entry is followed by its two audit-state entries rather than by PASS
        /// or LOAD entries, and it has neither of those here.
        /// </summary>
        public static bool LIMIT_BUY_ORDER_BILL => GetValue(OperatorLimit.LIMIT_BUY_ORDER_BILL);
        /// <summary>
        /// Stay-audit and has-audit are separate OperatorLimit members. A caller showing both audit
        /// states has to check both.
        /// </summary>
        public static bool LIMIT_BUY_ORDER_STAYAUDIT => GetValue(OperatorLimit.LIMIT_BUY_ORDER_STAYAUDIT);
        public static bool LIMIT_BUY_ORDER_HASAUDIT => GetValue(OperatorLimit.LIMIT_BUY_ORDER_HASAUDIT);
        /// <summary>
        /// The buy bill has its own HASAUDIT and STAYAUDIT entries, listed in the reverse order
        /// from the buy order pair above. Declaration order has no effect on results.
        /// </summary>
        public static bool LIMIT_BUY_BILL => GetValue(OperatorLimit.LIMIT_BUY_BILL);
        public static bool LIMIT_BUY_HASAUDIT => GetValue(OperatorLimit.LIMIT_BUY_HASAUDIT);
        public static bool LIMIT_BUY_STAYAUDIT => GetValue(OperatorLimit.LIMIT_BUY_STAYAUDIT);
        /// <summary>
        /// Back, goods exchange and GIVEME documents from here each get a BILL, a PASS and a LOAD
        /// entry further down.
        /// </summary>
        public static bool LIMIT_BUY_BACK_BILL => GetValue(OperatorLimit.LIMIT_BUY_BACK_BILL);
        public static bool LIMIT_BUY_GOODS_EXCHANGE_BILL => GetValue(OperatorLimit.LIMIT_BUY_GOODS_EXCHANGE_BILL);
        public static bool LIMIT_GIVEME_BILL => GetValue(OperatorLimit.LIMIT_GIVEME_BILL);
        /// <summary>
        /// The four commission buy documents cover send, back, change price and gathering.
        /// Gathering has BILL and PASS entries but no LOAD entry.
        /// </summary>
        public static bool LIMIT_COMMISSION_BUY_SEND_BILL => GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_SEND_BILL);
        public static bool LIMIT_COMMISSION_BUY_BACK_BILL => GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_BACK_BILL);
        public static bool LIMIT_COMMISSION_BUY_CHANGE_PRICE_BILL => GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_CHANGE_PRICE_BILL);
        public static bool LIMIT_COMMISSION_BUY_GATHERING_BILL => GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_GATHERING_BILL);
        /// <summary>
        /// The two appraisal documents have BILL and PASS entries but no LOAD entries.
        /// </summary>
        public static bool LIMIT_APPRAISAL_BILL => GetValue(OperatorLimit.LIMIT_APPRAISAL_BILL);
        public static bool LIMIT_APPRAISAL_BACK_BILL => GetValue(OperatorLimit.LIMIT_APPRAISAL_BACK_BILL);
        /// <summary>
        /// These PASS entries pair with the BILL entries above, one per document kind. Change both
        /// together if a document kind is added.
        /// </summary>
        public static bool LIMIT_BUY_PASS => GetValue(OperatorLimit.LIMIT_BUY_PASS);
        /// <summary>
        /// The buy PASS entry covers the same document as LIMIT_BUY_BILL but is a separate member
        /// from it and from the two buy audit entries.
        /// </summary>
        public static bool LIMIT_BUY_BACK_PASS => GetValue(OperatorLimit.LIMIT_BUY_BACK_PASS);
        public static bool LIMIT_BUY_GOODS_EXCHANGE_PASS => GetValue(OperatorLimit.LIMIT_BUY_GOODS_EXCHANGE_PASS);
        public static bool LIMIT_GIVEME_PASS => GetValue(OperatorLimit.LIMIT_GIVEME_PASS);
        public static bool LIMIT_COMMISSION_BUY_SEND_PASS => GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_SEND_PASS);
        public static bool LIMIT_COMMISSION_BUY_BACK_PASS => GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_BACK_PASS);
        public static bool LIMIT_COMMISSION_BUY_CHANGE_PRICE_PASS => GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_CHANGE_PRICE_PASS);
        public static bool LIMIT_COMMISSION_BUY_GATHERING_PASS => GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_GATHERING_PASS);
        public static bool LIMIT_APPRAISAL_PASS => GetValue(OperatorLimit.LIMIT_APPRAISAL_PASS);
        public static bool LIMIT_APPRAISAL_BACK_PASS => GetValue(OperatorLimit.LIMIT_APPRAISAL_BACK_PASS);
        /// <summary>
        /// These LOAD entries pair with the BILL and PASS entries above for the same document
        /// kinds. Not every BILL entry has a LOAD or PASS counterpart here.
        /// </summary>
        public static bool LIMIT_BUY_LOAD => GetValue(OperatorLimit.LIMIT_BUY_LOAD);
        /// <summary>
        /// The LOAD list follows the PASS list in the same order but stops after commission change
        /// price, so gathering and both appraisal kinds have no LOAD switch.
        /// </summary>
        public static bool LIMIT_BUY_BACK_LOAD => GetValue(OperatorLimit.LIMIT_BUY_BACK_LOAD);
        public static bool LIMIT_BUY_GOODS_EXCHANGE_LOAD => GetValue(OperatorLimit.LIMIT_BUY_GOODS_EXCHANGE_LOAD);
        public static bool LIMIT_GIVEME_LOAD => GetValue(OperatorLimit.LIMIT_GIVEME_LOAD);
        public static bool LIMIT_COMMISSION_BUY_SEND_LOAD => GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_SEND_LOAD);
        public static bool LIMIT_COMMISSION_BUY_BACK_LOAD => GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_BACK_LOAD);
        /// <summary>
        /// Any switch added after this one needs an OperatorLimit member with the same name, or the
        /// property will not compile, because every entry refers to that member directly.
        /// </summary>
        public static bool LIMIT_COMMISSION_BUY_CHANGE_PRICE_LOAD => GetValue(OperatorLimit.LIMIT_COMMISSION_BUY_CHANGE_PRICE_LOAD);
    }
}
