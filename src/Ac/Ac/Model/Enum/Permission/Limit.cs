/*
 * Assigns each finance permission a fixed integer code, with each module in its own number range:
 * base data 1001 to 1047, vouchers 3001 to 3035, reports 5001 to 5035, cash flow 7000 to 7180,
 * voucher template setting 9010 and 9020, asset base data 10000 to 10310, asset business 14000 to
 * 14390, asset reports 17000 to 17210 and cashier 18000 to 18490. Every member has an explicit
 * value, so neither declaration order nor the #region blocks affect any number. The underlying
 * type is the default int. C# accepts two members with the same value, so keeping codes unique
 * across all ranges depends only on choosing numbers by hand.
 */
using System;

namespace Ac.Model.Enum.Permission
{
    /// <summary>
    /// 财务管限系统-权限表
    /// </summary>
    public enum Limit
    {
        #region 基础数据工厂 

        #region 财务参数设置

        /// <summary>
        /// Permission codes are stored and compared as integers, so existing values must never be
        /// renumbered; add new rights with unused numbers inside their module's range.
        /// </summary>
        Limit_FinancialParameterSetting_Query = 1001,

        #endregion

        #region 会计科目

        /// <summary>
        /// 会计科目查询
        /// </summary>
        Limit_Account_Query = 1002,
        /// <summary>
        /// 会计科目新增
        /// </summary>
        Limit_Account_Add = 1003,
        /// <summary>
        /// 会计科目修改
        /// </summary>
        Limit_Account_Update = 1004,
        /// <summary>
        /// 会计科目分类变更
        /// </summary>
        Limit_Account_Classify = 1005,
        /// <summary>
        /// 会计科目停用启用
        /// </summary>
        Limit_Account_Stop = 1006,
        /// <summary>
        /// 会计科目删除
        /// </summary>
        Limit_Account_Delete = 1007,
        /// <summary>
        /// 会计科目打印
        /// </summary>
        Limit_Account_Print = 1008,
        /// <summary>
        /// 会计科目导出
        /// </summary>
        Limit_Account_Export = 1009,

        #endregion

        #region 期初余额

        /// <summary>
        /// Opening balance rights follow the account rights directly, so the base data module runs
        /// from 1001 to 1038 with no gaps.
        /// </summary>
        Limit_FinancialIni_Query = 1010,
        /// <summary>
        /// Update, print and export follow query one step at a time, so the opening balance rights
        /// fill 1010 to 1013.
        /// </summary>
        Limit_FinancialIni_Update = 1011,
        Limit_FinancialIni_Print = 1012,
        Limit_FinancialIni_Export = 1013,

        #endregion

        #region 期间设置

        /// <summary>
        /// Period setting has only query and update, at 1014 and 1015, with no add or delete right.
        /// </summary>
        Limit_PeriodSet_Query = 1014,
        Limit_PeriodSet_Update = 1015,

        #endregion

        #region 凭证模板

        /// <summary>
        /// Template rights take six consecutive codes in a fixed action order, query first at 1016
        /// and export last at 1021.
        /// </summary>
        Limit_VoucherTemplate_Query = 1016,
        Limit_VoucherTemplate_Add = 1017,
        Limit_VoucherTemplate_Update = 1018,
        Limit_VoucherTemplate_Delete = 1019,
        Limit_VoucherTemplate_Print = 1020,
        Limit_VoucherTemplate_Export = 1021,

        #endregion

        #region 自定义项目

        /// <summary>
        /// Custom items repeat the template pattern of six rights in the same action order, at 1022
        /// to 1027.
        /// </summary>
        Limit_CustomItem_Query = 1022,
        Limit_CustomItem_Add = 1023,
        Limit_CustomItem_Update = 1024,
        Limit_CustomItem_Delete = 1025,
        Limit_CustomItem_Print = 1026,
        Limit_CustomItem_Export = 1027,

        #endregion

        #region 结算方式

