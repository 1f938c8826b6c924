/*
 * Answers, for the current login user, whether one operation is allowed, through read-only boolean
 * properties named after the operations. Most properties pass a member of the Limit enum to Has,
 * which allows everything for the system user and, for any other user, looks for that member's
 * integer value in the int array stored in the session. The remaining properties call
 * HasUnnumbered, which allows only the system user. Nothing is cached: each property read looks up
 * the user ID again and, for other users, fetches and scans the session array again, so a change
 * to the session applies on the next read. If no array is stored, every numbered check is false
 * for any user other than the system user.
 */
using Ac.Core.Session;
using Ac.Model.Enum.Permission;

namespace System
{
    /// <summary>
    /// 当前登录用户的权限：登录时写入会话 "AcUserLimitPermission" 的权限号（Limit）中有该项即有权；
    /// 系统用户（UserID 2）登录时不写权限号，拥有全部权限。
    /// </summary>
    public static class UserPermission
    {
        /// <summary>
        /// Has and HasUnnumbered both use this constant, so they agree on which user is the system
        /// user; changing it moves the full grant and the sole access to unnumbered permissions
        /// together.
        /// </summary>
        private const int SystemUserId = 2;

        /// <summary>
        /// For the system user this returns true without reading the session. For any other user it
        /// returns true only if the session array contains the enum member's underlying integer.
        /// For example, with {4, 9, 17} stored and a member whose value is 9, Array.IndexOf returns
        /// 1, which is at least 0, so the result is true. For a value of 10 it returns -1, so the
        /// result is false.
        /// </summary>
        private static bool Has(Limit limit)
        {
            // This test comes before the session read because no permission array is written for
            // the system user. Reading the session first would find nothing for that user and turn
            // every permission off.
            if (LoginUserInfo.UserID == SystemUserId)
                return true;
            // This runs on every call with no caching, so the answer reflects the session as it
            // stands at the moment the property is read, not as it stood at login.
            int[] limits = SessionTools.GetValue<int[]>("AcUserLimitPermission");
            // A null result and an empty array both give false. Duplicate numbers in the array
            // change nothing, because only whether some match exists is tested. The lookup scans
            // the array in order, so its cost grows with the number of stored permissions.
            return limits != null && Array.IndexOf(limits, (int)limit) >= 0;
        }

        /// <summary>
        /// 权限表中没有编号的权限，只有系统用户拥有
        /// </summary>
        private static bool HasUnnumbered()
        {
            // Every user except the system user gets false here, whatever the session array holds.
            // These permissions therefore cannot be granted to any other user by adding numbers to
            // the stored array.
            return LoginUserInfo.UserID == SystemUserId;
        }

