/*
 * Exposes one read-only static bool property for each permission key, and each getter passes its
 * own OperatorLimit member straight to GetValue and returns the result unchanged. None of these
 * properties has a backing field or cache, so every read calls GetValue again and returns whatever
 * it gives at that moment. Callers read the result as LimitSetting.LIMIT_X without creating an
 * instance, because the class is static. Each property and its key share one exact name, so the
 * set of properties here mirrors the set of OperatorLimit members they use.
 */
using System.Web;
using TelriDor.DbConnection;


namespace TelriDor.Web.Config
{
    /// <summary>
    /// 功能权限的配置集合
    /// </summary>
    public static partial class LimitSetting
    {
        /// <summary>
        /// Every property below follows this shape: a getter only, one GetValue call, and an
        /// argument whose member name matches the property name character for character. Passing a
        /// different member still compiles, so after a copy-and-paste edit, check that both names
        /// agree. For example, `if (LimitSetting.LIMIT_VIP_CARD_MODIFY &amp;&amp;
        /// LimitSetting.LIMIT_VIP_CARD_DELETE)` calls GetValue with LIMIT_VIP_CARD_MODIFY first.
        /// Because &amp;&amp; short-circuits, it calls GetValue with LIMIT_VIP_CARD_DELETE only
        /// when the first call returns true.
        /// </summary>
        public static bool LIMIT_VIP_CARD_MODIFY { get { return GetValue(OperatorLimit.LIMIT_VIP_CARD_MODIFY); } }
        public static bool LIMIT_VIP_CARD_DELETE { get { return GetValue(OperatorLimit.LIMIT_VIP_CARD_DELETE); } }
        public static bool LIMIT_VIP_CARD_MODIFYPSW { get { return GetValue(OperatorLimit.LIMIT_VIP_CARD_MODIFYPSW); } }
        public static bool LIMIT_VIP_CARD_STATUS_MODIFY { get { return GetValue(OperatorLimit.LIMIT_VIP_CARD_STATUS_MODIFY); } }
        public static bool LIMIT_VIP_CARD_INIDATA_MODIFY { get { return GetValue(OperatorLimit.LIMIT_VIP_CARD_INIDATA_MODIFY); } }
        public static bool LIMIT_VIP_CARD_MONEY_DEACTIVE { get { return GetValue(OperatorLimit.LIMIT_VIP_CARD_MONEY_DEACTIVE); } }
        /// <summary>
        /// The INISTORED pair uses two separate keys, so the modify check and the import check are
        /// decided independently. Nothing here makes one imply the other.
        /// </summary>
        public static bool LIMIT_VIP_INISTORED_MODIFY { get { return GetValue(OperatorLimit.LIMIT_VIP_INISTORED_MODIFY); } }
        public static bool LIMIT_VIP_INISTORED_IMPORT { get { return GetValue(OperatorLimit.LIMIT_VIP_INISTORED_IMPORT); } }
        /// <summary>
        /// WXLOAD and BXLOAD differ by one letter and pass different OperatorLimit members. Take
        /// care to keep the letter in the key matching the letter in the property name when editing
        /// either line.
        /// </summary>
        public static bool LIMIT_WXLOAD_SALEDETAIL { get { return GetValue(OperatorLimit.LIMIT_WXLOAD_SALEDETAIL); } }
        public static bool LIMIT_BXLOAD_SALEDETAIL { get { return GetValue(OperatorLimit.LIMIT_BXLOAD_SALEDETAIL); } }
        public static bool LIMIT_COSPRICE_VIEW { get { return GetValue(OperatorLimit.LIMIT_COSPRICE_VIEW); } }
        public static bool LIMIT_PTYPEDETAIL { get { return GetValue(OperatorLimit.LIMIT_PTYPEDETAIL); } }
        public static bool LIMIT_STOCKDISTRIBUTING { get { return GetValue(OperatorLimit.LIMIT_STOCKDISTRIBUTING); } }
        public static bool LIMIT_EXPORTBILLDETAIL { get { return GetValue(OperatorLimit.LIMIT_EXPORTBILLDETAIL); } }
        public static bool LIMIT_HISQUOTEPRICE { get { return GetValue(OperatorLimit.LIMIT_HISQUOTEPRICE); } }
        public static bool LIMIT_HISSALEORDER { get { return GetValue(OperatorLimit.LIMIT_HISSALEORDER); } }
        public static bool LIMIT_HISSALECIRCS { get { return GetValue(OperatorLimit.LIMIT_HISSALECIRCS); } }
        public static bool LIMIT_VIRTUALSTOCK_ASKPRICE { get { return GetValue(OperatorLimit.LIMIT_VIRTUALSTOCK_ASKPRICE); } }
        public static bool LIMIT_HISBUYORDER { get { return GetValue(OperatorLimit.LIMIT_HISBUYORDER); } }
        public static bool LIMIT_BARCODEPRINT { get { return GetValue(OperatorLimit.LIMIT_BARCODEPRINT); } }
        public static bool LIMIT_BUYPRICEANALSIS { get { return GetValue(OperatorLimit.LIMIT_BUYPRICEANALSIS); } }
        /// <summary>
        /// Each read of a property like this runs GetValue again. A caller that checks the same
        /// permission in a loop over many rows makes one GetValue call per iteration unless it
        /// stores the bool in a local first.
        /// </summary>
        public static bool LIMIT_PRICE_ADJUSTMENT { get { return GetValue(OperatorLimit.LIMIT_PRICE_ADJUSTMENT); } }
        public static bool LIMIT_BILL_UPLOADFILES { get { return GetValue(OperatorLimit.LIMIT_BILL_UPLOADFILES); } }
        public static bool LIMIT_BILL_BTYPEDETAIL { get { return GetValue(OperatorLimit.LIMIT_BILL_BTYPEDETAIL); } }
        public static bool LIMIT_BILL_ADDPRINTCOUNT { get { return GetValue(OperatorLimit.LIMIT_BILL_ADDPRINTCOUNT); } }
        public static bool LIMIT_BASEUNIT_PRICE_VIEW { get { return GetValue(OperatorLimit.LIMIT_BASEUNIT_PRICE_VIEW); } }
        public static bool LIMIT_ACCOUNT_STOCK_REFRESH { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_STOCK_REFRESH); } }
        public static bool LIMIT_RELATEDORDERBILL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_RELATEDORDERBILL_SEARCH); } }
        public static bool LIMIT_REALTIME_STOCK { get { return GetValue(OperatorLimit.LIMIT_REALTIME_STOCK); } }
        public static bool LIMIT_PRICE_REFERENCE { get { return GetValue(OperatorLimit.LIMIT_PRICE_REFERENCE); } }
        public static bool LIMIT_PTYPE_DATA_IMPORT { get { return GetValue(OperatorLimit.LIMIT_PTYPE_DATA_IMPORT); } }
        public static bool LIMIT_LOAD_PRODUCE_TEMPLATE { get { return GetValue(OperatorLimit.LIMIT_LOAD_PRODUCE_TEMPLATE); } }
        /// <summary>
        /// The two ASSIST_STOCK_DISTRIBUTING keys, STYPELIMIT and STOCKLIMIT, are read separately.
        /// No code here combines them, so a caller needing both conditions must test both
        /// properties.
        /// </summary>
        public static bool LIMIT_ASSIST_STOCK_DISTRIBUTING_STYPELIMIT { get { return GetValue(OperatorLimit.LIMIT_ASSIST_STOCK_DISTRIBUTING_STYPELIMIT); } }
        public static bool LIMIT_ASSIST_STOCK_DISTRIBUTING_STOCKLIMIT { get { return GetValue(OperatorLimit.LIMIT_ASSIST_STOCK_DISTRIBUTING_STOCKLIMIT); } }
        public static bool LIMIT_VCHMNG_DRAFT_COPY { get { return GetValue(OperatorLimit.LIMIT_VCHMNG_DRAFT_COPY); } }
        public static bool LIMIT_VCHMNG_DRAFT_DELETE { get { return GetValue(OperatorLimit.LIMIT_VCHMNG_DRAFT_DELETE); } }
        public static bool LIMIT_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_BILL_MODIFY); } }
        public static bool LIMIT_REDWORD { get { return GetValue(OperatorLimit.LIMIT_REDWORD); } }
        public static bool LIMIT_REDOTHER_BILL { get { return GetValue(OperatorLimit.LIMIT_REDOTHER_BILL); } }
        /// <summary>
        /// View and modify for other people's drafts are separate keys, and modifying one's own
        /// draft has a third key. A true result from the modify property does not make the view
        /// property return true, since each calls GetValue with its own member.
        /// </summary>
        public static bool LIMIT_OTHER_DRAFT_BILL_VIEW { get { return GetValue(OperatorLimit.LIMIT_OTHER_DRAFT_BILL_VIEW); } }
        public static bool LIMIT_OTHER_DRAFT_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_OTHER_DRAFT_BILL_MODIFY); } }
        public static bool LIMIT_OWN_DRAFT_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_OWN_DRAFT_BILL_MODIFY); } }
        public static bool LIMIT_BILL_PASS { get { return GetValue(OperatorLimit.LIMIT_BILL_PASS); } }
        public static bool LIMIT_EMPLOYEEBALANCE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_EMPLOYEEBALANCE_MODIFY); } }
        public static bool LIMIT_PRICEQUOTIETY_MODIFY { get { return GetValue(OperatorLimit.LIMIT_PRICEQUOTIETY_MODIFY); } }
        public static bool LIMIT_FINANCE_AUDITING { get { return GetValue(OperatorLimit.LIMIT_FINANCE_AUDITING); } }
        public static bool LIMIT_OTHER_BILL_PROGRESS_VIEW { get { return GetValue(OperatorLimit.LIMIT_OTHER_BILL_PROGRESS_VIEW); } }
        public static bool LIMIT_PTYPE_RECEIVABLEBALANCE_BILL { get { return GetValue(OperatorLimit.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL); } }
        public static bool LIMIT_PTYPE_PAYBALANCE_BILL { get { return GetValue(OperatorLimit.LIMIT_PTYPE_PAYBALANCE_BILL); } }
        public static bool LIMIT_BTYPE_SALETOTAL_VIEW { get { return GetValue(OperatorLimit.LIMIT_BTYPE_SALETOTAL_VIEW); } }
        public static bool LIMIT_BTYPE_BUYTOTAL_VIEW { get { return GetValue(OperatorLimit.LIMIT_BTYPE_BUYTOTAL_VIEW); } }
        public static bool LIMIT_PREPRICE_VIEW { get { return GetValue(OperatorLimit.LIMIT_PREPRICE_VIEW); } }
        /// <summary>
        /// The mixed case in LIMIT_AllBILL_DISCOUNT is part of both the property name and the key.
        /// C# identifiers are case-sensitive, so it is a different member from
        /// LIMIT_NPOS_ALLBILLDISCOUNT further down, and the casing must stay exactly as written
        /// here.
        /// </summary>
        public static bool LIMIT_AllBILL_DISCOUNT { get { return GetValue(OperatorLimit.LIMIT_AllBILL_DISCOUNT); } }
        public static bool LIMIT_CREATE_VOUCHER { get { return GetValue(OperatorLimit.LIMIT_CREATE_VOUCHER); } }
        public static bool LIMIT_ANNEX_UPLOAD { get { return GetValue(OperatorLimit.LIMIT_ANNEX_UPLOAD); } }
        public static bool LIMIT_ANNEX_DOWNLOAD { get { return GetValue(OperatorLimit.LIMIT_ANNEX_DOWNLOAD); } }
        public static bool LIMIT_ANNEX_DELETE { get { return GetValue(OperatorLimit.LIMIT_ANNEX_DELETE); } }
        public static bool LIMIT_UPDATE_BILLDATE { get { return GetValue(OperatorLimit.LIMIT_UPDATE_BILLDATE); } }
        public static bool LIMIT_BILL_BATCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BILL_BATCH_EXPORT); } }
        public static bool LIMIT_AUDIT_BILL_AUTO_PASS { get { return GetValue(OperatorLimit.LIMIT_AUDIT_BILL_AUTO_PASS); } }
        public static bool LIMIT_BILLCENTER_MONTHMODIFYDAY { get { return GetValue(OperatorLimit.LIMIT_BILLCENTER_MONTHMODIFYDAY); } }
        public static bool LIMIT_BILLCENTEROT_BILLCHECK { get { return GetValue(OperatorLimit.LIMIT_BILLCENTEROT_BILLCHECK); } }
        public static bool LIMIT_BILL_ALLOWEDITOVERALLBILL { get { return GetValue(OperatorLimit.LIMIT_BILL_ALLOWEDITOVERALLBILL); } }
        public static bool LIMIT_PTYPE_MULTCODE_SET { get { return GetValue(OperatorLimit.LIMIT_PTYPE_MULTCODE_SET); } }
        /// <summary>
        /// The SALEPRICE slots are numbered 1 to 10, each with its own property and key. There is
        /// no indexer or lookup by number here, so a caller choosing slot n must pick the matching
        /// property by name. Adding an eleventh slot needs both a new OperatorLimit member and a
        /// new property line.
        /// </summary>
        public static bool LIMIT_DEFAULT_SALEPRICE1 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_SALEPRICE1); } }
        public static bool LIMIT_DEFAULT_SALEPRICE2 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_SALEPRICE2); } }
        public static bool LIMIT_DEFAULT_SALEPRICE3 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_SALEPRICE3); } }
        public static bool LIMIT_DEFAULT_SALEPRICE4 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_SALEPRICE4); } }
        public static bool LIMIT_DEFAULT_SALEPRICE5 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_SALEPRICE5); } }
        public static bool LIMIT_DEFAULT_SALEPRICE6 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_SALEPRICE6); } }
        public static bool LIMIT_DEFAULT_SALEPRICE7 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_SALEPRICE7); } }
        public static bool LIMIT_DEFAULT_SALEPRICE8 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_SALEPRICE8); } }
        public static bool LIMIT_DEFAULT_SALEPRICE9 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_SALEPRICE9); } }
        public static bool LIMIT_DEFAULT_SALEPRICE10 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_SALEPRICE10); } }
        /// <summary>
        /// The BUYPRICE slots run from 1 to 5 only, five fewer than the SALEPRICE slots above. They
        /// follow the same one-property-per-slot rule, so a sale price index cannot be reused here
        /// beyond 5.
        /// </summary>
        public static bool LIMIT_DEFAULT_BUYPRICE1 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_BUYPRICE1); } }
        public static bool LIMIT_DEFAULT_BUYPRICE2 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_BUYPRICE2); } }
        public static bool LIMIT_DEFAULT_BUYPRICE3 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_BUYPRICE3); } }
        public static bool LIMIT_DEFAULT_BUYPRICE4 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_BUYPRICE4); } }
        public static bool LIMIT_DEFAULT_BUYPRICE5 { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_BUYPRICE5); } }
        /// <summary>
        /// The TOPBUYPRICE, RETAILPRICE, TOPSALEPRICE and LOWSALEPRICE keys sit outside the
        /// numbered series. Each is checked on its own and has no link to any slot number.
        /// </summary>
        public static bool LIMIT_DEFAULT_TOPBUYPRICE { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_TOPBUYPRICE); } }
        public static bool LIMIT_DEFAULT_RETAILPRICE { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_RETAILPRICE); } }
        public static bool LIMIT_DEFAULT_TOPSALEPRICE { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_TOPSALEPRICE); } }
        public static bool LIMIT_DEFAULT_LOWSALEPRICE { get { return GetValue(OperatorLimit.LIMIT_DEFAULT_LOWSALEPRICE); } }
        public static bool LIMIT_CHECKCOSTPRICE { get { return GetValue(OperatorLimit.LIMIT_CHECKCOSTPRICE); } }
        public static bool LIMIT_PTYPE_STOP_BUY { get { return GetValue(OperatorLimit.LIMIT_PTYPE_STOP_BUY); } }
        public static bool LIMIT_CHECKRECPRICE { get { return GetValue(OperatorLimit.LIMIT_CHECKRECPRICE); } }
        public static bool LIMIT_BASE_SET_USERCODETOENTRYCODE { get { return GetValue(OperatorLimit.LIMIT_BASE_SET_USERCODETOENTRYCODE); } }
        public static bool LIMIT_PTYPE_BASE_FREEITEM { get { return GetValue(OperatorLimit.LIMIT_PTYPE_BASE_FREEITEM); } }
        /// <summary>
        /// The INI_BILL pair keeps modify and delete apart. A caller allowed to modify may still
        /// get false for delete.
        /// </summary>
        public static bool LIMIT_INI_BILL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_INI_BILL_MODIFY); } }
        public static bool LIMIT_INI_BILL_DELETE { get { return GetValue(OperatorLimit.LIMIT_INI_BILL_DELETE); } }
        /// <summary>
        /// The four ACCOUNT_BASE_TREE keys (ADD, MODIFY, DELETE, SWITCH) are each one independent
        /// GetValue call. The IMPORT and ALLOCATE keys that follow have no TREE segment in their
        /// names but use the same pattern.
        /// </summary>
        public static bool LIMIT_ACCOUNT_BASE_TREE_ADD { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_BASE_TREE_ADD); } }
        public static bool LIMIT_ACCOUNT_BASE_TREE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_BASE_TREE_MODIFY); } }
        public static bool LIMIT_ACCOUNT_BASE_TREE_DELETE { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_BASE_TREE_DELETE); } }
        public static bool LIMIT_ACCOUNT_BASE_TREE_SWITCH { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_BASE_TREE_SWITCH); } }
        public static bool LIMIT_ACCOUNT_BASE_IMPORT { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_BASE_IMPORT); } }
        public static bool LIMIT_ACCOUNT_BASE_ALLOCATE { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_BASE_ALLOCATE); } }
        public static bool LIMIT_USERGROUP_LIMITCONTROL { get { return GetValue(OperatorLimit.LIMIT_USERGROUP_LIMITCONTROL); } }
        public static bool LIMIT_USERGROUP_MULTLEVEL_SET { get { return GetValue(OperatorLimit.LIMIT_USERGROUP_MULTLEVEL_SET); } }
        public static bool LIMIT_BASE_INIBILLADDDEPETYPE { get { return GetValue(OperatorLimit.LIMIT_BASE_INIBILLADDDEPETYPE); } }
        public static bool LIMIT_BASE_ALLACCOUNTL_BACTHSET { get { return GetValue(OperatorLimit.LIMIT_BASE_ALLACCOUNTL_BACTHSET); } }
        public static bool LIMIT_BASE_ALLACALLSL_SET { get { return GetValue(OperatorLimit.LIMIT_BASE_ALLACALLSL_SET); } }
        public static bool LIMIT_BASE_ACCOUNTCATEGORYLIMIT_SET { get { return GetValue(OperatorLimit.LIMIT_BASE_ACCOUNTCATEGORYLIMIT_SET); } }
        public static bool LIMIT_BASE_ACCOUNTASSISTCHECKITEMSCHANGELIMIT { get { return GetValue(OperatorLimit.LIMIT_BASE_ACCOUNTASSISTCHECKITEMSCHANGELIMIT); } }
        /// <summary>
        /// The three BATCH_MODIFY keys differ only by their last segments (BTYPE_KH, PTYPE,
        /// BTYPE_GHS). These are used as the keys are named and give no hint of any shared rule
        /// between them.
        /// </summary>
        public static bool LIMIT_BATCH_MODIFY_BTYPE_KH_INFO { get { return GetValue(OperatorLimit.LIMIT_BATCH_MODIFY_BTYPE_KH_INFO); } }
        public static bool LIMIT_BATCH_MODIFY_PTYPE_INFO { get { return GetValue(OperatorLimit.LIMIT_BATCH_MODIFY_PTYPE_INFO); } }
        public static bool LIMIT_BATCH_MODIFY_BTYPE_GHS_INFO { get { return GetValue(OperatorLimit.LIMIT_BATCH_MODIFY_BTYPE_GHS_INFO); } }
        public static bool LIMIT_BASE_PTYPE_SORT { get { return GetValue(OperatorLimit.LIMIT_BASE_PTYPE_SORT); } }
        /// <summary>
        /// LIMIT_BASE_AllowNegativeStock keeps mixed case in its last segment. As with
        /// LIMIT_AllBILL_DISCOUNT, both the property and the key must keep that exact casing for
        /// the two names to keep matching.
        /// </summary>
        public static bool LIMIT_BASE_AllowNegativeStock { get { return GetValue(OperatorLimit.LIMIT_BASE_AllowNegativeStock); } }
        public static bool LIMIT_AUDITING_SET { get { return GetValue(OperatorLimit.LIMIT_AUDITING_SET); } }
        public static bool LIMIT_LOCALMATHINE { get { return GetValue(OperatorLimit.LIMIT_LOCALMATHINE); } }
        public static bool LIMIT_ALARM { get { return GetValue(OperatorLimit.LIMIT_ALARM); } }
        /// <summary>
        /// Single and batch IP operations have separate keys: set and delete, each with a BATCH
        /// form. Checking LIMIT_IP_SET says nothing about LIMIT_IP_BATCH_SET.
        /// </summary>
        public static bool LIMIT_IP_SET { get { return GetValue(OperatorLimit.LIMIT_IP_SET); } }
        public static bool LIMIT_IP_DELETE { get { return GetValue(OperatorLimit.LIMIT_IP_DELETE); } }
        public static bool LIMIT_IP_BATCH_SET { get { return GetValue(OperatorLimit.LIMIT_IP_BATCH_SET); } }
        public static bool LIMIT_IP_BATCH_DELETE { get { return GetValue(OperatorLimit.LIMIT_IP_BATCH_DELETE); } }
        /// <summary>
        /// The MONTH_END keys cover delete, print and export and are three independent checks.
        /// </summary>
        public static bool LIMIT_MONTH_END_DELETE { get { return GetValue(OperatorLimit.LIMIT_MONTH_END_DELETE); } }
        public static bool LIMIT_MONTH_END_PRINT { get { return GetValue(OperatorLimit.LIMIT_MONTH_END_PRINT); } }
        public static bool LIMIT_MONTH_END_EXPORT { get { return GetValue(OperatorLimit.LIMIT_MONTH_END_EXPORT); } }
        /// <summary>
        /// The OPERATOR group separates adding, modifying, changing an operator's limits and
        /// changing a password. Each is its own key, so granting one does not grant the rest
        /// through these properties.
        /// </summary>
        public static bool LIMIT_OPERATOR_ADD { get { return GetValue(OperatorLimit.LIMIT_OPERATOR_ADD); } }
        public static bool LIMIT_OPERATOR_MODIFY { get { return GetValue(OperatorLimit.LIMIT_OPERATOR_MODIFY); } }
        public static bool LIMIT_OPERATOR_LIMIT_MODIFY { get { return GetValue(OperatorLimit.LIMIT_OPERATOR_LIMIT_MODIFY); } }
        public static bool LIMIT_FUNCTION_LIMIT_COPY { get { return GetValue(OperatorLimit.LIMIT_FUNCTION_LIMIT_COPY); } }
        public static bool LIMIT_MULTLEVEL_LIMIT_SET { get { return GetValue(OperatorLimit.LIMIT_MULTLEVEL_LIMIT_SET); } }
        public static bool LIMIT_LOGIN_LIMIT { get { return GetValue(OperatorLimit.LIMIT_LOGIN_LIMIT); } }
        public static bool LIMIT_OPERATOR_COLUMN_SET { get { return GetValue(OperatorLimit.LIMIT_OPERATOR_COLUMN_SET); } }
        public static bool LIMIT_PRINT_RECORD_SEARCH { get { return GetValue(OperatorLimit.LIMIT_PRINT_RECORD_SEARCH); } }
        public static bool LIMIT_PSW_RESET { get { return GetValue(OperatorLimit.LIMIT_PSW_RESET); } }
        public static bool LIMIT_AUDIT_SET_COPY { get { return GetValue(OperatorLimit.LIMIT_AUDIT_SET_COPY); } }
        public static bool LIMIT_USER_ATTRIBUTE_SET { get { return GetValue(OperatorLimit.LIMIT_USER_ATTRIBUTE_SET); } }
        public static bool LIMIT_DATAJURISDICTION_COPY { get { return GetValue(OperatorLimit.LIMIT_DATAJURISDICTION_COPY); } }
        public static bool LIMIT_LOGINTIMERANEG_SET { get { return GetValue(OperatorLimit.LIMIT_LOGINTIMERANEG_SET); } }
        public static bool LIMIT_SYSTEM_SETACCOUNTACTIVATED { get { return GetValue(OperatorLimit.LIMIT_SYSTEM_SETACCOUNTACTIVATED); } }
        public static bool LIMIT_OPERATOR_PSW_MODIFY { get { return GetValue(OperatorLimit.LIMIT_OPERATOR_PSW_MODIFY); } }
        /// <summary>
        /// FPERIODSET and FPERIODSTARTSET are separate keys even though one name contains the other
        /// as a prefix.
        /// </summary>
        public static bool LIMIT_FPERIODSET { get { return GetValue(OperatorLimit.LIMIT_FPERIODSET); } }
        public static bool LIMIT_FPERIODSTARTSET { get { return GetValue(OperatorLimit.LIMIT_FPERIODSTARTSET); } }
        /// <summary>
        /// The SMSGROUPSTEMPLATE keys give add, modify, delete and search one property each, read
        /// on their own.
        /// </summary>
        public static bool LIMIT_SMSGROUPSTEMPLATE_ADD { get { return GetValue(OperatorLimit.LIMIT_SMSGROUPSTEMPLATE_ADD); } }
        public static bool LIMIT_SMSGROUPSTEMPLATE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SMSGROUPSTEMPLATE_MODIFY); } }
        public static bool LIMIT_SMSGROUPSTEMPLATE_DELETE { get { return GetValue(OperatorLimit.LIMIT_SMSGROUPSTEMPLATE_DELETE); } }
        public static bool LIMIT_SMSGROUPSTEMPLATE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SMSGROUPSTEMPLATE_SEARCH); } }
        /// <summary>
        /// ALIPAY_JS and WXPAY_JS each have an add, modify and delete triple in the same order,
        /// with no key shared between the two groups.
        /// </summary>
        public static bool LIMIT_ALIPAY_JS_ADD { get { return GetValue(OperatorLimit.LIMIT_ALIPAY_JS_ADD); } }
        public static bool LIMIT_ALIPAY_JS_MODIFY { get { return GetValue(OperatorLimit.LIMIT_ALIPAY_JS_MODIFY); } }
        public static bool LIMIT_ALIPAY_JS_DELETE { get { return GetValue(OperatorLimit.LIMIT_ALIPAY_JS_DELETE); } }
        public static bool LIMIT_WXPAY_JS_ADD { get { return GetValue(OperatorLimit.LIMIT_WXPAY_JS_ADD); } }
        public static bool LIMIT_WXPAY_JS_MODIFY { get { return GetValue(OperatorLimit.LIMIT_WXPAY_JS_MODIFY); } }
        public static bool LIMIT_WXPAY_JS_DELETE { get { return GetValue(OperatorLimit.LIMIT_WXPAY_JS_DELETE); } }
        public static bool LIMIT_OA_PERSONDESKTOP { get { return GetValue(OperatorLimit.LIMIT_OA_PERSONDESKTOP); } }
        /// <summary>
        /// Searching one's own HANDOVER bills and searching other people's are separate keys.
        /// Printing has a third key, not tied to either search key.
        /// </summary>
        public static bool LIMIT_HANDOVER_BILL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_HANDOVER_BILL_SEARCH); } }
        public static bool LIMIT_OTHER_HANDOVER_BILL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_OTHER_HANDOVER_BILL_SEARCH); } }
        public static bool LIMIT_HANDOVER_BILL_PRINT { get { return GetValue(OperatorLimit.LIMIT_HANDOVER_BILL_PRINT); } }
        /// <summary>
        /// The NPOS keys run from here to LIMIT_NPOS_RETAILBILLPASSVCH, each read by one GetValue
        /// call with no grouping logic. NPOS and POS are distinct prefixes, so an NPOS key never
        /// stands in for a POS one.
        /// </summary>
        public static bool LIMIT_NPOS_OUTMONEY { get { return GetValue(OperatorLimit.LIMIT_NPOS_OUTMONEY); } }
        public static bool LIMIT_NPOS_INMONEY { get { return GetValue(OperatorLimit.LIMIT_NPOS_INMONEY); } }
        public static bool LIMIT_NPOS_INOUTMONEYSEARCH { get { return GetValue(OperatorLimit.LIMIT_NPOS_INOUTMONEYSEARCH); } }
        public static bool LIMIT_NPOS_ALLBILLCANCEL { get { return GetValue(OperatorLimit.LIMIT_NPOS_ALLBILLCANCEL); } }
        public static bool LIMIT_NPOS_BUSINESSEARCH { get { return GetValue(OperatorLimit.LIMIT_NPOS_BUSINESSEARCH); } }
        public static bool LIMIT_NPOS_UPBILLPRINT { get { return GetValue(OperatorLimit.LIMIT_NPOS_UPBILLPRINT); } }
        public static bool LIMIT_NPOS_INDIVIDUALDISCOUNT { get { return GetValue(OperatorLimit.LIMIT_NPOS_INDIVIDUALDISCOUNT); } }
        public static bool LIMIT_NPOS_ALLBILLDISCOUNT { get { return GetValue(OperatorLimit.LIMIT_NPOS_ALLBILLDISCOUNT); } }
        public static bool LIMIT_NPOS_CHANGEPRICE { get { return GetValue(OperatorLimit.LIMIT_NPOS_CHANGEPRICE); } }
        public static bool LIMIT_NPOS_SALEMANUPDATE { get { return GetValue(OperatorLimit.LIMIT_NPOS_SALEMANUPDATE); } }
        public static bool LIMIT_NPOS_STOPBILL { get { return GetValue(OperatorLimit.LIMIT_NPOS_STOPBILL); } }
        public static bool LIMIT_NPOS_ALLOWDAYACCOUNT { get { return GetValue(OperatorLimit.LIMIT_NPOS_ALLOWDAYACCOUNT); } }
        public static bool LIMIT_NPOS_DAYACCOUNTSEARCH { get { return GetValue(OperatorLimit.LIMIT_NPOS_DAYACCOUNTSEARCH); } }
        public static bool LIMIT_NPOS_DAYACCOUNTDEL { get { return GetValue(OperatorLimit.LIMIT_NPOS_DAYACCOUNTDEL); } }
        public static bool LIMIT_NPOS_BACKBILL { get { return GetValue(OperatorLimit.LIMIT_NPOS_BACKBILL); } }
        public static bool LIMIT_NPOS_FORCELOGIN { get { return GetValue(OperatorLimit.LIMIT_NPOS_FORCELOGIN); } }
        public static bool LIMIT_NPOS_RETAILBILLPASSVCH { get { return GetValue(OperatorLimit.LIMIT_NPOS_RETAILBILLPASSVCH); } }
        /// <summary>
        /// LIMIT_GIVE_GOODS has no group prefix and sits between the NPOS and POS groups. It is
        /// read the same way as the rest.
        /// </summary>
        public static bool LIMIT_GIVE_GOODS { get { return GetValue(OperatorLimit.LIMIT_GIVE_GOODS); } }
        /// <summary>
        /// The POS keys run to the end of the class, with DEPOSIT, DEPOSITMILKRUN and DEPOSITQUERY
        /// as three separate checks.
        /// </summary>
        public static bool LIMIT_POS_PUBLICANNOUNCEMENT { get { return GetValue(OperatorLimit.LIMIT_POS_PUBLICANNOUNCEMENT); } }
        public static bool LIMIT_POS_DEPOSIT { get { return GetValue(OperatorLimit.LIMIT_POS_DEPOSIT); } }
        public static bool LIMIT_POS_DEPOSITMILKRUN { get { return GetValue(OperatorLimit.LIMIT_POS_DEPOSITMILKRUN); } }
        public static bool LIMIT_POS_DEPOSITQUERY { get { return GetValue(OperatorLimit.LIMIT_POS_DEPOSITQUERY); } }
        /// <summary>
        /// CASH, BANKCARD and VIPCARD are three independent bool checks. A caller offering several
        /// of them must read each property; no property here returns a combined answer.
        /// </summary>
        public static bool LIMIT_POS_CASH { get { return GetValue(OperatorLimit.LIMIT_POS_CASH); } }
        public static bool LIMIT_POS_BANKCARD { get { return GetValue(OperatorLimit.LIMIT_POS_BANKCARD); } }
        public static bool LIMIT_POS_VIPCARD { get { return GetValue(OperatorLimit.LIMIT_POS_VIPCARD); } }
    }
}
