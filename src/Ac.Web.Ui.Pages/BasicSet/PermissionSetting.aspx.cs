/*
 * Builds the permission-editing page for one operator and saves the permission ids chosen on it.
 * On load, Initialize reads the operator's id and name from the page parameters. It then fetches
 * that operator's granted permission ids through IUserLimitService and calls ModuleBind and
 * BindLimit. Those two fill Context with a tab list and one grid per tab, where each cell pairs a
 * permission id with 1 if granted or 0 if not. The cached financial settings decide whether the
 * fixed-asset and cashier tabs and grids appear at all. Save is the web method that writes a list
 * of ids back for an operator through the same service.
 */
using System.Collections.Generic;
using System.Linq;
using Ac.Core.Cache;
using Ac.Model.Enum.Permission;
using Ac.Model.System;
using Ac.Model.User;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Linq.Expressions;
using System;
using Ac.IBusiness.User;

namespace Ac.Web.Ui.Pages.BasicSet
{
    /// <summary>
    /// Keeps per-request state in two fields. One holds the financial settings that decide which
    /// optional tabs exist. The other holds the granted permission ids that every grid cell is
    /// checked against.
    /// </summary>
    public class PermissionSetting : Page
    {
        /// <summary>
        /// Read from the settings cache when the instance is created. ModuleBind and BindLimit both
        /// read this same field, so the tab list and the grids always agree on the UseAsset and
        /// UseCashier flags. A tab is never listed without its grid rows, and rows are never built
        /// for a missing tab.
        /// </summary>
        private Ac_Sys_Finacial_Setting sysConfig = CacheFinancialParameterSetting.Data;
        /// <summary>
        /// Permission ids already granted to the operator being edited. Initialize fills it before
        /// BindLimit runs, and only GetValue reads it. A null or empty array simply means no cell
        /// is marked as granted.
        /// </summary>
        private int[] userLimit;
        /// <summary>
        /// The order of steps matters. base.Initialize runs before anything here touches Context or
        /// pageParams. userLimit must be loaded before BindLimit, because every GetValue call
        /// inside BindLimit reads it. Calling BindLimit earlier would see a null array and mark
        /// every cell 0. ModuleBind reads only sysConfig, so its position relative to the lookup
        /// does not affect its output.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            ModuleBind();
            // The operator's name is copied into Context for the page to show. A missing FullName
            // parameter yields an empty string rather than null, so the template always receives a
            // string.
            Context["FullName"] = pageParams.GetValue("FullName", string.Empty);
            // EID selects whose permissions are loaded. When the parameter is absent, the default
            // 0 is passed to GetLimit. Whatever GetLimit returns, including null or an empty
            // array, GetValue treats as no permissions granted.
            userLimit = IocManager.Resolve<IUserLimitService>().GetLimit(pageParams.GetValue("EID", 0));
            BindLimit();
        }
        /// <summary>
        /// Builds the tab list as pairs of a numeric module id and a caption. The ids step by 10 in
        /// a fixed order: 10 basic settings, 20 financial processing, 30 reports, 40 fixed assets,
        /// 50 cash flow, 60 cashier management. Entries 40 and 60 are added only when their feature
        /// flag is on. BindLimit fills assetList and cashierList under exactly the same flags, so
        /// tab ids and grids stay matched.
        /// </summary>
        private void ModuleBind()
        {
            // The first tab comes from the collection initializer and the rest are appended with
            // Add. The list order is therefore 10, 20, 30, then the optional and fixed entries in
            // ascending id order.
            List<PermissionModule<int, string>> lst = new List<PermissionModule<int, string>>
            {
                new PermissionModule<int, string>(10, "基础设置")
            };
            lst.Add(new PermissionModule<int, string>(20, "财务处理"));
            lst.Add(new PermissionModule<int, string>(30, "报表权限"));
            // The fixed-assets tab exists only when asset use is enabled. With the flag off, id 40
            // is skipped and the next entry is 50, so the ids are not contiguous.
            if (sysConfig.UseAsset)
            {
                lst.Add(new PermissionModule<int, string>(40, "固定资产"));
            }
            // Cash flow is always present and keeps id 50 whether or not the fixed-assets tab
            // before it was added.
            lst.Add(new PermissionModule<int, string>(50, "现金流量"));
            // The cashier tab, id 60, depends on UseCashier in the same way. BindLimit builds
            // cashier rows only under this same condition.
            if (sysConfig.UseCashier)
            {
                lst.Add(new PermissionModule<int, string>(60, "出纳管理"));
            }
            // The whole module list goes to Context so the page can render captions. The id string
            // below carries only the numbers.
            Context["ModuleList"] = lst;
            // The ids are joined with commas in list order. With both flags on the result is
            // "10,20,30,40,50,60". With UseAsset off and UseCashier on it is "10,20,30,50,60".
            // With both off it is "10,20,30,50". There is no trailing comma, and the string is
            // never empty because four tabs are always added.
            Context["ModuleIdStr"] = string.Join<int>(",", (from p in lst select p.moduleId).ToArray());
        }
        /// <summary>
        /// Turns one permission into the 0/1 flag a grid cell stores. The result is 1 when the
        /// operator's id array contains the enum's numeric value and 0 otherwise. For example, if
        /// userLimit is {5, 12}, a value whose number is 12 gives 1 and one whose number is 7 gives
        /// 0. Duplicates in the array change nothing. The result is never anything other than 0 or
        /// 1.
        /// </summary>
        private int GetValue(Limit value)
        {
            // Guards the Contains call below. Enumerable.Contains throws on a null source, and an
            // empty array can match nothing, so both cases return 0 straight away.
            if (userLimit == null ||userLimit.Length == 0)
            {
                return 0;
            }
            // Contains does a linear scan of the granted ids. BindLimit calls this method once for
            // every permission cell, so the total work grows with grid size times the number of
            // granted ids.
            if (!userLimit.Contains((short)value))
                return 0;
            return 1;
        }
        /// <summary>
        /// Builds six grids as lists of LimitDetail and stores each in Context under its own key.
        /// In every grid except the financial-processing one, the first row is a caption row:
        /// BasLimitTypeNameN holds the heading of column N and every id and value is 0. Each later
        /// row names a function in BasLimitTypeName1 and keeps slot 1 at id 0, the row's select-all
        /// position. It puts a real permission id in LimitIdN with its granted flag in LimitValueN.
        /// Slots a function lacks are simply left unassigned.
        /// </summary>
        private void BindLimit()
        {
            // The basic-settings grid. Its caption row defines nine columns: 1 select all, 2 view,
            // 3 add, 4 modify, 5 classify, 6 disable, 7 delete, 8 print, 9 export. Every row below
            // puts each id in the slot of the action it belongs to, even when earlier slots are
            // empty.
            List<LimitDetail> baseset = new List<LimitDetail>();
            // Caption row. All ids and values are 0, so no stored permission can match it; it only
            // labels the nine columns for the rows that follow.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "全选",
                BasLimitTypeName2 = "查看",
                BasLimitTypeName3 = "添加",
                BasLimitTypeName4 = "修改",
                BasLimitTypeName5 = "分类",
                BasLimitTypeName6 = "停用",
                BasLimitTypeName7 = "删除",
                BasLimitTypeName8 = "打印",
                BasLimitTypeName9 = "导出",


                LimitId1 = 0,
                LimitValue1 = 0,



                LimitId2 = 0,
                LimitValue2 = 0,


                LimitId3 = 0,
                LimitValue3 = 0,


                LimitId4 = 0,
                LimitValue4 = 0,


                LimitId5 = 0,
                LimitValue5 = 0,


                LimitId6 = 0,
                LimitValue6 = 0,


                LimitId7 = 0,
                LimitValue7 = 0,


                LimitId8 = 0,
                LimitValue8 = 0,


                LimitId9 = 0,
                LimitValue9 = 0
            });
            // The financial-parameter-settings row has a single id, for viewing, in slot 2.
            // Columns 3 to 9 carry nothing for this function.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "财务参数设置",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_FinancialParameterSetting_Query,
                LimitValue2 = GetValue(Limit.Limit_FinancialParameterSetting_Query)
            });
            // The chart-of-accounts row is the only basic-settings row that fills all nine
            // columns. Each action from view (slot 2) to export (slot 9) has its own id and its
            // own lookup. An operator can therefore hold, say, view and print without add or
            // delete.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "会计科目",
                
                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.Limit_Account_Query,
                LimitValue2 = GetValue(Limit.Limit_Account_Query),


                LimitId3 = (int)Limit.Limit_Account_Add,
                LimitValue3 = GetValue(Limit.Limit_Account_Add),

                LimitId4 = (int)Limit.Limit_Account_Update,
                LimitValue4 = GetValue(Limit.Limit_Account_Update),

                LimitId5 = (int)Limit.Limit_Account_Classify,
                LimitValue5 = GetValue(Limit.Limit_Account_Classify),

                LimitId6 = (int)Limit.Limit_Account_Stop,
                LimitValue6 = GetValue(Limit.Limit_Account_Stop),

                LimitId7 = (int)Limit.Limit_Account_Delete,
                LimitValue7 = GetValue(Limit.Limit_Account_Delete),

                LimitId8 = (int)Limit.Limit_Account_Print,
                LimitValue8 = GetValue(Limit.Limit_Account_Print),

                LimitId9 = (int)Limit.Limit_Account_Export,
                LimitValue9 = GetValue(Limit.Limit_Account_Export)
            });
            // The opening-financial-data row has no add, classify, disable or delete ids. Its ids
            // sit in slots 2, 4, 8 and 9, keeping modify, print and export under their caption
            // columns rather than packed to the left.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "财务期初数据",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_FinancialIni_Query,
                LimitValue2 = GetValue(Limit.Limit_FinancialIni_Query),

                LimitId4 = (int)Limit.Limit_FinancialIni_Update,
                LimitValue4 = GetValue(Limit.Limit_FinancialIni_Update),

                LimitId8 = (int)Limit.Limit_FinancialIni_Print,
                LimitValue8 = GetValue(Limit.Limit_FinancialIni_Print),

                LimitId9 = (int)Limit.Limit_FinancialIni_Export,
                LimitValue9 = GetValue(Limit.Limit_FinancialIni_Export)
            });
            // The ledger-period-settings row has only view in slot 2 and modify in slot 4.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "总账期间设置",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_PeriodSet_Query,
                LimitValue2 = GetValue(Limit.Limit_PeriodSet_Query),

                LimitId4 = (int)Limit.Limit_PeriodSet_Update,
                LimitValue4 = GetValue(Limit.Limit_PeriodSet_Update)
            });
            // The common-voucher-template row fills view, add, modify, delete, print and export.
            // Slots 5 and 6 (classify and disable) are unused for this function.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "常用凭证模板",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_VoucherTemplate_Query,
                LimitValue2 = GetValue(Limit.Limit_VoucherTemplate_Query),

                LimitId3 = (int)Limit.Limit_VoucherTemplate_Add,
                LimitValue3 = GetValue(Limit.Limit_VoucherTemplate_Add),

                LimitId4 = (int)Limit.Limit_VoucherTemplate_Update,
                LimitValue4 = GetValue(Limit.Limit_VoucherTemplate_Update),

                LimitId7 = (int)Limit.Limit_VoucherTemplate_Delete,
                LimitValue7 = GetValue(Limit.Limit_VoucherTemplate_Delete),

                LimitId8 = (int)Limit.Limit_VoucherTemplate_Print,
                LimitValue8 = GetValue(Limit.Limit_VoucherTemplate_Print),

                LimitId9 = (int)Limit.Limit_VoucherTemplate_Export,
                LimitValue9 = GetValue(Limit.Limit_VoucherTemplate_Export)
            });
            // The settlement-method row uses the same six slots as the voucher-template row above:
            // 2, 3, 4, 7, 8 and 9, each with its own id.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "结算方式",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_SettlementMethod_Query,
                LimitValue2 = GetValue(Limit.Limit_SettlementMethod_Query),

                LimitId3 = (int)Limit.Limit_SettlementMethod_Add,
                LimitValue3 = GetValue(Limit.Limit_SettlementMethod_Add),

                LimitId4 = (int)Limit.Limit_SettlementMethod_Update,
                LimitValue4 = GetValue(Limit.Limit_SettlementMethod_Update),

                LimitId7 = (int)Limit.Limit_SettlementMethod_Delete,
                LimitValue7 = GetValue(Limit.Limit_SettlementMethod_Delete),

                LimitId8 = (int)Limit.Limit_SettlementMethod_Print,
                LimitValue8 = GetValue(Limit.Limit_SettlementMethod_Print),

                LimitId9 = (int)Limit.Limit_SettlementMethod_Export,
                LimitValue9 = GetValue(Limit.Limit_SettlementMethod_Export)
            });
            // The permission-settings row holds one id in slot 2. No other action on this function
            // is exposed in the grid.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "权限设置",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_PermissionSet_Query,
                LimitValue2 = GetValue(Limit.Limit_PermissionSet_Query)
            });
            // Opening the books, reversing the opening, rebuilding and the year-end ledger balance
            // are single operations. Each puts its one id in slot 2, the view column, so ticking
            // that box is what grants the operation. Nothing else in these rows is filled.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "期初开账",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_IniOpen,
                LimitValue2 = GetValue(Limit.Limit_IniOpen)
            });
            // Reversing the opening is a separate id from opening the books, so either can be
            // granted without the other.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "期初反开账",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_IniOpen_Reverse,
                LimitValue2 = GetValue(Limit.Limit_IniOpen_Reverse)
            });
            // The financial-rebuild row likewise holds just its own id in slot 2.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "财务重建",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_Sys_ReBuild,
                LimitValue2 = GetValue(Limit.Limit_Sys_ReBuild)
            });
            // The ledger year-end row follows the same single-id pattern in slot 2.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "总账年结存",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_Sys_AnnualValance,
                LimitValue2 = GetValue(Limit.Limit_Sys_AnnualValance)
            });
            // This voucher-template row uses different enum members from the
            // common-voucher-template row above, so the two rows grant different permissions. It
            // exposes only view in slot 2 and modify in slot 4.
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证模板",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_Voucher_Template_Query,
                LimitValue2 = GetValue(Limit.Limit_Voucher_Template_Query),
                LimitId4 = (int)Limit.Limit_Voucher_Template_Update,
                LimitValue4 = GetValue(Limit.Limit_Voucher_Template_Update)
            });
            // The basic-settings grid is complete at this point. Each grid is built in its own new
            // list, so nothing built later changes what is stored here.
            Context["basSetList"] = baseset;

            // The financial-processing grid has a different shape: a single column. Every row
            // after the first stores its real permission in slot 1, with LimitId1 set to an enum
            // value. In the other five grids slot 1 always holds id 0. A row here is one ticked or
            // unticked action, with no per-action columns.
            List<LimitDetail> finance = new List<LimitDetail>();
            // This caption row sets only the select-all caption. LimitId1 and LimitValue1 are not
            // assigned, unlike the other caption rows, which set them to 0 explicitly.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "全选"
            });
            // Voucher search is granted independently of entering or changing vouchers; each
            // voucher action below is its own row and id.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证查找",
                LimitId1 = (int)Limit.Limit_VoucherFind,
                LimitValue1 = GetValue(Limit.Limit_VoucherFind),
            });
            // Voucher entry, modify, delete, print and export are separate rows here, not the
            // columns used for the same actions in the other grids.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证录入",
                LimitId1 = (int)Limit.Limit_Voucher_Add,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Add)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证修改",
                LimitId1 = (int)Limit.Limit_Voucher_Update,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Update)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证删除",
                LimitId1 = (int)Limit.Limit_Voucher_Delete,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Delete)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证打印",
                LimitId1 = (int)Limit.Limit_Voucher_Print,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Print)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证导出",
                LimitId1 = (int)Limit.Limit_Voucher_Export,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Export)
            });
            // Discarding a voucher and cancelling a discard are two rows with two ids. Granting
            // one never implies the other, because each value comes from its own GetValue call.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证作废",
                LimitId1 = (int)Limit.Limit_Voucher_Discard,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Discard)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证取消作废",
                LimitId1 = (int)Limit.Limit_Voucher_Discard_Cancel,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Discard_Cancel)
            });
            // Marking a voucher as erroneous and cancelling that mark are likewise split into two
            // independently granted rows.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证标错",
                LimitId1 = (int)Limit.Limit_Voucher_Error,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Error)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证取消标错",
                LimitId1 = (int)Limit.Limit_Voucher_Error_Cancel,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Error_Cancel)
            });
            // Audit and reverse audit, in the next row, follow the same action/undo pairing. An
            // operator can be allowed to audit without being allowed to undo an audit.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证审核",
                LimitId1 = (int)Limit.Limit_Voucher_Audit,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Audit)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证反审核",
                LimitId1 = (int)Limit.Limit_Voucher_Audit_Reverse,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Audit_Reverse)
            });
            // Cashier signing and cancelling the signature form another action/undo pair, each
            // with its own id.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "出纳签字",
                LimitId1 = (int)Limit.Limit_Voucher_Sign,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Sign)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "出纳取消签字",
                LimitId1 = (int)Limit.Limit_Voucher_Sign_Cancel,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Sign_Cancel)
            });
            // Booking and reverse booking are the last action/undo pair. Red-ink reversal, which
            // follows, is a separate single action.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证记账",
                LimitId1 = (int)Limit.Limit_Voucher_Book,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Book)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证反记账",
                LimitId1 = (int)Limit.Limit_Voucher_Book_Reverse,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Book_Reverse)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证红字反冲",
                LimitId1 = (int)Limit.Limit_Voucher_Red,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Red)
            });
            // Profit-and-loss carry-forward, business-bill voucher import and period-end exchange
            // adjustment use enum members without the Limit_ prefix. They are cast and looked up
            // exactly like the others.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "结转损益",
                LimitId1 = (int)Limit.ProfitAndLossCarriedForwardProcess,
                LimitValue1 = GetValue(Limit.ProfitAndLossCarriedForwardProcess)
            });
            // Period-end closing and its reversal in the next row are independent ids, matching
            // the other paired actions in this grid.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "期末结账",
                LimitId1 = (int)Limit.Limit_Voucher_Closing,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Closing)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "期末反结账",
                LimitId1 = (int)Limit.Limit_Voucher_Closing_Reverse,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Closing_Reverse)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "业务单据凭证引入",
                LimitId1 = (int)Limit.BusinessBillVoucherImportProcess,
                LimitValue1 = GetValue(Limit.BusinessBillVoucherImportProcess)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "期末调汇",
                LimitId1 = (int)Limit.EndPeriodAdjustProcess,
                LimitValue1 = GetValue(Limit.EndPeriodAdjustProcess)
            });
            // Viewing vouchers made by other users is its own permission row, separate from
            // voucher search.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "查看他人制作的凭证",
                LimitId1 = (int)Limit.Limit_Voucher_LookOther,
                LimitValue1 = GetValue(Limit.Limit_Voucher_LookOther)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "业务成本结转",
                LimitId1 = (int)Limit.Limit_Voucher_Cost_Forward,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Cost_Forward)
            });
            // Voucher number re-sorting, cashier lookup of accounting vouchers and viewing a
            // voucher's source bill close the grid. Each has one id in slot 1.
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证号重排",
                LimitId1 = (int)Limit.Limit_Voucher_No_Sort,
                LimitValue1 = GetValue(Limit.Limit_Voucher_No_Sort)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "出纳联查会计凭证",
                LimitId1 = (int)Limit.Limit_Cashier_Voucher_Query,
                LimitValue1 = GetValue(Limit.Limit_Cashier_Voucher_Query)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证来源单据调阅",
                LimitId1 = (int)Limit.Limit_Voucher_Source_Bill_Query,
                LimitValue1 = GetValue(Limit.Limit_Voucher_Source_Bill_Query)
            });
            Context["financeList"] = finance;

            // The reports grid keeps the basic-settings positions for view (2), print (8) and
            // export (9) and adds a settings column at 10. Slots 3 to 7 have no caption, and no
            // report row fills them.
            List<LimitDetail> report = new List<LimitDetail>();
            // Caption row for the reports grid: only columns 1, 2, 8, 9 and 10 get headings, and
            // all of them carry id 0 and value 0.
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "全选",
                BasLimitTypeName2 = "查看",
                BasLimitTypeName8 = "打印",
                BasLimitTypeName9 = "导出",
                BasLimitTypeName10 = "设置",



                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = 0,
                LimitValue2 = 0,


                LimitId8 = 0,
                LimitValue8 = 0,


                LimitId9 = 0,
                LimitValue9 = 0,


                LimitId10 = 0,
                LimitValue10 = 0

            });
            // Each ledger and summary-table row follows the same pattern: view, print and export
            // ids in slots 2, 8 and 9, each looked up separately.
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "明细分类账",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.Limit_Report_SubsidiaryLedgers_Query,
                LimitValue2 = GetValue(Limit.Limit_Report_SubsidiaryLedgers_Query),

                LimitId8 = (int)Limit.Limit_Report_SubsidiaryLedgers_Print,
                LimitValue8 = GetValue(Limit.Limit_Report_SubsidiaryLedgers_Print),

                LimitId9 = (int)Limit.Limit_Report_SubsidiaryLedgers_Export,
                LimitValue9 = GetValue(Limit.Limit_Report_SubsidiaryLedgers_Export),
            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "总分类账",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.Limit_Report_GeneralLedger_Query,
                LimitValue2 = GetValue(Limit.Limit_Report_GeneralLedger_Query),

                LimitId8 = (int)Limit.Limit_Report_GeneralLedger_Print,
                LimitValue8 = GetValue(Limit.Limit_Report_GeneralLedger_Print),

                LimitId9 = (int)Limit.Limit_Report_GeneralLedger_Export,
                LimitValue9 = GetValue(Limit.Limit_Report_GeneralLedger_Export)
            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "多栏账",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.Limit_Report_MultiLedger_Query,
                LimitValue2 = GetValue(Limit.Limit_Report_MultiLedger_Query),

                LimitId8 = (int)Limit.Limit_Report_MultiLedger_Print,
                LimitValue8 = GetValue(Limit.Limit_Report_MultiLedger_Print),

                LimitId9 = (int)Limit.Limit_Report_MultiLedger_Export,
                LimitValue9 = GetValue(Limit.Limit_Report_MultiLedger_Export)

            });
            // The account-balance and account-summary rows use the same three slots as the ledgers
            // above.
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "科目余额表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.Limit_Report_AccountBalance_Query,
                LimitValue2 = GetValue(Limit.Limit_Report_AccountBalance_Query),

                LimitId8 = (int)Limit.Limit_Report_AccountBalance_Print,
                LimitValue8 = GetValue(Limit.Limit_Report_AccountBalance_Print),

                LimitId9 = (int)Limit.Limit_Report_AccountBalance_Export,
                LimitValue9 = GetValue(Limit.Limit_Report_AccountBalance_Export)
            });

            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "科目汇总表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.Limit_Report_AccountSummary_Query,
                LimitValue2 = GetValue(Limit.Limit_Report_AccountSummary_Query),

                LimitId8 = (int)Limit.Limit_Report_AccountSummary_Print,
                LimitValue8 = GetValue(Limit.Limit_Report_AccountSummary_Print),

                LimitId9 = (int)Limit.Limit_Report_AccountSummary_Export,
                LimitValue9 = GetValue(Limit.Limit_Report_AccountSummary_Export)
            });
            // The two auxiliary-accounting rows, summary and balance, keep the same
            // view/print/export layout with their own ids.
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "辅助核算汇总表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.Limit_Report_SupplementaryAccountingSummary_Query,
                LimitValue2 = GetValue(Limit.Limit_Report_SupplementaryAccountingSummary_Query),

                LimitId8 = (int)Limit.Limit_Report_SupplementaryAccountingSummary_Print,
                LimitValue8 = GetValue(Limit.Limit_Report_SupplementaryAccountingSummary_Print),

                LimitId9 = (int)Limit.Limit_Report_SupplementaryAccountingSummary_Export,
                LimitValue9 = GetValue(Limit.Limit_Report_SupplementaryAccountingSummary_Export)
            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "辅助核算余额表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.Limit_Report_AuxiliaryAccountingBalance_Query,
                LimitValue2 = GetValue(Limit.Limit_Report_AuxiliaryAccountingBalance_Query),

                LimitId8 = (int)Limit.Limit_Report_AuxiliaryAccountingBalance_Print,
                LimitValue8 = GetValue(Limit.Limit_Report_AuxiliaryAccountingBalance_Print),

                LimitId9 = (int)Limit.Limit_Report_AuxiliaryAccountingBalance_Export,
                LimitValue9 = GetValue(Limit.Limit_Report_AuxiliaryAccountingBalance_Export)
            });
            // Only the profit statement and the balance sheet put a settings id in slot 10. All
            // other report rows leave slot 10 unassigned.
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "利润表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.Limit_Report_ProfitStatement_Query,
                LimitValue2 = GetValue(Limit.Limit_Report_ProfitStatement_Query),

                LimitId8 = (int)Limit.Limit_Report_ProfitStatement_Print,
                LimitValue8 = GetValue(Limit.Limit_Report_ProfitStatement_Print),

                LimitId9 = (int)Limit.Limit_Report_ProfitStatement_Export,
                LimitValue9 = GetValue(Limit.Limit_Report_ProfitStatement_Export),

                LimitId10 = (int)Limit.Limit_Report_ProfitStatement_Set,
                LimitValue10 = GetValue(Limit.Limit_Report_ProfitStatement_Set)

            });
            // The balance-sheet row mirrors the profit-statement row: slots 2, 8, 9 and 10, each
            // checked individually against userLimit.
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "资产负债表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.Limit_Report_BalanceSheet_Query,
                LimitValue2 = GetValue(Limit.Limit_Report_BalanceSheet_Query),

                LimitId8 = (int)Limit.Limit_Report_BalanceSheet_Print,
                LimitValue8 = GetValue(Limit.Limit_Report_BalanceSheet_Print),

                LimitId9 = (int)Limit.Limit_Report_BalanceSheet_Export,
                LimitValue9 = GetValue(Limit.Limit_Report_BalanceSheet_Export),

                LimitId10 = (int)Limit.Limit_Report_BalanceSheet_Set,
                LimitValue10 = GetValue(Limit.Limit_Report_BalanceSheet_Set)
            });
            // The departmental income statement has view, print and export but no settings id.
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "部门损益表",


                LimitId1= 0,
                LimitValue1= 0,


                LimitId2 = (int)Limit.Limit_Report_DepartmentalIncomeStatement_Query,
                LimitValue2 = GetValue(Limit.Limit_Report_DepartmentalIncomeStatement_Query),

                LimitId8= (int)Limit.Limit_Report_DepartmentalIncomeStatement_Print,
                LimitValue8= GetValue(Limit.Limit_Report_DepartmentalIncomeStatement_Print),

                LimitId9 = (int)Limit.Limit_Report_DepartmentalIncomeStatement_Export,
                LimitValue9 = GetValue(Limit.Limit_Report_DepartmentalIncomeStatement_Export),
            });
            // The annual income-analysis row has the same three slots as the departmental row
            // above.
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "年度损益分析表",


                LimitId1= 0,
                LimitValue1= 0,


                LimitId2 = (int)Limit.Limit_Report_YearIncomeStatement_Query,
                LimitValue2 = GetValue(Limit.Limit_Report_YearIncomeStatement_Query),

                LimitId8 = (int)Limit.Limit_Report_YearIncomeStatement_Print,
                LimitValue8 = GetValue(Limit.Limit_Report_YearIncomeStatement_Print),

                LimitId9 = (int)Limit.Limit_Report_YearIncomeStatement_Export,
                LimitValue9 = GetValue(Limit.Limit_Report_YearIncomeStatement_Export)

            });
            Context["reportList"] = report;

            #region 资产
            // The fixed-assets grid is filled only when UseAsset is on. With the flag off, the
            // empty list is still stored below, so the assetList key is always present for the
            // page. This grid numbers its columns differently from basic settings: 1 select all, 2
            // view, 3 add, 4 modify, 5 delete, 6 print, 7 export, 8 import.
            List<LimitDetail> assetList = new List<LimitDetail>();
            if (sysConfig.UseAsset)
            {
                // Caption row with eight headings and all ids and values 0. There is no ninth
                // column in this grid.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "全选",
                    BasLimitTypeName2 = "查看",
                    BasLimitTypeName3 = "添加",
                    BasLimitTypeName4 = "修改",
                    BasLimitTypeName5 = "删除",
                    BasLimitTypeName6 = "打印",
                    BasLimitTypeName7 = "导出",
                    BasLimitTypeName8 = "导入",


                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = 0,
                    LimitValue2 = 0,

                    LimitId3 = 0,
                    LimitValue3 = 0,

                    LimitId4 = 0,
                    LimitValue4 = 0,

                    LimitId5 = 0,
                    LimitValue5 = 0,

                    LimitId6 = 0,
                    LimitValue6 = 0,

                    LimitId7 = 0,
                    LimitValue7 = 0,

                    LimitId8 = 0,
                    LimitValue8 = 0,
                });
                // The asset-class row fills slots 2 to 7 with view, add, modify, delete, print and
                // export ids. Import in slot 8 is left unassigned.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产类别",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_AssetClass_Query,
                    LimitValue2 = GetValue(Limit.Limit_AssetClass_Query),

                    LimitId3 = (int)Limit.Limit_AssetClass_Add,
                    LimitValue3 = GetValue(Limit.Limit_AssetClass_Add),

                    LimitId4 = (int)Limit.Limit_AssetClass_Update,
                    LimitValue4 = GetValue(Limit.Limit_AssetClass_Update),

                    LimitId5 = (int)Limit.Limit_AssetClass_Delete,
                    LimitValue5 = GetValue(Limit.Limit_AssetClass_Delete),

                    LimitId6 = (int)Limit.Limit_AssetClass_Print,
                    LimitValue6 = GetValue(Limit.Limit_AssetClass_Print),

                    LimitId7 = (int)Limit.Limit_AssetClass_Export,
                    LimitValue7 = GetValue(Limit.Limit_AssetClass_Export)
                });
                // Change types, usage states and storage locations use the same slot 2 to 7 layout
                // as asset classes, each with its own enum members.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "变动方式",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_AssetChangeType_Query,
                    LimitValue2 = GetValue(Limit.Limit_AssetChangeType_Query),

                    LimitId3 = (int)Limit.Limit_AssetChangeType_Add,
                    LimitValue3 = GetValue(Limit.Limit_AssetChangeType_Add),

                    LimitId4 = (int)Limit.Limit_AssetChangeType_Update,
                    LimitValue4 = GetValue(Limit.Limit_AssetChangeType_Update),

                    LimitId5 = (int)Limit.Limit_AssetChangeType_Delete,
                    LimitValue5 = GetValue(Limit.Limit_AssetChangeType_Delete),

                    LimitId6 = (int)Limit.Limit_AssetChangeType_Print,
                    LimitValue6 = GetValue(Limit.Limit_AssetChangeType_Print),

                    LimitId7 = (int)Limit.Limit_AssetChangeType_Export,
                    LimitValue7 = GetValue(Limit.Limit_AssetChangeType_Export)
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "使用状态",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_AssetState_Query,
                    LimitValue2 = GetValue(Limit.Limit_AssetState_Query),

                    LimitId3 = (int)Limit.Limit_AssetState_Add,
                    LimitValue3 = GetValue(Limit.Limit_AssetState_Add),

                    LimitId4 = (int)Limit.Limit_AssetState_Update,
                    LimitValue4 = GetValue(Limit.Limit_AssetState_Update),

                    LimitId5 = (int)Limit.Limit_AssetState_Delete,
                    LimitValue5 = GetValue(Limit.Limit_AssetState_Delete),

                    LimitId6 = (int)Limit.Limit_AssetState_Print,
                    LimitValue6 = GetValue(Limit.Limit_AssetState_Print),

                    LimitId7 = (int)Limit.Limit_AssetState_Export,
                    LimitValue7 = GetValue(Limit.Limit_AssetState_Export)
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "存放地点",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_AssetAddress_Query,
                    LimitValue2 = GetValue(Limit.Limit_AssetAddress_Query),

                    LimitId3 = (int)Limit.Limit_AssetAddress_Add,
                    LimitValue3 = GetValue(Limit.Limit_AssetAddress_Add),

                    LimitId4 = (int)Limit.Limit_AssetAddress_Update,
                    LimitValue4 = GetValue(Limit.Limit_AssetAddress_Update),

                    LimitId5 = (int)Limit.Limit_AssetAddress_Delete,
                    LimitValue5 = GetValue(Limit.Limit_AssetAddress_Delete),

                    LimitId6 = (int)Limit.Limit_AssetAddress_Print,
                    LimitValue6 = GetValue(Limit.Limit_AssetAddress_Print),

                    LimitId7 = (int)Limit.Limit_AssetAddress_Export,
                    LimitValue7 = GetValue(Limit.Limit_AssetAddress_Export)
                });
                // Initial asset data, together with the asset-list row further down, are the only
                // fixed-asset rows that also fill slot 8 with an import id.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "固定资产初始数据",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_AssetInitiData_Query,
                    LimitValue2 = GetValue(Limit.Limit_AssetInitiData_Query),

                    LimitId3 = (int)Limit.Limit_AssetInitiData_Add,
                    LimitValue3 = GetValue(Limit.Limit_AssetInitiData_Add),

                    LimitId4 = (int)Limit.Limit_AssetInitiData_Update,
                    LimitValue4 = GetValue(Limit.Limit_AssetInitiData_Update),

                    LimitId5 = (int)Limit.Limit_AssetInitiData_Delete,
                    LimitValue5 = GetValue(Limit.Limit_AssetInitiData_Delete),

                    LimitId6 = (int)Limit.Limit_AssetInitiData_Print,
                    LimitValue6 = GetValue(Limit.Limit_AssetInitiData_Print),

                    LimitId7 = (int)Limit.Limit_AssetInitiData_Export,
                    LimitValue7 = GetValue(Limit.Limit_AssetInitiData_Export),

                    LimitId8 = (int)Limit.Limit_AssetInitiData_Import,
                    LimitValue8 = GetValue(Limit.Limit_AssetInitiData_Import)
                });
                // The asset-reduction row uses slot 4 for the audit id, slot 5 for unaudit, slot 6
                // for delete and slot 7 for voucher generation. Slot 8 is unused.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产减少",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_AssetReduce_Query,
                    LimitValue2 = GetValue(Limit.Limit_AssetReduce_Query),

                    LimitId3 = (int)Limit.Limit_AssetReduce_Add,
                    LimitValue3 = GetValue(Limit.Limit_AssetReduce_Add),

                    LimitId4 = (int)Limit.AssetReduceAudit,
                    LimitValue4 = GetValue(Limit.AssetReduceAudit),

                    LimitId5 = (int)Limit.AssetReduceUnAudit,
                    LimitValue5 = GetValue(Limit.AssetReduceUnAudit),

                    LimitId6 = (int)Limit.Limit_AssetReduce_Delete,
                    LimitValue6 = GetValue(Limit.Limit_AssetReduce_Delete),

                    LimitId7 = (int)Limit.AssetReduceVoucher,
                    LimitValue7 = GetValue(Limit.AssetReduceVoucher),
                });
                // The asset-change row fills slots 2, 3, 6 and 7 with view, add, delete and
                // voucher ids. Slots 4, 5 and 8 are unassigned.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产变更",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_AssetChange_Query,
                    LimitValue2 = GetValue(Limit.Limit_AssetChange_Query),

                    LimitId3 = (int)Limit.Limit_AssetChange_Add,
                    LimitValue3 = GetValue(Limit.Limit_AssetChange_Add),

                    LimitId6 = (int)Limit.Limit_AssetChange_Delete,
                    LimitValue6 = GetValue(Limit.Limit_AssetChange_Delete),

                    LimitId7 = (int)Limit.AssetAlterVoucher,
                    LimitValue7 = GetValue(Limit.AssetAlterVoucher),
                });
                // Impairment provisions use the same four slots as asset changes: 2, 3, 6 and 7.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产减值准备",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_AssetImpairmentProvision_Query,
                    LimitValue2 = GetValue(Limit.Limit_AssetImpairmentProvision_Query),

                    LimitId3 = (int)Limit.Limit_AssetImpairmentProvision_Add,
                    LimitValue3 = GetValue(Limit.Limit_AssetImpairmentProvision_Add),

                    LimitId6 = (int)Limit.Limit_AssetImpairmentProvision_Delete,
                    LimitValue6 = GetValue(Limit.Limit_AssetImpairmentProvision_Delete),

                    LimitId7 = (int)Limit.AssetDevaluationVoucher,
                    LimitValue7 = GetValue(Limit.AssetDevaluationVoucher),
                });
                // Batch posting fills slots 2 to 7, like the basic fixed-asset lists, without
                // import.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产批量入账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_BatchPosting_Query,
                    LimitValue2 = GetValue(Limit.Limit_BatchPosting_Query),

                    LimitId3 = (int)Limit.Limit_BatchPosting_Add,
                    LimitValue3 = GetValue(Limit.Limit_BatchPosting_Add),

                    LimitId4 = (int)Limit.Limit_BatchPosting_Update,
                    LimitValue4 = GetValue(Limit.Limit_BatchPosting_Update),

                    LimitId5 = (int)Limit.Limit_BatchPosting_Delete,
                    LimitValue5 = GetValue(Limit.Limit_BatchPosting_Delete),

                    LimitId6 = (int)Limit.Limit_BatchPosting_Print,
                    LimitValue6 = GetValue(Limit.Limit_BatchPosting_Print),

                    LimitId7 = (int)Limit.Limit_BatchPosting_Export,
                    LimitValue7 = GetValue(Limit.Limit_BatchPosting_Export),
                });
                // Depreciation provision has view and add in slots 2 and 3 and print and export in
                // slots 6 and 7.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "计提折旧",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_ProvisionForDepreciation_Query,
                    LimitValue2 = GetValue(Limit.Limit_ProvisionForDepreciation_Query),

                    LimitId3 = (int)Limit.Limit_ProvisionForDepreciation_Add,
                    LimitValue3 = GetValue(Limit.Limit_ProvisionForDepreciation_Add),

                    LimitId6 = (int)Limit.Limit_ProvisionForDepreciation_Print,
                    LimitValue6 = GetValue(Limit.Limit_ProvisionForDepreciation_Print),

                    LimitId7 = (int)Limit.Limit_ProvisionForDepreciation_Export,
                    LimitValue7 = GetValue(Limit.Limit_ProvisionForDepreciation_Export),
                });
                // Reverse depreciation holds its view id in slot 2 and its print id in slot 3. No
                // other slot is filled.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "反计提折旧",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_ReverseProvisionForDepreciation_Query,
                    LimitValue2 = GetValue(Limit.Limit_ReverseProvisionForDepreciation_Query),

                    LimitId3 = (int)Limit.Limit_ReverseProvisionForDepreciation_Print,
                    LimitValue3 = GetValue(Limit.Limit_ReverseProvisionForDepreciation_Print),
                });
                // The fixed-asset list row fills every slot from 2 to 8, including add, modify,
                // delete and import.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "固定资产清单",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_Report_AssetList_Query,
                    LimitValue2 = GetValue(Limit.Limit_Report_AssetList_Query),

                    LimitId3 = (int)Limit.Limit_Report_AssetList_Add,
                    LimitValue3 = GetValue(Limit.Limit_Report_AssetList_Add),

                    LimitId4 = (int)Limit.Limit_Report_AssetList_Update,
                    LimitValue4 = GetValue(Limit.Limit_Report_AssetList_Update),

                    LimitId5 = (int)Limit.Limit_Report_AssetList_Delete,
                    LimitValue5 = GetValue(Limit.Limit_Report_AssetList_Delete),

                    LimitId6 = (int)Limit.Limit_Report_AssetList_Print,
                    LimitValue6 = GetValue(Limit.Limit_Report_AssetList_Print),

                    LimitId7 = (int)Limit.Limit_Report_AssetList_Export,
                    LimitValue7 = GetValue(Limit.Limit_Report_AssetList_Export),

                    LimitId8 = (int)Limit.Limit_Report_AssetList_Import,
                    LimitValue8 = GetValue(Limit.Limit_Report_AssetList_Import),
                });
                // The depreciation-table and barcode-printing rows each fill view, print and
                // export in slots 2, 6 and 7.
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "固定资产折旧表",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_Report_AssetDepreciation_Query,
                    LimitValue2 = GetValue(Limit.Limit_Report_AssetDepreciation_Query),

                    LimitId6 = (int)Limit.Limit_Report_AssetDepreciation_Print,
                    LimitValue6 = GetValue(Limit.Limit_Report_AssetDepreciation_Print),

                    LimitId7 = (int)Limit.Limit_Report_AssetDepreciation_Export,
                    LimitValue7 = GetValue(Limit.Limit_Report_AssetDepreciation_Export),
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产条码打印",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_Report_AssetBarCode_Query,
                    LimitValue2 = GetValue(Limit.Limit_Report_AssetBarCode_Query),

                    LimitId6 = (int)Limit.Limit_Report_AssetBarCode_Print,
                    LimitValue6 = GetValue(Limit.Limit_Report_AssetBarCode_Print),

                    LimitId7 = (int)Limit.Limit_Report_AssetBarCode_Export,
                    LimitValue7 = GetValue(Limit.Limit_Report_AssetBarCode_Export),
                });
            }
            // Stored even when empty, so the page can iterate over assetList without checking the
            // feature flag itself.
            Context["assetList"] = assetList;

            #endregion
            #region 现金流量
            // The cash-flow grid is always built, matching the always-present tab 50. Its columns
            // are 1 select all, 2 view, 3 add, 4 modify, 5 delete, 6 print, 7 export, 8 settings.
            // Slot 8 here means settings, where the asset and cashier grids use it for import.
            List<LimitDetail> flowList = new List<LimitDetail>();
            // Caption row: eight headings, all ids and values 0.
            flowList.Add(new LimitDetail
            {
                BasLimitTypeName1 = "全选",
                BasLimitTypeName2 = "查看",
                BasLimitTypeName3 = "添加",
                BasLimitTypeName4 = "修改",
                BasLimitTypeName5 = "删除",
                BasLimitTypeName6 = "打印",
                BasLimitTypeName7 = "导出",
                BasLimitTypeName8 = "设置",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = 0,
                LimitValue2 = 0,

                LimitId3 = 0,
                LimitValue3 = 0,

                LimitId4 = 0,
                LimitValue4 = 0,

                LimitId5 = 0,
                LimitValue5 = 0,

                LimitId6 = 0,
                LimitValue6 = 0,

                LimitId7 = 0,
                LimitValue7 = 0,

                LimitId8 = 0,
                LimitValue8 = 0,

            });
            // Cash-flow item settings fill slots 2 to 7 with their own ids; slot 8 is left
            // unassigned.
            flowList.Add(new LimitDetail
            {
                BasLimitTypeName1 = "现金流量项目设置",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_Flow_Project_Set_Query,
                LimitValue2 = GetValue(Limit.Limit_Flow_Project_Set_Query),

                LimitId3 = (int)Limit.Limit_Flow_Project_Set_Add,
                LimitValue3 = GetValue(Limit.Limit_Flow_Project_Set_Add),

                LimitId4 = (int)Limit.Limit_Flow_Project_Set_Update,
                LimitValue4 = GetValue(Limit.Limit_Flow_Project_Set_Update),

                LimitId5 = (int)Limit.Limit_Flow_Project_Set_Delete,
                LimitValue5 = GetValue(Limit.Limit_Flow_Project_Set_Delete),

                LimitId6 = (int)Limit.Limit_Flow_Project_Set_Print,
                LimitValue6 = GetValue(Limit.Limit_Flow_Project_Set_Print),

                LimitId7 = (int)Limit.Limit_Flow_Project_Set_Export,
                LimitValue7 = GetValue(Limit.Limit_Flow_Project_Set_Export),
            });
            // Initial cash-flow data has no add or delete ids, only view, modify, print and export
            // in slots 2, 4, 6 and 7.
            flowList.Add(new LimitDetail
            {
                BasLimitTypeName1 = "现金流量初始数据",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_Flow_Init_Query,
                LimitValue2 = GetValue(Limit.Limit_Flow_Init_Query),

                LimitId4 = (int)Limit.Limit_Flow_Init_Update,
                LimitValue4 = GetValue(Limit.Limit_Flow_Init_Update),

                LimitId6 = (int)Limit.Limit_Flow_Init_Print,
                LimitValue6 = GetValue(Limit.Limit_Flow_Init_Print),

                LimitId7 = (int)Limit.Limit_Flow_Init_Export,
                LimitValue7 = GetValue(Limit.Limit_Flow_Init_Export),
            });
            // Data distribution uses the same four slots as the initial-data row above.
            flowList.Add(new LimitDetail
            {
                BasLimitTypeName1 = "现金流量数据分配",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_Flow_Data_Distribution_Query,
                LimitValue2 = GetValue(Limit.Limit_Flow_Data_Distribution_Query),

                LimitId4 = (int)Limit.Limit_Flow_Data_Distribution_Update,
                LimitValue4 = GetValue(Limit.Limit_Flow_Data_Distribution_Update),

                LimitId6 = (int)Limit.Limit_Flow_Data_Distribution_Print,
                LimitValue6 = GetValue(Limit.Limit_Flow_Data_Distribution_Print),

                LimitId7 = (int)Limit.Limit_Flow_Data_Distribution_Export,
                LimitValue7 = GetValue(Limit.Limit_Flow_Data_Distribution_Export),
            });
            // The cash-flow statement is the only row in this grid with a settings id in slot 8,
            // alongside view, print and export.
            flowList.Add(new LimitDetail
            {
                BasLimitTypeName1 = "现金流量表",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.Limit_Flow_Meter_Query,
                LimitValue2 = GetValue(Limit.Limit_Flow_Meter_Query),

                LimitId6 = (int)Limit.Limit_Flow_Meter_Print,
                LimitValue6 = GetValue(Limit.Limit_Flow_Meter_Print),

                LimitId7 = (int)Limit.Limit_Flow_Meter_Export,
                LimitValue7 = GetValue(Limit.Limit_Flow_Meter_Export),

                LimitId8 = (int)Limit.Limit_Flow_Meter_Set,
                LimitValue8 = GetValue(Limit.Limit_Flow_Meter_Set),
            });
            // Stored under flowList; unlike assetList and cashierList, this list is never empty.
            Context["flowList"] = flowList;
            #endregion
            #region 出纳管理
            // The cashier grid is filled only when UseCashier is on, and is otherwise stored
            // empty. Its columns match the fixed-assets grid: import sits at slot 8.
            List<LimitDetail> cashierList = new List<LimitDetail>();
            if (sysConfig.UseCashier)
            {
                // Caption row with eight headings, all ids and values 0.
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "全选",
                    BasLimitTypeName2 = "查看",
                    BasLimitTypeName3 = "添加",
                    BasLimitTypeName4 = "修改",
                    BasLimitTypeName5 = "删除",
                    BasLimitTypeName6 = "打印",
                    BasLimitTypeName7 = "导出",
                    BasLimitTypeName8 = "导入",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = 0,
                    LimitValue2 = 0,

                    LimitId3 = 0,
                    LimitValue3 = 0,

                    LimitId4 = 0,
                    LimitValue4 = 0,

                    LimitId5 = 0,
                    LimitValue5 = 0,

                    LimitId6 = 0,
                    LimitValue6 = 0,

                    LimitId7 = 0,
                    LimitValue7 = 0,

                    LimitId8 = 0,
                    LimitValue8 = 0,

                });
                // The cashier-period settings row has only view in slot 2 and modify in slot 4.
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳启用期间设置",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierPeriod_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierPeriod_Query),

                    LimitId4 = (int)Limit.Limit_CashierPeriod_Update,
                    LimitValue4 = GetValue(Limit.Limit_CashierPeriod_Update),
                });
                // Cashier account settings fill slots 2 to 7 with view, add, modify, delete, print
                // and export ids.
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳账户设置",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierAccount_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierAccount_Query),

                    LimitId3 = (int)Limit.Limit_CashierAccount_Add,
                    LimitValue3 = GetValue(Limit.Limit_CashierAccount_Add),

                    LimitId4 = (int)Limit.Limit_CashierAccount_Update,
                    LimitValue4 = GetValue(Limit.Limit_CashierAccount_Update),

                    LimitId5 = (int)Limit.Limit_CashierAccount_Delete,
                    LimitValue5 = GetValue(Limit.Limit_CashierAccount_Delete),

                    LimitId6 = (int)Limit.Limit_CashierAccount_Print,
                    LimitValue6 = GetValue(Limit.Limit_CashierAccount_Print),

                    LimitId7 = (int)Limit.Limit_CashierAccount_Export,
                    LimitValue7 = GetValue(Limit.Limit_CashierAccount_Export),
                });
                // Opening account balances and bank-reconciliation opening data each use slots 2,
                // 4, 6 and 7.
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳账户期初余额",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierIniTotal_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierIniTotal_Query),

                    LimitId4 = (int)Limit.Limit_CashierIniTotal_Update,
                    LimitValue4 = GetValue(Limit.Limit_CashierIniTotal_Update),

                    LimitId6 = (int)Limit.Limit_CashierIniTotal_Print,
                    LimitValue6 = GetValue(Limit.Limit_CashierIniTotal_Print),

                    LimitId7 = (int)Limit.Limit_CashierIniTotal_Export,
                    LimitValue7 = GetValue(Limit.Limit_CashierIniTotal_Export),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "银行对账期初",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_BankReconciliationIni_Query,
                    LimitValue2 = GetValue(Limit.Limit_BankReconciliationIni_Query),

                    LimitId4 = (int)Limit.Limit_BankReconciliationIni_Update,
                    LimitValue4 = GetValue(Limit.Limit_BankReconciliationIni_Update),

                    LimitId6 = (int)Limit.Limit_BankReconciliationIni_Print,
                    LimitValue6 = GetValue(Limit.Limit_BankReconciliationIni_Print),

                    LimitId7 = (int)Limit.Limit_BankReconciliationIni_Export,
                    LimitValue7 = GetValue(Limit.Limit_BankReconciliationIni_Export),
                });
                // The cashier journal fills every slot from 2 to 8, including import. The
                // bank-statement row below does the same.
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳日记账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierJournal_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierJournal_Query),

                    LimitId3 = (int)Limit.Limit_CashierJournal_Add,
                    LimitValue3 = GetValue(Limit.Limit_CashierJournal_Add),

                    LimitId4 = (int)Limit.Limit_CashierJournal_Update,
                    LimitValue4 = GetValue(Limit.Limit_CashierJournal_Update),

                    LimitId5 = (int)Limit.Limit_CashierJournal_Delete,
                    LimitValue5 = GetValue(Limit.Limit_CashierJournal_Delete),

                    LimitId6 = (int)Limit.Limit_CashierJournal_Print,
                    LimitValue6 = GetValue(Limit.Limit_CashierJournal_Print),

                    LimitId7 = (int)Limit.Limit_CashierJournal_Export,
                    LimitValue7 = GetValue(Limit.Limit_CashierJournal_Export),

                    LimitId8 = (int)Limit.Limit_CashierJournal_Import,
                    LimitValue8 = GetValue(Limit.Limit_CashierJournal_Import),
                });
                // Cashier-to-accounting reconciliation uses view, modify, print and export in
                // slots 2, 4, 6 and 7.
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳会计对账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierAccountiTeconciliation_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierAccountiTeconciliation_Query),

                    LimitId4 = (int)Limit.Limit_CashierAccountiTeconciliation_Update,
                    LimitValue4 = GetValue(Limit.Limit_CashierAccountiTeconciliation_Update),

                    LimitId6 = (int)Limit.Limit_CashierAccountiTeconciliation_Print,
                    LimitValue6 = GetValue(Limit.Limit_CashierAccountiTeconciliation_Print),

                    LimitId7 = (int)Limit.Limit_CashierAccountiTeconciliation_Export,
                    LimitValue7 = GetValue(Limit.Limit_CashierAccountiTeconciliation_Export),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "银行对账单",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierAccountBill_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierAccountBill_Query),

                    LimitId3 = (int)Limit.Limit_CashierAccountBill_Add,
                    LimitValue3 = GetValue(Limit.Limit_CashierAccountBill_Add),

                    LimitId4 = (int)Limit.Limit_CashierAccountBill_Update,
                    LimitValue4 = GetValue(Limit.Limit_CashierAccountBill_Update),

                    LimitId5 = (int)Limit.Limit_CashierAccountBill_Delete,
                    LimitValue5 = GetValue(Limit.Limit_CashierAccountBill_Delete),

                    LimitId6 = (int)Limit.Limit_CashierAccountBill_Print,
                    LimitValue6 = GetValue(Limit.Limit_CashierAccountBill_Print),

                    LimitId7 = (int)Limit.Limit_CashierAccountBill_Export,
                    LimitValue7 = GetValue(Limit.Limit_CashierAccountBill_Export),

                    LimitId8 = (int)Limit.Limit_CashierAccountBill_Import,
                    LimitValue8 = GetValue(Limit.Limit_CashierAccountBill_Import),
                });
                // Bank-deposit reconciliation keeps the same four-slot layout as the row above.
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "银行存款对账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_BankReconciliationTotal_Query,
                    LimitValue2 = GetValue(Limit.Limit_BankReconciliationTotal_Query),

                    LimitId4 = (int)Limit.Limit_BankReconciliationTotal_Update,
                    LimitValue4 = GetValue(Limit.Limit_BankReconciliationTotal_Update),

                    LimitId6 = (int)Limit.Limit_BankReconciliationTotal_Print,
                    LimitValue6 = GetValue(Limit.Limit_BankReconciliationTotal_Print),

                    LimitId7 = (int)Limit.Limit_BankReconciliationTotal_Export,
                    LimitValue7 = GetValue(Limit.Limit_BankReconciliationTotal_Export),
                });
                // The cashier balance table, daily fund report and bank balance adjustment table
                // are read-only reports: view, print and export in slots 2, 6 and 7.
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳余额表",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierBalanceSheet_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierBalanceSheet_Query),

                    LimitId6 = (int)Limit.Limit_CashierBalanceSheet_Print,
                    LimitValue6 = GetValue(Limit.Limit_CashierBalanceSheet_Print),

                    LimitId7 = (int)Limit.Limit_CashierBalanceSheet_Export,
                    LimitValue7 = GetValue(Limit.Limit_CashierBalanceSheet_Export),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资金日报表",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierFundDailyReport_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierFundDailyReport_Query),

                    LimitId6 = (int)Limit.Limit_CashierFundDailyReport_Print,
                    LimitValue6 = GetValue(Limit.Limit_CashierFundDailyReport_Print),

                    LimitId7 = (int)Limit.Limit_CashierFundDailyReport_Export,
                    LimitValue7 = GetValue(Limit.Limit_CashierFundDailyReport_Export),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "银行余额调节表",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_BankBalanceTablel_Query,
                    LimitValue2 = GetValue(Limit.Limit_BankBalanceTablel_Query),

                    LimitId6 = (int)Limit.Limit_BankBalanceTablel_Print,
                    LimitValue6 = GetValue(Limit.Limit_BankBalanceTablel_Print),

                    LimitId7 = (int)Limit.Limit_BankBalanceTablel_Export,
                    LimitValue7 = GetValue(Limit.Limit_BankBalanceTablel_Export),
                });
                // Enable, reverse enable, closing and reverse closing are single operations. Each
                // puts its one id, a _Query enum member, in slot 2, so ticking the view column
                // grants the operation.
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳启用",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierEnable_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierEnable_Query),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳反启用",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierDeenable_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierDeenable_Query),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳结账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierCheckout_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierCheckout_Query),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳反结账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.Limit_CashierReverseCheckout_Query,
                    LimitValue2 = GetValue(Limit.Limit_CashierReverseCheckout_Query),
                });
            }
            // Always stored, so the cashierList key exists whether or not the cashier tab was
            // added by ModuleBind.
            Context["cashierList"] = cashierList;
            #endregion
        }

        /// <summary>
        /// Web method that writes a new permission set for an operator. An eid of 0 or below is
        /// rejected with a result built from an error message, and the service is never called.
        /// Otherwise the ids are handed to IUserLimitService.Set as an array, and its result is
        /// returned unchanged.
        /// </summary>
        [WebMethod]
        public ObjResult<bool> Save(int eid, List<int> limitId)
        {
            // The only check made here is on the operator id. limitId is not inspected, so
            // duplicates or the 0 ids of caption rows, if sent, reach the service as they are.
            if (eid <= 0)
            {
                return new ObjResult<bool>("操作员为空!");
            }
            // ToArray copies the list in order. A null limitId throws before the service is
            // reached; an empty list passes an empty array.
            return IocManager.Resolve<IUserLimitService>().Set(eid, limitId.ToArray());
        }
    }
}