        /// <summary>
        /// The name lacks the Limit_ prefix, but this is still a numbered check. It passes the enum
        /// member of the same name to Has, just like the Limit_ properties below.
        /// </summary>
        public static bool BusinessBillVoucherImportProcess { get { return Has(Limit.BusinessBillVoucherImportProcess); } }
        /// <summary>
        /// Like the properties around it, this getter passes the Limit member that shares its name.
        /// A rename on either side has to be made on both. The getters hold no state, so they can
        /// be read in any order and any number of times.
        /// </summary>
        public static bool Limit_Account_Add { get { return Has(Limit.Limit_Account_Add); } }
        public static bool Limit_Account_Classify { get { return Has(Limit.Limit_Account_Classify); } }
        public static bool Limit_Account_Delete { get { return Has(Limit.Limit_Account_Delete); } }
        public static bool Limit_Account_Export { get { return Has(Limit.Limit_Account_Export); } }
        public static bool Limit_Account_Print { get { return Has(Limit.Limit_Account_Print); } }
        public static bool Limit_Account_Stop { get { return Has(Limit.Limit_Account_Stop); } }
        public static bool Limit_Account_Update { get { return Has(Limit.Limit_Account_Update); } }
        /// <summary>
        /// Each asset property is a separate lookup. Holding the Add number implies nothing about
        /// Update or Delete, because Has searches for exactly one number per call.
        /// </summary>
        public static bool Limit_AssetAddress_Add { get { return Has(Limit.Limit_AssetAddress_Add); } }
        public static bool Limit_AssetAddress_Delete { get { return Has(Limit.Limit_AssetAddress_Delete); } }
        public static bool Limit_AssetAddress_Export { get { return Has(Limit.Limit_AssetAddress_Export); } }
        public static bool Limit_AssetAddress_Print { get { return Has(Limit.Limit_AssetAddress_Print); } }
        public static bool Limit_AssetAddress_Update { get { return Has(Limit.Limit_AssetAddress_Update); } }
        public static bool Limit_AssetChangeType_Add { get { return Has(Limit.Limit_AssetChangeType_Add); } }
        public static bool Limit_AssetChangeType_Delete { get { return Has(Limit.Limit_AssetChangeType_Delete); } }
        public static bool Limit_AssetChangeType_Export { get { return Has(Limit.Limit_AssetChangeType_Export); } }
        public static bool Limit_AssetChangeType_Print { get { return Has(Limit.Limit_AssetChangeType_Print); } }
        public static bool Limit_AssetChangeType_Update { get { return Has(Limit.Limit_AssetChangeType_Update); } }
        public static bool Limit_AssetChange_Add { get { return Has(Limit.Limit_AssetChange_Add); } }
        public static bool Limit_AssetChange_Export { get { return Has(Limit.Limit_AssetChange_Export); } }
        public static bool Limit_AssetChange_Print { get { return Has(Limit.Limit_AssetChange_Print); } }
        public static bool Limit_AssetChange_Query { get { return Has(Limit.Limit_AssetChange_Query); } }
        public static bool Limit_AssetImpairmentProvision_Add { get { return Has(Limit.Limit_AssetImpairmentProvision_Add); } }
        public static bool Limit_AssetImpairmentProvision_Export { get { return Has(Limit.Limit_AssetImpairmentProvision_Export); } }
        public static bool Limit_AssetImpairmentProvision_Print { get { return Has(Limit.Limit_AssetImpairmentProvision_Print); } }
        public static bool Limit_AssetImpairmentProvision_Query { get { return Has(Limit.Limit_AssetImpairmentProvision_Query); } }
        public static bool Limit_AssetInitiData_Add { get { return Has(Limit.Limit_AssetInitiData_Add); } }
        public static bool Limit_AssetInitiData_Delete { get { return Has(Limit.Limit_AssetInitiData_Delete); } }
        public static bool Limit_AssetInitiData_Export { get { return Has(Limit.Limit_AssetInitiData_Export); } }
        /// <summary>
        /// Asset initial-data import is a numbered permission that other users can hold. Voucher
        /// import further down is unnumbered and belongs to the system user only.
        /// </summary>
        public static bool Limit_AssetInitiData_Import { get { return Has(Limit.Limit_AssetInitiData_Import); } }
        public static bool Limit_AssetInitiData_Print { get { return Has(Limit.Limit_AssetInitiData_Print); } }
        public static bool Limit_AssetInitiData_Update { get { return Has(Limit.Limit_AssetInitiData_Update); } }
        public static bool Limit_AssetReduce_Add { get { return Has(Limit.Limit_AssetReduce_Add); } }
        public static bool Limit_AssetReduce_Delete { get { return Has(Limit.Limit_AssetReduce_Delete); } }
        public static bool Limit_AssetReduce_Export { get { return Has(Limit.Limit_AssetReduce_Export); } }
        public static bool Limit_AssetReduce_Print { get { return Has(Limit.Limit_AssetReduce_Print); } }
        public static bool Limit_AssetReduce_Update { get { return Has(Limit.Limit_AssetReduce_Update); } }
        public static bool Limit_AssetState_Add { get { return Has(Limit.Limit_AssetState_Add); } }
        public static bool Limit_AssetState_Delete { get { return Has(Limit.Limit_AssetState_Delete); } }
        public static bool Limit_AssetState_Export { get { return Has(Limit.Limit_AssetState_Export); } }
        public static bool Limit_AssetState_Print { get { return Has(Limit.Limit_AssetState_Print); } }
        public static bool Limit_AssetState_Update { get { return Has(Limit.Limit_AssetState_Update); } }
        /// <summary>
        /// The Tablel spelling is shared by the property and the Limit member it passes, so
        /// correcting one spelling means changing the other too.
        /// </summary>
        public static bool Limit_BankBalanceTablel_Export { get { return Has(Limit.Limit_BankBalanceTablel_Export); } }
        public static bool Limit_BankBalanceTablel_Print { get { return Has(Limit.Limit_BankBalanceTablel_Print); } }
        public static bool Limit_BankBalanceTablel_Query { get { return Has(Limit.Limit_BankBalanceTablel_Query); } }
        public static bool Limit_BankReconciliationIni_Export { get { return Has(Limit.Limit_BankReconciliationIni_Export); } }
        public static bool Limit_BankReconciliationIni_Print { get { return Has(Limit.Limit_BankReconciliationIni_Print); } }
        public static bool Limit_BankReconciliationIni_Update { get { return Has(Limit.Limit_BankReconciliationIni_Update); } }
        public static bool Limit_BankReconciliationTotal_Export { get { return Has(Limit.Limit_BankReconciliationTotal_Export); } }
        public static bool Limit_BankReconciliationTotal_Print { get { return Has(Limit.Limit_BankReconciliationTotal_Print); } }
        public static bool Limit_BankReconciliationTotal_Update { get { return Has(Limit.Limit_BankReconciliationTotal_Update); } }
        /// <summary>
        /// Every getter call reads the session again. A page that checks Add, Update and Delete for
        /// batch posting fetches and scans the array three separate times.
        /// </summary>
        public static bool Limit_BatchPosting_Add { get { return Has(Limit.Limit_BatchPosting_Add); } }
        public static bool Limit_BatchPosting_Delete { get { return Has(Limit.Limit_BatchPosting_Delete); } }
        public static bool Limit_BatchPosting_Export { get { return Has(Limit.Limit_BatchPosting_Export); } }
        public static bool Limit_BatchPosting_Print { get { return Has(Limit.Limit_BatchPosting_Print); } }
        public static bool Limit_BatchPosting_Update { get { return Has(Limit.Limit_BatchPosting_Update); } }
        public static bool Limit_CashierAccountBill_Add { get { return Has(Limit.Limit_CashierAccountBill_Add); } }
        public static bool Limit_CashierAccountBill_Delete { get { return Has(Limit.Limit_CashierAccountBill_Delete); } }
        public static bool Limit_CashierAccountBill_Export { get { return Has(Limit.Limit_CashierAccountBill_Export); } }
        public static bool Limit_CashierAccountBill_Import { get { return Has(Limit.Limit_CashierAccountBill_Import); } }
        public static bool Limit_CashierAccountBill_Print { get { return Has(Limit.Limit_CashierAccountBill_Print); } }
        public static bool Limit_CashierAccountBill_Query { get { return Has(Limit.Limit_CashierAccountBill_Query); } }
        public static bool Limit_CashierAccountBill_Update { get { return Has(Limit.Limit_CashierAccountBill_Update); } }
        /// <summary>
        /// As with Tablel above, the Teconciliation spelling appears in both the property name and
        /// the Limit member, and the getter passes that exact member.
        /// </summary>
        public static bool Limit_CashierAccountiTeconciliation_Export { get { return Has(Limit.Limit_CashierAccountiTeconciliation_Export); } }
        public static bool Limit_CashierAccountiTeconciliation_Print { get { return Has(Limit.Limit_CashierAccountiTeconciliation_Print); } }
        public static bool Limit_CashierAccountiTeconciliation_Query { get { return Has(Limit.Limit_CashierAccountiTeconciliation_Query); } }
        public static bool Limit_CashierAccountiTeconciliation_Update { get { return Has(Limit.Limit_CashierAccountiTeconciliation_Update); } }
        public static bool Limit_CashierBalanceSheet_Export { get { return Has(Limit.Limit_CashierBalanceSheet_Export); } }
        public static bool Limit_CashierBalanceSheet_Print { get { return Has(Limit.Limit_CashierBalanceSheet_Print); } }
        public static bool Limit_CashierBalanceSheet_Query { get { return Has(Limit.Limit_CashierBalanceSheet_Query); } }
        /// <summary>
        /// Checkout and Enable have only a Query property here. Each goes through the same Has
        /// lookup as the multi-action items around it.
        /// </summary>
        public static bool Limit_CashierCheckout_Query { get { return Has(Limit.Limit_CashierCheckout_Query); } }
        public static bool Limit_CashierEnable_Query { get { return Has(Limit.Limit_CashierEnable_Query); } }
        public static bool Limit_CashierFundDailyReport_Export { get { return Has(Limit.Limit_CashierFundDailyReport_Export); } }
        public static bool Limit_CashierFundDailyReport_Print { get { return Has(Limit.Limit_CashierFundDailyReport_Print); } }
        public static bool Limit_CashierFundDailyReport_Query { get { return Has(Limit.Limit_CashierFundDailyReport_Query); } }
        public static bool Limit_CashierIniTotal_Export { get { return Has(Limit.Limit_CashierIniTotal_Export); } }
        public static bool Limit_CashierIniTotal_Print { get { return Has(Limit.Limit_CashierIniTotal_Print); } }
        public static bool Limit_CashierIniTotal_Query { get { return Has(Limit.Limit_CashierIniTotal_Query); } }
        /// <summary>
        /// The cashier journal keeps one number per action, including Import. A user can hold Query
        /// without Update, and each property reports that independently.
        /// </summary>
        public static bool Limit_CashierJournal_Add { get { return Has(Limit.Limit_CashierJournal_Add); } }
        public static bool Limit_CashierJournal_Delete { get { return Has(Limit.Limit_CashierJournal_Delete); } }
        public static bool Limit_CashierJournal_Export { get { return Has(Limit.Limit_CashierJournal_Export); } }
        public static bool Limit_CashierJournal_Import { get { return Has(Limit.Limit_CashierJournal_Import); } }
        public static bool Limit_CashierJournal_Print { get { return Has(Limit.Limit_CashierJournal_Print); } }
        public static bool Limit_CashierJournal_Query { get { return Has(Limit.Limit_CashierJournal_Query); } }
        public static bool Limit_CashierJournal_Update { get { return Has(Limit.Limit_CashierJournal_Update); } }
        public static bool Limit_CashierPeriod_Update { get { return Has(Limit.Limit_CashierPeriod_Update); } }
        public static bool Limit_Cashier_Voucher_Query { get { return Has(Limit.Limit_Cashier_Voucher_Query); } }
        public static bool Limit_CustomItem_Add { get { return Has(Limit.Limit_CustomItem_Add); } }
        public static bool Limit_CustomItem_Delete { get { return Has(Limit.Limit_CustomItem_Delete); } }
        public static bool Limit_CustomItem_Export { get { return Has(Limit.Limit_CustomItem_Export); } }
        public static bool Limit_CustomItem_Print { get { return Has(Limit.Limit_CustomItem_Print); } }
        public static bool Limit_CustomItem_Query { get { return Has(Limit.Limit_CustomItem_Query); } }
        public static bool Limit_CustomItem_Update { get { return Has(Limit.Limit_CustomItem_Update); } }
        /// <summary>
        /// The financial-to-business reconciliation properties have no Limit member, so
        /// HasUnnumbered decides them. The result is true for the system user and false for every
        /// other user, even if the session array holds numbers for neighbouring reports.
        /// </summary>
        public static bool Limit_FinancialBusinessReconciliation_Export { get { return HasUnnumbered(); } }
        public static bool Limit_FinancialBusinessReconciliation_Print { get { return HasUnnumbered(); } }
        public static bool Limit_FinancialBusinessReconciliationdetails_Export { get { return HasUnnumbered(); } }
        public static bool Limit_FinancialBusinessReconciliationdetails_Print { get { return HasUnnumbered(); } }
        public static bool Limit_FinancialBusinessReconciliationdetails_Query { get { return HasUnnumbered(); } }
        /// <summary>
        /// Numbered checks resume here. The system-user short-circuit in Has still returns true for
        /// that user without reading the session.
        /// </summary>
        public static bool Limit_FinancialIni_Export { get { return Has(Limit.Limit_FinancialIni_Export); } }
        public static bool Limit_FinancialIni_Print { get { return Has(Limit.Limit_FinancialIni_Print); } }
        public static bool Limit_FinancialIni_Update { get { return Has(Limit.Limit_FinancialIni_Update); } }
        public static bool Limit_Flow_Data_Distribution_Export { get { return Has(Limit.Limit_Flow_Data_Distribution_Export); } }
        public static bool Limit_Flow_Data_Distribution_Print { get { return Has(Limit.Limit_Flow_Data_Distribution_Print); } }
        public static bool Limit_Flow_Data_Distribution_Update { get { return Has(Limit.Limit_Flow_Data_Distribution_Update); } }
        public static bool Limit_Flow_Project_Set_Add { get { return Has(Limit.Limit_Flow_Project_Set_Add); } }
        public static bool Limit_Flow_Project_Set_Delete { get { return Has(Limit.Limit_Flow_Project_Set_Delete); } }
        public static bool Limit_Flow_Project_Set_Export { get { return Has(Limit.Limit_Flow_Project_Set_Export); } }
        public static bool Limit_Flow_Project_Set_Print { get { return Has(Limit.Limit_Flow_Project_Set_Print); } }
        public static bool Limit_Flow_Project_Set_Update { get { return Has(Limit.Limit_Flow_Project_Set_Update); } }
        public static bool Limit_IniOpen_Reverse { get { return Has(Limit.Limit_IniOpen_Reverse); } }
        /// <summary>
        /// All six intelligent-transfer actions, Stop included, go through HasUnnumbered, so only
        /// the system user passes any of them.
        /// </summary>
        public static bool Limit_IntelligentTransfer_Add { get { return HasUnnumbered(); } }
        public static bool Limit_IntelligentTransfer_Delete { get { return HasUnnumbered(); } }
        public static bool Limit_IntelligentTransfer_Export { get { return HasUnnumbered(); } }
        public static bool Limit_IntelligentTransfer_Print { get { return HasUnnumbered(); } }
        public static bool Limit_IntelligentTransfer_Stop { get { return HasUnnumbered(); } }
        public static bool Limit_IntelligentTransfer_Update { get { return HasUnnumbered(); } }
        public static bool Limit_PeriodSet_Update { get { return Has(Limit.Limit_PeriodSet_Update); } }
        public static bool Limit_PermissionSet_Query { get { return Has(Limit.Limit_PermissionSet_Query); } }
        public static bool Limit_ProvisionForDepreciation_Add { get { return Has(Limit.Limit_ProvisionForDepreciation_Add); } }
        public static bool Limit_ProvisionForDepreciation_Export { get { return Has(Limit.Limit_ProvisionForDepreciation_Export); } }
        public static bool Limit_ProvisionForDepreciation_Print { get { return Has(Limit.Limit_ProvisionForDepreciation_Print); } }
        public static bool Limit_ProvisionForDepreciation_Query { get { return Has(Limit.Limit_ProvisionForDepreciation_Query); } }
        /// <summary>
        /// Account-analysis export and print are unnumbered, while the balance, summary and ledger
        /// reports that follow are numbered. For any other user these two return false even when
        /// the neighbouring report checks return true.
        /// </summary>
        public static bool Limit_Report_AccountAnalysis_Export { get { return HasUnnumbered(); } }
        public static bool Limit_Report_AccountAnalysis_Print { get { return HasUnnumbered(); } }
        public static bool Limit_Report_AccountBalance_Export { get { return Has(Limit.Limit_Report_AccountBalance_Export); } }
        public static bool Limit_Report_AccountBalance_Print { get { return Has(Limit.Limit_Report_AccountBalance_Print); } }
        public static bool Limit_Report_AccountBalance_Query { get { return Has(Limit.Limit_Report_AccountBalance_Query); } }
        public static bool Limit_Report_AccountSummary_Export { get { return Has(Limit.Limit_Report_AccountSummary_Export); } }
        public static bool Limit_Report_AccountSummary_Print { get { return Has(Limit.Limit_Report_AccountSummary_Print); } }
        public static bool Limit_Report_AccountSummary_Query { get { return Has(Limit.Limit_Report_AccountSummary_Query); } }
        /// <summary>
        /// The asset bar-code report has only Print and Query checks. Each is looked up separately
        /// in the session array.
        /// </summary>
        public static bool Limit_Report_AssetBarCode_Print { get { return Has(Limit.Limit_Report_AssetBarCode_Print); } }
        public static bool Limit_Report_AssetBarCode_Query { get { return Has(Limit.Limit_Report_AssetBarCode_Query); } }
        public static bool Limit_Report_AssetDepreciation_Export { get { return Has(Limit.Limit_Report_AssetDepreciation_Export); } }
        public static bool Limit_Report_AssetDepreciation_Print { get { return Has(Limit.Limit_Report_AssetDepreciation_Print); } }
        public static bool Limit_Report_AssetDepreciation_Query { get { return Has(Limit.Limit_Report_AssetDepreciation_Query); } }
        public static bool Limit_Report_AssetList_Add { get { return Has(Limit.Limit_Report_AssetList_Add); } }
        public static bool Limit_Report_AssetList_Delete { get { return Has(Limit.Limit_Report_AssetList_Delete); } }
        public static bool Limit_Report_AssetList_Export { get { return Has(Limit.Limit_Report_AssetList_Export); } }
        public static bool Limit_Report_AssetList_Import { get { return Has(Limit.Limit_Report_AssetList_Import); } }
        public static bool Limit_Report_AssetList_Print { get { return Has(Limit.Limit_Report_AssetList_Print); } }
        public static bool Limit_Report_AssetList_Query { get { return Has(Limit.Limit_Report_AssetList_Query); } }
        public static bool Limit_Report_AssetList_Update { get { return Has(Limit.Limit_Report_AssetList_Update); } }
        public static bool Limit_Report_AuxiliaryAccountingBalance_Export { get { return Has(Limit.Limit_Report_AuxiliaryAccountingBalance_Export); } }
        public static bool Limit_Report_AuxiliaryAccountingBalance_Print { get { return Has(Limit.Limit_Report_AuxiliaryAccountingBalance_Print); } }
        public static bool Limit_Report_AuxiliaryAccountingBalance_Query { get { return Has(Limit.Limit_Report_AuxiliaryAccountingBalance_Query); } }
        public static bool Limit_Report_BalanceSheet_Export { get { return Has(Limit.Limit_Report_BalanceSheet_Export); } }
        public static bool Limit_Report_BalanceSheet_Print { get { return Has(Limit.Limit_Report_BalanceSheet_Print); } }
        /// <summary>
        /// For the balance sheet, Set is a separate permission from Export and Print, with its own
        /// number. Holding Export alone gives false here.
        /// </summary>
        public static bool Limit_Report_BalanceSheet_Set { get { return Has(Limit.Limit_Report_BalanceSheet_Set); } }
        public static bool Limit_Report_DepartmentalIncomeStatement_Export { get { return Has(Limit.Limit_Report_DepartmentalIncomeStatement_Export); } }
        public static bool Limit_Report_DepartmentalIncomeStatement_Print { get { return Has(Limit.Limit_Report_DepartmentalIncomeStatement_Print); } }
        public static bool Limit_Report_GeneralLedger_Export { get { return Has(Limit.Limit_Report_GeneralLedger_Export); } }
        public static bool Limit_Report_GeneralLedger_Print { get { return Has(Limit.Limit_Report_GeneralLedger_Print); } }
        public static bool Limit_Report_GeneralLedger_Query { get { return Has(Limit.Limit_Report_GeneralLedger_Query); } }
        /// <summary>
        /// The Nnalysis spelling appears only in the property names. Both getters call
        /// HasUnnumbered and pass no enum member, so the spelling is not tied to anything in Limit.
        /// </summary>
        public static bool Limit_Report_MonthlyComparativeNnalysis_Export { get { return HasUnnumbered(); } }
        public static bool Limit_Report_MonthlyComparativeNnalysis_Print { get { return HasUnnumbered(); } }
        public static bool Limit_Report_MultiLedger_Export { get { return Has(Limit.Limit_Report_MultiLedger_Export); } }
        public static bool Limit_Report_MultiLedger_Print { get { return Has(Limit.Limit_Report_MultiLedger_Print); } }
        /// <summary>
        /// The profit statement follows the balance-sheet pattern: Export, Print and Set are
        /// checked by three separate numbers.
        /// </summary>
        public static bool Limit_Report_ProfitStatement_Export { get { return Has(Limit.Limit_Report_ProfitStatement_Export); } }
        public static bool Limit_Report_ProfitStatement_Print { get { return Has(Limit.Limit_Report_ProfitStatement_Print); } }
        public static bool Limit_Report_ProfitStatement_Set { get { return Has(Limit.Limit_Report_ProfitStatement_Set); } }
        public static bool Limit_Report_SubsidiaryLedgers_Export { get { return Has(Limit.Limit_Report_SubsidiaryLedgers_Export); } }
        public static bool Limit_Report_SubsidiaryLedgers_Print { get { return Has(Limit.Limit_Report_SubsidiaryLedgers_Print); } }
        public static bool Limit_Report_SubsidiaryLedgers_Query { get { return Has(Limit.Limit_Report_SubsidiaryLedgers_Query); } }
        public static bool Limit_Report_SupplementaryAccountingSummary_Export { get { return Has(Limit.Limit_Report_SupplementaryAccountingSummary_Export); } }
        public static bool Limit_Report_SupplementaryAccountingSummary_Print { get { return Has(Limit.Limit_Report_SupplementaryAccountingSummary_Print); } }
        public static bool Limit_Report_SupplementaryAccountingSummary_Query { get { return Has(Limit.Limit_Report_SupplementaryAccountingSummary_Query); } }
        public static bool Limit_Report_YearIncomeStatement_Query { get { return Has(Limit.Limit_Report_YearIncomeStatement_Query); } }
        public static bool Limit_ReverseProvisionForDepreciation_Add { get { return Has(Limit.Limit_ReverseProvisionForDepreciation_Add); } }
        public static bool Limit_SettlementMethod_Add { get { return Has(Limit.Limit_SettlementMethod_Add); } }
        public static bool Limit_SettlementMethod_Delete { get { return Has(Limit.Limit_SettlementMethod_Delete); } }
        public static bool Limit_SettlementMethod_Export { get { return Has(Limit.Limit_SettlementMethod_Export); } }
        public static bool Limit_SettlementMethod_Print { get { return Has(Limit.Limit_SettlementMethod_Print); } }
        public static bool Limit_SettlementMethod_Query { get { return Has(Limit.Limit_SettlementMethod_Query); } }
        public static bool Limit_SettlementMethod_Update { get { return Has(Limit.Limit_SettlementMethod_Update); } }
        /// <summary>
        /// Annual carry-forward and rebuild use the same membership test as every other numbered
        /// check. Nothing here gives them a stricter rule than the presence of their number in the
        /// array.
        /// </summary>
        public static bool Limit_Sys_AnnualValance { get { return Has(Limit.Limit_Sys_AnnualValance); } }
        public static bool Limit_Sys_ReBuild { get { return Has(Limit.Limit_Sys_ReBuild); } }
        public static bool Limit_VoucherFind { get { return Has(Limit.Limit_VoucherFind); } }
        public static bool Limit_VoucherTemplate_Add { get { return Has(Limit.Limit_VoucherTemplate_Add); } }
        public static bool Limit_VoucherTemplate_Delete { get { return Has(Limit.Limit_VoucherTemplate_Delete); } }
        public static bool Limit_VoucherTemplate_Export { get { return Has(Limit.Limit_VoucherTemplate_Export); } }
        public static bool Limit_VoucherTemplate_Print { get { return Has(Limit.Limit_VoucherTemplate_Print); } }
        public static bool Limit_VoucherTemplate_Update { get { return Has(Limit.Limit_VoucherTemplate_Update); } }
        /// <summary>
        /// Each voucher action and its reversal are separate numbers. For example, a stored array
        /// that holds only the Audit number gives true for Limit_Voucher_Audit and false for
        /// Limit_Voucher_Audit_Reverse; the same holds for Book, Discard, Error and Sign and their
        /// reversals.
        /// </summary>
        public static bool Limit_Voucher_Add { get { return Has(Limit.Limit_Voucher_Add); } }
        public static bool Limit_Voucher_Audit { get { return Has(Limit.Limit_Voucher_Audit); } }
        public static bool Limit_Voucher_Audit_Reverse { get { return Has(Limit.Limit_Voucher_Audit_Reverse); } }
        public static bool Limit_Voucher_Book { get { return Has(Limit.Limit_Voucher_Book); } }
        public static bool Limit_Voucher_Book_Reverse { get { return Has(Limit.Limit_Voucher_Book_Reverse); } }
        public static bool Limit_Voucher_Cost_Forward { get { return Has(Limit.Limit_Voucher_Cost_Forward); } }
        public static bool Limit_Voucher_Delete { get { return Has(Limit.Limit_Voucher_Delete); } }
        public static bool Limit_Voucher_Discard { get { return Has(Limit.Limit_Voucher_Discard); } }
        public static bool Limit_Voucher_Discard_Cancel { get { return Has(Limit.Limit_Voucher_Discard_Cancel); } }
        public static bool Limit_Voucher_Error { get { return Has(Limit.Limit_Voucher_Error); } }
        public static bool Limit_Voucher_Error_Cancel { get { return Has(Limit.Limit_Voucher_Error_Cancel); } }
        public static bool Limit_Voucher_Exchange { get { return Has(Limit.Limit_Voucher_Exchange); } }
        public static bool Limit_Voucher_Export { get { return Has(Limit.Limit_Voucher_Export); } }
        /// <summary>
        /// Voucher import is unnumbered, so only the system user passes it.
        /// BusinessBillVoucherImportProcess at the top of the class, by contrast, goes through Has
        /// and can be granted to other users.
        /// </summary>
        public static bool Limit_Voucher_Import { get { return HasUnnumbered(); } }
        public static bool Limit_Voucher_LookOther { get { return Has(Limit.Limit_Voucher_LookOther); } }
        public static bool Limit_Voucher_No_Sort { get { return Has(Limit.Limit_Voucher_No_Sort); } }
        public static bool Limit_Voucher_Print { get { return Has(Limit.Limit_Voucher_Print); } }
        public static bool Limit_Voucher_Red { get { return Has(Limit.Limit_Voucher_Red); } }
        public static bool Limit_Voucher_Sign { get { return Has(Limit.Limit_Voucher_Sign); } }
        public static bool Limit_Voucher_Sign_Cancel { get { return Has(Limit.Limit_Voucher_Sign_Cancel); } }
        public static bool Limit_Voucher_Source_Bill_Query { get { return Has(Limit.Limit_Voucher_Source_Bill_Query); } }
        /// <summary>
        /// This property and Limit_VoucherTemplate_Update above are distinct and pass distinct
        /// Limit members. One can be true while the other is false.
        /// </summary>
        public static bool Limit_Voucher_Template_Update { get { return Has(Limit.Limit_Voucher_Template_Update); } }
        public static bool Limit_Voucher_Update { get { return Has(Limit.Limit_Voucher_Update); } }
        /// <summary>
        /// These two lack the Limit_ prefix and are unnumbered. Only the system user passes them,
        /// whatever the session array holds.
        /// </summary>
        public static bool Report_VoucherSummary_Export { get { return HasUnnumbered(); } }
        public static bool Report_VoucherSummary_Print { get { return HasUnnumbered(); } }
    }
}