        /// <summary>
        /// Settlement methods again use six consecutive codes, 1028 to 1033.
        /// </summary>
        Limit_SettlementMethod_Query = 1028,
        Limit_SettlementMethod_Add = 1029,
        Limit_SettlementMethod_Update = 1030,
        Limit_SettlementMethod_Delete = 1031,
        Limit_SettlementMethod_Print = 1032,
        Limit_SettlementMethod_Export = 1033,

        #endregion

        #region 权限设置

        /// <summary>
        /// Permission setting has one query right at 1034 and no update companion.
        /// </summary>
        Limit_PermissionSet_Query = 1034,

        #endregion

        #region 系统初始化

        /// <summary>
        /// Reverse initialisation is a separate right from opening the books, so a user may open
        /// without being able to undo it.
        /// </summary>
        Limit_IniOpen = 1035,
        /// <summary>
        /// Reverse takes the code directly after opening, 1036.
        /// </summary>
        Limit_IniOpen_Reverse = 1036,

        #endregion

        #region 系统工具

        /// <summary>
        /// Rebuild and the annual balance tool are each single rights with no query or print
        /// companions.
        /// </summary>
        Limit_Sys_ReBuild = 1037,
        /// <summary>
        /// Renaming any member keeps its number but changes its ToString output and the name
        /// Enum.Parse accepts, so names such as AnnualValance stay as they are.
        /// </summary>
        Limit_Sys_AnnualValance = 1038,
        /// <summary>
        /// Rights that the login's page map names and no member above matches (account same-level
        /// add, the simple and auxiliary base-info lists); numbers taken from the free 1039 up.
        /// </summary>
        AccountCodeSameAdd = 1039,
        /// <summary>
        /// The simple config set takes query, save, modify and delete at 1040 to 1043, in that
        /// order. These members drop the Limit_ prefix that the older members carry.
        /// </summary>
        SimpleConfigQuery = 1040,
        SimpleConfigSave = 1041,
        SimpleConfigModify = 1042,
        SimpleConfigDel = 1043,
        /// <summary>
        /// The auxiliary config set mirrors the simple one four codes higher, at 1044 to 1047. This
        /// ends the base data range, and its next free number is 1048.
        /// </summary>
        AuxiliaryConfigQuery = 1044,
        AuxiliaryConfigSave = 1045,
        AuxiliaryConfigModify = 1046,
        AuxiliaryConfigDel = 1047,

        #endregion

        #endregion

        #region 凭证管理工厂

        #region 凭证管理

        #region 录入操作

        /// <summary>
        /// Voucher rights start a new block at 3001, leaving 1039 to 3000 unused between modules.
        /// </summary>
        Limit_VoucherFind = 3001,
        /// <summary>
        /// Add, update, delete, print and export follow query at 3002 to 3006, in the same action
        /// order the base data lists use.
        /// </summary>
        Limit_Voucher_Add = 3002,
        Limit_Voucher_Update = 3003,
        Limit_Voucher_Delete = 3004,
        Limit_Voucher_Print = 3005,
        Limit_Voucher_Export = 3006,

        #endregion

        #region 作废操作

        /// <summary>
        /// Each voucher state change has a paired cancel or reverse right, so granting one does not
        /// grant the other.
        /// </summary>
        Limit_Voucher_Discard = 3007,
        /// <summary>
        /// Cancelling a discard is 3008, one above the discard right it undoes.
        /// </summary>
        Limit_Voucher_Discard_Cancel = 3008,

        #endregion

        #region 错误操作

        /// <summary>
        /// Error marking and its cancel take 3009 and 3010 as a pair.
        /// </summary>
        Limit_Voucher_Error = 3009,
        Limit_Voucher_Error_Cancel = 3010,

        #endregion

        #region 审核操作

        /// <summary>
        /// Audit at 3011 and reverse audit at 3012 are separate codes, so a user can be allowed to
        /// audit without being allowed to undo it.
        /// </summary>
        Limit_Voucher_Audit = 3011,
        Limit_Voucher_Audit_Reverse = 3012,

        #endregion

        #region 签章操作

