/*
 * Turns the current login into session state and then builds the general-ledger menu from that
 * state. WriteCache always stores a period flag. For every user except id 2 it also stores the
 * user's raw limit ids, plus the page and method paths those ids map to through the table in
 * SysAllLimit. GetMenu later reads the stored limit ids back from the session to filter the system
 * menu that AcSysMenuService loads. For any user other than 2, WriteCache must therefore run first
 * in the same session, reached through Login or ThreeLogin. User id 2 skips both the rights cache
 * and the menu filter. The session reads and writes go through HttpContext.Current.Session, so
 * they need a live request with session state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using SqlSugar;
using Ac.Core.Session;
using Ac.IBusiness.User;
using Ac.Model.System;
using Ac.Model.S3;
using Ac.Model.User;
using Ac.Model.Enum.Permission;
using Ac.Business.TypeS.Sys;
using Ac.Business.Core.Bill;

namespace Ac.Business.TypeS.User
{
    /// <summary>
    /// Holds no fields of its own. The only state shared between its methods is what WriteCache
    /// writes to the session and GetMenu reads back. A fresh instance per call therefore behaves
    /// the same as a reused one.
    /// </summary>
    public class LoginService : ILoginService
    {
        /// <summary>
        /// 帐套用户重新登陆
        /// </summary>
        /// <returns>登陆用户信息</returns>
        public ObjResult<bool> Login(string userName)
        {
            // The user name argument is not used; the user comes from the current login. An id of
            // zero or below means no one is logged in, and the session is left untouched.
            int userId = LoginUserInfo.UserID;
            // The check treats both 0 and negative ids as no user. Any id of 1 or more passes on
            // to WriteCache, including the special id 2, which is handled differently inside it.
            if (userId<=0)
            {
                // A missing user is reported through the result object rather than an exception,
                // so callers must inspect the result. The message says the logged-in user does not
                // exist.
                return ObjResult<bool>.Error("登陆用户不存在");
            }

            // Passing the id makes WriteCache use it directly instead of reading the login again.
            WriteCache(userId);

            // True is returned only when WriteCache finishes without error. WriteCache rethrows
            // whatever fails inside it, so Login either returns true or throws. It never returns
            // an error result for a failed cache write.
            return new ObjResult<bool>(true);
        }

        /// <summary>
        ///  登陆方式第三步：写入缓存
        /// </summary>
        public void ThreeLogin()
        {
            // With no id, WriteCache reads the user from LoginUserInfo, so the login must already
            // be set up before this step.
            WriteCache();
        }

        // 写入缓存信息
        public void WriteCache(int userId = 0)
        {
            // Every step runs inside this one try, from the period flag through the last
            // permission array. A failure at any step, including a missing HttpContext or session,
            // is logged with the same message before it leaves the method.
            try
            {
                // Zero or a negative id means no caller-supplied id, so the id is read from the
                // current login.
                if (userId<=0)
                {
                    // The id read here is used as it comes back, with no second check. If it is
                    // also 0 or below, the later steps still run with that value, so ThreeLogin
                    // depends on the login already holding a positive id.
                    userId = LoginUserInfo.UserID;
                }

                // 帐套已经启用信息
                HttpContext.Current.Session["HasPeriod"] = PeriodService.HasPeriodInfo(2);

                // User id 2 returns before any rights are read. The period flag above is written
                // first so that this user still has it in the session.
                if (userId==2)
                {
                    // Returning here skips the limit query and the three permission keys, so they
                    // keep whatever the session already held. GetMenu never reads them for this
                    // id, so its menu still builds.
                    return;
                }

                // 权限信息
                int[] limits = DbManger.Queryable<Ac_User_Limit_Db>().Where(p => p.EId == userId).Select(p => p.LimitId).ToArray();
                // The join keeps one row per mapping whose Id is in the user's limit ids. A limit
                // id with no mapping in SysAllLimit adds no paths, but it stays in the raw id
                // array stored below, which is what the menu filter reads.
                List<UserLimitDto> userLimits = SysAllLimit().Join(limits, p => (int)p.Id, s => s, (p, s) => p).ToList();
                // The raw limit ids are cached as well as the paths, because GetMenu filters menu
                // entries by LimitID from this key.
                HttpContext.Current.Session["AcUserLimitPermission"] = limits;
                // Page paths are the .gspx paths with IsPage set. Distinct is needed because
                // several limits map to the same page, e.g. AccountingVoucherBill.gspx comes from
                // VoucherQuery, VoucherSave and VoucherUpdateSave.
                HttpContext.Current.Session["AcUserPagePermission"] = userLimits.Where(p => p.IsPage).Select(p => p.Path).Distinct().ToArray();//页面权限
                // Entries with IsPage left at its default false are page actions, written as
                // "Pages.Folder.Page.ajax/Method". Holding any one limit that lists a method
                // grants that method.
                HttpContext.Current.Session["AcUserMethodPermission"] = userLimits.Where(p => p.IsPage == false).Select(p => p.Path).Distinct().ToArray(); //方法权限
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown with throw, keeping its stack trace, so a
                // failed login does not carry on with a partly written session.
                LogTools.Error(ex, "登陆后写缓存异常");
                // Neither Login nor ThreeLogin catches this exception, so it travels on to their
                // callers. In Login the true result is then never returned.
                throw;
            }
        }

        // 获取总帐菜单
        public List<S3Sys_Menu_Dto> GetMenu()
        {
            // GetMenu takes no id and reads the current login, so it can only build a menu for the
            // user who is logged in now.
            int userId = LoginUserInfo.UserID;
            // With no logged-in user an empty menu is returned instead of an error.
            if (userId<=0)
            {
                // This return comes before GetSysAllMenu, so a call with no user neither queries
                // the menu table nor runs the duplicate check.
                return new List<S3Sys_Menu_Dto>();
            }

            // 所有的菜单
            var serviceMenu = new AcSysMenuService();
            // This is the full system menu. Rights filtering below works on it in memory.
            List<S3Sys_Menu_Dto> allMenu = serviceMenu.GetSysAllMenu();//所有菜单
            // Duplicate MenuIDs would break the parent lookup and the Union below, so any repeated
            // id stops menu building with an exception listing those ids.
            var errDupMenu = allMenu.GroupBy(p => p.MenuID).Where(p => p.Count() > 1).Select(p => p.Key);
            // errDupMenu is a deferred query. Count() runs the grouping once, and string.Join runs
            // it again to build the message. Example: two table rows with MenuID 810 form one
            // group of size 2, so key 810 is yielded, Count() is 1 and the exception below is
            // thrown.
            if (errDupMenu.Count() > 0)
            {
                // The message lists every duplicated MenuID joined by commas, so all clashes show
                // in one failure. The check covers only the rows read from the menu table, not the
                // entries this method adds later.
                throw new Exception(string.Format(" AcSysMenuService 配置 MenuID 重复{0}", string.Join(",", errDupMenu.ToArray())));
            }

            // Both branches below assign result. The final LimitID reset and the sort then work on
            // whichever list the taken branch built.
            List<S3Sys_Menu_Dto> result;
            // User id 2 gets the whole system menu with no rights filtering, plus the
            // cache-refresh and version pages under parent 90010. The same id skips the rights
            // cache in WriteCache, so no rights are read from the session for it here.
            if (userId==2)
            {
                // result and allMenu are the same list object here, so the two pages added next
                // also land in allMenu. That list comes fresh from GetSysAllMenu on every call, so
                // the additions are not seen outside this call.
                result = allMenu;
                // The refresh-cache page is offered only to this id; the other branch adds just
                // the version page. Both pages sit at level 3 under parent 90010. Sort orders by
                // level, then ParentID, then Tabord, so this page's Tabord of 300 places it before
                // the version page's 330.
                result.Add(new S3Sys_Menu_Dto
                {
                    MenuID = 90010310,
                    ParentID = 90010,
                    leveal = 3,
                    Tabord = 300,
                    LimitID = -1,
                    Caption = "刷新缓存",
                    WebUrl = "Pages/Sys/Other/RefreshCache.gspx",
                    OpenType = 2
                });
                // Same values as the version entry added for other users in the else branch, so
                // every user who gets a menu sees it at the same place under parent 90010.
                result.Add(new S3Sys_Menu_Dto
                {
                    MenuID = 90010350,
                    ParentID = 90010,
                    leveal = 3,
                    Tabord = 330,
                    LimitID = -1,
                    Caption = "总账版本",
                    WebUrl = "Pages/Sys/Other/About.gspx",
                    OpenType = 2
                });
            }
            else
            {
                // The array stored at login holds the user's limit ids from Ac_User_Limit_Db.
                int[] limits = SessionTools.GetValue<int[]>("AcUserLimitPermission");
                // Only entries whose LimitID is among the user's limit ids pass. This depends on
                // WriteCache having stored "AcUserLimitPermission" in the session earlier in the
                // same session, so GetMenu must run after login has written the cache.
                List<S3Sys_Menu_Dto> level3Menu = allMenu.Where(s => limits.Contains(s.LimitID)).ToList(); // 三级菜单
                // The version page is added only when the user has at least one permitted entry,
                // so a user with no rights gets an empty menu rather than a lone page. It is added
                // after the filter, so its LimitID of -1 is never checked against the user's
                // limits.
                if (level3Menu.Count() > 0)
                {
                    // 三级菜单中有菜单，则添加总账版本
                    level3Menu.Add(new S3Sys_Menu_Dto
                    {
                        MenuID = 90010350,
                        ParentID = 90010,
                        leveal = 3,
                        Tabord = 330,
                        LimitID = -1,
                        Caption = "总账版本",
                        WebUrl = "Pages/Sys/Other/About.gspx",
                        OpenType = 2
                    });
                }
                // The result is the permitted third-level entries plus every entry whose MenuID is
                // the ParentID of one of them, i.e. the second-level menus they hang under.
                // Second-level menus with no permitted child never appear. Top-level menus are
                // added by the loop below.
                result = level3Menu.Union(allMenu.Where(p => level3Menu.Select(s => s.ParentID).GroupBy(s => s).Select(s => s.Key).Contains(p.MenuID))).ToList();//三级菜单+二级菜单用到的一级
                // These are the top-level menu ids that can be added when one of their
                // second-level children is kept.
                List<int> functions = new List<int>() { 810, 820,
                    830, 840,
                    850, 860,
                    870, 880, 890,
                    900};
                // For item 810 the test passes for any ParentID from 81000 to 81809, since 81809 /
                // 810 truncates to 100. Item 820 covers 82000 to 82819, so neighbouring bands do
                // not overlap. The version page's ParentID 90010 gives 90010 / 900 = 100, so
                // whenever that page is added, top-level menu 900 is added too.
                foreach (int item in functions)
                {
                    // Integer division groups second-level menus under a top-level id: ParentID /
                    // 810 == 100 holds only for ParentID 81000 to 81099, so any kept entry whose
                    // parent lies in that band pulls in top-level menu 810. A new top-level id
                    // must be added to this list, and its children must keep ids in the item*100
                    // band, or they will show with no top-level entry.
                    if (result.FirstOrDefault(p => p.ParentID / item == 100) != null)
                    {
                        // First throws if the system menu has no entry with this MenuID. So each
                        // id in the list must exist in GetSysAllMenu, or GetMenu fails for every
                        // user other than 2.
                        result.Add(allMenu.First(p => p.MenuID == item));
                    }
                }
            }
            // Every returned entry has its LimitID reset to -1. This must stay after the filtering
            // above, which reads LimitID; moving it earlier would drop every entry.
            result.ForEach(item => item.LimitID = -1);//权限设置为-1
            // The entries are added in no particular order, so they are sorted before being
            // returned.
            return serviceMenu.Sort(result);
        }

        // 设置登陆信息
        private void SetLoginUserSessionInfo(LoginUserModel loginInfo)
        {
            // Writes the four login values under the keys that S3SessionSettings names. The tenant
            // key takes AccountID, and the user key takes UserID. The whole model is also stored
            // under SessionUserInfo, next to those separate fields.
            HttpContext.Current.Session[S3SessionSettings.SessionTenantIdKey] = loginInfo.AccountID;
            HttpContext.Current.Session[S3SessionSettings.SessionUserKey] = loginInfo.UserID;
            HttpContext.Current.Session[S3SessionSettings.SessionConnectionKey] = loginInfo.ConnectionString;
            HttpContext.Current.Session[S3SessionSettings.SessionUserInfo] = loginInfo;
        }

        /// <summary>
        /// 返回系统所有权限
        /// </summary>
        /// <returns></returns>
        private List<UserLimitDto> SysAllLimit()
        {
            // The list is rebuilt on every call. An Id may appear many times, and a Path may
            // appear under several Ids. WriteCache keeps one row per match and then removes
            // repeated paths with Distinct, so repeats here cause no duplicates in the session.
            var limits = new List<UserLimitDto>();
            // Enumerable.Join keeps the order of this list, and Distinct keeps the first
            // occurrence of each path. The page and method arrays in the session therefore list
            // paths in the order they first appear here.
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialParameterSetting_Query, Path = @"Pages/BasicSet/FinancialParameterSetting.gspx", IsPage = true });
            // Page paths use slashes and end in .gspx, while action paths use dots up to ".ajax/"
            // and then the method name. Both forms must match how requests are checked against the
            // cached arrays.
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialParameterSetting_Query, Path = @"Pages.BasicSet.FinancialParameterSetting.ajax/Save"});

            // The account query right opens both the list page and the edit page, plus the
            // read-only actions GetAccountList, UsingAccount, ExistsAccount and GetPyCode. Opening
            // the edit form needs only this right, but saving from it needs one of the rights
            // listed under Save below.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Account_Query, Path = @"Pages/BasicSet/BasAccountList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Account_Query, Path = @"Pages.BasicSet.BasAccountList.ajax/GetAccountList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Account_Query, Path = @"Pages.BasicSet.BasAccountList.ajax/UsingAccount" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Account_Query, Path = @"Pages.BasicSet.BasAccountList.ajax/ExistsAccount" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Account_Query, Path = @"Pages/BasicSet/BasAccountEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Account_Query, Path = @"Pages.BasicSet.BasAccountEdit.ajax/GetPyCode" });
            // The same Save action is listed under add, edit and same-level add, so any one of
            // those rights allows saving.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Account_Add, Path = @"Pages.BasicSet.BasAccountEdit.ajax/Save" });

            limits.Add(new UserLimitDto { Id = Limit.Limit_Account_Update, Path = @"Pages.BasicSet.BasAccountEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.AccountCodeSameAdd, Path = @"Pages.BasicSet.BasAccountEdit.ajax/Save" });
            // Apart from Save, the same-level add right is the only entry in this table that
            // grants ClassificationInspection on the account list.
            limits.Add(new UserLimitDto { Id = Limit.AccountCodeSameAdd, Path = @"Pages.BasicSet.BasAccountList.ajax/ClassificationInspection" });
            // The stop and delete rights each map to one list action and no page, so they add
            // nothing to the page array.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Account_Stop, Path = @"Pages.BasicSet.BasAccountList.ajax/SetIsStop" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Account_Delete, Path = @"Pages.BasicSet.BasAccountList.ajax/Delete" });

            // The opening-balance query right covers three pages and one read action for each. The
            // update right adds only write actions, such as the four Using...Total calls, Save and
            // SaveItems, and no page. On its own it adds nothing to the page array.
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Query, Path = @"Pages/BasicSet/FinanceInitList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Query, Path = @"Pages/BasicSet/FinanceInitItem.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Query, Path = @"Pages/BasicSet/FinanceInitCalculation.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Query, Path = @"Pages.BasicSet.FinanceInitList.ajax/GetAccountList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Query, Path = @"Pages.BasicSet.FinanceInitItem.ajax/GetItems" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Query, Path = @"Pages.BasicSet.FinanceInitCalculation.ajax/GetList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Update, Path = @"Pages.BasicSet.FinanceInitList.ajax/UsingBtypeTotal" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Update, Path = @"Pages.BasicSet.FinanceInitList.ajax/UsingStockTotal" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Update, Path = @"Pages.BasicSet.FinanceInitList.ajax/UsingBankTotal" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Update, Path = @"Pages.BasicSet.FinanceInitList.ajax/UsingAssetTotal" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Update, Path = @"Pages.BasicSet.FinanceInitList.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_FinancialIni_Update, Path = @"Pages.BasicSet.FinanceInitList.ajax/SaveItems" });

            // Period setup follows the same split: query gives the page and GetList, and update
            // gives Save and DeleteYear.
            limits.Add(new UserLimitDto { Id = Limit.Limit_PeriodSet_Query, Path = @"Pages/BasicSet/BasPeriodSet.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_PeriodSet_Query, Path = @"Pages.BasicSet.BasPeriodSet.ajax/GetList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_PeriodSet_Update, Path = @"Pages.BasicSet.BasPeriodSet.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_PeriodSet_Update, Path = @"Pages.BasicSet.BasPeriodSet.ajax/DeleteYear" });

            // The template query right opens the list, edit and item pages. The add right reaches
            // the Accounting SaveVoucherPopup page and its CheckUserCode action, while the update
            // right gets only Save on the edit page.
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherTemplate_Query, Path = @"Pages/BasicSet/BasCommonVoucherList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherTemplate_Query, Path = @"Pages/BasicSet/BasCommonVoucherEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherTemplate_Query, Path = @"Pages/BasicSet/BasCommonVoucherItem.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherTemplate_Add, Path = @"Pages/Accounting/SaveVoucherPopup.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherTemplate_Add, Path = @"Pages.BasicSet.BasCommonVoucherEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherTemplate_Add, Path = @"Pages.Accounting.SaveVoucherPopup.ajax/CheckUserCode" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherTemplate_Update, Path = @"Pages.BasicSet.BasCommonVoucherEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherTemplate_Delete, Path = @"Pages.BasicSet.BasCommonVoucherList.ajax/Delete" });

            // The simple-config and auxiliary-config rights map to the same two pages and the same
            // Save and Delete paths, so either set of rights gives the same access. For a user
            // holding both, Distinct keeps one copy of each path.
            limits.Add(new UserLimitDto { Id = Limit.SimpleConfigQuery, Path = @"Pages/BasicSet/BasSimpleList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.SimpleConfigQuery, Path = @"Pages/BasicSet/BasSimpleEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.SimpleConfigSave, Path = @"Pages.BasicSet.BasSimpleEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.SimpleConfigModify, Path = @"Pages.BasicSet.BasSimpleEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.SimpleConfigDel, Path = @"Pages.BasicSet.BasSimpleList.ajax/Delete" });

            limits.Add(new UserLimitDto { Id = Limit.AuxiliaryConfigQuery, Path = @"Pages/BasicSet/BasSimpleList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.AuxiliaryConfigQuery, Path = @"Pages/BasicSet/BasSimpleEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.AuxiliaryConfigSave, Path = @"Pages.BasicSet.BasSimpleEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.AuxiliaryConfigModify, Path = @"Pages.BasicSet.BasSimpleEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.AuxiliaryConfigDel, Path = @"Pages.BasicSet.BasSimpleList.ajax/Delete" });

            // Every permission-setting entry hangs off the query right, including Save and
            // CopyPermissions. This table has no separate update right for these pages, so the
            // query right alone allows saving permissions.
            limits.Add(new UserLimitDto { Id = Limit.Limit_PermissionSet_Query, Path = @"Pages/BasicSet/PermissionSettingMain.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_PermissionSet_Query, Path = @"Pages/BasicSet/PermissionSettingSelectUser.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_PermissionSet_Query, Path = @"Pages/BasicSet/PermissionSetting.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_PermissionSet_Query, Path = @"Pages.BasicSet.PermissionSettingSelectUser.ajax/CopyPermissions" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_PermissionSet_Query, Path = @"Pages.BasicSet.PermissionSetting.ajax/Save" });

            // Opening the books and reversing the opening each pair one page with its Execute
            // action, under their own rights.
            limits.Add(new UserLimitDto { Id = Limit.Limit_IniOpen, Path = @"Pages/BasicSet/AccountOpening.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_IniOpen, Path = @"Pages.BasicSet.AccountOpening.ajax/Execute" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_IniOpen_Reverse, Path = @"Pages/BasicSet/AccountCloseing.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_IniOpen_Reverse, Path = @"Pages.BasicSet.AccountCloseing.ajax/Execute" });

            // System rebuild and annual balance each pair one page with their single processing
            // action, ReBuild and Processing.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Sys_ReBuild, Path = @"Pages/BasicSet/SystemReconstruction.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Sys_ReBuild, Path = @"Pages.BasicSet.SystemReconstruction.ajax/ReBuild" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Sys_AnnualValance, Path = @"Pages/BasicSet/AnnualValance.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Sys_AnnualValance, Path = @"Pages.BasicSet.AnnualValance.ajax/Processing" });

            // The template item edit page is listed under both the query and the update right. Its
            // Save is only under update, so a query-only user gets the page but not the write
            // action.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Template_Query, Path = @"Pages/BasicSet/VoucherTemplateItemList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Template_Query, Path = @"Pages/BasicSet/VoucherTemplateItemEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Template_Update, Path = @"Pages/BasicSet/VoucherTemplateItemEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Template_Update, Path = @"Pages.BasicSet.VoucherTemplateItemEdit.ajax/Save" });

            // Voucher find grants the load, bill, item and list pages, plus LoadBill, QueryBill
            // and GetVoucherCount. It grants no write action.
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherFind, Path = @"Pages/Accounting/LoadVoucher.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherFind, Path = @"Pages/Accounting/AccountingVoucherBill.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherFind, Path = @"Pages/Accounting/AccountingVoucherBillItem.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherFind, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/LoadBill" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherFind, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/QueryBill" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherFind, Path = @"Pages/Accounting/AccountingVoucherList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_VoucherFind, Path = @"Pages.Accounting.AccountingVoucherList.ajax/GetVoucherCount" });
            // Saving and editing vouchers also open the voucher pages and the load and query
            // actions, so a user with save rights but no query right can still open the bill.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Add, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/QueryBill" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Add, Path = @"Pages/Accounting/AccountingVoucherBill.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Add, Path = @"Pages/Accounting/AccountingVoucherBillItem.gspx", IsPage = true });
            // UsingVoucher.gspx is reached only through the add right. The update right, which
            // otherwise lists the same bill actions as add, does not include it.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Add, Path = @"Pages/Accounting/UsingVoucher.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Add, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Add, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/GetNewVoucherNo" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Add, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/GetBillHead" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Add, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/LoadBill" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Add, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UsingTemplate" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Update, Path = @"Pages/Accounting/AccountingVoucherBill.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Update, Path = @"Pages/Accounting/AccountingVoucherBillItem.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Update, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Update, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/GetNewVoucherNo" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Update, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/GetBillHead" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Update, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/LoadBill" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Update, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UsingTemplate" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Update, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/QueryBill" });
            // The one delete right allows deleting from both the voucher list and the single
            // voucher bill.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Delete, Path = @"Pages.Accounting.AccountingVoucherList.ajax/Delete" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Delete, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/Delete" });
            // The print right adds only the batch print action on the voucher list and no page.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Print, Path = @"Pages.Accounting.AccountingVoucherList.ajax/GetBatchPrintData" });
            // All voucher status actions share the batch and single UpdateStatus methods, so
            // holding any of these status rights allows both calls.
            limits.Add(new UserLimitDto { Id = Limit.VoucherProcess, Path = @"Pages.Accounting.AccountingVoucherList.ajax/BatchUpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.VoucherProcess, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Discard, Path = @"Pages.Accounting.AccountingVoucherList.ajax/BatchUpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Discard, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.VoucherCashierSignProcess, Path = @"Pages.Accounting.AccountingVoucherList.ajax/BatchUpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.VoucherCashierSignProcess, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.VoucherCashierSignResProcess, Path = @"Pages.Accounting.AccountingVoucherList.ajax/BatchUpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.VoucherCashierSignResProcess, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Audit, Path = @"Pages.Accounting.AccountingVoucherList.ajax/BatchUpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Audit, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UpdateStatus" });
            // Audit, audit reverse, book and book reverse each add a dedicated page and its
            // Processing action on top of the shared status methods.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Audit, Path = @"Pages/Accounting/VoucherAudit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Audit, Path = @"Pages.Accounting.VoucherAudit.ajax/Processing" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Audit_Reverse, Path = @"Pages.Accounting.AccountingVoucherList.ajax/BatchUpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Audit_Reverse, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Audit_Reverse, Path = @"Pages/Accounting/VoucherAuditReverse.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Audit_Reverse, Path = @"Pages.Accounting.VoucherAuditReverse.ajax/Processing" });
            // Sign and sign cancel, like the red voucher right further down, grant only the two
            // status methods and no page of their own.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Sign, Path = @"Pages.Accounting.AccountingVoucherList.ajax/BatchUpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Sign, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Sign_Cancel, Path = @"Pages.Accounting.AccountingVoucherList.ajax/BatchUpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Sign_Cancel, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Book, Path = @"Pages.Accounting.AccountingVoucherList.ajax/BatchUpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Book, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Book, Path = @"Pages/Accounting/VoucherBook.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Book, Path = @"Pages.Accounting.VoucherBook.ajax/Processing" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Book_Reverse, Path = @"Pages.Accounting.AccountingVoucherList.ajax/BatchUpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Book_Reverse, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Book_Reverse, Path = @"Pages/Accounting/VoucherBookReverse.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Book_Reverse, Path = @"Pages.Accounting.VoucherBookReverse.ajax/Processing" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Red, Path = @"Pages.Accounting.AccountingVoucherList.ajax/BatchUpdateStatus" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Red, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/UpdateStatus" });
            // Profit-and-loss carry-forward, closing and cancel closing each pair one page with
            // its Processing action.
            limits.Add(new UserLimitDto { Id = Limit.ProfitAndLossCarriedForwardProcess, Path = @"Pages/Accounting/ProfitAndLossCarriedForward.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.ProfitAndLossCarriedForwardProcess, Path = @"Pages.Accounting.ProfitAndLossCarriedForward.ajax/Processing" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Closing, Path = @"Pages/Accounting/Closing.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Closing, Path = @"Pages.Accounting.Closing.ajax/Processing" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Closing_Reverse, Path = @"Pages/Accounting/CancelClosing.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Closing_Reverse, Path = @"Pages.Accounting.CancelClosing.ajax/Processing" });
            // The business bill import right covers the import page and its preview page, and all
            // four import actions: GetHeadList, GetBillDetails, BatchCreate and BatchDelete.
            limits.Add(new UserLimitDto { Id = Limit.BusinessBillVoucherImportProcess, Path = @"Pages/Accounting/BusinessBillVoucherImport.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.BusinessBillVoucherImportProcess, Path = @"Pages.Accounting.BusinessBillVoucherImport.ajax/GetHeadList" });
            limits.Add(new UserLimitDto { Id = Limit.BusinessBillVoucherImportProcess, Path = @"Pages.Accounting.BusinessBillVoucherImport.ajax/GetBillDetails" });
            limits.Add(new UserLimitDto { Id = Limit.BusinessBillVoucherImportProcess, Path = @"Pages.Accounting.BusinessBillVoucherImport.ajax/BatchCreate" });
            limits.Add(new UserLimitDto { Id = Limit.BusinessBillVoucherImportProcess, Path = @"Pages.Accounting.BusinessBillVoucherImport.ajax/BatchDelete" });
            limits.Add(new UserLimitDto { Id = Limit.BusinessBillVoucherImportProcess, Path = @"Pages/Accounting/BusinessBillVoucherImportPreview.gspx", IsPage = true });
            // Month-end cost settlement puts the page, CheckVoucher and CreateVoucher all under
            // the one cost-forward right.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Cost_Forward, Path = @"Pages/Accounting/MonthEndCostSettlement.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Cost_Forward, Path = @"Pages.Accounting.MonthEndCostSettlement.ajax/CheckVoucher" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Cost_Forward, Path = @"Pages.Accounting.MonthEndCostSettlement.ajax/CreateVoucher" });
            // Period-end adjust opens three pages but lists actions only on EndPeriodAdjust.ajax,
            // namely GetList and Processing.
            limits.Add(new UserLimitDto { Id = Limit.EndPeriodAdjustProcess, Path = @"Pages/Accounting/EndPeriodAdjust.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.EndPeriodAdjustProcess, Path = @"Pages/Accounting/EndPeriodAdjustRate.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.EndPeriodAdjustProcess, Path = @"Pages/Accounting/EndPeriodAdjustVoucher.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.EndPeriodAdjustProcess, Path = @"Pages.Accounting.EndPeriodAdjust.ajax/GetList" });
            limits.Add(new UserLimitDto { Id = Limit.EndPeriodAdjustProcess, Path = @"Pages.Accounting.EndPeriodAdjust.ajax/Processing" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_No_Sort, Path = @"Pages/Accounting/VoucherNoSort.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_No_Sort, Path = @"Pages.Accounting.VoucherNoSort.ajax/Processing" });
            // Source bill query grants GetBillUrl on the voucher bill and the business bill list
            // page.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Source_Bill_Query, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/GetBillUrl"});
            limits.Add(new UserLimitDto { Id = Limit.Limit_Voucher_Source_Bill_Query, Path = @"Pages/Accounting/VoucherBusinessBillList.gspx", IsPage = true });

            // The subsidiary ledger print right is separate from its query right and adds only the
            // batch print action.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_SubsidiaryLedgers_Query, Path = @"Pages/Report/SubsidiaryLedgerList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_SubsidiaryLedgers_Query, Path = @"Pages.Report.SubsidiaryLedgerList.ajax/GetAccountList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_SubsidiaryLedgers_Print, Path = @"Pages.Report.SubsidiaryLedgerList.ajax/GetBatchPrintData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_GeneralLedger_Query, Path = @"Pages/Report/GeneralLedger.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_GeneralLedger_Query, Path = @"Pages.Report.GeneralLedger.ajax/GetAccountList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_MultiLedger_Query, Path = @"Pages/Report/MultiColumnLedger.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_MultiLedger_Query, Path = @"Pages.Report.MultiColumnLedger.ajax/GetList" });
            // Account balance and account summary, like the supplementary accounting summary
            // below, map to a page only, with no ajax action in this table.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AccountBalance_Query, Path = @"Pages/Report/AccountBalanceTable.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AccountSummary_Query, Path = @"Pages/Report/AccountSummary.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_SupplementaryAccountingSummary_Query, Path = @"Pages/Report/SupplementaryAccountingSummary.gspx", IsPage = true });
            // This right opens the supplementary accounting balance report page. It also opens the
            // Accounting AccountBalance page with its GetAccountBalance action.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AuxiliaryAccountingBalance_Query, Path = @"Pages/Report/SupplementaryAccountingBalanceTable.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AuxiliaryAccountingBalance_Query, Path = @"Pages/Accounting/AccountBalance.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AuxiliaryAccountingBalance_Query, Path = @"Pages.Accounting.AccountBalance.ajax/GetAccountBalance" });
            // The profit statement query right also grants Save, GetHistoryList and Delete on the
            // query page, so saving and deleting there do not need the set right.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Query, Path = @"Pages/Report/ProfitStatement/ProfitStatementQuery.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Query, Path = @"Pages.Report.ProfitStatement.ProfitStatementQuery.ajax/GetTreeData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Query, Path = @"Pages.Report.ProfitStatement.ProfitStatementQuery.ajax/GetList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Query, Path = @"Pages.Report.ProfitStatement.ProfitStatementQuery.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Query, Path = @"Pages.Report.ProfitStatement.ProfitStatementQuery.ajax/GetHistoryList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Query, Path = @"Pages.Report.ProfitStatement.ProfitStatementQuery.ajax/Delete" });
            // The set right covers the edit-main and formula pages, the GetItems and
            // GetAuxiliaryItems lookups, and both Save actions.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Set, Path = @"Pages/Report/ProfitStatement/ProfitStatementEditMain.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Set, Path = @"Pages/Report/ProfitStatement/ProfitStatementEditFormula.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Set, Path = @"Pages.Report.ProfitStatement.ProfitStatementEditMain.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Set, Path = @"Pages.Report.ProfitStatement.ProfitStatementEditFormula.ajax/GetItems" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Set, Path = @"Pages.Report.ProfitStatement.ProfitStatementEditFormula.ajax/GetAuxiliaryItems" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_ProfitStatement_Set, Path = @"Pages.Report.ProfitStatement.ProfitStatementEditFormula.ajax/Save" });
            // Balance sheet query follows profit statement query on BalanceSheetQuery, including
            // Save and Delete.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Query, Path = @"Pages/Report/ProfitStatement/BalanceSheetQuery.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Query, Path = @"Pages.Report.ProfitStatement.BalanceSheetQuery.ajax/GetTreeData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Query, Path = @"Pages.Report.ProfitStatement.BalanceSheetQuery.ajax/GetList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Query, Path = @"Pages.Report.ProfitStatement.BalanceSheetQuery.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Query, Path = @"Pages.Report.ProfitStatement.BalanceSheetQuery.ajax/GetHistoryList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Query, Path = @"Pages.Report.ProfitStatement.BalanceSheetQuery.ajax/Delete" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Set, Path = @"Pages/Report/ProfitStatement/BalanceSheetEditMain.gspx", IsPage = true });
            // The balance sheet setup reuses the profit statement formula page and its actions, so
            // this right also opens them.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Set, Path = @"Pages/Report/ProfitStatement/ProfitStatementEditFormula.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Set, Path = @"Pages.Report.ProfitStatement.BalanceSheetEditMain.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Set, Path = @"Pages.Report.ProfitStatement.ProfitStatementEditFormula.ajax/GetItems" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Set, Path = @"Pages.Report.ProfitStatement.ProfitStatementEditFormula.ajax/GetAuxiliaryItems" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_BalanceSheet_Set, Path = @"Pages.Report.ProfitStatement.ProfitStatementEditFormula.ajax/Save" });
            // The departmental income statement right pairs its page with GetList. The yearly
            // income statement right on the next line maps to its page only.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_DepartmentalIncomeStatement_Query, Path = @"Pages/Report/ProfitStatement/DepartmentalIncomeStatement.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_DepartmentalIncomeStatement_Query, Path = @"Pages.Report.ProfitStatement.DepartmentalIncomeStatement.ajax/GetList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_YearIncomeStatement_Query, Path = @"Pages/Report/ProfitStatement/YearIncomeStatement.gspx", IsPage = true });

            // For cash flow projects, the query right opens both the list and edit pages. The add
            // right alone grants UsingData on the list.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Project_Set_Query, Path = @"Pages/CashFlow/ProjectSetList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Project_Set_Query, Path = @"Pages.CashFlow.ProjectSetList.ajax/GetList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Project_Set_Query, Path = @"Pages/CashFlow/ProjectSetEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Project_Set_Add, Path = @"Pages/CashFlow/ProjectSetEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Project_Set_Add, Path = @"Pages.CashFlow.ProjectSetEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Project_Set_Add, Path = @"Pages.CashFlow.ProjectSetList.ajax/UsingData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Project_Set_Update, Path = @"Pages.CashFlow.ProjectSetEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Project_Set_Delete, Path = @"Pages.CashFlow.ProjectSetList.ajax/Delete" });
           
            // The cash flow opening data page and its Save are reachable through either the
            // project rights or the FlowInitData rights.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Project_Set_Query, Path = @"Pages/CashFlow/FlowInitDataList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Project_Set_Update, Path = @"Pages.CashFlow.FlowInitDataList.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Init_Query, Path = @"Pages/CashFlow/FlowInitDataList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Init_Update, Path = @"Pages.CashFlow.FlowInitDataList.ajax/Save" });
             
            // The distribution query right opens both pages but only the GetBillDetails action.
            // The update right also opens the edit page and reaches CheckVoucherHasFundsAccount on
            // the accounting voucher bill.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Data_Distribution_Query, Path = @"Pages/CashFlow/FlowDataDistributionList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Data_Distribution_Query, Path = @"Pages.CashFlow.FlowDataDistributionList.ajax/GetBillDetails" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Data_Distribution_Query, Path = @"Pages/CashFlow/FlowDataDistributionEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Data_Distribution_Update, Path = @"Pages/CashFlow/FlowDataDistributionEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Data_Distribution_Update, Path = @"Pages.Accounting.AccountingVoucherBill.ajax/CheckVoucherHasFundsAccount" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Data_Distribution_Update, Path = @"Pages.CashFlow.FlowDataDistributionList.ajax/VoucherLock" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Data_Distribution_Update, Path = @"Pages.CashFlow.FlowDataDistributionList.ajax/BatchAutoDistribution" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Data_Distribution_Update, Path = @"Pages.CashFlow.FlowDataDistributionEdit.ajax/SaveFlowData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Data_Distribution_Update, Path = @"Pages.CashFlow.FlowDataDistributionEdit.ajax/DistributionStateProcess" });
           
            // The flow meter query right includes Save and Delete on the list, and the voucher
            // details page. The set right below covers the two editing pages with their actions.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Query, Path = @"Pages/CashFlow/FlowMeterList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Query, Path = @"Pages.CashFlow.FlowMeterList.ajax/GetTreeData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Query, Path = @"Pages.CashFlow.FlowMeterList.ajax/GetList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Query, Path = @"Pages.CashFlow.FlowMeterList.ajax/GetHistoryList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Query, Path = @"Pages.CashFlow.FlowMeterList.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Query, Path = @"Pages.CashFlow.FlowMeterList.ajax/Delete" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Query, Path = @"Pages/CashFlow/FlowMeterVoucherDetails.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Set, Path = @"Pages/CashFlow/FlowMeterEditMain.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Set, Path = @"Pages.CashFlow.FlowMeterEditMain.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Set, Path = @"Pages/CashFlow/FlowMeterEditFormula.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Set, Path = @"Pages.CashFlow.FlowMeterEditFormula.ajax/GetItems" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Flow_Meter_Set, Path = @"Pages.CashFlow.FlowMeterEditFormula.ajax/Save" });

            // Asset class, change type, state and address all use one layout. Query, add and
            // update each open the edit page. Add and update share Save. Delete has only the
            // list's Delete action.
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetClass_Query, Path = @"Pages/Asset/Basic/AssetClassList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetClass_Query, Path = @"Pages/Asset/Basic/AssetClassEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetClass_Add, Path = @"Pages/Asset/Basic/AssetClassEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetClass_Add, Path = @"Pages.Asset.Basic.AssetClassEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetClass_Update, Path = @"Pages/Asset/Basic/AssetClassEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetClass_Update, Path = @"Pages.Asset.Basic.AssetClassEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetClass_Delete, Path = @"Pages.Asset.Basic.AssetClassList.ajax/Delete" });

            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChangeType_Query, Path = @"Pages/Asset/Basic/AssetChangeTypeList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChangeType_Query, Path = @"Pages/Asset/Basic/AssetChangeTypeEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChangeType_Add, Path = @"Pages/Asset/Basic/AssetChangeTypeEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChangeType_Add, Path = @"Pages.Asset.Basic.AssetChangeTypeEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChangeType_Update, Path = @"Pages/Asset/Basic/AssetChangeTypeEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChangeType_Update, Path = @"Pages.Asset.Basic.AssetChangeTypeEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChangeType_Delete, Path = @"Pages.Asset.Basic.AssetChangeTypeList.ajax/Delete" });

            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetState_Query, Path = @"Pages/Asset/Basic/AssetStateList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetState_Query, Path = @"Pages/Asset/Basic/AssetStateEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetState_Add, Path = @"Pages/Asset/Basic/AssetStateEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetState_Add, Path = @"Pages.Asset.Basic.AssetStateEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetState_Update, Path = @"Pages/Asset/Basic/AssetStateEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetState_Update, Path = @"Pages.Asset.Basic.AssetStateEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetState_Delete, Path = @"Pages.Asset.Basic.AssetStateList.ajax/Delete" });

            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAddress_Query, Path = @"Pages/Asset/Basic/AssetAddressList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAddress_Query, Path = @"Pages/Asset/Basic/AssetAddressEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAddress_Add, Path = @"Pages/Asset/Basic/AssetAddressEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAddress_Add, Path = @"Pages.Asset.Basic.AssetAddressEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAddress_Update, Path = @"Pages/Asset/Basic/AssetAddressEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAddress_Update, Path = @"Pages.Asset.Basic.AssetAddressEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAddress_Delete, Path = @"Pages.Asset.Basic.AssetAddressList.ajax/Delete" });

            // For asset opening data, the add and update rights list the same five entries. Either
            // one grants the edit page, Save, SaveFile, DeleteImg and GetAssetClassInfo.
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Query, Path = @"Pages/Asset/Basic/AssetInitList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Query, Path = @"Pages/Asset/Basic/AssetInitEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Add, Path = @"Pages/Asset/Basic/AssetInitEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Add, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Add, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/SaveFile" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Add, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/DeleteImg" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Add, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/GetAssetClassInfo" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Update, Path = @"Pages/Asset/Basic/AssetInitEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Update, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Update, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/SaveFile" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Update, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/DeleteImg" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Update, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/GetAssetClassInfo" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetInitiData_Delete, Path = @"Pages.Asset.Basic.AssetInitList.ajax/Delete" });
             
            // The barcode print report right maps to its page only.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AssetBarCode_Query,Path = @"Pages/Asset/Basic/AssetBarCodePrintList.gspx",IsPage = true});
             
            // AssetQuery opens the asset edit page without any of its actions, unlike the
            // opening-data rights above.
            limits.Add(new UserLimitDto { Id = Limit.AssetQuery,Path = @"Pages/Asset/Basic/AssetInitEdit.gspx",IsPage = true});

            // The asset entry query right opens the list and bill pages. The add right is the only
            // one that lists the CreateBusinessBill page; the modify right repeats the other add
            // entries.
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAdd_Query, Path = @"Pages/Asset/Business/AssetEntryList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAdd_Query, Path = @"Pages/Asset/Business/AssetEntryBill.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAdd_Add, Path = @"Pages/Asset/Business/AssetEntryBill.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAdd_Add, Path = @"Pages.Asset.Business.AssetEntryBill.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAdd_Add, Path = @"Pages.Asset.Business.AssetEntryBill.ajax/GetAddBindData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAdd_Add, Path = @"Pages.Asset.Business.AssetEntryBill.ajax/GetDepartmentInfo" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAdd_Add, Path = @"Pages.Asset.Business.AssetEntryList.ajax/BatchProcess" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAdd_Add, Path = @"Pages.Asset.Business.AssetEntryList.ajax/BatchCreateBusinessBill" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetAdd_Add, Path = @"Pages/Asset/Business/CreateBusinessBill.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.AssetEntryModify, Path = @"Pages/Asset/Business/AssetEntryBill.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.AssetEntryModify, Path = @"Pages.Asset.Business.AssetEntryBill.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.AssetEntryModify, Path = @"Pages.Asset.Business.AssetEntryBill.ajax/GetAddBindData" });
            limits.Add(new UserLimitDto { Id = Limit.AssetEntryModify, Path = @"Pages.Asset.Business.AssetEntryBill.ajax/GetDepartmentInfo" });
            limits.Add(new UserLimitDto { Id = Limit.AssetEntryModify, Path = @"Pages.Asset.Business.AssetEntryList.ajax/BatchProcess" });
            limits.Add(new UserLimitDto { Id = Limit.AssetEntryModify, Path = @"Pages.Asset.Business.AssetEntryList.ajax/BatchCreateBusinessBill" });
            // The entry delete right maps only to the list's Delete action.
            limits.Add(new UserLimitDto { Id = Limit.AssetEntryDel, Path = @"Pages.Asset.Business.AssetEntryList.ajax/Delete" });

            // Asset decrease uses the same layout as asset entry, with GetAccountInfo added and no
            // CreateBusinessBill page. The update right lists the same seven entries as add.
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Query, Path = @"Pages/Asset/Business/AssetDecreaseList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Query, Path = @"Pages/Asset/Business/AssetDecreaseBill.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Add, Path = @"Pages/Asset/Business/AssetDecreaseBill.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Add, Path = @"Pages.Asset.Business.AssetDecreaseBill.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Add, Path = @"Pages.Asset.Business.AssetDecreaseBill.ajax/GetAddBindData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Add, Path = @"Pages.Asset.Business.AssetDecreaseBill.ajax/GetAccountInfo" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Add, Path = @"Pages.Asset.Business.AssetDecreaseBill.ajax/GetDepartmentInfo" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Add, Path = @"Pages.Asset.Business.AssetDecreaseList.ajax/BatchProcess" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Add, Path = @"Pages.Asset.Business.AssetDecreaseList.ajax/BatchCreateBusinessBill" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Update, Path = @"Pages/Asset/Business/AssetDecreaseBill.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Update, Path = @"Pages.Asset.Business.AssetDecreaseBill.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Update, Path = @"Pages.Asset.Business.AssetDecreaseBill.ajax/GetAddBindData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Update, Path = @"Pages.Asset.Business.AssetDecreaseBill.ajax/GetAccountInfo" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Update, Path = @"Pages.Asset.Business.AssetDecreaseBill.ajax/GetDepartmentInfo" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Update, Path = @"Pages.Asset.Business.AssetDecreaseList.ajax/BatchProcess" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Update, Path = @"Pages.Asset.Business.AssetDecreaseList.ajax/BatchCreateBusinessBill" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Delete, Path = @"Pages.Asset.Business.AssetDecreaseList.ajax/Delete" });
            
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChange_Query, Path = @"Pages/Asset/Business/AssetChangeList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChange_Query, Path = @"Pages/Asset/Business/AssetChangeEdit.gspx", IsPage = true });
            // The change list's CreateVoucher action is granted by the asset decrease update
            // right, not by an asset change right.
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetReduce_Update, Path = @"Pages.Asset.Business.AssetChangeList.ajax/CreateVoucher" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChange_Add, Path = @"Pages/Asset/Business/AssetChangeEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChange_Add, Path = @"Pages.Asset.Business.AssetChangeEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChange_Add, Path = @"Pages.Asset.Business.AssetChangeEdit.ajax/GetAddBindData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetChange_Add, Path = @"Pages.Asset.Business.AssetChangeEdit.ajax/GetAssetInfo" });
            
            // The impairment query right also grants CreateVoucher on the list. The add right
            // covers the edit page and its three actions.
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetImpairmentProvision_Query, Path = @"Pages/Asset/Business/ImpairmentProvisionList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetImpairmentProvision_Query, Path = @"Pages/Asset/Business/ImpairmentProvisionEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetImpairmentProvision_Query, Path = @"Pages.Asset.Business.ImpairmentProvisionList.ajax/CreateVoucher" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetImpairmentProvision_Add, Path = @"Pages/Asset/Business/ImpairmentProvisionEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetImpairmentProvision_Add, Path = @"Pages.Asset.Business.ImpairmentProvisionEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetImpairmentProvision_Add, Path = @"Pages.Asset.Business.ImpairmentProvisionEdit.ajax/GetAddBindData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_AssetImpairmentProvision_Add, Path = @"Pages.Asset.Business.ImpairmentProvisionEdit.ajax/GetAssetInfo" });
            
            // Depreciation pairs a query right for the page with an add right for the single
            // Depreciation action.
            limits.Add(new UserLimitDto { Id = Limit.Limit_ProvisionForDepreciation_Query, Path = @"Pages/Asset/Business/ProvisionForDepreciationList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_ProvisionForDepreciation_Add, Path = @"Pages.Asset.Business.ProvisionForDepreciationList.ajax/Depreciation" });

            // Reversing depreciation uses the same split: a query right for the page and an add
            // right for ReverseDepreciation.
            limits.Add(new UserLimitDto { Id = Limit.Limit_ReverseProvisionForDepreciation_Query, Path = @"Pages/Asset/Business/ReverseProvisionForDepreciation.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_ReverseProvisionForDepreciation_Add, Path = @"Pages.Asset.Business.ReverseProvisionForDepreciation.ajax/ReverseDepreciation" });

            // The inventory list query right opens the list page. The update right below repeats
            // the asset edit entries given to the report detail right.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AssetList_Query, Path = @"Pages/Asset/Report/AssetInventoryList.gspx", IsPage = true });
            // The asset report detail and modify rights open the same asset edit page and actions
            // as the asset setup rights.
            limits.Add(new UserLimitDto { Id = Limit.AssetReportDetail, Path = @"Pages/Asset/Basic/AssetInitEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.AssetReportDetail, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.AssetReportDetail, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/SaveFile" });
            limits.Add(new UserLimitDto { Id = Limit.AssetReportDetail, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/DeleteImg" });
            limits.Add(new UserLimitDto { Id = Limit.AssetReportDetail, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/GetAssetClassInfo" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AssetList_Update, Path = @"Pages/Asset/Basic/AssetInitEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AssetList_Update, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AssetList_Update, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/SaveFile" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AssetList_Update, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/DeleteImg" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AssetList_Update, Path = @"Pages.Asset.Basic.AssetInitEdit.ajax/GetAssetClassInfo" });
            // Deleting from the inventory report uses the Delete action on AssetInventoryList.
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AssetList_Delete, Path = @"Pages.Asset.Report.AssetInventoryList.ajax/Delete" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_Report_AssetDepreciation_Query, Path = @"Pages/Asset/Report/DepreciationScheduleList.gspx", IsPage = true });

            // For the cashier period, the query right opens the edit page and the update right
            // gives its Save.
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierPeriod_Query, Path = @"Pages/Cashier/Basic/CashierPeriodEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierPeriod_Update, Path = @"Pages.Cashier.Basic.CashierPeriodEdit.ajax/Save" });

            // The cashier account add right also grants UsingData on the list. The update right
            // also grants StopSet.
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccount_Query, Path = @"Pages/Cashier/Basic/CashierAccountList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccount_Query, Path = @"Pages/Cashier/Basic/CashierAccountEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccount_Add, Path = @"Pages/Cashier/Basic/CashierAccountEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccount_Add, Path = @"Pages.Cashier.Basic.CashierAccountEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccount_Add, Path = @"Pages.Cashier.Basic.CashierAccountList.ajax/UsingData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccount_Update, Path = @"Pages/Cashier/Basic/CashierAccountEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccount_Update, Path = @"Pages.Cashier.Basic.CashierAccountEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccount_Update, Path = @"Pages.Cashier.Basic.CashierAccountList.ajax/StopSet" });

            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccount_Delete, Path = @"Pages.Cashier.Basic.CashierAccountList.ajax/Delete" });
            // Initial totals and bank reconciliation setup both put the pages and GetDataList
            // under the query right, and the write actions under the update right.
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierIniTotal_Query, Path = @"Pages/Cashier/Basic/CashierIniTotalList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierIniTotal_Query, Path = @"Pages/Cashier/Basic/CashierIniCheck.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierIniTotal_Query, Path = @"Pages.Cashier.Basic.CashierIniTotalList.ajax/GetDataList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierIniTotal_Update, Path = @"Pages.Cashier.Basic.CashierIniTotalList.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierIniTotal_Update, Path = @"Pages.Cashier.Basic.CashierIniTotalList.ajax/UsingData" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_BankReconciliationIni_Query, Path = @"Pages/Cashier/Basic/BankReconciliationIniList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_BankReconciliationIni_Query, Path = @"Pages/Cashier/Basic/BankReconciliationIniEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_BankReconciliationIni_Query, Path = @"Pages.Cashier.Basic.BankReconciliationIniList.ajax/GetDataList" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_BankReconciliationIni_Update, Path = @"Pages.Cashier.Basic.BankReconciliationIniEdit.ajax/Save" });
            // Enabling the cashier grants Check and Process under a query right. Disabling grants
            // only Process, on EnableNot.
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierEnable_Query, Path = @"Pages/Cashier/Basic/Enable.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierEnable_Query, Path = @"Pages.Cashier.Basic.Enable.ajax/Check" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierEnable_Query, Path = @"Pages.Cashier.Basic.Enable.ajax/Process" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierDeenable_Query, Path = @"Pages/Cashier/Basic/EnableNot.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierDeenable_Query, Path = @"Pages.Cashier.Basic.EnableNot.ajax/Process" });

            // The cashier journal edit page uses separate Add and Modify actions rather than one
            // Save, so the add and update rights do not share a write path here.
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierJournal_Query, Path = @"Pages/Cashier/Business/CashierJournalList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierJournal_Query, Path = @"Pages/Cashier/Business/CashierJournalEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierJournal_Add, Path = @"Pages/Cashier/Business/CashierJournalEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierJournal_Add, Path = @"Pages.Cashier.Business.CashierJournalEdit.ajax/Add" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierJournal_Add, Path = @"Pages.Cashier.Business.CashierJournalEdit.ajax/CheckAtype" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierJournal_Add, Path = @"Pages.Cashier.Business.CashierJournalList.ajax/AccountCheck" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierJournal_Update, Path = @"Pages/Cashier/Business/CashierJournalEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierJournal_Update, Path = @"Pages.Cashier.Business.CashierJournalEdit.ajax/Modify" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierJournal_Delete, Path = @"Pages.Cashier.Business.CashierJournalList.ajax/Delete" });

            // The reconciliation update right grants all four check actions: AutoCheck, HandCheck,
            // CancelAllCheck and CancelCheck. The bank reconciliation entries below repeat this on
            // their list page.
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountiTeconciliation_Query, Path = @"Pages/Cashier/Business/CashierAccountiTeconciliationList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountiTeconciliation_Query, Path = @"Pages/Cashier/Business/CashierAccountiTeconciliationItem.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountiTeconciliation_Update, Path = @"Pages.Cashier.Business.CashierAccountiTeconciliationItem.ajax/AutoCheck" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountiTeconciliation_Update, Path = @"Pages.Cashier.Business.CashierAccountiTeconciliationItem.ajax/HandCheck" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountiTeconciliation_Update, Path = @"Pages.Cashier.Business.CashierAccountiTeconciliationItem.ajax/CancelAllCheck" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountiTeconciliation_Update, Path = @"Pages.Cashier.Business.CashierAccountiTeconciliationItem.ajax/CancelCheck" });
           
            // The cashier account bill follows the query, add, update and delete layout, with the
            // add right also granting AccountCheck on the list.
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountBill_Query, Path = @"Pages/Cashier/Business/CashierAccountBillList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountBill_Query, Path = @"Pages/Cashier/Business/CashierAccountBillEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountBill_Add, Path = @"Pages/Cashier/Business/CashierAccountBillEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountBill_Add, Path = @"Pages.Cashier.Business.CashierAccountBillEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountBill_Add, Path = @"Pages.Cashier.Business.CashierAccountBillList.ajax/AccountCheck" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountBill_Update, Path = @"Pages/Cashier/Business/CashierAccountBillEdit.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountBill_Update, Path = @"Pages.Cashier.Business.CashierAccountBillEdit.ajax/Save" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierAccountBill_Delete, Path = @"Pages.Cashier.Business.CashierAccountBillList.ajax/Delete" });

            limits.Add(new UserLimitDto { Id = Limit.Limit_BankReconciliationTotal_Query, Path = @"Pages/Cashier/Business/CashierBankReconciliationList.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_BankReconciliationTotal_Query, Path = @"Pages/Cashier/Business/CashierBankReconciliationCheckCondition.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_BankReconciliationTotal_Update, Path = @"Pages.Cashier.Business.CashierBankReconciliationList.ajax/AutoCheck" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_BankReconciliationTotal_Update, Path = @"Pages.Cashier.Business.CashierBankReconciliationList.ajax/HandCheck" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_BankReconciliationTotal_Update, Path = @"Pages.Cashier.Business.CashierBankReconciliationList.ajax/CancelAllCheck" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_BankReconciliationTotal_Update, Path = @"Pages.Cashier.Business.CashierBankReconciliationList.ajax/CancelCheck" });
            
            // Checkout and reverse checkout each pair one page with Processing under a query
            // right.
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierCheckout_Query, Path = @"Pages/Cashier/Business/CashierCheckout.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierCheckout_Query, Path = @"Pages.Cashier.Business.CashierCheckout.ajax/Processing" });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierReverseCheckout_Query, Path = @"Pages/Cashier/Business/CashierReverseCheckout.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierReverseCheckout_Query, Path = @"Pages.Cashier.Business.CashierReverseCheckout.ajax/Processing" });

            // The cashier balance sheet and fund daily report rights each map to a page only.
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierBalanceSheet_Query, Path = @"Pages/Cashier/Report/CashierBalanceSheet.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_CashierFundDailyReport_Query, Path = @"Pages/Cashier/Report/CashierFundDailyReport.gspx", IsPage = true });

            // The bank balance right opens both the table page and its item page and lists no
            // action.
            limits.Add(new UserLimitDto { Id = Limit.Limit_BankBalanceTablel_Query, Path = @"Pages/Cashier/Report/BankBalanceTablel.gspx", IsPage = true });
            limits.Add(new UserLimitDto { Id = Limit.Limit_BankBalanceTablel_Query, Path = @"Pages/Cashier/Report/BankBalanceTablelItem.gspx", IsPage = true });
            // Paths reach the session arrays only through this list. A new page or action must be
            // added here under each right that should reach it.
            return limits;
        }
    }
}
