/*
 * Exposes per-operation permission flags for stock and storage reports as read-only static bool
 * properties of the partial static class LimitSetting. Each getter does one thing: it passes the
 * OperatorLimit member whose name is identical to the property's name to the class's GetValue, and
 * returns that result unchanged. The properties fall into three runs: search flags, print flags
 * and export flags. Most report stems appear in more than one run. No property stores a value,
 * combines two keys or calls another property, so the flags do not depend on each other and can be
 * read in any order.
 */
using TelriDor.Web;
using Newtonsoft.Json;
namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {
        #region 配置项
        /// <summary>
        /// Search flags. Reading LIMIT_ALLOT_DISTRIBUTION_SEARCH evaluates
        /// GetValue(OperatorLimit.LIMIT_ALLOT_DISTRIBUTION_SEARCH) on every access. Nothing is held
        /// in the property itself, so a caller that tests the same flag repeatedly calls GetValue
        /// each time and gets whatever it returns at that moment. A caller that wants one answer
        /// for a whole operation should read the flag once into a local.
        /// </summary>
        public static bool LIMIT_ALLOT_DISTRIBUTION_SEARCH { get { return GetValue(OperatorLimit.LIMIT_ALLOT_DISTRIBUTION_SEARCH); } }
        /// <summary>
        /// Summary and DETAIL flags for one report are independent keys.
        /// LIMIT_MUTI_GOODS_SEAL_SEARCH being true does not make
        /// LIMIT_MUTI_GOODS_SEAL_DETAIL_SEARCH true, and nothing here checks one before the other.
        /// If a detail view should also require the summary permission, the caller must test both
        /// properties.
        /// </summary>
        public static bool LIMIT_MUTI_GOODS_SEAL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_MUTI_GOODS_SEAL_SEARCH); } }
        public static bool LIMIT_MUTI_GOODS_SEAL_DETAIL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_MUTI_GOODS_SEAL_DETAIL_SEARCH); } }
        /// <summary>
        /// The same name is written twice on each line, once for the property and once for the
        /// OperatorLimit argument, and every line keeps the two identical. Pointing the argument at
        /// a different existing member still compiles but silently makes the property report
        /// another permission. Naming a member that does not exist fails to compile.
        /// </summary>
        public static bool LIMIT_GOODSVALIDDATE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GOODSVALIDDATE_SEARCH); } }
        public static bool LIMIT_GOODSNUMBER_TRACK_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GOODSNUMBER_TRACK_SEARCH); } }
        public static bool LIMIT_STOCK_GOODSNUMBER_DETAIL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCK_GOODSNUMBER_DETAIL_SEARCH); } }
        public static bool LIMIT_PTYPE_NEAR_VALIDDATE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PTYPE_NEAR_VALIDDATE_SEARCH); } }
        public static bool LIMIT_PRODUCEMODEL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PRODUCEMODEL_SEARCH); } }
        public static bool LIMIT_PACKAGESTAT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PACKAGESTAT_SEARCH); } }
        public static bool LIMIT_PACKAGESTAT_DETAIL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PACKAGESTAT_DETAIL_SEARCH); } }
        public static bool LIMIT_STOCKPTYPEFLOW_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCKPTYPEFLOW_SEARCH); } }
        public static bool LIMIT_STOCKPTYPEANSI_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCKPTYPEANSI_SEARCH); } }
        /// <summary>
        /// The STOCKALERM stem has SET, UP and DOWN variants, each a separate key wherever it
        /// appears. UP and DOWN are not derived from SET; each asks GetValue about its own key
        /// only.
        /// </summary>
        public static bool LIMIT_STOCKALERM_SET_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCKALERM_SET_SEARCH); } }
        /// <summary>
        /// LIMIT_STOCKALERM_SET_IMPORT is the only property in this file with an IMPORT suffix, and
        /// it sits inside the search run rather than in a run of its own. It is read exactly like
        /// its neighbours, through GetValue with the same-named OperatorLimit key.
        /// </summary>
        public static bool LIMIT_STOCKALERM_SET_IMPORT { get { return GetValue(OperatorLimit.LIMIT_STOCKALERM_SET_IMPORT); } }
        public static bool LIMIT_STOCKALERM_UP_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCKALERM_UP_SEARCH); } }
        public static bool LIMIT_STOCKALERM_DOWN_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCKALERM_DOWN_SEARCH); } }
        /// <summary>
        /// OTHERIN, OTHEROUT and OTHERINOUT are three distinct stems. Being allowed OTHERIN and
        /// OTHEROUT does not yield OTHERINOUT, because each property passes only its own key to
        /// GetValue.
        /// </summary>
        public static bool LIMIT_OTHERIN_SEARCH { get { return GetValue(OperatorLimit.LIMIT_OTHERIN_SEARCH); } }
        public static bool LIMIT_OTHEROUT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_SEARCH); } }
        public static bool LIMIT_OTHERINOUT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_OTHERINOUT_SEARCH); } }
        public static bool LIMIT_OTHERINOUT_DETAIL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_OTHERINOUT_DETAIL_SEARCH); } }
        /// <summary>
        /// The three STOCKAGE_ANALYSE flags (plain, DETAIL and DATARANGE) are separate keys. A page
        /// that offers all three views has to check each one.
        /// </summary>
        public static bool LIMIT_STOCKAGE_ANALYSE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCKAGE_ANALYSE_SEARCH); } }
        public static bool LIMIT_STOCKAGE_ANALYSE_DETAIL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCKAGE_ANALYSE_DETAIL_SEARCH); } }
        public static bool LIMIT_STOCKAGE_ANALYSE_DATARANGE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCKAGE_ANALYSE_DATARANGE_SEARCH); } }
        public static bool LIMIT_STOCK_JY_SUM_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STOCK_JY_SUM_SEARCH); } }
        public static bool LIMIT_GOODSFREEITEM_SEARCH { get { return GetValue(OperatorLimit.LIMIT_GOODSFREEITEM_SEARCH); } }
        public static bool LIMIT_LOSTOVERFLOW_GATHER_SEARCH { get { return GetValue(OperatorLimit.LIMIT_LOSTOVERFLOW_GATHER_SEARCH); } }
        /// <summary>
        /// Each STORAGE_ search flag from here to the end of the search run has a _PRINT
        /// counterpart later in the file, for example LIMIT_STORAGE_DRAFTCENTER_PRINT. The
        /// counterpart is read through its own key, so search access and print access to a storage
        /// report are checked separately.
        /// </summary>
        public static bool LIMIT_STORAGE_DRAFTCENTER_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STORAGE_DRAFTCENTER_SEARCH); } }
        public static bool LIMIT_STORAGE_PROGRESS_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STORAGE_PROGRESS_SEARCH); } }
        public static bool LIMIT_STORAGE_BALANCE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STORAGE_BALANCE_SEARCH); } }
        public static bool LIMIT_STORAGE_DISTRIBUTION_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STORAGE_DISTRIBUTION_SEARCH); } }
        public static bool LIMIT_STORAGE_SPACEDISTRIBUTION_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STORAGE_SPACEDISTRIBUTION_SEARCH); } }
        public static bool LIMIT_STORAGE_ENTITYDIFFERENCE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STORAGE_ENTITYDIFFERENCE_SEARCH); } }
        public static bool LIMIT_STORAGE_SERIESNUMBERDISPOSE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STORAGE_SERIESNUMBERDISPOSE_SEARCH); } }
        public static bool LIMIT_STORAGE_SERIESNUMBERTRACE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_STORAGE_SERIESNUMBERTRACE_SEARCH); } }

        /// <summary>
        /// Print flags. These use the same getter shape as the search run. A _PRINT flag is
        /// consulted on its own, so a caller guarding a print action must not assume the matching
        /// _SEARCH flag was already true, and the reverse holds as well.
        /// </summary>
        public static bool LIMIT_STORAGE_LISOFTBOOKS_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_LISOFTBOOKS_PRINT); } }
        public static bool LIMIT_STORAGE_RECONCILIATIONDETAILS_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_RECONCILIATIONDETAILS_PRINT); } }
        public static bool LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYSHEET_PRINT { get { return GetValue(OperatorLimit.LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYSHEET_PRINT); } }
        public static bool LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYDETAILS_PRINT { get { return GetValue(OperatorLimit.LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYDETAILS_PRINT); } }
        /// <summary>
        /// In LIMIT_BARCODES_PRINT_PRINT and LIMIT_BARCODEM_PRINT_PRINT the stem itself contains
        /// PRINT, so only the final segment marks the action. A text search for names containing
        /// _PRINT also matches LIMIT_BARCODES_PRINT_EXPORT and LIMIT_BARCODEM_PRINT_EXPORT in the
        /// export run.
        /// </summary>
        public static bool LIMIT_BARCODES_PRINT_PRINT { get { return GetValue(OperatorLimit.LIMIT_BARCODES_PRINT_PRINT); } }
        public static bool LIMIT_BARCODEM_PRINT_PRINT { get { return GetValue(OperatorLimit.LIMIT_BARCODEM_PRINT_PRINT); } }
        public static bool LIMIT_BARCODEM_RULE_PRINT { get { return GetValue(OperatorLimit.LIMIT_BARCODEM_RULE_PRINT); } }
        public static bool LIMIT_BARCODEM_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_BARCODEM_BILL_PRINT); } }
        /// <summary>
        /// LIMIT_SERIAL_PRINT, LIMIT_SERIAL_DEAL_PRINT, LIMIT_BORROWLENDSERIAL_PRINT and
        /// LIMIT_SERIALSTOCK_PRINT are four separate keys despite the shared SERIAL text. GetValue
        /// receives exactly one of them per read.
        /// </summary>
        public static bool LIMIT_SERIAL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SERIAL_PRINT); } }
        public static bool LIMIT_SERIAL_DEAL_PRINT { get { return GetValue(OperatorLimit.LIMIT_SERIAL_DEAL_PRINT); } }
        public static bool LIMIT_BORROWLENDSERIAL_PRINT { get { return GetValue(OperatorLimit.LIMIT_BORROWLENDSERIAL_PRINT); } }
        public static bool LIMIT_SERIALSTOCK_PRINT { get { return GetValue(OperatorLimit.LIMIT_SERIALSTOCK_PRINT); } }
        public static bool LIMIT_PTYPE_ALLOT_PRINT { get { return GetValue(OperatorLimit.LIMIT_PTYPE_ALLOT_PRINT); } }
        /// <summary>
        /// LIMIT_STYPE_ALLOTOUT_SEARCH_PRINT and LIMIT_STYPE_ALLOTIN_SEARCH_PRINT are print flags
        /// whose names contain SEARCH. They are not search permissions, and no property in this
        /// file reads the same key under a _SEARCH name.
        /// </summary>
        public static bool LIMIT_STYPE_ALLOTOUT_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTOUT_SEARCH_PRINT); } }
        public static bool LIMIT_STYPE_ALLOTIN_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_SEARCH_PRINT); } }
        public static bool LIMIT_STOCKCHECK_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCKCHECK_PRINT); } }
        /// <summary>
        /// The LEND and BORROW print flags are separate from the LENDBORROW draft, progress and
        /// details flags that follow. Allowing both LEND and BORROW printing does not imply any
        /// LENDBORROW flag.
        /// </summary>
        public static bool LIMIT_LEND_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_LEND_SEARCH_PRINT); } }
        public static bool LIMIT_BORROW_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_BORROW_SEARCH_PRINT); } }
        public static bool LIMIT_LENDBORROW_DRAFT_PRINT { get { return GetValue(OperatorLimit.LIMIT_LENDBORROW_DRAFT_PRINT); } }
        public static bool LIMIT_LENDBORROW_PROGRESS_PRINT { get { return GetValue(OperatorLimit.LIMIT_LENDBORROW_PROGRESS_PRINT); } }
        public static bool LIMIT_LENDBORROW_DETAILS_PRINT { get { return GetValue(OperatorLimit.LIMIT_LENDBORROW_DETAILS_PRINT); } }
        public static bool LIMIT_LENDBORROWLESSPTYPESUMMARYLIST_PRINT { get { return GetValue(OperatorLimit.LIMIT_LENDBORROWLESSPTYPESUMMARYLIST_PRINT); } }
        /// <summary>
        /// LIMIT_GOODS_PRINT and LIMIT_GOODS_DETAIL_PRINT split summary and detail printing into
        /// two keys, as does the VIRTUALSTOCKSTATUS pair after them. The caller checks each key
        /// separately.
        /// </summary>
        public static bool LIMIT_GOODS_PRINT { get { return GetValue(OperatorLimit.LIMIT_GOODS_PRINT); } }
        public static bool LIMIT_GOODS_DETAIL_PRINT { get { return GetValue(OperatorLimit.LIMIT_GOODS_DETAIL_PRINT); } }
        public static bool LIMIT_VIRTUALSTOCKSTATUS_PRINT { get { return GetValue(OperatorLimit.LIMIT_VIRTUALSTOCKSTATUS_PRINT); } }
        public static bool LIMIT_VIRTUALSTOCKSTATUS_DETAIL_PRINT { get { return GetValue(OperatorLimit.LIMIT_VIRTUALSTOCKSTATUS_DETAIL_PRINT); } }
        public static bool LIMIT_STOCK_VIRTUALINVENTORYSCHEDULE_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCK_VIRTUALINVENTORYSCHEDULE_PRINT); } }
        public static bool LIMIT_GOODS_DISTRIBUTING_PRINT { get { return GetValue(OperatorLimit.LIMIT_GOODS_DISTRIBUTING_PRINT); } }
        public static bool LIMIT_DEPOSITORY_DISTRIBUTING_PRINT { get { return GetValue(OperatorLimit.LIMIT_DEPOSITORY_DISTRIBUTING_PRINT); } }
        public static bool LIMIT_MULTISTOCK_PRINT { get { return GetValue(OperatorLimit.LIMIT_MULTISTOCK_PRINT); } }
        public static bool LIMIT_GOODS_COLLECT_PRINT { get { return GetValue(OperatorLimit.LIMIT_GOODS_COLLECT_PRINT); } }
        public static bool LIMIT_GOODS_INOUTSTOCK_PRINT { get { return GetValue(OperatorLimit.LIMIT_GOODS_INOUTSTOCK_PRINT); } }
        /// <summary>
        /// From here the print run follows the same stem order as the search run, starting at
        /// ALLOT_DISTRIBUTION. A search flag at the top of the file and its print flag here
        /// therefore sit at matching positions in their runs.
        /// </summary>
        public static bool LIMIT_ALLOT_DISTRIBUTION_PRINT { get { return GetValue(OperatorLimit.LIMIT_ALLOT_DISTRIBUTION_PRINT); } }
        public static bool LIMIT_MUTI_GOODS_SEAL_PRINT { get { return GetValue(OperatorLimit.LIMIT_MUTI_GOODS_SEAL_PRINT); } }
        public static bool LIMIT_MUTI_GOODS_SEAL_DETAIL_PRINT { get { return GetValue(OperatorLimit.LIMIT_MUTI_GOODS_SEAL_DETAIL_PRINT); } }
        public static bool LIMIT_GOODSVALIDDATE_PRINT { get { return GetValue(OperatorLimit.LIMIT_GOODSVALIDDATE_PRINT); } }
        public static bool LIMIT_GOODSNUMBER_TRACK_PRINT { get { return GetValue(OperatorLimit.LIMIT_GOODSNUMBER_TRACK_PRINT); } }
        public static bool LIMIT_STOCK_GOODSNUMBER_DETAIL_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCK_GOODSNUMBER_DETAIL_PRINT); } }
        public static bool LIMIT_PTYPE_NEAR_VALIDDATE_PRINT { get { return GetValue(OperatorLimit.LIMIT_PTYPE_NEAR_VALIDDATE_PRINT); } }
        public static bool LIMIT_PRODUCEMODEL_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRODUCEMODEL_PRINT); } }
        public static bool LIMIT_PACKAGESTAT_PRINT { get { return GetValue(OperatorLimit.LIMIT_PACKAGESTAT_PRINT); } }
        public static bool LIMIT_PACKAGESTAT_DETAIL_PRINT { get { return GetValue(OperatorLimit.LIMIT_PACKAGESTAT_DETAIL_PRINT); } }
        public static bool LIMIT_STOCKPTYPEFLOW_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCKPTYPEFLOW_PRINT); } }
        public static bool LIMIT_STOCKPTYPEANSI_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCKPTYPEANSI_PRINT); } }
        public static bool LIMIT_STOCKALERM_SET_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCKALERM_SET_PRINT); } }
        public static bool LIMIT_STOCKALERM_UP_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCKALERM_UP_PRINT); } }
        public static bool LIMIT_STOCKALERM_DOWN_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCKALERM_DOWN_PRINT); } }
        /// <summary>
        /// LIMIT_OTHERIN_SEARCH_PRINT is the print counterpart of LIMIT_OTHERIN_SEARCH but a
        /// different key, since GetValue is asked about OperatorLimit.LIMIT_OTHERIN_SEARCH_PRINT.
        /// An operator may hold one of the two and not the other. LIMIT_OTHERINOUT_PRINT below has
        /// no SEARCH in its name, so that naming pattern does not hold across all stems.
        /// </summary>
        public static bool LIMIT_OTHERIN_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_OTHERIN_SEARCH_PRINT); } }
        public static bool LIMIT_OTHEROUT_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_SEARCH_PRINT); } }
        public static bool LIMIT_OTHERINOUT_PRINT { get { return GetValue(OperatorLimit.LIMIT_OTHERINOUT_PRINT); } }
        public static bool LIMIT_OTHERINOUT_DETAIL_PRINT { get { return GetValue(OperatorLimit.LIMIT_OTHERINOUT_DETAIL_PRINT); } }
        public static bool LIMIT_STOCKAGE_ANALYSE_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCKAGE_ANALYSE_PRINT); } }
        public static bool LIMIT_STOCKAGE_ANALYSE_DETAIL_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCKAGE_ANALYSE_DETAIL_PRINT); } }
        public static bool LIMIT_STOCKAGE_ANALYSE_DATARANGE_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCKAGE_ANALYSE_DATARANGE_PRINT); } }
        public static bool LIMIT_STOCK_JY_SUM_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCK_JY_SUM_PRINT); } }
        public static bool LIMIT_GOODSFREEITEM_PRINT { get { return GetValue(OperatorLimit.LIMIT_GOODSFREEITEM_PRINT); } }
        public static bool LIMIT_LOSTOVERFLOW_GATHER_PRINT { get { return GetValue(OperatorLimit.LIMIT_LOSTOVERFLOW_GATHER_PRINT); } }
        /// <summary>
        /// The STORAGE_ print flags close the print run. They pair one-to-one, in the same order,
        /// with the STORAGE_ search flags at the end of the search run.
        /// </summary>
        public static bool LIMIT_STORAGE_DRAFTCENTER_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_DRAFTCENTER_PRINT); } }
        public static bool LIMIT_STORAGE_PROGRESS_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_PROGRESS_PRINT); } }
        public static bool LIMIT_STORAGE_BALANCE_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_BALANCE_PRINT); } }
        public static bool LIMIT_STORAGE_DISTRIBUTION_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_DISTRIBUTION_PRINT); } }
        public static bool LIMIT_STORAGE_SPACEDISTRIBUTION_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_SPACEDISTRIBUTION_PRINT); } }
        public static bool LIMIT_STORAGE_ENTITYDIFFERENCE_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_ENTITYDIFFERENCE_PRINT); } }
        public static bool LIMIT_STORAGE_SERIESNUMBERDISPOSE_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_SERIESNUMBERDISPOSE_PRINT); } }
        public static bool LIMIT_STORAGE_SERIESNUMBERTRACE_PRINT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_SERIESNUMBERTRACE_PRINT); } }


        /// <summary>
        /// Export flags. They use the same lookup as the other runs. An export flag says nothing
        /// about the search or print flag of the same stem, so an export action that should also
        /// require search access has to test both properties. This run opens with the same four
        /// stems as the print run.
        /// </summary>
        public static bool LIMIT_STORAGE_LISOFTBOOKS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_LISOFTBOOKS_EXPORT); } }
        public static bool LIMIT_STORAGE_RECONCILIATIONDETAILS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STORAGE_RECONCILIATIONDETAILS_EXPORT); } }
        public static bool LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYSHEET_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYSHEET_EXPORT); } }
        public static bool LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYDETAILS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PHYSICALINVENTORYOUTPUTSUMMARYDETAILS_EXPORT); } }
        public static bool LIMIT_BARCODES_PRINT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BARCODES_PRINT_EXPORT); } }
        public static bool LIMIT_BARCODEM_PRINT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BARCODEM_PRINT_EXPORT); } }
        public static bool LIMIT_BARCODEM_RULE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BARCODEM_RULE_EXPORT); } }
        public static bool LIMIT_BARCODEM_BILL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BARCODEM_BILL_EXPORT); } }
        public static bool LIMIT_SERIAL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SERIAL_EXPORT); } }
        public static bool LIMIT_SERIAL_DEAL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SERIAL_DEAL_EXPORT); } }
        public static bool LIMIT_BORROWLENDSERIAL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BORROWLENDSERIAL_EXPORT); } }
        public static bool LIMIT_SERIALSTOCK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SERIALSTOCK_EXPORT); } }
        public static bool LIMIT_PTYPE_ALLOT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PTYPE_ALLOT_EXPORT); } }
        /// <summary>
        /// As in the print run, the STYPE_ALLOT names carry SEARCH inside the stem, here ending in
        /// _EXPORT. The final segment, not the presence of SEARCH, tells which action the key
        /// controls.
        /// </summary>
        public static bool LIMIT_STYPE_ALLOTOUT_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTOUT_SEARCH_EXPORT); } }
        public static bool LIMIT_STYPE_ALLOTIN_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STYPE_ALLOTIN_SEARCH_EXPORT); } }
        public static bool LIMIT_STOCKCHECK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCKCHECK_EXPORT); } }
        public static bool LIMIT_LEND_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_LEND_SEARCH_EXPORT); } }
        public static bool LIMIT_BORROW_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BORROW_SEARCH_EXPORT); } }
        public static bool LIMIT_LENDBORROW_DRAFT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_LENDBORROW_DRAFT_EXPORT); } }
        public static bool LIMIT_LENDBORROW_PROGRESS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_LENDBORROW_PROGRESS_EXPORT); } }
        public static bool LIMIT_LENDBORROW_DETAILS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_LENDBORROW_DETAILS_EXPORT); } }
        public static bool LIMIT_LENDBORROWLESSPTYPESUMMARYLIST_EXPORT { get { return GetValue(OperatorLimit.LIMIT_LENDBORROWLESSPTYPESUMMARYLIST_EXPORT); } }
        /// <summary>
        /// GOODS, GOODS_DETAIL and the VIRTUALSTOCKSTATUS pair mirror the print run line for line,
        /// with _EXPORT in place of _PRINT. Each is still a distinct key passed to GetValue.
        /// </summary>
        public static bool LIMIT_GOODS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_GOODS_EXPORT); } }
        public static bool LIMIT_GOODS_DETAIL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_GOODS_DETAIL_EXPORT); } }
        public static bool LIMIT_VIRTUALSTOCKSTATUS_EXPORT { get { return GetValue(OperatorLimit.LIMIT_VIRTUALSTOCKSTATUS_EXPORT); } }
        public static bool LIMIT_VIRTUALSTOCKSTATUS_DETAIL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_VIRTUALSTOCKSTATUS_DETAIL_EXPORT); } }
        public static bool LIMIT_STOCK_VIRTUALINVENTORYSCHEDULE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCK_VIRTUALINVENTORYSCHEDULE_EXPORT); } }
        public static bool LIMIT_GOODS_DISTRIBUTING_EXPORT { get { return GetValue(OperatorLimit.LIMIT_GOODS_DISTRIBUTING_EXPORT); } }
        public static bool LIMIT_DEPOSITORY_DISTRIBUTING_EXPORT { get { return GetValue(OperatorLimit.LIMIT_DEPOSITORY_DISTRIBUTING_EXPORT); } }
        public static bool LIMIT_MULTISTOCK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_MULTISTOCK_EXPORT); } }
        public static bool LIMIT_GOODS_COLLECT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_GOODS_COLLECT_EXPORT); } }
        public static bool LIMIT_GOODS_INOUTSTOCK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_GOODS_INOUTSTOCK_EXPORT); } }
        /// <summary>
        /// From ALLOT_DISTRIBUTION onward, the export run again follows the search run's stem
        /// order.
        /// </summary>
        public static bool LIMIT_ALLOT_DISTRIBUTION_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ALLOT_DISTRIBUTION_EXPORT); } }
        public static bool LIMIT_MUTI_GOODS_SEAL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_MUTI_GOODS_SEAL_EXPORT); } }
        public static bool LIMIT_MUTI_GOODS_SEAL_DETAIL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_MUTI_GOODS_SEAL_DETAIL_EXPORT); } }
        public static bool LIMIT_GOODSVALIDDATE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_GOODSVALIDDATE_EXPORT); } }
        public static bool LIMIT_GOODSNUMBER_TRACK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_GOODSNUMBER_TRACK_EXPORT); } }
        public static bool LIMIT_STOCK_GOODSNUMBER_DETAIL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCK_GOODSNUMBER_DETAIL_EXPORT); } }
        public static bool LIMIT_PTYPE_NEAR_VALIDDATE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PTYPE_NEAR_VALIDDATE_EXPORT); } }
        public static bool LIMIT_PRODUCEMODEL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PRODUCEMODEL_EXPORT); } }
        public static bool LIMIT_PACKAGESTAT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PACKAGESTAT_EXPORT); } }
        public static bool LIMIT_PACKAGESTAT_DETAIL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PACKAGESTAT_DETAIL_EXPORT); } }
        public static bool LIMIT_STOCKPTYPEFLOW_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCKPTYPEFLOW_EXPORT); } }
        public static bool LIMIT_STOCKPTYPEANSI_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCKPTYPEANSI_EXPORT); } }
        public static bool LIMIT_STOCKALERM_SET_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCKALERM_SET_EXPORT); } }
        public static bool LIMIT_STOCKALERM_UP_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCKALERM_UP_EXPORT); } }
        public static bool LIMIT_STOCKALERM_DOWN_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCKALERM_DOWN_EXPORT); } }
        /// <summary>
        /// The OTHERIN and OTHEROUT export flags keep SEARCH in their names, while
        /// LIMIT_OTHERINOUT_EXPORT does not. This matches the naming used in the print run.
        /// </summary>
        public static bool LIMIT_OTHERIN_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_OTHERIN_SEARCH_EXPORT); } }
        public static bool LIMIT_OTHEROUT_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_SEARCH_EXPORT); } }
        public static bool LIMIT_OTHERINOUT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_OTHERINOUT_EXPORT); } }
        public static bool LIMIT_OTHERINOUT_DETAIL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_OTHERINOUT_DETAIL_EXPORT); } }
        public static bool LIMIT_STOCKAGE_ANALYSE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCKAGE_ANALYSE_EXPORT); } }
        public static bool LIMIT_STOCKAGE_ANALYSE_DETAIL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCKAGE_ANALYSE_DETAIL_EXPORT); } }
        public static bool LIMIT_STOCKAGE_ANALYSE_DATARANGE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCKAGE_ANALYSE_DATARANGE_EXPORT); } }
        public static bool LIMIT_STOCK_JY_SUM_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCK_JY_SUM_EXPORT); } }
        /// <summary>
        /// Adding another flag after this one needs an OperatorLimit member of the same name,
        /// because the argument must name an existing member for the class to compile. The property
        /// name should repeat that member's name, as every line here does.
        /// </summary>
        public static bool LIMIT_GOODSFREEITEM_EXPORT { get { return GetValue(OperatorLimit.LIMIT_GOODSFREEITEM_EXPORT); } }

        #endregion
    }
}