        /// <summary>
        /// Signing and cancelling a signature take 3013 and 3014.
        /// </summary>
        Limit_Voucher_Sign = 3013,
        Limit_Voucher_Sign_Cancel = 3014,

        #endregion

        #region 记账操作

        /// <summary>
        /// Booking and reversing take 3015 and 3016. The paired rights from discard through book
        /// run without gaps from 3007.
        /// </summary>
        Limit_Voucher_Book = 3015,
        Limit_Voucher_Book_Reverse = 3016,

        #endregion

        #region 复制操作

        /// <summary>
        /// 冲红
        /// </summary>
        Limit_Voucher_Red = 3017,

        /// <summary>
        /// 借贷转换
        /// </summary>
        Limit_Voucher_Transfer = 3018,

        #endregion

        #region 结账操作

        /// <summary>
        /// The closing region also holds the using, exchange and view-others rights; the region
        /// label does not limit what they guard.
        /// </summary>
        Limit_Voucher_Closing = 3019,

        /// <summary>
        /// Using, exchange and view-others take 3020 to 3022, directly after closing.
        /// </summary>
        Limit_Voucher_Using = 3020,

        Limit_Voucher_Exchange = 3021,

        Limit_Voucher_LookOther = 3022,

        #endregion

        /// <summary>
        /// Reverse closing sits outside the closing region but keeps the next free number, 3023.
        /// </summary>
        Limit_Voucher_Closing_Reverse = 3023,

        /// <summary>
        /// Cost forwarding takes 3024, after reverse closing and outside any inner region.
        /// </summary>
        Limit_Voucher_Cost_Forward = 3024,

        /// <summary>
        /// Number sorting takes 3025, the last code of the unbroken run from 3001 to 3025.
        /// </summary>
        Limit_Voucher_No_Sort = 3025,
        /// <summary>
        /// Voucher status change, profit and loss carry-forward, period-end adjustment and bill
        /// import as the login's page map names them (free numbers 3026 to 3029).
        /// </summary>
        VoucherProcess = 3026,
        /// <summary>
        /// These three codes and VoucherProcess fill 3026 to 3029 with no gap, so the voucher codes
        /// are continuous from 3001 to 3032.
        /// </summary>
        ProfitAndLossCarriedForwardProcess = 3027,
        EndPeriodAdjustProcess = 3028,
        BusinessBillVoucherImportProcess = 3029,

        #endregion

        #region 出纳签字

        /// <summary>
        /// Cashier signing jumps to 3030 and external vouchers to 3035, leaving 3026 to 3029 and
        /// 3031 to 3034 free.
        /// </summary>
        Limit_Cashier_Voucher_Query = 3030,
        /// <summary>
        /// 出纳签字 / 取消出纳签字
        /// </summary>
        VoucherCashierSignProcess = 3031,
        /// <summary>
        /// Cancelling a cashier signature is 3032. With signing at 3031, the only free codes before
        /// the external voucher right are 3033 and 3034.
        /// </summary>
        VoucherCashierSignResProcess = 3032,

        #endregion

        #region 外部凭证

        /// <summary>
        /// External voucher query at 3035 is the highest voucher code. New voucher rights can use
        /// 3033, 3034, or 3036 upward.
        /// </summary>
        Limit_Voucher_Source_Bill_Query = 3035,

        #endregion

        #endregion

        #region 财务报表工厂

        #region 账簿管理

        #region 明细账

        /// <summary>
        /// Report rights start at 5001 and run in steps of one, three per report, or four where a
        /// layout Set right exists.
        /// </summary>
        Limit_Report_SubsidiaryLedgers_Query = 5001,
        /// <summary>
        /// Print and export each follow query by one, at 5002 and 5003. Every report below repeats
        /// this query, print and export triple.
        /// </summary>
        Limit_Report_SubsidiaryLedgers_Print = 5002,
        Limit_Report_SubsidiaryLedgers_Export = 5003,

        #endregion

        #region 总账

