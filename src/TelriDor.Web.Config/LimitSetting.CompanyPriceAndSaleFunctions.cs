/*
 * Exposes a long run of get-only static bool flags for operator permissions and options, grouped
 * into regions for company, price, sales, general function and purchase permissions. Each property
 * passes exactly one OperatorLimit member to GetValue and returns the result as bool. Nothing is
 * stored here: the class part declares no fields, so every read of a property makes a fresh
 * GetValue call. Properties can therefore be read in any order and need no setup call. Each
 * property's name matches, letter for letter, the OperatorLimit member it passes, which lets a
 * search for either name find both.
 */
using Galbenia;
using System.Web;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 经营限制设置（数据库中设置）
    /// </summary>
    public static partial class LimitSetting
    {
        #region 公司权限设置
        /// <summary>
        /// 系统菜单每次登录重新创建公司账套[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SYSTEM_RECREATE_ACCOUNT
        {
            // The getter keeps no copy of the result, so a caller that reads this flag once at
            // login and again later can get two different answers if what GetValue returns for
            // this key changes in between.
            get { return GetValue(OperatorLimit.LIMIT_SYSTEM_RECREATE_ACCOUNT); }
        }

        /// <summary>
        /// 系统菜单业务日期区间进行冻结控制[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BUSINESS_DATE_FROZEN
        {
            // Only the on/off state of date freezing comes back from here; no dates or range are
            // passed to GetValue, so any check that a business date lies inside a frozen range has
            // to be done by the caller.
            get { return GetValue(OperatorLimit.LIMIT_BUSINESS_DATE_FROZEN); }
        }

        /// <summary>
        /// 系统菜单限制账户审核人[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT
        {
            // GetValue receives nothing but the key, so the result cannot depend on which account
            // or reviewer is involved; any per-account rule has to be applied by the code that
            // reads this flag.
            get { return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT); }
        }

        /// <summary>
        /// 系统设置菜单大票校验标准[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BILL_VALIDATION_CHECK
        {
            // A plain switch read on each access; the flag carries no validation standard itself,
            // only whether the setting's screen or check is turned on.
            get { return GetValue(OperatorLimit.LIMIT_BILL_VALIDATION_CHECK); }
        }

        /// <summary>
        /// 系统设置菜单数据导入方案[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_DATA_IMPORT_PLANT
        {
            // Like the other flags in this region, the result comes from a single key lookup with
            // no arguments beyond the OperatorLimit member shown.
            get { return GetValue(OperatorLimit.LIMIT_DATA_IMPORT_PLANT); }
        }

        /// <summary>
        //供应商组维护，供应商维护 
        /// </summary>
        public static bool LIMIT_SYSTEM_PTYPEUSER_CHECK
        {
            // This is the first of seven properties following the pattern
            // LIMIT_SYSTEM_<name>_CHECK, ending with the DTYPEUSER one; each reads its own key, so
            // enabling one of these maintenance checks does not change what the others return.
            get { return GetValue(OperatorLimit.LIMIT_SYSTEM_PTYPEUSER_CHECK); }
        }

        /// <summary>
        //客户类型维护，客户类型设定
        /// </summary>
        public static bool LIMIT_SYSTEM_ETYPEUSER_CHECK
        {
            // Reads the ETYPEUSER key; its neighbours read the PTYPEUSER and BTYPEUSER keys, and
            // the three are looked up independently.
            get { return GetValue(OperatorLimit.LIMIT_SYSTEM_ETYPEUSER_CHECK); }
        }

        /// <summary>
        //客户组维护，客户维护
        /// </summary>
        public static bool LIMIT_SYSTEM_BTYPEUSER_CHECK
        {
            // Reads the BTYPEUSER key; a caller that must gate both the group screen and the item
            // screen named in the summary gets one answer for both from this single flag.
            get { return GetValue(OperatorLimit.LIMIT_SYSTEM_BTYPEUSER_CHECK); }
        }

        /// <summary>
        //业务员组维护，业务员维护
        /// </summary>
        public static bool LIMIT_SYSTEM_STYPEUSER_CHECK
        {
            // Reads the STYPEUSER key, separate from the similarly named ETYPEUSER and BTYPEUSER
            // keys above.
            get { return GetValue(OperatorLimit.LIMIT_SYSTEM_STYPEUSER_CHECK); }
        }

        /// <summary>
        //区域类型维护，区域维护
        /// </summary>
        public static bool LIMIT_SYSTEM_AREATYPEUSER_CHECK
        {
            // Reads the AREATYPEUSER key; the name differs from its neighbours by the AREA prefix,
            // so search on the full name when tracing uses.
            get { return GetValue(OperatorLimit.LIMIT_SYSTEM_AREATYPEUSER_CHECK); }
        }

        /// <summary>
        //仓库组维护，仓库维护
        /// </summary>
        public static bool LIMIT_SYSTEM_STOCKUSER_CHECK
        {
            // The key here is STOCKUSER, without the TYPE part the neighbouring keys carry; use
            // the name exactly as written when looking it up.
            get { return GetValue(OperatorLimit.LIMIT_SYSTEM_STOCKUSER_CHECK); }
        }

        /// <summary>
        //部门类型维护，部门维护
        /// </summary>
        public static bool LIMIT_SYSTEM_DTYPEUSER_CHECK
        {
            // Last of the seven LIMIT_SYSTEM_*_CHECK properties; it reads the DTYPEUSER key.
            get { return GetValue(OperatorLimit.LIMIT_SYSTEM_DTYPEUSER_CHECK); }
        }

        /// <summary>
        //系统菜单供应商批量删除[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SYSMENU_BATCHDELPTYPE
        {
            // Batch delete for suppliers is a separate key from batch delete for clients below, so
            // a caller can allow one without the other.
            get { return GetValue(OperatorLimit.LIMIT_SYSMENU_BATCHDELPTYPE); }
        }

        /// <summary>
        //系统菜单客户批量删除[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SYSMENU_BATCHDELBTYPE
        {
            // Client batch delete; this and the supplier property above use the SYSMENU prefix
            // instead of SYSTEM.
            get { return GetValue(OperatorLimit.LIMIT_SYSMENU_BATCHDELBTYPE); }
        }

        /// <summary>
        //系统设置菜单短信配置界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SMSCONFIG
        {
            // First of four SMS flags (config, template, auto-send, send report); each reads its
            // own key, so a caller that needs all four screens enabled must read all four
            // properties.
            get { return GetValue(OperatorLimit.LIMIT_SMSCONFIG); }
        }

        /// <summary>
        //系统设置菜单短信模板界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SMSTEMPLATE
        {
            // The template flag is looked up on its own and does not depend on the config flag
            // above at this level.
            get { return GetValue(OperatorLimit.LIMIT_SMSTEMPLATE); }
        }

        /// <summary>
        //系统设置菜单短信自动发送界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SMSAUTOSEND
        {
            // Auto-send is gated by its own key; turning it off here does not affect the template
            // or report flags.
            get { return GetValue(OperatorLimit.LIMIT_SMSAUTOSEND); }
        }

        /// <summary>
        //系统设置菜单短信发送报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SMSSENDREPORT
        {
            // Last of the four SMS flags; the report screen is controlled only by this key.
            get { return GetValue(OperatorLimit.LIMIT_SMSSENDREPORT); }
        }

        /// <summary>
        //系统设置-支付宝支付配置界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_ALIPAY_CONFIG
        {
            // Alipay payment configuration and WeChat Pay configuration below are read from two
            // different keys, so each payment screen can be turned on separately.
            get { return GetValue(OperatorLimit.LIMIT_ALIPAY_CONFIG); }
        }

        /// <summary>
        //系统设置-微信支付配置界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_WXPAY_CONFIG
        {
            // Reads the WXPAY key, the counterpart of the ALIPAY key above.
            get { return GetValue(OperatorLimit.LIMIT_WXPAY_CONFIG); }
        }

        /// <summary>
        //老板审批表-查询界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BOSSLIST_SEARCH
        {
            // Six reports (boss list, daily and monthly sale info, YY daily, monthly and yearly
            // report) each have SEARCH, PRINT and EXPORT flags read from distinct keys; this is
            // the boss list's SEARCH flag, and allowing search does not by itself return true for
            // print or export.
            get { return GetValue(OperatorLimit.LIMIT_BOSSLIST_SEARCH); }
        }

        /// <summary>
        //销售信息统计-查询界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALEINFO_DAYFX_SEARCH
        {
            // SEARCH flag for the daily sale info report; the key carries DAYFX.
            get { return GetValue(OperatorLimit.LIMIT_SALEINFO_DAYFX_SEARCH); }
        }

        /// <summary>
        //销售信息统计-查询界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALEINFO_MONTHFX_SEARCH
        {
            // Same summary text as the property above, but this getter reads the MONTHFX key, so
            // the two properties can return different values.
            get { return GetValue(OperatorLimit.LIMIT_SALEINFO_MONTHFX_SEARCH); }
        }

        /// <summary>
        //业业销售日报-查询界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_YYDAYREPORT_SEARCH
        {
            // SEARCH flag for the YY daily report; the PRINT and EXPORT flags for the same report
            // are read further down.
            get { return GetValue(OperatorLimit.LIMIT_YYDAYREPORT_SEARCH); }
        }

        /// <summary>
        //业业销售月报-查询界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_YYMONTHREPORT_SEARCH
        {
            // SEARCH flag for the YY monthly report.
            get { return GetValue(OperatorLimit.LIMIT_YYMONTHREPORT_SEARCH); }
        }

        /// <summary>
        /// 系统设置菜单全拼配置-业业年报查询 - [true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_QP_YYYEARREPORT_SEARCH
        {
            // The yearly report's three keys carry an extra QP_ segment that the other five
            // reports' keys lack; use LIMIT_QP_YYYEARREPORT_* when searching.
            get { return GetValue(OperatorLimit.LIMIT_QP_YYYEARREPORT_SEARCH); }
        }

        /// <summary>
        /// 系统设置菜单老板审批表-打印界面 [true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BOSSLIST_PRINT
        {
            // Start of the PRINT set for the same six reports, in the same order as the SEARCH set
            // above.
            get { return GetValue(OperatorLimit.LIMIT_BOSSLIST_PRINT); }
        }

        /// <summary>
        /// 系统设置菜单销售统计-日毛利统计表-打印界面 [true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALEINFO_DAYFX_PRINT
        {
            // PRINT flag for the DAYFX report, paired with LIMIT_SALEINFO_DAYFX_SEARCH and
            // LIMIT_SALEINFO_DAYFX_EXPORT.
            get { return GetValue(OperatorLimit.LIMIT_SALEINFO_DAYFX_PRINT); }
        }

        /// <summary>
        /// 系统设置菜单销售统计-月毛利统计表-打印界面 [true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALEINFO_MONTHFX_PRINT
        {
            // PRINT flag for the MONTHFX report.
            get { return GetValue(OperatorLimit.LIMIT_SALEINFO_MONTHFX_PRINT); }
        }

        /// <summary>
        /// 业业销售日报-打印界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_YYDAYREPORT_PRINT
        {
            // PRINT flag for the YY daily report.
            get { return GetValue(OperatorLimit.LIMIT_YYDAYREPORT_PRINT); }
        }

        /// <summary>
        /// 业业销售月报-打印界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_YYMONTHREPORT_PRINT
        {
            // PRINT flag for the YY monthly report.
            get { return GetValue(OperatorLimit.LIMIT_YYMONTHREPORT_PRINT); }
        }

        /// <summary>
        /// 业业年报-打印界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_QP_YYYEARREPORT_PRINT
        {
            // PRINT flag for the yearly report, again with the QP_ segment in its key.
            get { return GetValue(OperatorLimit.LIMIT_QP_YYYEARREPORT_PRINT); }
        }

        /// <summary>
        /// 老板审批表-导出界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BOSSLIST_EXPORT
        {
            // Start of the EXPORT set for the six reports, same order as SEARCH and PRINT; export
            // is checked separately from print.
            get { return GetValue(OperatorLimit.LIMIT_BOSSLIST_EXPORT); }
        }

        /// <summary>
        /// 销售统计-日毛利统计表-导出界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALEINFO_DAYFX_EXPORT
        {
            // EXPORT flag for the DAYFX report.
            get { return GetValue(OperatorLimit.LIMIT_SALEINFO_DAYFX_EXPORT); }
        }

        /// <summary>
        /// 销售统计-月毛利统计表-导出界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALEINFO_MONTHFX_EXPORT
        {
            // EXPORT flag for the MONTHFX report.
            get { return GetValue(OperatorLimit.LIMIT_SALEINFO_MONTHFX_EXPORT); }
        }

        /// <summary>
        /// 业业销售日报-导出界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_YYDAYREPORT_EXPORT
        {
            // EXPORT flag for the YY daily report.
            get { return GetValue(OperatorLimit.LIMIT_YYDAYREPORT_EXPORT); }
        }

        /// <summary>
        /// 业业销售月报-导出界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_YYMONTHREPORT_EXPORT
        {
            // EXPORT flag for the YY monthly report.
            get { return GetValue(OperatorLimit.LIMIT_YYMONTHREPORT_EXPORT); }
        }

        /// <summary>
        /// 业业年报-导出界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_QP_YYYEARREPORT_EXPORT
        {
            // EXPORT flag for the yearly report, completing its QP_ trio of search, print and
            // export.
            get { return GetValue(OperatorLimit.LIMIT_QP_YYYEARREPORT_EXPORT); }
        }

        /// <summary>
        /// 往来账-往来统计表-查询方案-新建界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_QUERYSET_ADD
        {
            // Add, modify and delete for query sets are three separate keys, so a caller may allow
            // creating a query set while still blocking edits or deletion.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_QUERYSET_ADD); }
        }

        /// <summary>
        /// 往来账-往来统计表-查询方案-编辑界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_QUERYSET_MODIFY
        {
            // Modify flag for query sets, read independently of the add flag above.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_QUERYSET_MODIFY); }
        }

        /// <summary>
        /// 往来账-往来统计表-查询方案-删除界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_QUERYSET_DELETE
        {
            // Delete flag for query sets.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_QUERYSET_DELETE); }
        }

        /// <summary>
        /// 往来账-往来统计表-欠款统计表-查询界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_QUERYSET_VIEW
        {
            // Reads LIMIT_CROSSACCOUNT_QUERYSET_VIEW, the key that shares the QUERYSET segment
            // with the three keys above.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_QUERYSET_VIEW); }
        }

        /// <summary>
        /// 往来账-往来统计表-商品购入统计表-查询界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_BUY_GOODS_SUM_VIEW
        {
            // Five statistics reports follow, each with VIEW, PRINT and EXPORT keys listed in the
            // same order in three blocks; this is the VIEW key for the goods purchase report.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_BUY_GOODS_SUM_VIEW); }
        }

        /// <summary>
        /// 往来账-往来统计表-供应商商品购入统计表-查询界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_SUPPLY_BUY_GOODS_SUM_VIEW
        {
            // VIEW key for the supplier goods purchase report; the SUPPLY_ prefix separates it
            // from the plain BUY_GOODS key above.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_SUPPLY_BUY_GOODS_SUM_VIEW); }
        }

        /// <summary>
        /// 往来账-往来统计表-商品销售统计表-查询界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_SALE_GOODS_SUM_VIEW
        {
            // VIEW key for the goods sale report.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_SALE_GOODS_SUM_VIEW); }
        }

        /// <summary>
        /// 往来账-往来统计表-客户商品销售统计表-查询界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_CLIENT_SALE_GOODS_SUM_VIEW
        {
            // VIEW key for the client goods sale report; CLIENT_ separates it from the plain
            // SALE_GOODS key.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_CLIENT_SALE_GOODS_SUM_VIEW); }
        }

        /// <summary>
        /// 往来账-往来统计表-往来余额统计表-查询界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_ACCOUNT_BALANCE_VIEW
        {
            // VIEW key for the account balance report, the last of the five.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_ACCOUNT_BALANCE_VIEW); }
        }

        /// <summary>
        /// 往来账-往来统计表-商品购入统计表-打印报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_BUY_GOODS_SUM_PRINT
        {
            // PRINT block starts here, in the same report order as the VIEW block.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_BUY_GOODS_SUM_PRINT); }
        }

        /// <summary>
        /// 往来账-往来统计表-供应商商品购入统计表-打印报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_SUPPLY_BUY_GOODS_SUM_PRINT
        {
            // PRINT flag for the supplier goods purchase report.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_SUPPLY_BUY_GOODS_SUM_PRINT); }
        }

        /// <summary>
        /// 往来账-往来统计表-商品销售统计表-打印报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_SALE_GOODS_SUM_PRINT
        {
            // PRINT flag for the goods sale report.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_SALE_GOODS_SUM_PRINT); }
        }

        /// <summary>
        /// 往来账-往来统计表-客户商品销售统计表-打印报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_CLIENT_SALE_GOODS_SUM_PRINT
        {
            // PRINT flag for the client goods sale report.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_CLIENT_SALE_GOODS_SUM_PRINT); }
        }

        /// <summary>
        /// 往来账-往来统计表-往来余额统计表-打印报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_ACCOUNT_BALANCE_PRINT
        {
            // PRINT flag for the account balance report.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_ACCOUNT_BALANCE_PRINT); }
        }

        /// <summary>
        /// 往来账-往来统计表-商品购入统计表-导出报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_BUY_GOODS_SUM_EXPORT
        {
            // EXPORT block starts here, again in the same report order.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_BUY_GOODS_SUM_EXPORT); }
        }

        /// <summary>
        /// 往来账-往来统计表-供应商商品购入统计表-导出报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_SUPPLY_BUY_GOODS_SUM_EXPORT
        {
            // EXPORT flag for the supplier goods purchase report.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_SUPPLY_BUY_GOODS_SUM_EXPORT); }
        }

        /// <summary>
        /// 往来账-往来统计表-商品销售统计表-导出报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_SALE_GOODS_SUM_EXPORT
        {
            // EXPORT flag for the goods sale report.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_SALE_GOODS_SUM_EXPORT); }
        }

        /// <summary>
        /// 往来账-往来统计表-客户商品销售统计表-导出报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_CLIENT_SALE_GOODS_SUM_EXPORT
        {
            // EXPORT flag for the client goods sale report.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_CLIENT_SALE_GOODS_SUM_EXPORT); }
        }

        /// <summary>
        /// 往来账-往来统计表-往来余额统计表-导出报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_ACCOUNT_BALANCE_EXPORT
        {
            // EXPORT flag for the account balance report, the last of the fifteen view, print and
            // export flags for these reports.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_ACCOUNT_BALANCE_EXPORT); }
        }

        /// <summary>
        /// 往来账-往来统计表-商品销售统计表-查看基准价[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_SALE_GOODS_SUM_COSTPRICE_VIEW
        {
            // Cost-price visibility has keys only for the two sale reports, this one and the
            // client variant below; the purchase and balance reports get no such flag from this
            // class.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_SALE_GOODS_SUM_COSTPRICE_VIEW); }
        }

        /// <summary>
        /// 往来账-往来统计表-客户商品销售统计表-查看基准价[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CROSSACCOUNT_CLIENT_SALE_GOODS_SUM_COSTPRICE_VIEW
        {
            // Cost-price view for the client goods sale report, read separately from the plain
            // sale report's flag above.
            get { return GetValue(OperatorLimit.LIMIT_CROSSACCOUNT_CLIENT_SALE_GOODS_SUM_COSTPRICE_VIEW); }
        }

        /// <summary>
        /// CRM跟进日期管理-查询业务界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CRM_DATE_MANAGE_SEARCH
        {
            // The CRM date management screen has only a SEARCH key here, unlike the client and
            // linkman screens below, which also have PRINT and EXPORT keys.
            get { return GetValue(OperatorLimit.LIMIT_CRM_DATE_MANAGE_SEARCH); }
        }

        /// <summary>
        /// CRMT客户及联系人管理--客户管理-查询业务界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CRM_CLIENT_MANAGE_SEARCH
        {
            // SEARCH key for client management; paired with the CLIENT PRINT and EXPORT keys
            // below.
            get { return GetValue(OperatorLimit.LIMIT_CRM_CLIENT_MANAGE_SEARCH); }
        }

        /// <summary>
        /// CRM客户及联系人管理--联系人管理-查询业务界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CRM_LINKMAN_MANAGE_SEARCH
        {
            // SEARCH key for linkman management.
            get { return GetValue(OperatorLimit.LIMIT_CRM_LINKMAN_MANAGE_SEARCH); }
        }

        /// <summary>
        /// CRMT客户及联系人管理--客户管理-打印[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CRM_CLIENT_MANAGE_PRINT
        {
            // PRINT key for client management.
            get { return GetValue(OperatorLimit.LIMIT_CRM_CLIENT_MANAGE_PRINT); }
        }

        /// <summary>
        /// CRM客户及联系人管理--联系人管理-打印[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CRM_LINKMAN_MANAGE_PRINT
        {
            // PRINT key for linkman management.
            get { return GetValue(OperatorLimit.LIMIT_CRM_LINKMAN_MANAGE_PRINT); }
        }

        /// <summary>
        /// CRMT客户及联系人管理--客户管理-导出[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CRM_CLIENT_MANAGE_EXPORT
        {
            // EXPORT key for client management.
            get { return GetValue(OperatorLimit.LIMIT_CRM_CLIENT_MANAGE_EXPORT); }
        }

        /// <summary>
        /// CRM客户及联系人管理--联系人管理-导出[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_CRM_LINKMAN_MANAGE_EXPORT
        {
            // EXPORT key for linkman management; the six CRM client and linkman flags give two
            // screens three actions each.
            get { return GetValue(OperatorLimit.LIMIT_CRM_LINKMAN_MANAGE_EXPORT); }
        }

        /// <summary>
        /// 系统设置菜单考勤设置[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_SET_VIEW
        {
            // First of the attendance flags; all keys in this run contain TIMEWORK, and each is
            // read independently of the others.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_SET_VIEW); }
        }

        /// <summary>
        /// 系统设置菜单员工月休天数设置[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_HOLODY_SET_VIEW
        {
            // Reads the HOLODY_SET_VIEW key; later HOLODY_INFO keys cover the leave sheet's add,
            // modify, delete, print and export.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_HOLODY_SET_VIEW); }
        }

        /// <summary>
        /// 系统设置菜单考勤数据绑定[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_DATABIND_SET_VIEW
        {
            // Data binding view flag for attendance.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_DATABIND_SET_VIEW); }
        }

        /// <summary>
        /// 系统设置菜单考勤数据清理[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_DATACLEAR_VIEW
        {
            // Data clearing view flag for attendance, read separately from the binding flag above.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_DATACLEAR_VIEW); }
        }

        /// <summary>
        /// 系统设置菜单考勤日统计查询[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_DATASUM_VIEW
        {
            // DATASUM has VIEW here plus PRINT and EXPORT keys further down.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_DATASUM_VIEW); }
        }

        /// <summary>
        /// 系统设置菜单考勤明细查询[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_DATA_MX_VIEW
        {
            // DATA_MX has VIEW here plus PRINT and EXPORT keys further down.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_DATA_MX_VIEW); }
        }

        /// <summary>
        /// 系统设置菜单分月区间考勤统计[true:启用，false:禁用]
        /// </summary>
        public static bool LIMT_TIMEWORK_LEVEALDATA_VIEW
        {
            // This key and its PRINT and EXPORT counterparts begin with LIMT_ rather than LIMIT_;
            // use that spelling when searching for them.
            get { return GetValue(OperatorLimit.LIMT_TIMEWORK_LEVEALDATA_VIEW); }
        }

        /// <summary>
        /// 系统设置菜单考勤休假单新建界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_HOLODY_INFO_ADD
        {
            // Add flag for the leave sheet; modify and delete follow as separate keys.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_HOLODY_INFO_ADD); }
        }

        /// <summary>
        /// 系统设置菜单考勤休假单编辑界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_HOLODY_INFO_MODIFY
        {
            // Modify flag for the leave sheet.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_HOLODY_INFO_MODIFY); }
        }

        /// <summary>
        /// 系统设置菜单考勤休假单删除界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_HOLODY_INFO_DELETE
        {
            // Delete flag for the leave sheet.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_HOLODY_INFO_DELETE); }
        }

        /// <summary>
        /// 系统设置菜单考勤休假单员工员工月休天数明细打印界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_HOLODY_INFO_PRINT
        {
            // Print flag for the leave sheet; its export counterpart appears a few properties
            // below.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_HOLODY_INFO_PRINT); }
        }

        /// <summary>
        /// 系统设置考勤统计查询打印报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_DATASUM_PRINT
        {
            // PRINT flag for DATASUM, paired with the VIEW flag above.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_DATASUM_PRINT); }
        }

        /// <summary>
        /// 系统设置明细统计查询打印报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_DATA_MX_PRINT
        {
            // PRINT flag for DATA_MX.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_DATA_MX_PRINT); }
        }

        /// <summary>
        /// 系统设置分月统计查询打印报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMT_TIMEWORK_LEVEALDATA_PRINT
        {
            // PRINT flag for the LIMT_ LEVEALDATA report.
            get { return GetValue(OperatorLimit.LIMT_TIMEWORK_LEVEALDATA_PRINT); }
        }

        /// <summary>
        /// 系统设置员工休假单导出报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_HOLODY_INFO_EXPORT
        {
            // Export flag for the leave sheet.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_HOLODY_INFO_EXPORT); }
        }

        /// <summary>
        /// 系统设置考勤统计查询，导出报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_DATASUM_EXPORT
        {
            // EXPORT flag for DATASUM.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_DATASUM_EXPORT); }
        }

        /// <summary>
        /// 系统设置明细查询，导出报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_DATA_MX_EXPORT
        {
            // EXPORT flag for DATA_MX.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_DATA_MX_EXPORT); }
        }

        /// <summary>
        /// 系统设置分月统计查询，导出报表界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMT_TIMEWORK_LEVEALDATA_EXPORT
        {
            // EXPORT flag for the LIMT_ LEVEALDATA report.
            get { return GetValue(OperatorLimit.LIMT_TIMEWORK_LEVEALDATA_EXPORT); }
        }

        /// <summary>
        /// 系统设置菜单考勤页面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_ADDDATA_SET
        {
            // This property and LIMIT_TIMEWORK_NEWCARD_SET share the same summary but read
            // different keys (ADDDATA_SET and NEWCARD_SET), so they can return different values.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_ADDDATA_SET); }
        }

        /// <summary>
        /// 系统设置考勤页面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_ADDHOLODAY_SET
        {
            // Reads the ADDHOLODAY_SET key.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_ADDHOLODAY_SET); }
        }

        /// <summary>
        /// 系统设置菜单考勤页面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_TIMEWORK_NEWCARD_SET
        {
            // Reads NEWCARD_SET; compare with ADDDATA_SET above, which has the same summary text.
            get { return GetValue(OperatorLimit.LIMIT_TIMEWORK_NEWCARD_SET); }
        }
        #endregion

        #region 价格权限设置
        /// <summary>
        /// 价格单新建、编辑收货界面更改方式生成下级价格单[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICEINFO_GENERATE
        {
            // First flag of the price region; like all others it is a bare key lookup with no
            // price data passed in.
            get { return GetValue(OperatorLimit.LIMIT_PRICEINFO_GENERATE); }
        }

        /// <summary>
        /// 系统设置菜单业务属性维护[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_STYPE_PRICE_USE_PRICEINFO
        {
            // Shares its summary with LIMIT_STYPE_PRICE_COPY below, but reads the USE_PRICEINFO
            // key.
            get { return GetValue(OperatorLimit.LIMIT_STYPE_PRICE_USE_PRICEINFO); }
        }

        /// <summary>
        /// 系统设置菜单业务属性维护[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_STYPE_PRICE_COPY
        {
            // Reads the STYPE_PRICE_COPY key; its delete counterpart, LIMIT_STYPE_PRICE_DELETE,
            // sits in the sales region.
            get { return GetValue(OperatorLimit.LIMIT_STYPE_PRICE_COPY); }
        }

        /// <summary>
        /// 系统设置菜单价格明细限制菜单新建[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_TRACK_ADD
        {
            // Add, modify and copy for price tracking are three keys; LIMIT_PRICE_TRACK_OPTIONS in
            // the function region adds a fourth.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_TRACK_ADD); }
        }

        /// <summary>
        /// 系统设置菜单价格明细限制菜单编辑[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_TRACK_MODIFY
        {
            // Modify flag for price tracking.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_TRACK_MODIFY); }
        }

        /// <summary>
        /// 系统设置菜单价格明细限制菜单复制[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_TRACK_COPY
        {
            // Copy flag for price tracking.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_TRACK_COPY); }
        }
        #endregion

        #region 销售功能权限设置
        /// <summary>
        /// 销售订单单据列表终止[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALE_ORDER_STOP
        {
            // Stopping a sales order and stopping a combination order
            // (LIMIT_COMBINATION_ORDER_STOP below) are separate keys.
            get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_STOP); }
        }


        /// <summary>
        /// 销售订单-收货界面 商品明细补全串号[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SERIALIN_SALE
        {
            get { return GetValue(OperatorLimit.LIMIT_SERIALIN_SALE); }
        }


        /// <summary>
        /// 销售订单收货界面 显示赠品信息[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALEBILL_COMBINE_GIVEBILL
        {
            get { return GetValue(OperatorLimit.LIMIT_SALEBILL_COMBINE_GIVEBILL); }
        }


        /// <summary>
        /// 销售订单明细预警时间设置[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALE_ORDER_ALERM_SET
        {
            get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_ALERM_SET); }
        }


        /// <summary>
        /// 录入基准价[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_INPUT_COSTPRICE
        {
            // LIMIT_INPUT_COSTPRICE, LIMIT_SALE_COST and LIMIT_REFERENCE_COSTPRICE are three
            // separate keys, so entering, changing and referencing the cost price are switched on
            // independently.
            get { return GetValue(OperatorLimit.LIMIT_INPUT_COSTPRICE); }
        }


        /// <summary>
        /// 销售单-收货界面 允许修改供应商基准价[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALE_COST
        {
            // Reads LIMIT_SALE_COST; independent of LIMIT_INPUT_COSTPRICE above.
            get { return GetValue(OperatorLimit.LIMIT_SALE_COST); }
        }


        /// <summary>
        /// 启用客户类型自定义品种品规配置[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_DIYPEIZHI_PTYPE_SET
        {
            get { return GetValue(OperatorLimit.LIMIT_DIYPEIZHI_PTYPE_SET); }
        }


        /// <summary>
        /// 是否提取自定义品种品规单据信息[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_LOAD_DIYPEIZHI_BILL
        {
            get { return GetValue(OperatorLimit.LIMIT_LOAD_DIYPEIZHI_BILL); }
        }


        /// <summary>
        /// 系统菜单业务属性删除[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_STYPE_PRICE_DELETE
        {
            // Delete flag for business attributes; the related use and copy flags are in the price
            // region above.
            get { return GetValue(OperatorLimit.LIMIT_STYPE_PRICE_DELETE); }
        }

        /// <summary>
        /// 销售单-收货界面参考基准价ctrl 键[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_REFERENCE_COSTPRICE
        {
            get { return GetValue(OperatorLimit.LIMIT_REFERENCE_COSTPRICE); }
        }


        /// <summary>
        /// 销售单收货界面商品明细弹出可用预售活价[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SELETE_PRESALE_PRICE
        {
            get { return GetValue(OperatorLimit.LIMIT_SELETE_PRESALE_PRICE); }
        }

        /// <summary>
        /// 超信用保存销售开单[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_OVER_CREDIT_SALEBILL_SAVE
        {
            // Three over-credit keys follow: save sale bill, pass sale bill and save sale order;
            // none implies another here.
            get { return GetValue(OperatorLimit.LIMIT_OVER_CREDIT_SALEBILL_SAVE); }
        }


        /// <summary>
        /// 超信用销售开单审核[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_OVER_CREDIT_SALEBILL_PASS
        {
            // Over-credit approval of a sale bill, read separately from the save flag above.
            get { return GetValue(OperatorLimit.LIMIT_OVER_CREDIT_SALEBILL_PASS); }
        }


        /// <summary>
        /// 超信用保存销售订货[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_OVER_CREDIT_SALEORDERBILL_SAVE
        {
            // Over-credit save for sale orders, separate from the sale bill keys.
            get { return GetValue(OperatorLimit.LIMIT_OVER_CREDIT_SALEORDERBILL_SAVE); }
        }


        /// <summary>
        /// 对于未执行完的单据列表的销售订单作为源单保存销售单界面[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_UNCOMPLETE_SALEORDERBILL_TO_SALEBILL
        {
            get { return GetValue(OperatorLimit.LIMIT_UNCOMPLETE_SALEORDERBILL_TO_SALEBILL); }
        }


        /// <summary>
        /// 销售开单单据列表打印送货单[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRINT_EXPRESSBILL
        {
            get { return GetValue(OperatorLimit.LIMIT_PRINT_EXPRESSBILL); }
        }


        /// <summary>
        /// 零售录入界面【数据合计】按钮[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_RETAIL_ENTRY_TOTAL
        {
            get { return GetValue(OperatorLimit.LIMIT_RETAIL_ENTRY_TOTAL); }
        }


        /// <summary>
        /// 允许修改销售提货单工作台单据列表建立日期[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALELOADORDER_CANMODIFY
        {
            // Changing the creation date and changing the comment of load orders are two separate
            // keys.
            get { return GetValue(OperatorLimit.LIMIT_SALELOADORDER_CANMODIFY); }
        }


        /// <summary>
        /// 允许单据列表的提货单明细的备注修改[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALELOADORDER_COMMENT_CANMODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_SALELOADORDER_COMMENT_CANMODIFY); }
        }


        /// <summary>
        /// 允许销售低于进价销售[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALE_PRICEBELOWCOST
        {
            get { return GetValue(OperatorLimit.LIMIT_SALE_PRICEBELOWCOST); }
        }


        /// <summary>
        /// 销售订单单据列表终止组织单据（组合单）[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_COMBINATION_ORDER_STOP
        {
            // Reads LIMIT_COMBINATION_ORDER_STOP, distinct from LIMIT_SALE_ORDER_STOP above.
            get { return GetValue(OperatorLimit.LIMIT_COMBINATION_ORDER_STOP); }
        }


        /// <summary>
        /// 组织提货单明细的备注修改[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_COMBINATIONLOADORDER_COMMENT_CANMODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_COMBINATIONLOADORDER_COMMENT_CANMODIFY); }
        }


        /// <summary>
        /// 允许开启组织[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALE_ALLOWSTARTCOMBSET
        {
            // Start, stop, delete, audit and re-audit for combinations are five keys with the
            // LIMIT_SALE_ALLOW...COMBSET pattern.
            get { return GetValue(OperatorLimit.LIMIT_SALE_ALLOWSTARTCOMBSET); }
        }


        /// <summary>
        /// 允许停用组织[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALE_ALLOWSTOPCOMBSET
        {
            get { return GetValue(OperatorLimit.LIMIT_SALE_ALLOWSTOPCOMBSET); }
        }

        /// <summary>
        /// 允许删除组织[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALE_ALLOWDELCOMBSET
        {
            get { return GetValue(OperatorLimit.LIMIT_SALE_ALLOWDELCOMBSET); }
        }


        /// <summary>
        /// 允许审核组织[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALE_ALLOWAUDITCOMBSET
        {
            get { return GetValue(OperatorLimit.LIMIT_SALE_ALLOWAUDITCOMBSET); }
        }


        /// <summary>
        /// 允许反审核组织[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_SALE_ALLOWREAUDITCOMBSET
        {
            get { return GetValue(OperatorLimit.LIMIT_SALE_ALLOWREAUDITCOMBSET); }
        }


        /// <summary>
        /// 组合商品应用作为销售订单明细货源冻结检测[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_COMBINATION_PRODUCT_SETSALEORDERBILL_FROZE_CHECK
        {
            get { return GetValue(OperatorLimit.LIMIT_COMBINATION_PRODUCT_SETSALEORDERBILL_FROZE_CHECK); }
        }


        /// <summary>
        /// 销售订单明细库存冻结检测[true:启用，false:禁用]
        /// </summary>
        public static bool LIMT_SALEORDER_GOODSSTOCKS_FROZE_CHECK
        {
            // This key and LIMT_SALESORDERBATCHIMPORT below begin with LIMT_; search with that
            // spelling.
            get { return GetValue(OperatorLimit.LIMT_SALEORDER_GOODSSTOCKS_FROZE_CHECK); }
        }


        /// <summary>
        /// 电B收发货订单单据列表批次导入[true:启用，false:禁用]
        /// </summary>
        public static bool LIMT_SALESORDERBATCHIMPORT
        {
            get { return GetValue(OperatorLimit.LIMT_SALESORDERBATCHIMPORT); }
        }
        #endregion

        #region 功能权限设置
        /// <summary>
        /// 价格单状态审核[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_BASEINFO_AUDIT
        {
            // Audit, stop and modify-other for price bills come first, then the same three for
            // price rules; each is its own key.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_BASEINFO_AUDIT); }
        }

        /// <summary>
        /// 价格单状态终止[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_BASEINFO_STOPUSED
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_BASEINFO_STOPUSED); }
        }

        /// <summary>
        /// 价格单修改别人作成的单[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_BASEINFO_MODIFYOTHER
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_BASEINFO_MODIFYOTHER); }
        }

        /// <summary>
        /// 价格政策状态审核[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_RULE_AUDIT
        {
            // Audit flag for price rules, separate from the price bill audit flag above.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_AUDIT); }
        }

        /// <summary>
        /// 价格政策状态终止[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_RULE_STOPUSED
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_STOPUSED); }
        }

        /// <summary>
        /// 价格政策修改别人作成的单[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_RULE_ALLROWOTHERMODIFY
        {
            // Modify-other for price rules uses ALLROWOTHERMODIFY, while the price bill and
            // promotion rule versions use MODIFYOTHER.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_ALLROWOTHERMODIFY); }
        }

        /// <summary>
        /// 价格单明细业务属性/销售方式批量删除[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_DATABATCHDEL
        {
            // Batch delete, audit and stop for price data; the audit and stop keys spell BATC
            // without H, so search them as written.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_DATABATCHDEL); }
        }

        /// <summary>
        /// 价格单明细业务属性/销售方式批量审核[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_DATABATCAUDIT
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_DATABATCAUDIT); }
        }

        /// <summary>
        /// 价格单明细业务属性/销售方式批量终止[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_DATABATCSTOPUSED
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_DATABATCSTOPUSED); }
        }

        /// <summary>
        /// 价格单终止价格单[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_BASEINFO_CLEARSTOP
        {
            // Reads LIMIT_PRICE_BASEINFO_CLEARSTOP, separate from LIMIT_PRICE_BASEINFO_STOPUSED
            // above.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_BASEINFO_CLEARSTOP); }
        }

        /// <summary>
        /// 价格单明细业务属性/销售方式新建[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_DATANEW
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_DATANEW); }
        }

        /// <summary>
        /// 价格政策选择规则设置[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_CHOICERULE_SET
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_CHOICERULE_SET); }
        }

        /// <summary>
        /// 价格政策规则优先级设置[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_RULEPRIORITY_SET
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_RULEPRIORITY_SET); }
        }

        /// <summary>
        /// 价格单批量调价[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICEADJUST
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICEADJUST); }
        }

        /// <summary>
        /// 价格单调价表[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_CHANGE
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_CHANGE); }
        }

        /// <summary>
        /// 价格政策-终止【政策】[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_RULE_CLEARSTOP
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_CLEARSTOP); }
        }

        /// <summary>
        /// 价格明细单选项[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_TRACK_OPTIONS
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_TRACK_OPTIONS); }
        }

        /// <summary>
        /// 价格政策单据列表批量删除政策[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTION_RULE_BATCH_DELETE
        {
            // Promotion rule flags come in batch and single forms (for example BATCH_STOPUSED and
            // STOPUSED below), each read from its own key.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTION_RULE_BATCH_DELETE); }
        }

        /// <summary>
        /// 价格政策单据列表批量审核政策[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTION_RULE_BATCH_AUDIT
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTION_RULE_BATCH_AUDIT); }
        }

        /// <summary>
        /// 价格政策单据列表批量终止政策[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTION_RULE_BATCH_STOPUSED
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTION_RULE_BATCH_STOPUSED); }
        }

        /// <summary>
        /// 价格政策单据列表批量终止[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTION_RULE_STOPUSED
        {
            // Reads the non-batch STOPUSED key, while the property above reads BATCH_STOPUSED.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTION_RULE_STOPUSED); }
        }

        /// <summary>
        /// 价格政策单据列表批量审核[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTION_RULE_AUDIT
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTION_RULE_AUDIT); }
        }

        /// <summary>
        /// 价格政策单据列表修改他人[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTION_RULE_MODIFYOTHER
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTION_RULE_MODIFYOTHER); }
        }

        /// <summary>
        /// 价格政策单据列表批量反审[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTION_RULE_REAUDIT
        {
            // Re-audit has only this single-form key; no batch re-audit key is read here.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTION_RULE_REAUDIT); }
        }

        /// <summary>
        /// 价格政策单据列表复制政策[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTION_RULE_COPY
        {
            get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTION_RULE_COPY); }
        }

        #endregion

        #region 采购权限
        /// <summary>
        /// 进货计划收货实采方案接收[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BUY_REQUEST_PLAN_ACCEPT
        {
            // The seven purchase plan keys (accept, feedback, fix, cancel, allocate, reuse,
            // compare price) are read independently; none of them returns true because another
            // does.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_PLAN_ACCEPT); }
        }

        /// <summary>
        /// 进货计划收货实采方案反馈[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BUY_REQUEST_PLAN_FEEDBACK
        {
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_PLAN_FEEDBACK); }
        }

        /// <summary>
        /// 进货计划收货实采方案定型[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BUY_REQUEST_PLAN_FIX
        {
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_PLAN_FIX); }
        }

        /// <summary>
        /// 进货计划收货实采方案取消[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BUY_REQUEST_PLAN_CANCEL
        {
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_PLAN_CANCEL); }
        }

        /// <summary>
        /// 进货计划收货实采方案分配[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BUY_REQUEST_PLAN_ALLOCATE
        {
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_PLAN_ALLOCATE); }
        }

        /// <summary>
        /// 进货计划收货实采方案复用[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BUY_REQUEST_PLAN_REUSE
        {
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_PLAN_REUSE); }
        }

        /// <summary>
        /// 进货计划收货实采方案比价[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BUY_REQUEST_COMPARE_PRICE
        {
            // Price comparison uses LIMIT_BUY_REQUEST_COMPARE_PRICE, without the PLAN segment the
            // other six purchase plan keys carry.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_COMPARE_PRICE); }
        }

        /// <summary>
        /// 进货订单终止[true:启用，false:禁用]
        /// </summary>
        public static bool LIMIT_BUY_ORDER_STOP
        {
            // Last flag of the purchase region; stopping a purchase order is separate from
            // LIMIT_SALE_ORDER_STOP for sales orders.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ORDER_STOP); }
        }
        #endregion
    }
}
