/*
 * Exposes a long run of read-only static bool properties, each of which passes the OperatorLimit
 * member of the same name to GetValue and returns that result unchanged. Nothing is stored here:
 * every read runs GetValue again, and no getter depends on another or on the order in which they
 * are read. The summaries group them into report search, print and export flags, then 交易台 entries
 * by action, then 固定资产 records, bills and reports.
 */
using TelriDor.Web.Core;
using System.Web;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 权限utils类
    /// </summary>
    public static partial class LimitSetting
    {
        /// <summary>
        /// 终端结算查询权限
        /// </summary>
        public static bool LIMIT_TERMINAL_SETTLE_SEARCH
        {
            // Getter-only, so callers cannot assign this flag: a line such as
            // LimitSetting.LIMIT_TERMINAL_SETTLE_SEARCH = true fails to compile, and any change
            // must come through whatever GetValue reads.
            get
            {
                // The OperatorLimit member passed here has exactly the property's name, and that
                // pairing holds for every getter in this file. When adding or renaming a flag,
                // keep both names in step, or the property will quietly ask GetValue about a
                // different key while still compiling.
                return GetValue(OperatorLimit.LIMIT_TERMINAL_SETTLE_SEARCH);

            }
        }
        /// <summary>
        /// 自定义报表 查询
        /// </summary>
        public static bool LIMIT_CUSTOM_REPORT_SEARCH
        {
            // Being static, this property belongs to the class itself, so every caller in the
            // process reaches the same getter without creating or passing an instance.
            get
            {
                // No try or catch surrounds the call, so an exception thrown by GetValue reaches
                // the code that read this property instead of being turned into false.
                return GetValue(OperatorLimit.LIMIT_CUSTOM_REPORT_SEARCH);

            }
        }
        /// <summary>
        /// 自定义报表设计 查询
        /// </summary>
        public static bool LIMIT_CUSTOM_REPORT_DESIGN_SEARCH
        {
            // LIMIT_CUSTOM_REPORT_DESIGN_SEARCH is a separate key from LIMIT_CUSTOM_REPORT_SEARCH
            // just above. Neither getter reads the other, so one can be true while the other is
            // false.
            get
            {
                // Reading this property is the same as writing
                // GetValue(OperatorLimit.LIMIT_CUSTOM_REPORT_DESIGN_SEARCH) at the call site; the
                // wrapper adds a name and nothing else.
                return GetValue(OperatorLimit.LIMIT_CUSTOM_REPORT_DESIGN_SEARCH);

            }
        }
        /// <summary>
        /// 现金流量项签认权限—查询
        /// </summary>
        public static bool LIMIT_CASHIER_SIGNATURE_SEARCH
        {
            get
            {
                // Each read calls GetValue again and nothing is cached here. A caller that needs
                // one stable answer across several checks in the same operation should copy the
                // result into a local first.
                return GetValue(OperatorLimit.LIMIT_CASHIER_SIGNATURE_SEARCH);

            }
        }
        /// <summary>
        /// 项目科目组合 查询
        /// </summary>
        public static bool LIMIT_PROJECT_ACITEM_COMBINATION_SEARCH
        {
            get
            {
                // The return type is bool rather than bool?, so callers see only true or false; no
                // third state passes through this getter.
                return GetValue(OperatorLimit.LIMIT_PROJECT_ACITEM_COMBINATION_SEARCH);

            }
        }
        /// <summary>
        /// 辅助明细表 查询
        /// </summary>
        public static bool LIMIT_AC_AUXILIARYDETAILS_SEARCH
        {
            get
            {
                // This is only the search key for this subject. Printing and exporting it read
                // LIMIT_AC_AUXILIARYDETAILS_PRINT and LIMIT_AC_AUXILIARYDETAILS_EXPORT further
                // down, and a true here implies neither.
                return GetValue(OperatorLimit.LIMIT_AC_AUXILIARYDETAILS_SEARCH);

            }
        }
        /// <summary>
        /// 凭证 打印
        /// </summary>
        public static bool LIMIT_VOURCH_BILL_PRINT
        {
            // The fourteen _PRINT getters that start here and the fourteen _EXPORT getters that
            // start at LIMIT_VOURCH_BILL_EXPORT cover the same subjects in the same order. Adding
            // a subject to one list at the matching spot in the other keeps them easy to compare.
            get
            {
                // The VOURCH spelling is shared by the property and the OperatorLimit member, so
                // both sides must change together.
                return GetValue(OperatorLimit.LIMIT_VOURCH_BILL_PRINT);

            }
        }
        /// <summary>
        /// 现金日记账 打印
        /// </summary>
        public static bool LIMIT_CASHMONEY_PRINT
        {
            get
            {
                // The body does nothing besides the single GetValue call, so any cost or side
                // effect of reading this flag belongs to GetValue.
                return GetValue(OperatorLimit.LIMIT_CASHMONEY_PRINT);

            }
        }
        /// <summary>
        /// 总账 打印
        /// </summary>
        public static bool LIMIT_GENERAL_LEDGER_PRINT
        {
            get
            {
                // Print and export of the same ledger use separate keys: this getter and
                // LIMIT_GENERAL_LEDGER_EXPORT each call GetValue with their own member, so the
                // caller must check the one that matches the action being performed.
                return GetValue(OperatorLimit.LIMIT_GENERAL_LEDGER_PRINT);

            }
        }
        /// <summary>
        /// 明细账 打印
        /// </summary>
        public static bool LIMIT_DETAIL_LEDGER_PRINT
        {
            get
            {
                // LIMIT_DETAIL_LEDGER_PRINT and LIMIT_PROJECT_DETAIL_LEDGER_PRINT are independent
                // keys; the PROJECT_ prefix selects another OperatorLimit member, not a narrower
                // form of this one.
                return GetValue(OperatorLimit.LIMIT_DETAIL_LEDGER_PRINT);

            }
        }
        /// <summary>
        /// 项目总账 打印
        /// </summary>
        public static bool LIMIT_PROJECT_GENERAL_LEDGER_PRINT
        {
            get
            {
                // The project ledger print flag reads only its own member;
                // LIMIT_GENERAL_LEDGER_PRINT being true has no effect on what this getter returns.
                return GetValue(OperatorLimit.LIMIT_PROJECT_GENERAL_LEDGER_PRINT);

            }
        }
        /// <summary>
        /// 项目明细账 打印
        /// </summary>
        public static bool LIMIT_PROJECT_DETAIL_LEDGER_PRINT
        {
            get
            {
                // A caller that wants project detail printing plus plain detail printing has to
                // read both flags and combine them itself; no getter here combines two keys.
                return GetValue(OperatorLimit.LIMIT_PROJECT_DETAIL_LEDGER_PRINT);

            }
        }
        /// <summary>
        /// 多栏账查询 打印
        /// </summary>
        public static bool LIMIT_MULTICOLUMN_LEDGER_SEARCH_PRINT
        {
            get
            {
                // SEARCH and PRINT both appear in this name, but the getter makes one lookup of
                // one member. It does not combine a search check with a print check.
                return GetValue(OperatorLimit.LIMIT_MULTICOLUMN_LEDGER_SEARCH_PRINT);

            }
        }
        /// <summary>
        /// 科目汇总表 打印
        /// </summary>
        public static bool LIMIT_ACCOUNT_GATHER_PRINT
        {
            get
            {
                // The summary-table print flag stands alone; it is neither derived from nor fed
                // into the balance-table flags that follow.
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_GATHER_PRINT);

            }
        }
        /// <summary>
        /// 科目余额表 打印
        /// </summary>
        public static bool LIMIT_ACCOUNT_BALANCE_PRINT
        {
            get
            {
                // LIMIT_ACCOUNT_BALANCE_PRINT and LIMIT_ACCOUNT_BALANCE_SUM_PRINT differ only by
                // the _SUM part, so a typo that drops it compiles and silently checks the other
                // key.
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_BALANCE_PRINT);

            }
        }
        /// <summary>
        /// 科目余额总表 打印
        /// </summary>
        public static bool LIMIT_ACCOUNT_BALANCE_SUM_PRINT
        {
            get
            {
                // The _SUM key is not the AND or OR of LIMIT_ACCOUNT_BALANCE_PRINT with anything;
                // it is its own member, looked up directly.
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_BALANCE_SUM_PRINT);

            }
        }
        /// <summary>
        /// 项目余额表 打印
        /// </summary>
        public static bool LIMIT_PROJECT_BALANCE_PRINT
        {
            get
            {
                // The project balance print key is separate from the account balance ones above,
                // even though the two reports sit side by side in this list.
                return GetValue(OperatorLimit.LIMIT_PROJECT_BALANCE_PRINT);

            }
        }
        /// <summary>
        /// 项目组合表 打印
        /// </summary>
        public static bool LIMIT_PROJECT_COMBINATION_PRINT
        {
            get
            {
                // LIMIT_PROJECT_COMBINATION_PRINT and LIMIT_PROJECT_ACITEM_COMBINATION_PRINT are
                // distinct members; the ACITEM part must be kept or dropped deliberately, because
                // either spelling compiles.
                return GetValue(OperatorLimit.LIMIT_PROJECT_COMBINATION_PRINT);

            }
        }
        /// <summary>
        /// 项目科目组合 打印
        /// </summary>
        public static bool LIMIT_PROJECT_ACITEM_COMBINATION_PRINT
        {
            get
            {
                // The ACITEM spelling is used as it stands in both the property and the member,
                // matching the search key of the same subject higher up.
                return GetValue(OperatorLimit.LIMIT_PROJECT_ACITEM_COMBINATION_PRINT);

            }
        }
        /// <summary>
        /// 辅助明细账 打印
        /// </summary>
        public static bool LIMIT_AC_AUXILIARYDETAILS_PRINT
        {
            get
            {
                // Last entry of the print list; the export list below mirrors it line for line.
                return GetValue(OperatorLimit.LIMIT_AC_AUXILIARYDETAILS_PRINT);

            }
        }
        /// <summary>
        /// 凭证 导出
        /// </summary>
        public static bool LIMIT_VOURCH_BILL_EXPORT
        {
            get
            {
                // First export flag. Export and print of the voucher are independent, so allowing
                // one does not make the other getter return true.
                return GetValue(OperatorLimit.LIMIT_VOURCH_BILL_EXPORT);

            }
        }
        /// <summary>
        ///现金日记账 导出
        /// </summary>
        public static bool LIMIT_CASHMONEY_EXPORT
        {
            get
            {
                // The cash journal export key mirrors LIMIT_CASHMONEY_PRINT but is a separate
                // member, checked on its own.
                return GetValue(OperatorLimit.LIMIT_CASHMONEY_EXPORT);

            }
        }
        /// <summary>
        /// 总账 导出
        /// </summary>
        public static bool LIMIT_GENERAL_LEDGER_EXPORT
        {
            get
            {
                // Ledger exports follow the same general, detail, project general, project detail
                // order used in the print list above.
                return GetValue(OperatorLimit.LIMIT_GENERAL_LEDGER_EXPORT);

            }
        }
        /// <summary>
        /// 明细账 导出
        /// </summary>
        public static bool LIMIT_DETAIL_LEDGER_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_DETAIL_LEDGER_EXPORT);

            }
        }
        /// <summary>
        /// 项目总账 导出
        /// </summary>
        public static bool LIMIT_PROJECT_GENERAL_LEDGER_EXPORT
        {
            get
            {
                // Project ledger exports keep the PROJECT_ prefix as a separate key, just as in
                // the print list, so general and project variants never share a result.
                return GetValue(OperatorLimit.LIMIT_PROJECT_GENERAL_LEDGER_EXPORT);

            }
        }
        /// <summary>
        /// 项目明细账 导出
        /// </summary>
        public static bool LIMIT_PROJECT_DETAIL_LEDGER_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_PROJECT_DETAIL_LEDGER_EXPORT);

            }
        }
        /// <summary>
        /// 多栏账查询 导出
        /// </summary>
        public static bool LIMIT_MULTICOLUMN_LEDGER_SEARCH_EXPORT
        {
            get
            {
                // As with the print variant, this single key carries SEARCH in its name; the
                // getter still looks up only one member.
                return GetValue(OperatorLimit.LIMIT_MULTICOLUMN_LEDGER_SEARCH_EXPORT);

            }
        }
        /// <summary>
        /// 科目汇总表 导出
        /// </summary>
        public static bool LIMIT_ACCOUNT_GATHER_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_GATHER_EXPORT);

            }
        }
        /// <summary>
        /// 科目余额表 导出
        /// </summary>
        public static bool LIMIT_ACCOUNT_BALANCE_EXPORT
        {
            get
            {
                // Balance and balance-sum exports stay separate keys, in the same order as their
                // print counterparts.
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_BALANCE_EXPORT);

            }
        }
        /// <summary>
        /// 科目余额总表 导出
        /// </summary>
        public static bool LIMIT_ACCOUNT_BALANCE_SUM_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_BALANCE_SUM_EXPORT);

            }
        }
        /// <summary>
        /// 项目余额表 导出
        /// </summary>
        public static bool LIMIT_PROJECT_BALANCE_EXPORT
        {
            get
            {
                // Project balance and combination exports continue the shared subject order;
                // keeping the order parallel makes a gap between the two lists visible at a
                // glance.
                return GetValue(OperatorLimit.LIMIT_PROJECT_BALANCE_EXPORT);

            }
        }
        /// <summary>
        /// 项目组合表 导出
        /// </summary>
        public static bool LIMIT_PROJECT_COMBINATION_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_PROJECT_COMBINATION_EXPORT);

            }
        }
        /// <summary>
        /// 项目科目组合 导出
        /// </summary>
        public static bool LIMIT_PROJECT_ACITEM_COMBINATION_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_PROJECT_ACITEM_COMBINATION_EXPORT);

            }
        }
        /// <summary>
        /// 辅助明细账 导出
        /// </summary>
        public static bool LIMIT_AC_AUXILIARYDETAILS_EXPORT
        {
            get
            {
                // End of the export list. From here on, the grouping changes from report subjects
                // to 交易台 entries.
                return GetValue(OperatorLimit.LIMIT_AC_AUXILIARYDETAILS_EXPORT);

            }
        }
        /// <summary>
        /// 交易台设置-银行账户 新增（包括复制）
        /// </summary>
        public static bool LIMIT_TELLER_BANKACCOUNT_ADD
        {
            // The LIMIT_TELLER_ getters that follow are grouped by action (add, print, export,
            // modify, view, delete), not by subject, so one subject's keys are spread out. Bank
            // accounts, for example, have ADD, PRINT, EXPORT, MODIFY, VIEW and DELETE keys in six
            // separate groups.
            get
            {
                // The summary counts copying under this add key. The getter itself draws no line
                // between adding and copying; it only returns GetValue for
                // LIMIT_TELLER_BANKACCOUNT_ADD.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKACCOUNT_ADD);

            }
        }
        /// <summary>
        /// 交易台-设置金融机构 新增
        /// </summary>
        public static bool LIMIT_TELLER__FINANCIALINSTITUTION_ADD
        {
            // The doubled underscore after TELLER is part of the name on both sides, and it recurs
            // in this subject's print, export, modify, view and delete flags.
            get
            {
                // Correcting the doubled underscore in the property alone still compiles but
                // breaks the name pairing; changing it in the member alone breaks compilation
                // here. Either way, change both sides together.
                return GetValue(OperatorLimit.LIMIT_TELLER__FINANCIALINSTITUTION_ADD);

            }
        }
        /// <summary>
        /// 交易台-资金调动申请单 新增
        /// </summary>
        public static bool LIMIT_TELLER_FUNDSMOVEBILL_ADD
        {
            get
            {
                // The fund-transfer bill add key is independent of the journal keys that follow;
                // each getter asks about one member only.
                return GetValue(OperatorLimit.LIMIT_TELLER_FUNDSMOVEBILL_ADD);

            }
        }
        /// <summary>
        /// 交易台-现金流水 新增
        /// </summary>
        public static bool LIMIT_TELLER_CASHJOURNAL_ADD
        {
            get
            {
                // Cash and bank journals use separate keys, CASHJOURNAL here and BANKJOURNAL next,
                // so adding to one does not depend on the other.
                return GetValue(OperatorLimit.LIMIT_TELLER_CASHJOURNAL_ADD);

            }
        }
        /// <summary>
        /// 交易台-银行流水 新增
        /// </summary>
        public static bool LIMIT_TELLER_BANKJOURNAL_ADD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKJOURNAL_ADD);

            }
        }
        /// <summary>
        /// 交易台-银行对账 新增
        /// </summary>
        public static bool LIMIT_TELLER_BANKSTATEMENT_ADD
        {
            get
            {
                // The bank statement add flag reads only its own member; the statement's print,
                // export and view flags further down are each looked up on their own.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKSTATEMENT_ADD);

            }
        }
        /// <summary>
        /// 交易台-未达账项 新增
        /// </summary>
        public static bool LIMIT_TELLER_PENDING_ADD
        {
            get
            {
                // The pending-items add key closes the add group; the print group starts right
                // after with the same subjects plus a few more.
                return GetValue(OperatorLimit.LIMIT_TELLER_PENDING_ADD);

            }
        }
        /// <summary>
        /// 交易台设置-银行账户 打印
        /// </summary>
        public static bool LIMIT_TELLER_BANKACCOUNT_PRINT
        {
            get
            {
                // Printing bank accounts needs this key alone; neither
                // LIMIT_TELLER_BANKACCOUNT_VIEW nor the add flag is consulted here.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKACCOUNT_PRINT);

            }
        }
        /// <summary>
        /// 交易台设置-金融机构 打印
        /// </summary>
        public static bool LIMIT_TELLER__FINANCIALINSTITUTION_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER__FINANCIALINSTITUTION_PRINT);

            }
        }
        /// <summary>
        /// 交易台-账户期初 打印
        /// </summary>
        public static bool LIMIT_TELLER_INIDATA_PRINT
        {
            get
            {
                // INIDATA first appears in this print group; its keys are looked up exactly like
                // the rest, with one member per action.
                return GetValue(OperatorLimit.LIMIT_TELLER_INIDATA_PRINT);

            }
        }
        /// <summary>
        /// 交易台-资金调动申请单 打印
        /// </summary>
        public static bool LIMIT_TELLER_FUNDSMOVEBILL_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FUNDSMOVEBILL_PRINT);

            }
        }
        /// <summary>
        /// 交易台-现金流水 打印
        /// </summary>
        public static bool LIMIT_TELLER_CASHJOURNAL_PRINT
        {
            get
            {
                // Journal print keys mirror the add keys by subject, but each is its own member,
                // so a true add flag tells nothing about printing.
                return GetValue(OperatorLimit.LIMIT_TELLER_CASHJOURNAL_PRINT);

            }
        }
        /// <summary>
        /// 交易台-银行流水 打印
        /// </summary>
        public static bool LIMIT_TELLER_BANKJOURNAL_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKJOURNAL_PRINT);

            }
        }
        /// <summary>
        /// 交易台-银行对账U8 打印
        /// </summary>
        public static bool LIMIT_TELLER_BANKSTATEMENT_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKSTATEMENT_PRINT);

            }
        }
        /// <summary>
        /// 交易台-银行余额调节表 打印
        /// </summary>
        public static bool LIMIT_TELLER_BALANCEADJUSTMENT_PRINT
        {
            get
            {
                // BALANCEADJUSTMENT is a subject of its own in the print, export and view groups,
                // separate from BANKSTATEMENT despite the related summaries.
                return GetValue(OperatorLimit.LIMIT_TELLER_BALANCEADJUSTMENT_PRINT);

            }
        }
        /// <summary>
        /// 交易台-未达账项 打印
        /// </summary>
        public static bool LIMIT_TELLER_PENDING_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_PENDING_PRINT);

            }
        }
        /// <summary>
        /// 交易台设置-银行账户 导出
        /// </summary>
        public static bool LIMIT_TELLER_BANKACCOUNT_EXPORT
        {
            get
            {
                // The export group lists the same subjects as the print group above, in the same
                // order, each with its own member.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKACCOUNT_EXPORT);

            }
        }
        /// <summary>
        /// 交易台-设置金融机构 导出
        /// </summary>
        public static bool LIMIT_TELLER__FINANCIALINSTITUTION_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER__FINANCIALINSTITUTION_EXPORT);

            }
        }
        /// <summary>
        /// 交易台-账户期初 导出
        /// </summary>
        public static bool LIMIT_TELLER_INIDATA_EXPORT
        {
            get
            {
                // Exporting opening-balance data reads only LIMIT_TELLER_INIDATA_EXPORT; the print
                // and view keys for the same subject are separate reads.
                return GetValue(OperatorLimit.LIMIT_TELLER_INIDATA_EXPORT);

            }
        }
        /// <summary>
        /// 交易台-资金调动申请单 导出
        /// </summary>
        public static bool LIMIT_TELLER_FUNDSMOVEBILL_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FUNDSMOVEBILL_EXPORT);

            }
        }
        /// <summary>
        /// 交易台-现金流水 导出
        /// </summary>
        public static bool LIMIT_TELLER_CASHJOURNAL_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_CASHJOURNAL_EXPORT);

            }
        }
        /// <summary>
        /// 交易台-银行流水 导出
        /// </summary>
        public static bool LIMIT_TELLER_BANKJOURNAL_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKJOURNAL_EXPORT);

            }
        }
        /// <summary>
        /// 交易台-银行对账U8 导出
        /// </summary>
        public static bool LIMIT_TELLER_BANKSTATEMENT_EXPORT
        {
            get
            {
                // Statement export is checked by itself; a caller that also wants to require view
                // access has to read LIMIT_TELLER_BANKSTATEMENT_VIEW as well.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKSTATEMENT_EXPORT);

            }
        }
        /// <summary>
        /// 交易台-银行余额调节表 导出
        /// </summary>
        public static bool LIMIT_TELLER_BALANCEADJUSTMENT_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BALANCEADJUSTMENT_EXPORT);

            }
        }
        /// <summary>
        /// 交易台-未达账项 导出
        /// </summary>
        public static bool LIMIT_TELLER_PENDING_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_PENDING_EXPORT);

            }
        }
        /// <summary>
        /// 交易台设置-银行账户 修改
        /// </summary>
        public static bool LIMIT_TELLER_BANKACCOUNT_MODIFY
        {
            get
            {
                // Modify is separate from add: a true LIMIT_TELLER_BANKACCOUNT_ADD does not make
                // this getter return true, because each reads its own member.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKACCOUNT_MODIFY);

            }
        }
        /// <summary>
        /// 交易台-设置金融机构 修改
        /// </summary>
        public static bool LIMIT_TELLER__FINANCIALINSTITUTION_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER__FINANCIALINSTITUTION_MODIFY);

            }
        }
        /// <summary>
        /// 交易台-账户期初 修改
        /// </summary>
        public static bool LIMIT_TELLER_INIDATA_MODIFY
        {
            get
            {
                // Modifying opening-balance data is gated by this one key; nothing here ties it to
                // the view or print flags for the same subject.
                return GetValue(OperatorLimit.LIMIT_TELLER_INIDATA_MODIFY);

            }
        }
        /// <summary>
        /// 交易台-资金调动申请单 修改
        /// </summary>
        public static bool LIMIT_TELLER_FUNDSMOVEBILL_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FUNDSMOVEBILL_MODIFY);

            }
        }
        /// <summary>
        /// 交易台-现金流水 修改
        /// </summary>
        public static bool LIMIT_TELLER_CASHJOURNAL_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_CASHJOURNAL_MODIFY);

            }
        }
        /// <summary>
        /// 交易台-银行流水 修改
        /// </summary>
        public static bool LIMIT_TELLER_BANKJOURNAL_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKJOURNAL_MODIFY);

            }
        }
        /// <summary>
        /// 交易台-银行对账 修改
        /// </summary>
        public static bool LIMIT_TELLER_BANKSTATEMENT_MODIFY
        {
            get
            {
                // The bank statement modify key follows the same one-member pattern; the summary
                // drops a suffix used in some of the other statement summaries, but the member
                // name keeps the same BANKSTATEMENT stem.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKSTATEMENT_MODIFY);

            }
        }
        /// <summary>
        /// 交易台-未达账项 修改
        /// </summary>
        public static bool LIMIT_TELLER_PENDING_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_PENDING_MODIFY);

            }
        }
        /// <summary>
        /// 交易台设置-银行账户 查看
        /// </summary>
        public static bool LIMIT_TELLER_BANKACCOUNT_VIEW
        {
            get
            {
                // View keys are independent of modify and delete. A caller that treats view as a
                // prerequisite for editing must check both flags itself, because nothing here
                // links them.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKACCOUNT_VIEW);

            }
        }
        /// <summary>
        /// 交易台-设置金融机构 查看
        /// </summary>
        public static bool LIMIT_TELLER__FINANCIALINSTITUTION_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER__FINANCIALINSTITUTION_VIEW);

            }
        }
        /// <summary>
        /// 交易台-账户期初 查看
        /// </summary>
        public static bool LIMIT_TELLER_INIDATA_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_INIDATA_VIEW);

            }
        }
        /// <summary>
        /// 交易台-资金调动申请单 查看
        /// </summary>
        public static bool LIMIT_TELLER_FUNDSMOVEBILL_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FUNDSMOVEBILL_VIEW);

            }
        }
        /// <summary>
        /// 交易台-现金流水 查看
        /// </summary>
        public static bool LIMIT_TELLER_CASHJOURNAL_VIEW
        {
            get
            {
                // The journal view flags for cash and bank stay separate, like every other journal
                // pair in this file.
                return GetValue(OperatorLimit.LIMIT_TELLER_CASHJOURNAL_VIEW);

            }
        }
        /// <summary>
        /// 交易台-银行流水 查看
        /// </summary>
        public static bool LIMIT_TELLER_BANKJOURNAL_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKJOURNAL_VIEW);

            }
        }
        /// <summary>
        /// 交易台-银行对账U8 查看
        /// </summary>
        public static bool LIMIT_TELLER_BANKSTATEMENT_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKSTATEMENT_VIEW);

            }
        }
        /// <summary>
        /// 交易台-银行余额调节表查询 查看
        /// </summary>
        public static bool LIMIT_TELLER_BALANCEADJUSTMENT_VIEW
        {
            get
            {
                // Viewing the adjustment table reads only this member; its print and export flags
                // higher up are answered by their own calls.
                return GetValue(OperatorLimit.LIMIT_TELLER_BALANCEADJUSTMENT_VIEW);

            }
        }
        /// <summary>
        /// 交易台-未达账项 查看
        /// </summary>
        public static bool LIMIT_TELLER_PENDING_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_PENDING_VIEW);

            }
        }
        /// <summary>
        /// 交易台设置-银行账户 删除
        /// </summary>
        public static bool LIMIT_TELLER_BANKACCOUNT_DELETE
        {
            get
            {
                // Deleting a bank account needs only this key; the getter does not also require
                // the modify or view flag.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKACCOUNT_DELETE);

            }
        }
        /// <summary>
        /// 交易台-设置金融机构 删除
        /// </summary>
        public static bool LIMIT_TELLER__FINANCIALINSTITUTION_DELETE
        {
            get
            {
                // The doubled underscore appears here too, so the delete flag for this subject
                // must keep that spelling on both sides.
                return GetValue(OperatorLimit.LIMIT_TELLER__FINANCIALINSTITUTION_DELETE);

            }
        }
        /// <summary>
        /// 交易台-资金调动申请单 删除
        /// </summary>
        public static bool LIMIT_TELLER_FUNDSMOVEBILL_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_FUNDSMOVEBILL_DELETE);

            }
        }
        /// <summary>
        /// 交易台-现金流水 删除
        /// </summary>
        public static bool LIMIT_TELLER_CASHJOURNAL_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_CASHJOURNAL_DELETE);

            }
        }
        /// <summary>
        /// 交易台-银行流水 删除
        /// </summary>
        public static bool LIMIT_TELLER_BANKJOURNAL_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKJOURNAL_DELETE);

            }
        }
        /// <summary>
        /// 交易台-银行对账 删除
        /// </summary>
        public static bool LIMIT_TELLER_BANKSTATEMENT_DELETE
        {
            get
            {
                // The statement delete key is independent of the statement add key, so one can be
                // granted without the other.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKSTATEMENT_DELETE);

            }
        }
        /// <summary>
        /// 交易台-未达账项 删除
        /// </summary>
        public static bool LIMIT_TELLER_PENDING_DELETE
        {
            get
            {
                // Last flag in the teller delete group; the teller report flags that follow use
                // _REPORT_SEARCH, _REPORT_PRINT and _REPORT_EXPORT style names.
                return GetValue(OperatorLimit.LIMIT_TELLER_PENDING_DELETE);

            }
        }
        /// <summary>
        /// 交易台-现金日报表 查询
        /// </summary>
        public static bool LIMIT_TELLER_DAILYCASH_REPORT_SEARCH
        {
            get
            {
                // The report flags come as search, print and export triples over the same three
                // subjects: daily cash report, cash summary and bank deposit reconciliation.
                return GetValue(OperatorLimit.LIMIT_TELLER_DAILYCASH_REPORT_SEARCH);

            }
        }
        /// <summary>
        /// 交易台-现金汇总表 查询
        /// </summary>
        public static bool LIMIT_TELLER_CASHSUMMARY_REPORT_SEARCH
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_CASHSUMMARY_REPORT_SEARCH);

            }
        }
        /// <summary>
        /// 交易台-银行存款余额调节表 查询
        /// </summary>
        public static bool LIMIT_TELLER_BANKDEPOSITRECONCILIATION_SEARCH
        {
            get
            {
                // BANKDEPOSITRECONCILIATION is a different member from the BALANCEADJUSTMENT keys
                // above; this getter reads only its own key, whatever the others return.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKDEPOSITRECONCILIATION_SEARCH);

            }
        }
        /// <summary>
        /// 交易台-现金日报表 打印
        /// </summary>
        public static bool LIMIT_TELLER_DAILYCASH_REPORT_PRINT
        {
            get
            {
                // Printing the daily cash report is gated separately from searching it, so a
                // caller showing a print button should check this flag rather than the search
                // flag.
                return GetValue(OperatorLimit.LIMIT_TELLER_DAILYCASH_REPORT_PRINT);

            }
        }
        /// <summary>
        /// 交易台-现金汇总表 打印
        /// </summary>
        public static bool LIMIT_TELLER_CASHSUMMARY_REPORT_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_CASHSUMMARY_REPORT_PRINT);

            }
        }
        /// <summary>
        /// 交易台-银行存款余额调节表 打印
        /// </summary>
        public static bool LIMIT_TELLER_BANKDEPOSITRECONCILIATION_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKDEPOSITRECONCILIATION_PRINT);

            }
        }
        /// <summary>
        /// 交易台-现金日报表 导出
        /// </summary>
        public static bool LIMIT_TELLER_DAILYCASH_REPORT_EXPORT
        {
            get
            {
                // The daily cash export key ends with _REPORT_EXPORT, in step with its search and
                // print siblings; dropping _REPORT would name a different member.
                return GetValue(OperatorLimit.LIMIT_TELLER_DAILYCASH_REPORT_EXPORT);

            }
        }
        /// <summary>
        /// 交易台-现金汇总表 导出
        /// </summary>
        public static bool LIMIT_TELLER_CASHSUMMARY_REPORT_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TELLER_CASHSUMMARY_REPORT_EXPORT);

            }
        }
        /// <summary>
        /// 交易台-银行存款调节表 导出
        /// </summary>
        public static bool LIMIT_TELLER_BANKDEPOSITRECONCILIATION_EXPORT
        {
            get
            {
                // Last teller flag. The summary words it slightly differently from the matching
                // search and print entries, but the member name keeps the same
                // BANKDEPOSITRECONCILIATION stem.
                return GetValue(OperatorLimit.LIMIT_TELLER_BANKDEPOSITRECONCILIATION_EXPORT);

            }
        }
        /// <summary>
        /// 固定资产类别 查看
        /// </summary>
        public static bool LIMIT_FIXED_TYPE_VIEW
        {
            // The LIMIT_FIXED_ getters start here. The subjects TYPE, LACATION, USED,
            // BUSINESS_TYPE and CARD recur through the VIEW, ADD, MODIFY, DELETE, PRINT and EXPORT
            // groups that follow, each pairing being its own member.
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_TYPE_VIEW);

            }
        }
        /// <summary>
        /// 固定资产位置 查看
        /// </summary>
        public static bool LIMIT_FIXED_LACATION_VIEW
        {
            get
            {
                // LACATION is the spelling used by both the property and the member in every
                // group, so it has to stay identical on both sides.
                return GetValue(OperatorLimit.LIMIT_FIXED_LACATION_VIEW);

            }
        }
        /// <summary>
        /// 固定资产使用情况 查看
        /// </summary>
        public static bool LIMIT_FIXED_USED_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_USED_VIEW);

            }
        }
        /// <summary>
        /// 固定资产部门 查看
        /// </summary>
        public static bool LIMIT_FIXED_BUSINESS_TYPE_VIEW
        {
            get
            {
                // BUSINESS_TYPE is a subject of its own here, separate from TYPE; a stray or
                // missing BUSINESS_ prefix still compiles and points at the other key.
                return GetValue(OperatorLimit.LIMIT_FIXED_BUSINESS_TYPE_VIEW);

            }
        }
        /// <summary>
        /// 固定资产卡片 查看
        /// </summary>
        public static bool LIMIT_FIXED_CARD_VIEW
        {
            get
            {
                // Card view is not the same as the card list report searched near the end of this
                // file; LIMIT_FIXED_CARD_VIEW and LIMIT_FIXED_CARDLIST_SEARCH are different
                // members.
                return GetValue(OperatorLimit.LIMIT_FIXED_CARD_VIEW);

            }
        }
        /// <summary>
        /// 固定资产类别 添加
        /// </summary>
        public static bool LIMIT_FIXED_TYPE_ADD
        {
            get
            {
                // The master-data add group begins here; each add flag asks about one member and
                // implies nothing about view or modify for the same subject.
                return GetValue(OperatorLimit.LIMIT_FIXED_TYPE_ADD);

            }
        }
        /// <summary>
        /// 固定资产位置 添加
        /// </summary>
        public static bool LIMIT_FIXED_LACATION_ADD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_LACATION_ADD);

            }
        }
        /// <summary>
        /// 固定资产使用情况 添加
        /// </summary>
        public static bool LIMIT_FIXED_USED_ADD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_USED_ADD);

            }
        }
        /// <summary>
        /// 固定资产卡片 添加
        /// </summary>
        public static bool LIMIT_FIXED_CARD_ADD
        {
            get
            {
                // LIMIT_FIXED_CARD_ADD, adding a card, is a different member from the
                // LIMIT_FIXED_ADD_ keys further down, which put ADD in the subject position
                // instead.
                return GetValue(OperatorLimit.LIMIT_FIXED_CARD_ADD);

            }
        }
        /// <summary>
        /// 固定资产类别 修改
        /// </summary>
        public static bool LIMIT_FIXED_TYPE_MODIFY
        {
            get
            {
                // Modify flags come next; changing an asset type needs this key alone, with no
                // check on LIMIT_FIXED_TYPE_VIEW.
                return GetValue(OperatorLimit.LIMIT_FIXED_TYPE_MODIFY);

            }
        }
        /// <summary>
        /// 固定资产位置 修改
        /// </summary>
        public static bool LIMIT_FIXED_LACATION_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_LACATION_MODIFY);

            }
        }
        /// <summary>
        /// 固定资产使用情况 修改
        /// </summary>
        public static bool LIMIT_FIXED_USED_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_USED_MODIFY);

            }
        }
        /// <summary>
        /// 固定资产部门 修改
        /// </summary>
        public static bool LIMIT_FIXED_BUSINESS_TYPE_MODIFY
        {
            get
            {
                // Modifying BUSINESS_TYPE entries is gated here, independently of the view flag
                // for the same subject.
                return GetValue(OperatorLimit.LIMIT_FIXED_BUSINESS_TYPE_MODIFY);

            }
        }
        /// <summary>
        /// 固定资产卡片 修改
        /// </summary>
        public static bool LIMIT_FIXED_CARD_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_CARD_MODIFY);

            }
        }
        /// <summary>
        /// 固定资产类别 删除
        /// </summary>
        public static bool LIMIT_FIXED_TYPE_DELETE
        {
            get
            {
                // The delete group reads one member per subject, so deleting a type does not
                // depend on the modify or add keys.
                return GetValue(OperatorLimit.LIMIT_FIXED_TYPE_DELETE);

            }
        }
        /// <summary>
        /// 固定资产位置 删除
        /// </summary>
        public static bool LIMIT_FIXED_LACATION_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_LACATION_DELETE);

            }
        }
        /// <summary>
        /// 固定资产使用情况 删除
        /// </summary>
        public static bool LIMIT_FIXED_USED_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_USED_DELETE);

            }
        }
        /// <summary>
        /// 固定资产卡片 删除
        /// </summary>
        public static bool LIMIT_FIXED_CARD_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_CARD_DELETE);

            }
        }
        /// <summary>
        /// 固定资产类别 打印
        /// </summary>
        public static bool LIMIT_FIXED_TYPE_PRINT
        {
            get
            {
                // Master-data print flags list all five subjects in the same order as the view
                // group.
                return GetValue(OperatorLimit.LIMIT_FIXED_TYPE_PRINT);

            }
        }
        /// <summary>
        /// 固定资产位置 打印
        /// </summary>
        public static bool LIMIT_FIXED_LACATION_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_LACATION_PRINT);

            }
        }
        /// <summary>
        /// 固定资产使用情况 打印
        /// </summary>
        public static bool LIMIT_FIXED_USED_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_USED_PRINT);

            }
        }
        /// <summary>
        /// 固定资产部门 打印
        /// </summary>
        public static bool LIMIT_FIXED_BUSINESS_TYPE_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_BUSINESS_TYPE_PRINT);

            }
        }
        /// <summary>
        /// 固定资产卡片 打印
        /// </summary>
        public static bool LIMIT_FIXED_CARD_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_CARD_PRINT);

            }
        }
        /// <summary>
        /// 固定资产类别 导出
        /// </summary>
        public static bool LIMIT_FIXED_TYPE_EXPORT
        {
            get
            {
                // Export flags repeat the order of the print group, closing the master-data
                // section.
                return GetValue(OperatorLimit.LIMIT_FIXED_TYPE_EXPORT);

            }
        }
        /// <summary>
        /// 固定资产位置 导出
        /// </summary>
        public static bool LIMIT_FIXED_LACATION_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_LACATION_EXPORT);

            }
        }
        /// <summary>
        /// 固定资产使用情况 导出
        /// </summary>
        public static bool LIMIT_FIXED_USED_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_USED_EXPORT);

            }
        }
        /// <summary>
        /// 固定资产部门 导出
        /// </summary>
        public static bool LIMIT_FIXED_BUSINESS_TYPE_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_BUSINESS_TYPE_EXPORT);

            }
        }
        /// <summary>
        /// 固定资产卡片 导出
        /// </summary>
        public static bool LIMIT_FIXED_CARD_EXPORT
        {
            get
            {
                // Last master-data flag; the next getters switch to a record-kind naming pattern.
                return GetValue(OperatorLimit.LIMIT_FIXED_CARD_EXPORT);

            }
        }
        /// <summary>
        /// 固定资产增加 单据
        /// </summary>
        public static bool LIMIT_FIXED_ADD_BILL
        {
            // From here ADD, REDUCE and DEPRECIATION sit in the subject position of the name. Each
            // of the three has eight keys in this file: _BILL, _PASS, _LOAD, _PRINT, _EXPORT,
            // _MODIFY, _VIEW and _DELETE, laid out as triples in that order.
            get
            {
                // LIMIT_FIXED_ADD_BILL is a single member, unrelated to LIMIT_FIXED_CARD_ADD or
                // any other add flag above.
                return GetValue(OperatorLimit.LIMIT_FIXED_ADD_BILL);

            }
        }
        /// <summary>
        /// 固定资产减少 单据
        /// </summary>
        public static bool LIMIT_FIXED_REDUCE_BILL
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_REDUCE_BILL);

            }
        }
        /// <summary>
        /// 固定资产折旧 单据
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_BILL
        {
            get
            {
                // The depreciation bill flag ends the _BILL triple; the _PASS triple that follows
                // uses the same three subjects in the same order.
                return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_BILL);

            }
        }
        /// <summary>
        /// 固定资产增加 凭证
        /// </summary>
        public static bool LIMIT_FIXED_ADD_PASS
        {
            get
            {
                // The _PASS keys are separate from the _BILL keys, so a caller that needs both
                // must read both getters.
                return GetValue(OperatorLimit.LIMIT_FIXED_ADD_PASS);

            }
        }
        /// <summary>
        /// 固定资产减少 凭证
        /// </summary>
        public static bool LIMIT_FIXED_REDUCE_PASS
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_REDUCE_PASS);

            }
        }
        /// <summary>
        /// 固定资产折旧 凭证
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_PASS
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_PASS);

            }
        }
        /// <summary>
        /// 固定资产增加 清单
        /// </summary>
        public static bool LIMIT_FIXED_ADD_LOAD
        {
            get
            {
                // The _LOAD triple follows the same add, reduce, depreciation order; keeping that
                // order in every triple lets a missing entry stand out.
                return GetValue(OperatorLimit.LIMIT_FIXED_ADD_LOAD);

            }
        }
        /// <summary>
        /// 固定资产减少 清单
        /// </summary>
        public static bool LIMIT_FIXED_REDUCE_LOAD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_REDUCE_LOAD);

            }
        }
        /// <summary>
        /// 固定资产折旧 清单
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_LOAD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_LOAD);

            }
        }
        /// <summary>
        /// 固定资产增加 打印
        /// </summary>
        public static bool LIMIT_FIXED_ADD_PRINT
        {
            get
            {
                // Printing asset-addition records reads LIMIT_FIXED_ADD_PRINT only, not the
                // master-data print flags such as LIMIT_FIXED_CARD_PRINT.
                return GetValue(OperatorLimit.LIMIT_FIXED_ADD_PRINT);

            }
        }
        /// <summary>
        /// 固定资产减少 打印
        /// </summary>
        public static bool LIMIT_FIXED_REDUCE_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_REDUCE_PRINT);

            }
        }
        /// <summary>
        /// 固定资产折旧 打印
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_PRINT);

            }
        }
        /// <summary>
        /// 固定资产增加 导出
        /// </summary>
        public static bool LIMIT_FIXED_ADD_EXPORT
        {
            get
            {
                // The export triple for these record kinds is separate from the master-data
                // exports above, even though the suffixes match.
                return GetValue(OperatorLimit.LIMIT_FIXED_ADD_EXPORT);

            }
        }
        /// <summary>
        /// 固定资产减少 导出
        /// </summary>
        public static bool LIMIT_FIXED_REDUCE_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_REDUCE_EXPORT);

            }
        }
        /// <summary>
        /// 固定资产折旧 导出
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_EXPORT);

            }
        }
        /// <summary>
        /// 固定资产增加 修改
        /// </summary>
        public static bool LIMIT_FIXED_ADD_MODIFY
        {
            get
            {
                // LIMIT_FIXED_ADD_MODIFY is one key; its name joins ADD and MODIFY, but the getter
                // reads no add flag and no general modify flag.
                return GetValue(OperatorLimit.LIMIT_FIXED_ADD_MODIFY);

            }
        }
        /// <summary>
        /// 固定资产减少 修改
        /// </summary>
        public static bool LIMIT_FIXED_REDUCE_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_REDUCE_MODIFY);

            }
        }
        /// <summary>
        /// 固定资产折旧 修改
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_MODIFY);

            }
        }
        /// <summary>
        /// 固定资产增加 查看
        /// </summary>
        public static bool LIMIT_FIXED_ADD_VIEW
        {
            get
            {
                // The view triple comes after modify, unlike the master-data groups, which start
                // with view; the order is only layout and does not affect any getter's result.
                return GetValue(OperatorLimit.LIMIT_FIXED_ADD_VIEW);

            }
        }
        /// <summary>
        /// 固定资产减少 查看
        /// </summary>
        public static bool LIMIT_FIXED_REDUCE_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_REDUCE_VIEW);

            }
        }
        /// <summary>
        /// 固定资产折旧 查看
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_VIEW);

            }
        }
        /// <summary>
        /// 固定资产增加 删除
        /// </summary>
        public static bool LIMIT_FIXED_ADD_DELETE
        {
            get
            {
                // LIMIT_FIXED_ADD_DELETE is not derived from any _ADD key plus any _DELETE key;
                // LIMIT_FIXED_TYPE_DELETE or LIMIT_FIXED_ADD_BILL being true has no bearing on it.
                return GetValue(OperatorLimit.LIMIT_FIXED_ADD_DELETE);

            }
        }
        /// <summary>
        /// 固定资产减少 删除
        /// </summary>
        public static bool LIMIT_FIXED_REDUCE_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_REDUCE_DELETE);

            }
        }
        /// <summary>
        /// 固定资产折旧 删除
        /// </summary>
        public static bool LIMIT_FIXED_DEPRECIATION_DELETE
        {
            get
            {
                // Last of the record-kind flags; report flags follow as search, print and export
                // groups.
                return GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_DELETE);

            }
        }
        /// <summary>
        /// 固定资产明细表-查询
        /// </summary>
        public static bool LIMIT_FIXED_CARDLIST_SEARCH
        {
            // The report search group covers six subjects in this order: CARDLIST, CHANGE,
            // YEAR_DEPRECIATION_PLAN, MONTH_DEPRECIATION_PLAN, HISTORY, INVENTORYBILL. The print
            // group below repeats the same order.
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_CARDLIST_SEARCH);

            }
        }
        /// <summary>
        /// 固定资产增减变动情况表-查询
        /// </summary>
        public static bool LIMIT_FIXED_CHANGE_SEARCH
        {
            get
            {
                // The change-table search key is independent of the asset-record flags, even
                // though those records are what such a table would report on.
                return GetValue(OperatorLimit.LIMIT_FIXED_CHANGE_SEARCH);

            }
        }
        /// <summary>
        /// 年折旧计划表-查询
        /// </summary>
        public static bool LIMIT_FIXED_YEAR_DEPRECIATION_PLAN_SEARCH
        {
            get
            {
                // The year and month depreciation plans are two members; this getter never
                // consults LIMIT_FIXED_MONTH_DEPRECIATION_PLAN_SEARCH.
                return GetValue(OperatorLimit.LIMIT_FIXED_YEAR_DEPRECIATION_PLAN_SEARCH);

            }
        }
        /// <summary>
        /// 月折旧计划表-查询
        /// </summary>
        public static bool LIMIT_FIXED_MONTH_DEPRECIATION_PLAN_SEARCH
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_MONTH_DEPRECIATION_PLAN_SEARCH);

            }
        }
        /// <summary>
        /// 历史模式查询-查询
        /// </summary>
        public static bool LIMIT_FIXED_HISTORY_SEARCH
        {
            get
            {
                // HISTORY searching is gated by this key alone; it does not also require any CARD
                // or CARDLIST flag.
                return GetValue(OperatorLimit.LIMIT_FIXED_HISTORY_SEARCH);

            }
        }
        /// <summary>
        /// 账卡核查报告-查询
        /// </summary>
        public static bool LIMIT_FIXED_INVENTORYBILL_SEARCH
        {
            get
            {
                // INVENTORYBILL ends the search group; its print flag appears in the next group
                // under the same stem.
                return GetValue(OperatorLimit.LIMIT_FIXED_INVENTORYBILL_SEARCH);

            }
        }
        /// <summary>
        /// 固定资产明细表-打印
        /// </summary>
        public static bool LIMIT_FIXED_CARDLIST_PRINT
        {
            get
            {
                // Print flags for the reports follow the search order above, each one a separate
                // member.
                return GetValue(OperatorLimit.LIMIT_FIXED_CARDLIST_PRINT);

            }
        }
        /// <summary>
        /// 固定资产增减变动情况表-打印
        /// </summary>
        public static bool LIMIT_FIXED_CHANGE_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_CHANGE_PRINT);

            }
        }
        /// <summary>
        /// 年折旧计划表-打印
        /// </summary>
        public static bool LIMIT_FIXED_YEAR_DEPRECIATION_PLAN_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_YEAR_DEPRECIATION_PLAN_PRINT);

            }
        }
        /// <summary>
        /// 月折旧计划表-打印
        /// </summary>
        public static bool LIMIT_FIXED_MONTH_DEPRECIATION_PLAN_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_MONTH_DEPRECIATION_PLAN_PRINT);

            }
        }
        /// <summary>
        /// 历史模式查询-打印
        /// </summary>
        public static bool LIMIT_FIXED_HISTORY_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_HISTORY_PRINT);

            }
        }
        /// <summary>
        /// 账卡核查报告-打印
        /// </summary>
        public static bool LIMIT_FIXED_INVENTORYBILL_PRINT
        {
            get
            {
                // Printing the inventory bill report needs only this flag, not the matching search
                // flag.
                return GetValue(OperatorLimit.LIMIT_FIXED_INVENTORYBILL_PRINT);

            }
        }
        /// <summary>
        /// 固定资产明细表-导出
        /// </summary>
        public static bool LIMIT_FIXED_CARDLIST_EXPORT
        {
            get
            {
                // The report export group starts here and follows the same subject order as search
                // and print.
                return GetValue(OperatorLimit.LIMIT_FIXED_CARDLIST_EXPORT);

            }
        }
        /// <summary>
        /// 固定资产增减变动情况表-导出
        /// </summary>
        public static bool LIMIT_FIXED_CHANGE_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_CHANGE_EXPORT);

            }
        }
        /// <summary>
        /// 年折旧计划表-导出
        /// </summary>
        public static bool LIMIT_FIXED_YEAR_DEPRECIATION_PLAN_EXPORT
        {
            get
            {
                // Yearly plan export is independent of yearly plan printing; each suffix maps to
                // its own member.
                return GetValue(OperatorLimit.LIMIT_FIXED_YEAR_DEPRECIATION_PLAN_EXPORT);

            }
        }
        /// <summary>
        /// 月折旧计划表-导出
        /// </summary>
        public static bool LIMIT_FIXED_MONTH_DEPRECIATION_PLAN_EXPORT
        {
            get
            {
                // Last getter in the class body; a new flag goes above the closing braces, with
                // the property name matching its OperatorLimit member.
                return GetValue(OperatorLimit.LIMIT_FIXED_MONTH_DEPRECIATION_PLAN_EXPORT);

            }
        }
    }
}