        /// <summary>
        /// The general ledger triple continues at 5004 to 5006.
        /// </summary>
        Limit_Report_GeneralLedger_Query = 5004,
        Limit_Report_GeneralLedger_Print = 5005,
        Limit_Report_GeneralLedger_Export = 5006,

        #endregion

        #region 多栏账

        /// <summary>
        /// The multi-column ledger triple takes 5007 to 5009 and closes the ledger group.
        /// </summary>
        Limit_Report_MultiLedger_Query = 5007,
        Limit_Report_MultiLedger_Print = 5008,
        Limit_Report_MultiLedger_Export = 5009,

        #endregion

        #endregion

        #region 报表管理

        #region 科目余额表

        /// <summary>
        /// The report group resumes at 5010, with no gap after the ledgers.
        /// </summary>
        Limit_Report_AccountBalance_Query = 5010,
        Limit_Report_AccountBalance_Print = 5011,
        Limit_Report_AccountBalance_Export = 5012,

        #endregion

        #region 科目汇总表

        Limit_Report_AccountSummary_Query = 5013,
        Limit_Report_AccountSummary_Print = 5014,
        Limit_Report_AccountSummary_Export = 5015,

        #endregion

        #region 辅助核算汇总表

        /// <summary>
        /// Auxiliary summary takes 5016 to 5018, and the auxiliary balance triple follows from
        /// 5019.
        /// </summary>
        Limit_Report_SupplementaryAccountingSummary_Query = 5016,
        Limit_Report_SupplementaryAccountingSummary_Print = 5017,
        Limit_Report_SupplementaryAccountingSummary_Export = 5018,

        #endregion

        #region 辅助核算余额表

        Limit_Report_AuxiliaryAccountingBalance_Query = 5019,
        Limit_Report_AuxiliaryAccountingBalance_Print = 5020,
        Limit_Report_AuxiliaryAccountingBalance_Export = 5021,

        #endregion

        #region 利润表

        /// <summary>
        /// The profit statement gets four codes, 5022 to 5025, because it also has a Set right.
        /// </summary>
        Limit_Report_ProfitStatement_Query = 5022,
        Limit_Report_ProfitStatement_Print = 5023,
        Limit_Report_ProfitStatement_Export = 5024,
        /// <summary>
        /// Set is the right to edit the statement's layout, granted apart from query, print and
        /// export.
        /// </summary>
        Limit_Report_ProfitStatement_Set = 5025,

        #endregion

        #region 资产负债表

        /// <summary>
        /// The balance sheet also has a Set right, so it uses 5026 to 5029.
        /// </summary>
        Limit_Report_BalanceSheet_Query = 5026,
        Limit_Report_BalanceSheet_Print = 5027,
        Limit_Report_BalanceSheet_Export = 5028,
        Limit_Report_BalanceSheet_Set = 5029,

        #endregion

        #region 部门收支明细表

        /// <summary>
        /// The departmental triple at 5030 to 5032 returns to three codes per report.
        /// </summary>
        Limit_Report_DepartmentalIncomeStatement_Query = 5030,
        Limit_Report_DepartmentalIncomeStatement_Print = 5031,
        Limit_Report_DepartmentalIncomeStatement_Export = 5032,

        #endregion

        #region 年度收支表

        /// <summary>
        /// Year income takes 5033 to 5035, the last report codes, so the next free report code is
        /// 5036.
        /// </summary>
        Limit_Report_YearIncomeStatement_Query = 5033,
        Limit_Report_YearIncomeStatement_Print = 5034,
        Limit_Report_YearIncomeStatement_Export = 5035,

        #endregion

        #endregion

        #endregion

        #region 现金流量工厂

        /// <summary>
        /// From the cash flow module on, codes step by ten, leaving nine free values after each
        /// right.
        /// </summary>
        Limit_Flow_Project_Set_Query = 7000,
        /// <summary>
        /// Add through Set follow query in steps of ten, so project setting has seven rights ending
        /// at 7060.
        /// </summary>
        Limit_Flow_Project_Set_Add = 7010,
        Limit_Flow_Project_Set_Update = 7020,
        Limit_Flow_Project_Set_Delete = 7030,
        Limit_Flow_Project_Set_Print = 7040,
        Limit_Flow_Project_Set_Export = 7050,
        Limit_Flow_Project_Set_Set = 7060,

