/*
 * Home page class. Initialize only calls the base class, while Init and LoadMenu carry
 * Conditional("DEBUG"), so every call to them is removed from builds without the DEBUG symbol.
 * When the app is not running in Ac mode, Init ensures a "root" login and puts the user's name and
 * a general-ledger period message into Context. LoadMenu reads the user's menu rows and folds them
 * into a MenuNode tree stored in Context["menus"]; each node with a page target is turned into a
 * doOpenNewPage click.
 */
using Ac.Business.Core.Bill;
using Ac.Core;
using Ac.Core.Cache;
using Ac.IBusiness.User;
using Ac.Model.Cache;
using Ac.Model.S3;
using Galbenia.Web.Script;
using Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;

namespace Ac.Web.Ui
{
    /// <summary>
    /// 首页类
    /// </summary>
    public class Main : Page
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        #region 代码支持
        /// <summary>
        /// Calls to this method exist only in DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void Init()
        {
            if (!AcAppInfo.IsAc)
            {
                ImitateLogin();
                Context["username"] = LoginUserInfo.FullName ?? string.Empty;

                //获取总账期间
                var cachePeriod = CachePeriod.GetData(2);
                // A cached period means the ledger is open, and the message shows its current year
                // and month. Without one, the fallback is the start-using period for module 2.
                if (cachePeriod != null)
                {
                    Context["periodInfo"] = string.Format("总账已开账，当前期间 {0}-{1}", cachePeriod.FYear, cachePeriod.FMonth);
                }
                else
                {
                    //总账系统模块编号为2
                    Ac_Bas_Period_Dto dto = PeriodService.GetStartUsingPeroidInfo(2);
                    // A zero year is treated the same as having no start period.
                    if (dto != null && dto.FYear > 0)
                    {
                        Context["periodInfo"] = string.Format("总账未开账，启用期间 {0}-{1}", dto.FYear, dto.FMonth);
                    }
                    else
                    {
                        Context["periodInfo"] = "无总账期间";
                    }
                }
            }
        }

        private void ImitateLogin()
        {
            // Logs in as "root" only when nobody is logged in, so a session user who already
            // exists is kept.
            if (!LoginUserInfo.IsLogin)
            {
                var ilogin = IocManager.Resolve<ILoginService>();
                ilogin.Login("root");
            }
        }
        #endregion

        [Conditional("DEBUG")]
        private void LoadMenu()
        {
            var iLogin = IocManager.Resolve<ILoginService>();
            var data = iLogin.GetMenu();
            //创建根节点
            MenuNode root = new MenuNode("");
            // With no menu rows, an empty root is stored.
            if (data.Count > 0)
            {
                //遍历2级菜单
                var listMenus = (from p in data where p.leveal == 1 select p).ToList();
                foreach (var menu in listMenus)
                {
                    MenuNode node = new MenuNode(menu.Caption);
                    List<MenuNode> childs = new List<MenuNode>();
                    var childNodes = from p in data where p.ParentID == menu.MenuID select p;
                    foreach (S3Sys_Menu_Dto parent in childNodes)
                    {
                        childs.Add(new MenuNode(parent.Caption) { BeginGroup = true });
                        var items = from p in data where p.ParentID == parent.MenuID select p;
                        foreach (S3Sys_Menu_Dto childItem in items)
                        {
                            // Removing the "[FxAc]/" prefix leaves a path that is later prefixed
                            // with "~/".
                            MenuNode childnode = new MenuNode(childItem.Caption) { ShowPage = childItem.WebUrl.Replace("[FxAc]/", string.Empty) };
                            // OpenType 2 sets Param 1, which marks the item as opening in a popup.
                            if (childItem.OpenType == 2)
                            {
                                //弹出模式
                                childnode.Param = 1;
                            }
                            childs.Add(childnode);
                        }
                    }

                    // Menu 900 gets extra debug entries appended after its regular children.
                    if (menu.MenuID == 900)
                    {
                        //debug菜单类型
                        childs.Add(new MenuNode("BEBUG菜单") { BeginGroup = true });
                        childs.Add(new MenuNode("SQL执行日志New") { ShowPage = "Pages/Sys/Log/SqlExecuteNew.gspx" });
                        childs.Add(new MenuNode("多租户模拟") { ShowPage = "Test/tenant.gspx" });
                        childs.Add(new MenuNode("选择器测试页") { ShowPage = "Test/SelectTest.gspx" });
                        childs.Add(new MenuNode("刷新缓存") { ShowPage = "Pages/Sys/Other/RefreshCache.gspx", Param = "1" });
                        childs.Add(new MenuNode("切换登录") { ShowPage = "Test/UserLogin.gspx" });

                    }
                    // A node with a ShowPage gets a doOpenNewPage click whose Param wraps the url
                    // and the old Param (0 when null). For example, ShowPage "Pages/A.gspx" with
                    // Param 1 becomes Param {url="~/Pages/A.gspx", param=1}, and ShowPage is then
                    // emptied. Group headers have no ShowPage and are added unchanged.
                    foreach (var men in childs)
                    {
                        if (!men.ShowPage.IsNullOrEmpty())
                        {
                            men.OnClick = "doOpenNewPage";
                            men.Param = new { url = "~/" + men.ShowPage, param = men.Param == null ? 0 : men.Param };
                            men.ShowPage = "";
                        }
                        node.AddChild(men);
                    }
                    root.AddChild(node);
                }
            }
            Context["menus"] = root;
        }
    }
}
