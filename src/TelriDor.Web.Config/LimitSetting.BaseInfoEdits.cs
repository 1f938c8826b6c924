
/*
 * Exposes operator permission checks as read-only static bool properties of the partial
 * LimitSetting class, one per OperatorLimit member of the same name. Each getter passes its key to
 * GetValue and returns that result unchanged. This file adds no caching, combining or default
 * values, so every read calls GetValue again. The properties share no state here and need no call
 * order; whatever decides an answer sits behind GetValue. Declarations run mostly in blocks by
 * their last word: the WX export flags first, then SEARCH, PRINT, CONTINUE_PRINT and EXPORT, then
 * VIEW, ADD, MODIFY, CLASSIFY, STOP and DELETE.
 */
namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {
        /// <summary>
        /// 微信经销存导出
        /// </summary>
        public static bool LIMIT_WX_DISTRIBUTING_EXPORT
        {
            get
            {
                // The getter has no logic of its own. It hands GetValue the OperatorLimit member
                // with this property's exact name and returns that bool as is, so renaming either
                // side means renaming the other to keep the pair matched.
                return GetValue(OperatorLimit.LIMIT_WX_DISTRIBUTING_EXPORT);
            }
        }

        /// <summary>
        /// 微信进销存统计导出
        /// </summary>
        public static bool LIMIT_WX_JXC_EXPORT
        {
            get
            {
                // Uses a different key from LIMIT_WX_DISTRIBUTING_EXPORT above, so granting one of
                // these two export flags says nothing about the other.
                return GetValue(OperatorLimit.LIMIT_WX_JXC_EXPORT);
            }
        }

        /// <summary>
        /// 微信参与用户导出
        /// </summary>
        public static bool LIMIT_WX_ENGAGE_SEARCH_EXPORT
        {
            get
            {
                // Evaluated afresh on every read, with nothing cached here. Two reads in one
                // request differ only if GetValue's answer changes between them.
                return GetValue(OperatorLimit.LIMIT_WX_ENGAGE_SEARCH_EXPORT);
            }
        }

        /// <summary>
        /// 微信下单统计导出
        /// </summary>
        public static bool LIMIT_WX_SEND_SEARCH_EXPORT
        {
            get
            {
                // The property has no setter, so callers cannot switch this flag on. Its value
                // always comes from GetValue for LIMIT_WX_SEND_SEARCH_EXPORT.
                return GetValue(OperatorLimit.LIMIT_WX_SEND_SEARCH_EXPORT);
            }
        }

        /// <summary>
        /// 微信账户
        /// </summary>
        public static bool LIMIT_WX_ACCOUNT_EXPORT
        {
            get
            {
                // The code checks only the OperatorLimit member LIMIT_WX_ACCOUNT_EXPORT. The
                // summary's screen name carries no logic.
                return GetValue(OperatorLimit.LIMIT_WX_ACCOUNT_EXPORT);
            }
        }

        /// <summary>
        /// 微信账户发货地
        /// </summary>
        public static bool LIMIT_WX_SEND_ACCOUNT_EXPORT
        {
            get
            {
                // Looked up on its own under the SEND_ stem, so in this getter
                // LIMIT_WX_ACCOUNT_EXPORT does not imply this flag.
                return GetValue(OperatorLimit.LIMIT_WX_SEND_ACCOUNT_EXPORT);
            }
        }

        /// <summary>
        /// 微信商品导出
        /// </summary>
        public static bool LIMIT_WX_PTYPE_BX_EXPORT
        {
            get
            {
                // The last WX export flag. Like the others it returns GetValue's bool for a single
                // key, with no fallback to another flag when the answer is false.
                return GetValue(OperatorLimit.LIMIT_WX_PTYPE_BX_EXPORT);
            }
        }

        /// <summary>
        /// 草稿箱
        /// </summary>
        public static bool LIMIT_VCH_DRAFT_SEARCH
        {
            get
            {
                // The first SEARCH flag. The draft PRINT and EXPORT flags below reuse the same
                // summary text, but each reads its own OperatorLimit key, so a search grant
                // unlocks only this property.
                return GetValue(OperatorLimit.LIMIT_VCH_DRAFT_SEARCH);
            }
        }

        /// <summary>
        /// 进度表
        /// </summary>
        public static bool LIMIT_VCH_PROGRESS_SEARCH
        {
            get
            {
                // The property is static, so every caller reads through the same getter. Any
                // difference between operators has to come from GetValue, not from this class.
                return GetValue(OperatorLimit.LIMIT_VCH_PROGRESS_SEARCH);
            }
        }

        /// <summary>
        /// 每日销售统计
        /// </summary>
        public static bool LIMIT_SALE_DAYREPORT_SEARCH
        {
            get
            {
                // A bool can only be true or false, so it cannot report an unknown state. What
                // callers see for a key that was never set depends entirely on GetValue.
                return GetValue(OperatorLimit.LIMIT_SALE_DAYREPORT_SEARCH);
            }
        }

        /// <summary>
        /// 超市销售统计
        /// </summary>
        public static bool LIMIT_VCH_STAT_SEARCH
        {
            get
            {
                // The check is tied to the key name VCH_STAT, not to the summary text. The
                // property name matches that key exactly.
                return GetValue(OperatorLimit.LIMIT_VCH_STAT_SEARCH);
            }
        }

        /// <summary>
        /// 待审核单据列表
        /// </summary>
        public static bool LIMIT_OWN_PENDING_AUDIT_LIST_SEARCH
        {
            get
            {
                // Checked apart from LIMIT_OWN_AUDITED_LIST_SEARCH, so one list can be open to an
                // operator while the other is closed.
                return GetValue(OperatorLimit.LIMIT_OWN_PENDING_AUDIT_LIST_SEARCH);
            }
        }

        /// <summary>
        /// 已审核单据列表
        /// </summary>
        public static bool LIMIT_OWN_AUDITED_LIST_SEARCH
        {
            get
            {
                // Same pattern as the pending list above: one key, one GetValue call, and the
                // result returned as is.
                return GetValue(OperatorLimit.LIMIT_OWN_AUDITED_LIST_SEARCH);
            }
        }

        /// <summary>
        /// 草稿箱
        /// </summary>
        public static bool LIMIT_VCH_DRAFT_PRINT
        {
            get
            {
                // Shares the draft summary with the search flag but passes the PRINT key, so print
                // rights are decided apart from search rights.
                return GetValue(OperatorLimit.LIMIT_VCH_DRAFT_PRINT);
            }
        }

        /// <summary>
        /// 进度表
        /// </summary>
        public static bool LIMIT_VCH_PROGRESS_PRINT
        {
            get
            {
                // Only this key controls printing the progress screen. The getter does not also
                // require LIMIT_VCH_PROGRESS_SEARCH to be true.
                return GetValue(OperatorLimit.LIMIT_VCH_PROGRESS_PRINT);
            }
        }

        /// <summary>
        /// 每日销售统计
        /// </summary>
        public static bool LIMIT_SALE_DAYREPORT_PRINT
        {
            get
            {
                // The day-report SEARCH, PRINT and EXPORT flags are three separate GetValue
                // lookups, and this one reads only the PRINT key.
                return GetValue(OperatorLimit.LIMIT_SALE_DAYREPORT_PRINT);
            }
        }

        /// <summary>
        /// 超市销售统计
        /// </summary>
        public static bool LIMIT_VCH_STAT_PRINT
        {
            get
            {
                // The print flag for the VCH_STAT report. Reading it does nothing beyond whatever
                // GetValue itself does.
                return GetValue(OperatorLimit.LIMIT_VCH_STAT_PRINT);
            }
        }

        /// <summary>
        /// 草稿箱批量打印
        /// </summary>
        public static bool LIMIT_VCH_DRAFT_CONTINUE_PRINT
        {
            get
            {
                // Batch printing has its own key, and this getter does not check
                // LIMIT_VCH_DRAFT_PRINT. A caller that needs both single and batch printing must
                // read both properties.
                return GetValue(OperatorLimit.LIMIT_VCH_DRAFT_CONTINUE_PRINT);
            }
        }

        /// <summary>
        /// 进度表批量打印
        /// </summary>
        public static bool LIMIT_VCH_PROGRESS_CONTINUE_PRINT
        {
            get
            {
                // Mirrors the draft batch-print flag for the progress screen; again only the
                // CONTINUE_PRINT key is passed.
                return GetValue(OperatorLimit.LIMIT_VCH_PROGRESS_CONTINUE_PRINT);
            }
        }

        /// <summary>
        /// 草稿箱
        /// </summary>
        public static bool LIMIT_VCH_DRAFT_EXPORT
        {
            get
            {
                // The draft export flag, read from its own key. Its summary repeats the search
                // flag's text, so the key name is the reliable way to tell the two apart.
                return GetValue(OperatorLimit.LIMIT_VCH_DRAFT_EXPORT);
            }
        }

        /// <summary>
        /// 进度表
        /// </summary>
        public static bool LIMIT_VCH_PROGRESS_EXPORT
        {
            get
            {
                // Returns GetValue's answer for the progress export key. Nothing here combines it
                // with the progress search or print flags.
                return GetValue(OperatorLimit.LIMIT_VCH_PROGRESS_EXPORT);
            }
        }

        /// <summary>
        /// 每日销售统计
        /// </summary>
        public static bool LIMIT_SALE_DAYREPORT_EXPORT
        {
            get
            {
                // The export flag for the daily sales report. The property is get-only, so tests
                // or callers cannot override it through this class.
                return GetValue(OperatorLimit.LIMIT_SALE_DAYREPORT_EXPORT);
            }
        }

        /// <summary>
        /// 超市销售统计
        /// </summary>
        public static bool LIMIT_VCH_STAT_EXPORT
        {
            get
            {
                // The last VCH export flag; its value follows the VCH_STAT_EXPORT key alone.
                return GetValue(OperatorLimit.LIMIT_VCH_STAT_EXPORT);
            }
        }

        /// <summary>
        /// 商品查看-商品基本信息
        /// </summary>
        public static bool LIMIT_PTYPE_BASE_VIEW
        {
            get
            {
                // Starts the VIEW block. Each VIEW property shares a stem with ADD, MODIFY and
                // other actions further down, but every one is a separate key and none implies
                // another here.
                return GetValue(OperatorLimit.LIMIT_PTYPE_BASE_VIEW);
            }
        }
        /// <summary>
        /// 商品查看-商品计量单位
        /// </summary>
        public static bool LIMIT_PTYPE_UNIT_VIEW
        {
            get
            {
                // Viewing units is checked apart from viewing product base data, so a screen that
                // shows both needs both flags.
                return GetValue(OperatorLimit.LIMIT_PTYPE_UNIT_VIEW);
            }
        }
        /// <summary>
        /// 商品查看-商品分类
        /// </summary>
        public static bool LIMIT_PTYPE_CATEGORY_VIEW
        {
            get
            {
                // GetValue runs each time this property is read, so code that reads it inside a
                // loop calls GetValue on every pass.
                return GetValue(OperatorLimit.LIMIT_PTYPE_CATEGORY_VIEW);
            }
        }
        /// <summary>
        /// 往来单位查看-往来单位基本信息
        /// </summary>
        public static bool LIMIT_CLIENT_BASE_VIEW
        {
            get
            {
                // The CLIENT and SUPPLY view flags carry the same summary text but pass different
                // keys, so the two kinds of records are guarded separately.
                return GetValue(OperatorLimit.LIMIT_CLIENT_BASE_VIEW);
            }
        }
        /// <summary>
        /// 往来单位查看-往来单位基本信息
        /// </summary>
        public static bool LIMIT_SUPPLY_BASE_VIEW
        {
            get
            {
                // The supplier counterpart of LIMIT_CLIENT_BASE_VIEW. The two keys differ only in
                // their CLIENT_ or SUPPLY_ stem.
                return GetValue(OperatorLimit.LIMIT_SUPPLY_BASE_VIEW);
            }
        }
        /// <summary>
        /// 往来单位查看-往来单位类别
        /// </summary>
        public static bool LIMIT_STYPE_BASE_VIEW
        {
            get
            {
                // The category view flag for the STYPE stem, returned exactly as GetValue gives
                // it.
                return GetValue(OperatorLimit.LIMIT_STYPE_BASE_VIEW);
            }
        }
        /// <summary>
        /// 往来单位查看-往来单位区域
        /// </summary>
        public static bool LIMIT_AREA_BASE_VIEW
        {
            get
            {
                // The area view flag. The property type is a plain bool, so callers never receive
                // null from it.
                return GetValue(OperatorLimit.LIMIT_AREA_BASE_VIEW);
            }
        }
        /// <summary>
        /// 职员管理查看-部门管理
        /// </summary>
        public static bool LIMIT_DEPARTMENT_BASE_VIEW
        {
            get
            {
                // The department view flag. It is a separate key from the employee view flag
                // below, though the summaries put both under staff management.
                return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BASE_VIEW);
            }
        }
        /// <summary>
        /// 职员管理查看-职员档案
        /// </summary>
        public static bool LIMIT_EMPLOYEE_BASE_VIEW
        {
            get
            {
                // The employee file view flag, looked up by its own key and nothing else.
                return GetValue(OperatorLimit.LIMIT_EMPLOYEE_BASE_VIEW);
            }
        }

        /// <summary>
        /// 职员管理查看-用户组管理
        /// </summary>
        public static bool LIMIT_USERGROUP_MANAGE_VIEW
        {
            get
            {
                // Uses the MANAGE stem instead of BASE, unlike its neighbours. The getter passes
                // that name exactly, so it must match the OperatorLimit member.
                return GetValue(OperatorLimit.LIMIT_USERGROUP_MANAGE_VIEW);
            }
        }
        /// <summary>
        /// 基础资料查看-仓库档案
        /// </summary>
        public static bool LIMIT_STOCK_BASE_VIEW
        {
            get
            {
                // The warehouse view flag, the first of the base-data VIEW keys. Each of them is a
                // single GetValue call.
                return GetValue(OperatorLimit.LIMIT_STOCK_BASE_VIEW);
            }
        }
        /// <summary>
        /// 基础资料查看-仓位档案
        /// </summary>
        public static bool LIMIT_DEPOSITORY_BASE_VIEW
        {
            get
            {
                // The storage location view flag. In this getter, being able to view warehouses
                // does not grant it.
                return GetValue(OperatorLimit.LIMIT_DEPOSITORY_BASE_VIEW);
            }
        }
        /// <summary>
        /// 基础资料查看-账户档案
        /// </summary>
        public static bool LIMIT_FUNDS_BASE_VIEW
        {
            get
            {
                // The account file view flag under the FUNDS stem; the result goes straight back
                // to the caller.
                return GetValue(OperatorLimit.LIMIT_FUNDS_BASE_VIEW);
            }
        }
        /// <summary>
        /// 基础资料查看-其他收入单
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_BASE_VIEW
        {
            get
            {
                // The other-income view flag, read through the OTHER_INCOME stem.
                return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_BASE_VIEW);
            }
        }
        /// <summary>
        /// 基础资料查看-其他支出单
        /// </summary>
        public static bool LIMIT_EXPENSE_BASE_VIEW
        {
            get
            {
                // The other-expense view flag. Its stem is just EXPENSE, with no OTHER_ prefix.
                return GetValue(OperatorLimit.LIMIT_EXPENSE_BASE_VIEW);
            }
        }
        /// <summary>
        /// 基础资料查看-单据说明模板
        /// </summary>
        public static bool LIMIT_VOUCHER_BASE_VIEW
        {
            get
            {
                // The view flag for voucher note templates, read through the VOUCHER stem.
                return GetValue(OperatorLimit.LIMIT_VOUCHER_BASE_VIEW);
            }
        }

        /// <summary>
        /// 基础资料查看-币种档案
        /// </summary>
        public static bool LIMIT_CURRENCY_BASE_VIEW
        {
            get
            {
                // The currency view flag. The getter keeps no local or static state, so reading it
                // changes nothing in this class.
                return GetValue(OperatorLimit.LIMIT_CURRENCY_BASE_VIEW);
            }
        }

        /// <summary>
        /// 基础资料查看-收支类别
        /// </summary>
        public static bool LIMIT_BALANCETYPE_BASE_VIEW
        {
            get
            {
                // The view flag for income and expense categories, read through the BALANCETYPE
                // stem.
                return GetValue(OperatorLimit.LIMIT_BALANCETYPE_BASE_VIEW);
            }
        }

        /// <summary>
        /// 基础资料查看-现金流量项目
        /// </summary>
        public static bool LIMIT_CASHFLOW_BASE_VIEW
        {
            get
            {
                // The cash flow item view flag, read from its own key with no link to the account
                // flags.
                return GetValue(OperatorLimit.LIMIT_CASHFLOW_BASE_VIEW);
            }
        }

        /// <summary>
        /// 基础资料查看-审核模板
        /// </summary>
        public static bool LIMIT_AUDITTEMPLATE_BASE_VIEW
        {
            get
            {
                // The audit template view flag, checked with one GetValue call.
                return GetValue(OperatorLimit.LIMIT_AUDITTEMPLATE_BASE_VIEW);
            }
        }

        /// <summary>
        /// 基础资料查看-核算项目
        /// </summary>
        public static bool LIMIT_ASSISTCHECKITEMS_BASE_VIEW
        {
            get
            {
                // The check item view flag. Its DETAIL sibling below is a different key, so here
                // viewing items does not imply viewing their details.
                return GetValue(OperatorLimit.LIMIT_ASSISTCHECKITEMS_BASE_VIEW);
            }
        }

        /// <summary>
        /// 基础资料查看-核算项目明细
        /// </summary>
        public static bool LIMIT_ASSISTCHECKITEMSDETAIL_BASE_VIEW
        {
            get
            {
                // The detail view flag for check items, checked on its own.
                return GetValue(OperatorLimit.LIMIT_ASSISTCHECKITEMSDETAIL_BASE_VIEW);
            }
        }

        /// <summary>
        /// 基础资料查看-科目档案
        /// </summary>
        public static bool LIMIT_ACCOUNT_BASE_VIEW
        {
            get
            {
                // The subject file view flag under ACCOUNT_BASE. It is a different key from
                // FUNDS_BASE, which the summaries call the account file.
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_BASE_VIEW);
            }
        }

        /// <summary>
        /// 基础资料查看-会计账套
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_VIEW
        {
            get
            {
                // The accounting set view flag. It uses the CHECK_ACCOUNT stem with no BASE
                // segment.
                return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_VIEW);
            }
        }

        /// <summary>
        /// 基础资料查看-多级账套
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_MULTLEVEL_VIEW
        {
            get
            {
                // The multi-level set view flag, a different key from the single-level
                // CHECK_ACCOUNT view above.
                return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_MULTLEVEL_VIEW);
            }
        }

        /// <summary>
        /// 费用明细查看-固定自查费用查看
        /// </summary>
        public static bool LIMIT_FIXED_ZC_VIEW
        {
            get
            {
                // The fixed self-check fee view flag under the ZC stem.
                return GetValue(OperatorLimit.LIMIT_FIXED_ZC_VIEW);
            }
        }

        /// <summary>
        /// 费用明细查看-固定返点费用
        /// </summary>
        public static bool LIMIT_FIXED_FZ_VIEW
        {
            get
            {
                // The fixed rebate fee view flag under the FZ stem, separate from ZC.
                return GetValue(OperatorLimit.LIMIT_FIXED_FZ_VIEW);
            }
        }

        /// <summary>
        /// Has no summary. The ALL key is a lookup of its own, not the AND or OR of
        /// LIMIT_FIXED_ZC_VIEW and LIMIT_FIXED_FZ_VIEW, so the three can disagree.
        /// </summary>
        public static bool LIMIT_FIXED_ALL_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_ALL_VIEW);
            }
        }

        /// <summary>
        /// Has no summary. COM here and EXP below are two separate EXPANDCOM keys, each settled by
        /// its own GetValue call.
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_COM_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_COM_VIEW);
            }
        }

        /// <summary>
        /// The EXP counterpart of the COM flag above, also without a summary, using the same
        /// single-key lookup.
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_EXP_VIEW
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_EXP_VIEW);
            }
        }

        /// <summary>
        /// 自定义常用文本查看
        /// </summary>
        public static bool LIMIT_TEXT_CUSTOM_BASE_QUERY
        {
            get
            {
                // Ends in QUERY instead of VIEW, yet sits among the view flags. The getter passes
                // the QUERY key exactly as named.
                return GetValue(OperatorLimit.LIMIT_TEXT_CUSTOM_BASE_QUERY);
            }
        }

        /// <summary>
        ///  基础资料查看-运费隶属费用管理
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_CARRIAGE_VIEW
        {
            get
            {
                // A third EXPANDCOM key next to COM and EXP, looked up on its own.
                return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_CARRIAGE_VIEW);
            }
        }

        /// <summary>
        ///  基础资料查看-商品往来类型
        /// </summary>
        public static bool LIMIT_INVENTORYTYPE_BASE_VIEW
        {
            get
            {
                // The last VIEW flag, for inventory types.
                return GetValue(OperatorLimit.LIMIT_INVENTORYTYPE_BASE_VIEW);
            }
        }

        /// <summary>
        /// 商品新增-商品基本信息
        /// </summary>
        public static bool LIMIT_PTYPE_BASE_ADD
        {
            get
            {
                // Starts the ADD block. Whether product base data can be added depends only on
                // this key; the getter does not require LIMIT_PTYPE_BASE_VIEW to be true.
                return GetValue(OperatorLimit.LIMIT_PTYPE_BASE_ADD);
            }
        }

        /// <summary>
        /// 商品新增-商品计量单位
        /// </summary>
        public static bool LIMIT_PTYPE_UNIT_ADD
        {
            get
            {
                // The unit add flag, separate from both unit view and product add.
                return GetValue(OperatorLimit.LIMIT_PTYPE_UNIT_ADD);
            }
        }

        /// <summary>
        /// 商品新增-商品分类
        /// </summary>
        public static bool LIMIT_PTYPE_CATEGORY_ADD
        {
            get
            {
                // The category add flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_PTYPE_CATEGORY_ADD);
            }
        }

        /// <summary>
        /// 往来单位新增-往来单位基本信息
        /// </summary>
        public static bool LIMIT_CLIENT_BASE_ADD
        {
            get
            {
                // Has the same summary as the supplier add flag below but passes the CLIENT key.
                return GetValue(OperatorLimit.LIMIT_CLIENT_BASE_ADD);
            }
        }
        /// <summary>
        /// 往来单位新增-往来单位基本信息
        /// </summary>
        public static bool LIMIT_SUPPLY_BASE_ADD
        {
            get
            {
                // The supplier add flag. Client add rights do not carry over to it in this getter.
                return GetValue(OperatorLimit.LIMIT_SUPPLY_BASE_ADD);
            }
        }
        /// <summary>
        /// 往来单位新增-往来单位类别
        /// </summary>
        public static bool LIMIT_STYPE_BASE_ADD
        {
            get
            {
                // The add flag for the STYPE stem, with one lookup and no fallback.
                return GetValue(OperatorLimit.LIMIT_STYPE_BASE_ADD);
            }
        }
        /// <summary>
        /// 往来单位新增-往来单位区域
        /// </summary>
        public static bool LIMIT_AREA_BASE_ADD
        {
            get
            {
                // The area add flag, returned as GetValue gives it.
                return GetValue(OperatorLimit.LIMIT_AREA_BASE_ADD);
            }
        }
        /// <summary>
        /// 职员管理新增-部门管理
        /// </summary>
        public static bool LIMIT_DEPARTMENT_BASE_ADD
        {
            get
            {
                // The department add flag. It does not depend on department view.
                return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BASE_ADD);
            }
        }
        /// <summary>
        /// 职员管理新增-职员档案
        /// </summary>
        public static bool LIMIT_EMPLOYEE_BASE_ADD
        {
            get
            {
                // The employee add flag, looked up by its own key.
                return GetValue(OperatorLimit.LIMIT_EMPLOYEE_BASE_ADD);
            }
        }

        /// <summary>
        /// 职员管理新增-用户组管理
        /// </summary>
        public static bool LIMIT_USERGROUP_MANAGE_ADD
        {
            get
            {
                // The user group add flag. It keeps the MANAGE stem, like its view counterpart.
                return GetValue(OperatorLimit.LIMIT_USERGROUP_MANAGE_ADD);
            }
        }
        /// <summary>
        /// 基础资料新增-仓库档案
        /// </summary>
        public static bool LIMIT_STOCK_BASE_ADD
        {
            get
            {
                // The warehouse add flag, separate from the storage location add flag below.
                return GetValue(OperatorLimit.LIMIT_STOCK_BASE_ADD);
            }
        }
        /// <summary>
        /// 基础资料新增-仓位档案
        /// </summary>
        public static bool LIMIT_DEPOSITORY_BASE_ADD
        {
            get
            {
                // The storage location add flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_DEPOSITORY_BASE_ADD);
            }
        }
        /// <summary>
        /// 基础资料新增-账户档案
        /// </summary>
        public static bool LIMIT_FUNDS_BASE_ADD
        {
            get
            {
                // The account file add flag under the FUNDS stem.
                return GetValue(OperatorLimit.LIMIT_FUNDS_BASE_ADD);
            }
        }
        /// <summary>
        /// 基础资料新增-其他收入单
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_BASE_ADD
        {
            get
            {
                // The other-income add flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_BASE_ADD);
            }
        }
        /// <summary>
        /// 基础资料新增-其他支出单
        /// </summary>
        public static bool LIMIT_EXPENSE_BASE_ADD
        {
            get
            {
                // The other-expense add flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_EXPENSE_BASE_ADD);
            }
        }
        /// <summary>
        /// 基础资料新增-单据说明模板
        /// </summary>
        public static bool LIMIT_VOUCHER_BASE_ADD
        {
            get
            {
                // The add flag for voucher note templates.
                return GetValue(OperatorLimit.LIMIT_VOUCHER_BASE_ADD);
            }
        }

        /// <summary>
        /// 基础资料新增-币种档案
        /// </summary>
        public static bool LIMIT_CURRENCY_BASE_ADD
        {
            get
            {
                // The currency add flag. GetValue runs again on every read.
                return GetValue(OperatorLimit.LIMIT_CURRENCY_BASE_ADD);
            }
        }

        /// <summary>
        /// 基础资料新增-收支类别档案
        /// </summary>
        public static bool LIMIT_BALANCETYPE_BASE_ADD
        {
            get
            {
                // The add flag for income and expense categories, read through BALANCETYPE.
                return GetValue(OperatorLimit.LIMIT_BALANCETYPE_BASE_ADD);
            }
        }


        /// <summary>
        /// 基础资料新增-现金流量项目
        /// </summary>
        public static bool LIMIT_CASHFLOW_BASE_ADD
        {
            get
            {
                // The cash flow item add flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_CASHFLOW_BASE_ADD);
            }
        }


        /// <summary>
        /// 基础资料新增-审核模板
        /// </summary>
        public static bool LIMIT_AUDITTEMPLATE_BASE_ADD
        {
            get
            {
                // The audit template add flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_AUDITTEMPLATE_BASE_ADD);
            }
        }

        /// <summary>
        /// 基础资料新增-核算项目
        /// </summary>
        public static bool LIMIT_ASSISTCHECKITEMS_BASE_ADD
        {
            get
            {
                // The check item add flag. It is separate from the DETAIL add flag below.
                return GetValue(OperatorLimit.LIMIT_ASSISTCHECKITEMS_BASE_ADD);
            }
        }

        /// <summary>
        /// 基础资料新增-核算项目明细
        /// </summary>
        public static bool LIMIT_ASSISTCHECKITEMSDETAIL_BASE_ADD
        {
            get
            {
                // The detail add flag for check items, checked on its own.
                return GetValue(OperatorLimit.LIMIT_ASSISTCHECKITEMSDETAIL_BASE_ADD);
            }
        }

        /// <summary>
        /// 基础资料新增-科目档案
        /// </summary>
        public static bool LIMIT_ACCOUNT_BASE_ADD
        {
            get
            {
                // The subject file add flag under ACCOUNT_BASE.
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_BASE_ADD);
            }
        }

        /// <summary>
        /// 基础资料新增-会计账套
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_ADD
        {
            get
            {
                // The accounting set add flag under CHECK_ACCOUNT.
                return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_ADD);
            }
        }
        /// <summary>
        /// 基础资料新增-多级账套
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_MULTLEVEL_ADD
        {
            get
            {
                // The multi-level set add flag. It is a different key from the single-level set
                // add flag above.
                return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_MULTLEVEL_ADD);
            }
        }

        /// <summary>
        /// 费用明细新增-固定自查费用新增
        /// </summary>
        public static bool LIMIT_FIXED_ZC_ADD
        {
            get
            {
                // The fixed self-check fee add flag under the ZC stem.
                return GetValue(OperatorLimit.LIMIT_FIXED_ZC_ADD);
            }
        }

        /// <summary>
        /// 费用明细新增-固定返点费用新增
        /// </summary>
        public static bool LIMIT_FIXED_FZ_ADD
        {
            get
            {
                // The fixed rebate fee add flag under the FZ stem.
                return GetValue(OperatorLimit.LIMIT_FIXED_FZ_ADD);
            }
        }

        /// <summary>
        /// 费用明细新增-两种费用明细新增 
        /// </summary>
        public static bool LIMIT_FIXED_ALL_ADD
        {
            get
            {
                // The summary says this covers both fee kinds, but the getter reads only the ALL
                // key. It does not check the ZC or FZ add flags.
                return GetValue(OperatorLimit.LIMIT_FIXED_ALL_ADD);
            }
        }

        /// <summary>
        /// Has no summary. It is the EXPANDCOM COM add key, one GetValue call.
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_COM_ADD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_COM_ADD);
            }
        }

        /// <summary>
        /// Has no summary. It is the EXP counterpart of the COM add flag and is looked up
        /// separately.
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_EXP_ADD
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_EXP_ADD);
            }
        }

        /// <summary>
        /// 自定义常用文本添加
        /// </summary>
        public static bool LIMIT_TEXT_CUSTOM_BASE_ADD
        {
            get
            {
                // The add flag for custom common text, separate from its QUERY flag.
                return GetValue(OperatorLimit.LIMIT_TEXT_CUSTOM_BASE_ADD);
            }
        }

        /// <summary>
        /// 基础资料新增-运费隶属费用管理
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_CARRIAGE_ADD
        {
            get
            {
                // The carriage add flag under EXPANDCOM, independent of the COM and EXP add keys.
                return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_CARRIAGE_ADD);
            }
        }

        /// <summary>
        /// 基础资料新增-商品往来类型
        /// </summary>
        public static bool LIMIT_INVENTORYTYPE_BASE_ADD
        {
            get
            {
                // The last ADD flag, for inventory types.
                return GetValue(OperatorLimit.LIMIT_INVENTORYTYPE_BASE_ADD);
            }
        }

        /// <summary>
        /// 商品编辑-商品基本信息
        /// </summary>
        public static bool LIMIT_PTYPE_BASE_MODIFY
        {
            get
            {
                // Starts the MODIFY block. Edit rights come only from this key; the getter
                // requires neither the ADD nor the VIEW flag.
                return GetValue(OperatorLimit.LIMIT_PTYPE_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 商品编辑-商品计量单位
        /// </summary>
        public static bool LIMIT_PTYPE_UNIT_MODIFY
        {
            get
            {
                // The unit edit flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_PTYPE_UNIT_MODIFY);
            }
        }

        /// <summary>
        /// 商品编辑-商品分类
        /// </summary>
        public static bool LIMIT_PTYPE_CATEGORY_MODIFY
        {
            get
            {
                // The category edit flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_PTYPE_CATEGORY_MODIFY);
            }
        }

        /// <summary>
        /// 往来单位编辑-往来单位基本信息
        /// </summary>
        public static bool LIMIT_CLIENT_BASE_MODIFY
        {
            get
            {
                // Shares its summary with supplier edit below, but the key differs by the CLIENT
                // stem.
                return GetValue(OperatorLimit.LIMIT_CLIENT_BASE_MODIFY);
            }
        }
        /// <summary>
        /// 往来单位编辑-往来单位基本信息
        /// </summary>
        public static bool LIMIT_SUPPLY_BASE_MODIFY
        {
            get
            {
                // The supplier edit flag. It is kept apart from client edit.
                return GetValue(OperatorLimit.LIMIT_SUPPLY_BASE_MODIFY);
            }
        }
        /// <summary>
        /// 往来单位编辑-往来单位类别
        /// </summary>
        public static bool LIMIT_STYPE_BASE_MODIFY
        {
            get
            {
                // The edit flag for the STYPE stem.
                return GetValue(OperatorLimit.LIMIT_STYPE_BASE_MODIFY);
            }
        }
        /// <summary>
        /// 往来单位编辑-往来单位区域
        /// </summary>
        public static bool LIMIT_AREA_BASE_MODIFY
        {
            get
            {
                // The area edit flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_AREA_BASE_MODIFY);
            }
        }
        /// <summary>
        /// 职员管理编辑-部门管理
        /// </summary>
        public static bool LIMIT_DEPARTMENT_BASE_MODIFY
        {
            get
            {
                // The department edit flag, separate from employee edit.
                return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BASE_MODIFY);
            }
        }
        /// <summary>
        /// 职员管理编辑-职员档案
        /// </summary>
        public static bool LIMIT_EMPLOYEE_BASE_MODIFY
        {
            get
            {
                // The employee edit flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_EMPLOYEE_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 职员管理编辑-用户组管理
        /// </summary>
        public static bool LIMIT_USERGROUP_MANAGE_MODIFY
        {
            get
            {
                // The user group edit flag under the MANAGE stem.
                return GetValue(OperatorLimit.LIMIT_USERGROUP_MANAGE_MODIFY);
            }
        }
        /// <summary>
        /// 基础资料编辑-仓库档案
        /// </summary>
        public static bool LIMIT_STOCK_BASE_MODIFY
        {
            get
            {
                // The warehouse edit flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_STOCK_BASE_MODIFY);
            }
        }
        /// <summary>
        /// 基础资料编辑-仓位档案
        /// </summary>
        public static bool LIMIT_DEPOSITORY_BASE_MODIFY
        {
            get
            {
                // The storage location edit flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_DEPOSITORY_BASE_MODIFY);
            }
        }
        /// <summary>
        /// 基础资料编辑-账户档案
        /// </summary>
        public static bool LIMIT_FUNDS_BASE_MODIFY
        {
            get
            {
                // The account file edit flag under the FUNDS stem.
                return GetValue(OperatorLimit.LIMIT_FUNDS_BASE_MODIFY);
            }
        }
        /// <summary>
        /// 基础资料编辑-其他收入单
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_BASE_MODIFY
        {
            get
            {
                // The other-income edit flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_BASE_MODIFY);
            }
        }
        /// <summary>
        /// 基础资料编辑-其他支出单
        /// </summary>
        public static bool LIMIT_EXPENSE_BASE_MODIFY
        {
            get
            {
                // The other-expense edit flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_EXPENSE_BASE_MODIFY);
            }
        }
        /// <summary>
        /// 基础资料编辑-单据说明模板
        /// </summary>
        public static bool LIMIT_VOUCHER_BASE_MODIFY
        {
            get
            {
                // The edit flag for voucher note templates.
                return GetValue(OperatorLimit.LIMIT_VOUCHER_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 基础资料编辑-币种档案
        /// </summary>
        public static bool LIMIT_CURRENCY_BASE_MODIFY
        {
            get
            {
                // The currency edit flag, returned as is.
                return GetValue(OperatorLimit.LIMIT_CURRENCY_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 基础资料编辑-收支类别档案
        /// </summary>
        public static bool LIMIT_BALANCETYPE_BASE_MODIFY
        {
            get
            {
                // The edit flag for income and expense categories, read through BALANCETYPE.
                return GetValue(OperatorLimit.LIMIT_BALANCETYPE_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 基础资料编辑-现金流量项目
        /// </summary>
        public static bool LIMIT_CASHFLOW_BASE_MODIFY
        {
            get
            {
                // The cash flow item edit flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_CASHFLOW_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 基础资料编辑-审核模板
        /// </summary>
        public static bool LIMIT_AUDITTEMPLATE_BASE_MODIFY
        {
            get
            {
                // The audit template edit flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_AUDITTEMPLATE_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 基础资料编辑-核算项目
        /// </summary>
        public static bool LIMIT_ASSISTCHECKITEMS_BASE_MODIFY
        {
            get
            {
                // The check item edit flag. It is separate from the detail edit flag below.
                return GetValue(OperatorLimit.LIMIT_ASSISTCHECKITEMS_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 基础资料编辑-核算项目明细
        /// </summary>
        public static bool LIMIT_ASSISTCHECKITEMSDETAIL_BASE_MODIFY
        {
            get
            {
                // The detail edit flag for check items, read from its own key.
                return GetValue(OperatorLimit.LIMIT_ASSISTCHECKITEMSDETAIL_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 基础资料编辑-科目档案
        /// </summary>
        public static bool LIMIT_ACCOUNT_BASE_MODIFY
        {
            get
            {
                // The subject file edit flag under ACCOUNT_BASE.
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 基础资料编辑-会计账套
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_MODIFY
        {
            get
            {
                // The accounting set edit flag, using the single-level CHECK_ACCOUNT key.
                return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_MODIFY);
            }
        }

        /// <summary>
        /// 费用明细编辑-固定自查费用编辑
        /// </summary>
        public static bool LIMIT_FIXED_ZC_MODIFY
        {
            get
            {
                // The fixed self-check fee edit flag under ZC.
                return GetValue(OperatorLimit.LIMIT_FIXED_ZC_MODIFY);
            }
        }

        /// <summary>
        /// 费用明细编辑-固定返点费用编辑
        /// </summary>
        public static bool LIMIT_FIXED_FZ_MODIFY
        {
            get
            {
                // The fixed rebate fee edit flag under FZ.
                return GetValue(OperatorLimit.LIMIT_FIXED_FZ_MODIFY);
            }
        }

        /// <summary>
        /// Has no summary. ALL is its own edit key and is not derived from the ZC or FZ edit flags.
        /// </summary>
        public static bool LIMIT_FIXED_ALL_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_ALL_MODIFY);
            }
        }

        /// <summary>
        /// Has no summary. It is the EXPANDCOM COM edit key, looked up alone.
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_COM_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_COM_MODIFY);
            }
        }

        /// <summary>
        /// Has no summary. It is the EXP edit key, separate from COM.
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_EXP_MODIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_EXP_MODIFY);
            }
        }

        /// <summary>
        /// 自定义常用文本编辑
        /// </summary>
        public static bool LIMIT_TEXT_CUSTOM_BASE_MODIFY
        {
            get
            {
                // The edit flag for custom common text.
                return GetValue(OperatorLimit.LIMIT_TEXT_CUSTOM_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 基础资料编辑-运费隶属费用管理
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_CARRIAGE_MODIFY
        {
            get
            {
                // The carriage edit flag under EXPANDCOM.
                return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_CARRIAGE_MODIFY);
            }
        }

        /// <summary>
        /// 基础资料编辑-商品往来类型
        /// </summary>
        public static bool LIMIT_INVENTORYTYPE_BASE_MODIFY
        {
            get
            {
                // The last MODIFY flag, for inventory types.
                return GetValue(OperatorLimit.LIMIT_INVENTORYTYPE_BASE_MODIFY);
            }
        }

        /// <summary>
        /// 商品设置-商品分类
        /// </summary>
        public static bool LIMIT_PTYPE_BASE_CLASSIFY
        {
            get
            {
                // Starts the CLASSIFY block. The summary says category, but this key is
                // PTYPE_BASE_CLASSIFY, which is different from the PTYPE_CATEGORY_ keys above.
                return GetValue(OperatorLimit.LIMIT_PTYPE_BASE_CLASSIFY);
            }
        }

        /// <summary>
        /// 往来单位设置-往来单位分类
        /// </summary>
        public static bool LIMIT_CLIENT_BASE_CLASSIFY
        {
            get
            {
                // The client classify flag, with the same summary as supplier classify below.
                return GetValue(OperatorLimit.LIMIT_CLIENT_BASE_CLASSIFY);
            }
        }
        /// <summary>
        /// 往来单位设置-往来单位分类
        /// </summary>
        public static bool LIMIT_SUPPLY_BASE_CLASSIFY
        {
            get
            {
                // The supplier classify flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_SUPPLY_BASE_CLASSIFY);
            }
        }
        /// <summary>
        /// 往来单位设置-往来单位类别
        /// </summary>
        public static bool LIMIT_STYPE_BASE_CLASSIFY
        {
            get
            {
                // The classify flag for the STYPE stem.
                return GetValue(OperatorLimit.LIMIT_STYPE_BASE_CLASSIFY);
            }
        }
        /// <summary>
        /// 往来单位设置-往来单位区域
        /// </summary>
        public static bool LIMIT_AREA_BASE_CLASSIFY
        {
            get
            {
                // The area classify flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_AREA_BASE_CLASSIFY);
            }
        }
        /// <summary>
        /// 职员管理设置-部门管理
        /// </summary>
        public static bool LIMIT_DEPARTMENT_BASE_CLASSIFY
        {
            get
            {
                // The department classify flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BASE_CLASSIFY);
            }
        }
        /// <summary>
        /// 职员管理设置-职员档案
        /// </summary>
        public static bool LIMIT_EMPLOYEE_BASE_CLASSIFY
        {
            get
            {
                // The employee classify flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_EMPLOYEE_BASE_CLASSIFY);
            }
        }
        /// <summary>
        /// 基础资料设置-仓库档案
        /// </summary>
        public static bool LIMIT_STOCK_BASE_CLASSIFY
        {
            get
            {
                // The warehouse classify flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_STOCK_BASE_CLASSIFY);
            }
        }
        /// <summary>
        /// 基础资料设置-账户档案
        /// </summary>
        public static bool LIMIT_FUNDS_BASE_CLASSIFY
        {
            get
            {
                // The account file classify flag under FUNDS.
                return GetValue(OperatorLimit.LIMIT_FUNDS_BASE_CLASSIFY);
            }
        }
        /// <summary>
        /// 基础资料设置-其他收入单
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_BASE_CLASSIFY
        {
            get
            {
                // The other-income classify flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_BASE_CLASSIFY);
            }
        }
        /// <summary>
        /// 基础资料设置-其他支出单
        /// </summary>
        public static bool LIMIT_EXPENSE_BASE_CLASSIFY
        {
            get
            {
                // The other-expense classify flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_EXPENSE_BASE_CLASSIFY);
            }
        }

        /// <summary>
        /// 基础资料设置-现金流量项目设置
        /// </summary>
        public static bool LIMIT_CASHFLOW_BASE_CLASSIFY
        {
            get
            {
                // The cash flow item classify flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_CASHFLOW_BASE_CLASSIFY);
            }
        }

        /// <summary>
        /// 基础资料设置-核算项目明细设置
        /// </summary>
        public static bool LIMIT_ASSISTCHECKITEMSDETAIL_BASE_CLASSIFY
        {
            get
            {
                // The detail classify flag for check items.
                return GetValue(OperatorLimit.LIMIT_ASSISTCHECKITEMSDETAIL_BASE_CLASSIFY);
            }
        }

        /// <summary>
        /// 基础资料设置-科目档案设置
        /// </summary>
        public static bool LIMIT_ACCOUNT_BASE_CLASSIFY
        {
            get
            {
                // The subject file classify flag under ACCOUNT_BASE.
                return GetValue(OperatorLimit.LIMIT_ACCOUNT_BASE_CLASSIFY);
            }
        }

        /// <summary>
        /// 基础资料设置-会计账套设置
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_CLASSIFY
        {
            get
            {
                // The accounting set classify flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_CLASSIFY);
            }
        }

        /// <summary>
        /// 基础资料设置-多级账套设置
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_MULTLEVEL_CLASSIFY
        {
            get
            {
                // The multi-level set classify flag, separate from the single-level one.
                return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_MULTLEVEL_CLASSIFY);
            }
        }

        /// <summary>
        /// 费用明细设置-固定自查费用设置
        /// </summary>
        public static bool LIMIT_FIXED_ZC_CLASSIFY
        {
            get
            {
                // The fixed self-check fee classify flag under ZC.
                return GetValue(OperatorLimit.LIMIT_FIXED_ZC_CLASSIFY);
            }
        }

        /// <summary>
        /// 费用明细设置-固定返点费用设置
        /// </summary>
        public static bool LIMIT_FIXED_FZ_CLASSIFY
        {
            get
            {
                // The fixed rebate fee classify flag under FZ.
                return GetValue(OperatorLimit.LIMIT_FIXED_FZ_CLASSIFY);
            }
        }

        /// <summary>
        /// 费用明细设置-两种费用明细设置
        /// </summary>
        public static bool LIMIT_FIXED_ALL_CLASSIFY
        {
            get
            {
                // The classify flag that the summary describes as covering both fee kinds. It is
                // still a single ALL key, not a mix of ZC and FZ.
                return GetValue(OperatorLimit.LIMIT_FIXED_ALL_CLASSIFY);
            }
        }

        /// <summary>
        /// 商品停用-商品分类
        /// </summary>
        public static bool LIMIT_PTYPE_BASE_STOP
        {
            get
            {
                // Starts the STOP block. The key is PTYPE_BASE_STOP, and disabling rights do not
                // depend on edit or delete rights in this getter.
                return GetValue(OperatorLimit.LIMIT_PTYPE_BASE_STOP);
            }

        }

        /// <summary>
        /// 往来单位停用-往来单位分类
        /// </summary>
        public static bool LIMIT_CLIENT_BASE_STOP
        {
            get
            {
                // The client stop flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_CLIENT_BASE_STOP);
            }
        }

        /// <summary>
        /// 往来单位停用-往来单位分类
        /// </summary>
        public static bool LIMIT_SUPPLY_BASE_STOP
        {
            get
            {
                // The supplier stop flag, separate from client stop.
                return GetValue(OperatorLimit.LIMIT_SUPPLY_BASE_STOP);
            }
        }

        /// <summary>
        /// 往来单位停用-往来单位类别
        /// </summary>
        public static bool LIMIT_STYPE_BASE_STOP
        {
            get
            {
                // The stop flag for the STYPE stem.
                return GetValue(OperatorLimit.LIMIT_STYPE_BASE_STOP);
            }
        }

        /// <summary>
        /// 往来单位停用-往来单位区域
        /// </summary>
        public static bool LIMIT_AREA_BASE_STOP
        {
            get
            {
                // The area stop flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_AREA_BASE_STOP);
            }
        }

        /// <summary>
        /// 职员管理停用-部门管理
        /// </summary>
        public static bool LIMIT_DEPARTMENT_BASE_STOP
        {
            get
            {
                // The department stop flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BASE_STOP);
            }
        }

        /// <summary>
        /// 职员管理停用-职员档案
        /// </summary>
        public static bool LIMIT_EMPLOYEE_BASE_STOP
        {
            get
            {
                // The employee stop flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_EMPLOYEE_BASE_STOP);
            }
        }

        /// <summary>
        /// 基础资料停用-仓库档案
        /// </summary>
        public static bool LIMIT_STOCK_BASE_STOP
        {
            get
            {
                // The warehouse stop flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_STOCK_BASE_STOP);
            }
        }

        /// <summary>
        /// 基础资料停用-仓位档案
        /// </summary>
        public static bool LIMIT_DEPOSITORY_BASE_STOP
        {
            get
            {
                // The storage location stop flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_DEPOSITORY_BASE_STOP);
            }
        }

        /// <summary>
        /// 基础资料停用-账户档案
        /// </summary>
        public static bool LIMIT_FUNDS_BASE_STOP
        {
            get
            {
                // The account file stop flag under FUNDS.
                return GetValue(OperatorLimit.LIMIT_FUNDS_BASE_STOP);
            }
        }

        /// <summary>
        /// 基础资料停用-其他收入单
        /// </summary>
        public static bool LIMIT_OTHER_INCOME_BASE_STOP
        {
            get
            {
                // The other-income stop flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_BASE_STOP);
            }
        }

        /// <summary>
        /// 基础资料停用-其他支出单
        /// </summary>
        public static bool LIMIT_EXPENSE_BASE_STOP
        {
            get
            {
                // The other-expense stop flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_EXPENSE_BASE_STOP);
            }
        }

        /// <summary>
        /// 基础资料停用-会计账套停用
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_STOP
        {
            get
            {
                // The accounting set stop flag under CHECK_ACCOUNT.
                return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_STOP);
            }
        }

        /// <summary>
        /// 费用明细停用-固定自查费用停用
        /// </summary>
        public static bool LIMIT_FIXED_ZC_STOP
        {
            get
            {
                // The fixed self-check fee stop flag under ZC.
                return GetValue(OperatorLimit.LIMIT_FIXED_ZC_STOP);
            }
        }

        /// <summary>
        /// 费用明细停用-固定返点费用停用
        /// </summary>
        public static bool LIMIT_FIXED_FZ_STOP
        {
            get
            {
                // The fixed rebate fee stop flag under FZ.
                return GetValue(OperatorLimit.LIMIT_FIXED_FZ_STOP);
            }
        }


        /// <summary>
        /// 费用明细停用-两种费用明细停用
        /// </summary>
        public static bool LIMIT_FIXED_ALL_STOP
        {
            get
            {
                // The ALL stop flag. It is read alone, not derived from the ZC or FZ stop flags.
                return GetValue(OperatorLimit.LIMIT_FIXED_ALL_STOP);
            }
        }

        /// <summary>
        /// 商品删除-商品基本信息
        /// </summary>
        public static bool LIMIT_PTYPE_BASE_DELETE
        {
            get
            {
                // Starts the DELETE block. Delete rights come only from this key, and the getter
                // does not require the STOP or MODIFY flags.
                return GetValue(OperatorLimit.LIMIT_PTYPE_BASE_DELETE);
            }
        }

        /// <summary>
        /// 商品删除-商品计量单位
        /// </summary>
        public static bool LIMIT_PTYPE_UNIT_DELETE
        {
            get
            {
                // The unit delete flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_PTYPE_UNIT_DELETE);
            }
        }

        /// <summary>
        /// 商品删除-商品分类
        /// </summary>
        public static bool LIMIT_PTYPE_CATEGORY_DELETE
        {
            get
            {
                // The category delete flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_PTYPE_CATEGORY_DELETE);
            }
        }

        /// <summary>
        /// 往来单位删除-往来单位基本信息
        /// </summary>
        public static bool LIMIT_CLIENT_BASE_DELETE
        {
            get
            {
                // The client delete flag, with the same summary as supplier delete below.
                return GetValue(OperatorLimit.LIMIT_CLIENT_BASE_DELETE);
            }
        }
        /// <summary>
        /// 往来单位删除-往来单位基本信息
        /// </summary>
        public static bool LIMIT_SUPPLY_BASE_DELETE
        {
            get
            {
                // The supplier delete flag, separate from client delete.
                return GetValue(OperatorLimit.LIMIT_SUPPLY_BASE_DELETE);
            }
        }
        /// <summary>
        /// 往来单位删除-往来单位类别
        /// </summary>
        public static bool LIMIT_STYPE_BASE_DELETE
        {
            get
            {
                // The delete flag for the STYPE stem.
                return GetValue(OperatorLimit.LIMIT_STYPE_BASE_DELETE);
            }
        }
        /// <summary>
        /// 往来单位删除-往来单位区域
        /// </summary>
        public static bool LIMIT_AREA_BASE_DELETE
        {
            get
            {
                // The area delete flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_AREA_BASE_DELETE);
            }
        }
        /// <summary>
        /// 职员管理删除-部门管理
        /// </summary>
        public static bool LIMIT_DEPARTMENT_BASE_DELETE
        {
            get
            {
                // The department delete flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BASE_DELETE);
            }
        }
        /// <summary>
        /// 职员管理删除-职员档案
        /// </summary>
        public static bool LIMIT_EMPLOYEE_BASE_DELETE
        {
            get
            {
                // The employee delete flag, read from its own key.
                return GetValue(OperatorLimit.LIMIT_EMPLOYEE_BASE_DELETE);
            }
        }

        /// <summary>
        /// 职员管理删除-用户组管理
        /// </summary>
        public static bool LIMIT_USERGROUP_MANAGE_DELETE
        {
            get
            {
                // The last property, the user group delete flag under MANAGE. Like every other
                // property here, it is one GetValue call on a matching key.
                return GetValue(OperatorLimit.LIMIT_USERGROUP_MANAGE_DELETE);
            }
        }
    }
}