        /// <summary>
        /// Initial data query continues the step at 7070. It has no add or delete, only update,
        /// print and export, up to 7100.
        /// </summary>
        Limit_Flow_Init_Query = 7070,
        Limit_Flow_Init_Update = 7080,
        Limit_Flow_Init_Print = 7090,
        Limit_Flow_Init_Export = 7100,

        /// <summary>
        /// Data distribution repeats the query, update, print and export pattern at 7110 to 7140.
        /// </summary>
        Limit_Flow_Data_Distribution_Query = 7110,
        Limit_Flow_Data_Distribution_Update = 7120,
        Limit_Flow_Data_Distribution_Print = 7130,
        Limit_Flow_Data_Distribution_Export = 7140,

        /// <summary>
        /// The meter list has query, print, export and Set at 7150 to 7180, the last cash flow
        /// code, so a new right here would take 7190.
        /// </summary>
        Limit_Flow_Meter_Query = 7150,
        Limit_Flow_Meter_Print = 7160,
        Limit_Flow_Meter_Export = 7170,
        Limit_Flow_Meter_Set = 7180,

        #endregion

        #region 凭证模板设置

        /// <summary>
        /// These voucher template rights at 9010 and 9020 are distinct from the base data template
        /// rights at 1016 to 1021.
        /// </summary>
        Limit_Voucher_Template_Query = 9010,
        /// <summary>
        /// Update is 9020, ten above query, and 9000 itself is not used.
        /// </summary>
        Limit_Voucher_Template_Update = 9020,

        #endregion

        #region 资产基础数据

        /// <summary>
        /// Asset base data runs from 10000 upward in steps of ten; the reduce rights below reuse
        /// gaps in this range.
        /// </summary>
        Limit_AssetClass_Query = 10000,
        /// <summary>
        /// Each asset base data list has six rights, query to export, spanning fifty: asset class
        /// uses 10000 to 10050.
        /// </summary>
        Limit_AssetClass_Add = 10010,
        Limit_AssetClass_Update = 10020,
        Limit_AssetClass_Delete = 10030,
        Limit_AssetClass_Print = 10040,
        Limit_AssetClass_Export = 10050,

        /// <summary>
        /// Change type starts at 10060, ten past the asset class export right.
        /// </summary>
        Limit_AssetChangeType_Query = 10060,
        Limit_AssetChangeType_Add = 10070,
        Limit_AssetChangeType_Update = 10080,
        Limit_AssetChangeType_Delete = 10090,
        Limit_AssetChangeType_Print = 10100,
        Limit_AssetChangeType_Export = 10110,

        /// <summary>
        /// Asset state takes 10120 to 10170.
        /// </summary>
        Limit_AssetState_Query = 10120,
        Limit_AssetState_Add = 10130,
        Limit_AssetState_Update = 10140,
        Limit_AssetState_Delete = 10150,
        Limit_AssetState_Print = 10160,
        Limit_AssetState_Export = 10170,

        /// <summary>
        /// Asset address takes 10180 to 10230.
        /// </summary>
        Limit_AssetAddress_Query = 10180,
        Limit_AssetAddress_Add = 10190,
        Limit_AssetAddress_Update = 10200,
        Limit_AssetAddress_Delete = 10210,
        Limit_AssetAddress_Print = 10220,
        Limit_AssetAddress_Export = 10230,

        /// <summary>
        /// Initial data adds an Import right, giving seven codes from 10240 to 10300.
        /// </summary>
        Limit_AssetInitiData_Query = 10240,
        Limit_AssetInitiData_Add = 10250,
        Limit_AssetInitiData_Update = 10260,
        Limit_AssetInitiData_Delete = 10270,
        Limit_AssetInitiData_Print = 10280,
        Limit_AssetInitiData_Export = 10290,
        Limit_AssetInitiData_Import = 10300,
        /// <summary>
        /// 资产卡片查看
        /// </summary>
        AssetQuery = 10310,

        #endregion

        #region 资产业务

        /// <summary>
        /// Asset business rights start at 14000 in steps of ten, with update and delete placed on
        /// odd numbers between them.
        /// </summary>
        Limit_AssetAdd_Query = 14000,
        /// <summary>
        /// Add is ten above query. Entry modify and delete sit after it at 14013 and 14016, so
        /// print still lands on the step at 14020.
        /// </summary>
        Limit_AssetAdd_Add = 14010,
        /// <summary>
        /// 资产入账单修改 / 删除
        /// </summary>
        AssetEntryModify = 14013,
        AssetEntryDel = 14016,
        /// <summary>
        /// Print and export stay on the steps of ten at 14020 and 14030, just before reduce query
        /// at 14040.
        /// </summary>
        Limit_AssetAdd_Print = 14020,
        Limit_AssetAdd_Export = 14030,

        /// <summary>
        /// Reduce query and add keep the step of ten, at 14040 and 14050.
        /// </summary>
        Limit_AssetReduce_Query = 14040,
        Limit_AssetReduce_Add = 14050,
        /// <summary>
        /// These two values fall inside the asset base data range, between 10050 and 10060, though
        /// they belong to asset reduction; they are still unique.
        /// </summary>
        Limit_AssetReduce_Update = 10053,
        Limit_AssetReduce_Delete = 10056,
        /// <summary>
        /// Print follows add directly at 14060, because this set's update and delete codes lie in
        /// the 10000 range.
        /// </summary>
        Limit_AssetReduce_Print = 14060,
        Limit_AssetReduce_Export = 14070,

        /// <summary>
        /// Asset change query and add take 14080 and 14090.
        /// </summary>
        Limit_AssetChange_Query = 14080,
        Limit_AssetChange_Add = 14090,
        /// <summary>
        /// Update and delete sit between the steps of ten, at 14083 and 14096, so they do not clash
        /// with neighbouring codes.
        /// </summary>
        Limit_AssetChange_Update = 14083,
        /// <summary>
        /// Enum.GetValues returns members sorted by value, so 14083 is listed before 14090 even
        /// though it is declared after it.
        /// </summary>
        Limit_AssetChange_Delete = 14096,
        Limit_AssetChange_Print = 14100,
        Limit_AssetChange_Export = 14110,

        /// <summary>
        /// Impairment query and add take 14120 and 14130.
        /// </summary>
        Limit_AssetImpairmentProvision_Query = 14120,
        Limit_AssetImpairmentProvision_Add = 14130,
        /// <summary>
        /// Same pattern as asset change: update and delete take 14133 and 14136 between the steps
        /// of ten.
        /// </summary>
        Limit_AssetImpairmentProvision_Update = 14133,
        Limit_AssetImpairmentProvision_Delete = 14136,
        Limit_AssetImpairmentProvision_Print = 14140,
        Limit_AssetImpairmentProvision_Export = 14150,

        /// <summary>
        /// Workload has no delete right, so its five codes run from 14160 to 14200 in steps of ten.
        /// </summary>
        Limit_AssetWorkload_Query = 14160,
        Limit_AssetWorkload_Add = 14170,
        Limit_AssetWorkload_Update = 14180,
        Limit_AssetWorkload_Print = 14190,
        Limit_AssetWorkload_Export = 14200,

        /// <summary>
        /// Depreciation provision has only query, add, print and export, at 14210 to 14240.
        /// </summary>
        Limit_ProvisionForDepreciation_Query = 14210,
        Limit_ProvisionForDepreciation_Add = 14220,
        Limit_ProvisionForDepreciation_Print = 14230,
        Limit_ProvisionForDepreciation_Export = 14240,

        /// <summary>
        /// Reverse provision mirrors those four rights at 14250 to 14280.
        /// </summary>
        Limit_ReverseProvisionForDepreciation_Query = 14250,
        Limit_ReverseProvisionForDepreciation_Add = 14260,
        Limit_ReverseProvisionForDepreciation_Print = 14270,
        Limit_ReverseProvisionForDepreciation_Export = 14280,

        /// <summary>
        /// Batch posting has the full six rights, at 14290 to 14340.
        /// </summary>
        Limit_BatchPosting_Query = 14290,
        Limit_BatchPosting_Add = 14300,
        Limit_BatchPosting_Update = 14310,
        Limit_BatchPosting_Delete = 14320,
        Limit_BatchPosting_Print = 14330,
        Limit_BatchPosting_Export = 14340,
        /// <summary>
        /// 资产减少审核 / 反审核 / 生成凭证, 资产变更和资产减值准备生成凭证, as the permission page names
        /// them; numbers not shown by the project, the next free ones of the asset business range.
        /// </summary>
        AssetReduceAudit = 14350,
        /// <summary>
        /// Each of these continues the step of ten, so the asset business range ends at 14390 and
        /// its next free code is 14400.
        /// </summary>
        AssetReduceUnAudit = 14360,
        AssetReduceVoucher = 14370,
        AssetAlterVoucher = 14380,
        AssetDevaluationVoucher = 14390,

        #endregion

        #region 资产报表

        /// <summary>
        /// Asset report rights start at 17000 in steps of ten.
        /// </summary>
        Limit_Report_AssetList_Query = 17000,
        /// <summary>
        /// Asset list rights include add, update, delete and import, making seven codes from 17000
        /// to 17060.
        /// </summary>
        Limit_Report_AssetList_Add = 17010,
        Limit_Report_AssetList_Update = 17020,
        Limit_Report_AssetList_Delete = 17030,
        Limit_Report_AssetList_Print = 17040,
        Limit_Report_AssetList_Export = 17050,
        Limit_Report_AssetList_Import = 17060,
        /// <summary>
        /// 资产清单查看卡片
        /// </summary>
        AssetReportDetail = 17065,

        /// <summary>
        /// The depreciation report takes 17070 to 17100. It has add but no update or delete.
        /// </summary>
        Limit_Report_AssetDepreciation_Query = 17070,
        Limit_Report_AssetDepreciation_Add = 17080,
        Limit_Report_AssetDepreciation_Print = 17090,
        Limit_Report_AssetDepreciation_Export = 17100,

        /// <summary>
        /// The workload report takes 17110 to 17140.
        /// </summary>
        Limit_Report_AssetWorkload_Query = 17110,
        Limit_Report_AssetWorkload_Add = 17120,
        Limit_Report_AssetWorkload_Print = 17130,
        Limit_Report_AssetWorkload_Export = 17140,

        /// <summary>
        /// The change report takes 17150 to 17180.
        /// </summary>
        Limit_Report_AssetChange_Query = 17150,
        Limit_Report_AssetChange_Add = 17160,
        Limit_Report_AssetChange_Print = 17170,
        Limit_Report_AssetChange_Export = 17180,

        /// <summary>
        /// The bar code report has no add right, so its three codes are 17190 to 17210, the last
        /// asset report values.
        /// </summary>
        Limit_Report_AssetBarCode_Query = 17190,
        Limit_Report_AssetBarCode_Print = 17200,
        Limit_Report_AssetBarCode_Export = 17210,

        #endregion

        #region 出纳工厂

        /// <summary>
        /// Cashier rights start at 18000 in steps of ten; the two import rights take 18215 and
        /// 18315 between them.
        /// </summary>
        Limit_CashierPeriod_Query = 18000,
        /// <summary>
        /// Cashier period update is 18010, ten above query.
        /// </summary>
        Limit_CashierPeriod_Update = 18010,

        /// <summary>
        /// Cashier accounts have six rights, at 18020 to 18070.
        /// </summary>
        Limit_CashierAccount_Query = 18020,
        Limit_CashierAccount_Add = 18030,
        Limit_CashierAccount_Update = 18040,
        Limit_CashierAccount_Delete = 18050,
        Limit_CashierAccount_Print = 18060,
        Limit_CashierAccount_Export = 18070,

        /// <summary>
        /// Initial totals take query, update, print and export at 18080 to 18110.
        /// </summary>
        Limit_CashierIniTotal_Query = 18080,
        Limit_CashierIniTotal_Update = 18090,
        Limit_CashierIniTotal_Print = 18100,
        Limit_CashierIniTotal_Export = 18110,

        /// <summary>
        /// Bank reconciliation initial data repeats those four rights at 18120 to 18150.
        /// </summary>
        Limit_BankReconciliationIni_Query = 18120,
        Limit_BankReconciliationIni_Update = 18130,
        Limit_BankReconciliationIni_Print = 18140,
        Limit_BankReconciliationIni_Export = 18150,

        /// <summary>
        /// Journal rights run from 18160 to 18210, then import takes 18215 before the next set
        /// starts at 18220.
        /// </summary>
        Limit_CashierJournal_Query = 18160,
        Limit_CashierJournal_Add = 18170,
        Limit_CashierJournal_Update = 18180,
        Limit_CashierJournal_Delete = 18190,
        Limit_CashierJournal_Print = 18200,
        Limit_CashierJournal_Export = 18210,
        Limit_CashierJournal_Import = 18215,

        /// <summary>
        /// This reconciliation set takes four codes, 18220 to 18250.
        /// </summary>
        Limit_CashierAccountiTeconciliation_Query = 18220,
        Limit_CashierAccountiTeconciliation_Update = 18230,
        Limit_CashierAccountiTeconciliation_Print = 18240,
        Limit_CashierAccountiTeconciliation_Export = 18250,

        /// <summary>
        /// Bill rights run from 18260 to 18310, with import at 18315.
        /// </summary>
        Limit_CashierAccountBill_Query = 18260,
        Limit_CashierAccountBill_Add = 18270,
        Limit_CashierAccountBill_Update = 18280,
        Limit_CashierAccountBill_Delete = 18290,
        Limit_CashierAccountBill_Print = 18300,
        Limit_CashierAccountBill_Export = 18310,
        Limit_CashierAccountBill_Import = 18315,

        /// <summary>
        /// Bank reconciliation totals take 18320 to 18350.
        /// </summary>
        Limit_BankReconciliationTotal_Query = 18320,
        Limit_BankReconciliationTotal_Update = 18330,
        Limit_BankReconciliationTotal_Print = 18340,
        Limit_BankReconciliationTotal_Export = 18350,

        /// <summary>
        /// The balance sheet has no update right, so it takes three codes, 18360 to 18380.
        /// </summary>
        Limit_CashierBalanceSheet_Query = 18360,
        Limit_CashierBalanceSheet_Print = 18370,
        Limit_CashierBalanceSheet_Export = 18380,

        Limit_BankBalanceTablel_Query = 18390,
        /// <summary>
        /// The step skips 18400 here, so print is 18410 rather than 18400.
        /// </summary>
        Limit_BankBalanceTablel_Print = 18410,
        Limit_BankBalanceTablel_Export = 18420,

        /// <summary>
        /// These four cashier period operations are each a single right named Query, with no other
        /// actions.
        /// </summary>
        Limit_CashierEnable_Query = 18430,
        /// <summary>
        /// Deenable, checkout and reverse checkout follow enable in steps of ten, at 18440 to
        /// 18460.
        /// </summary>
        Limit_CashierDeenable_Query = 18440,
        Limit_CashierCheckout_Query = 18450,
        Limit_CashierReverseCheckout_Query = 18460,

        /// <summary>
        /// The last member has no trailing comma; adding a member after it needs one added here.
        /// </summary>
        Limit_CashierFundDailyReport_Query = 18470,
        /// <summary>
        /// Print and export follow query at 18480 and 18490, the highest code in the enum.
        /// </summary>
        Limit_CashierFundDailyReport_Print = 18480,
        Limit_CashierFundDailyReport_Export = 18490

        #endregion
    }
}
