/*
 * A plug-in module that merges accounting menus into the host's menu table. GetData first checks
 * the request settings for finance equal to "1". If that check fails, it returns the host table
 * unchanged. Otherwise it logs in through the login service and fetches the menu list.
 * ModulePrefixProcessing then renumbers and tags each entry, and the list is converted to a
 * DataTable and merged into the host table. Any exception is logged, and the host table is
 * returned as it was passed in.
 */
using Ac.Model.S3;
using Ac.Model.S3.Enum;
using Galbenia.CalbeLix.Extensioins.Menus;
using Galbenia.CalbeLix.Extensioins.PlugIn;
using System;
using System.Collections.Generic;
using System.Data;


namespace Ac.Web.Ui.AppStart.Galbenia
{
    /// <summary>
    /// 菜单注入
    /// </summary>
    [PlugInStartupAttribute("Ac.Web.Ui.JalviTec.AcModule")]
    public class MenusRegister : PlugInModule, IPlugInMenus
    {
        protected override void Initialize(IPlugInModuleConfiguration plugConfiguration)
        {
        }

        protected override Type Menu()
        {
            return this.GetType();
        }

        /// <summary>
        /// 模块前缀处理
        /// </summary>
        private void ModulePrefixProcessing(List<S3Sys_Menu_Dto> items)
        {
            if (items != null && items.Count > 0)
            {
                // IDs are assigned in sequence from 500, overwriting whatever ID the service
                // returned: the first item gets 500, the second 501, and so on.
                int fid = 500; // erp自带菜单number和erp第3方业务菜单number ID是int，只能>500才不会重复，最大 2147483647

                //菜单处理 
                items.ForEach(item =>
                {
                    item.ID = fid++;
                    // A missing name is filled in from MenuID; for example, MenuID 12 gives
                    // "ac_12".
                    if (item.Name.IsNullOrEmpty())
                    {
                        item.Name = $"ac_{item.MenuID}";
                    }

                    if (!item.WebUrl.IsNullOrEmpty())
                    {
                        // Only non-empty URLs get the "[FxAc]/" prefix, so entries without a URL
                        // keep an empty one.
                        item.WebUrl = "[FxAc]/" + item.WebUrl;
                    }

                    item.menusource = "ac";
                });
            }
        }

        /// <summary>
        /// 根据请求验证 是否包含“财务总账app” 
        /// </summary>
        /// <returns></returns>
        private bool Check(IDictionary<string, object> settings )
        {
            if (settings.ContainsKey("finance"))
            {
                // Only a value whose string form is exactly "1" enables the menus; a null value,
                // "true" or a missing key all return false.
                if (settings["finance"]?.ToString() == "1")
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="rootID"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public DataTable GetData(DataTable dt, int rootID, IDictionary<string, object> settings)
        {
            try 
            {
                if (!Check(settings))
                {
                    return dt;
                }

                var loginService = IocManager.Resolve<Ac.IBusiness.User.ILoginService>();
                loginService.ThreeLogin();

                // A null menu list becomes an empty one, so ModulePrefixProcessing skips it and an
                // empty table is merged.
                var menuItems = loginService.GetMenu() ?? new List<S3Sys_Menu_Dto>();

                ModulePrefixProcessing(menuItems);

                // erp表数据结构
                DataTable menutb = menuItems.ToDataTable();

                // Because of MissingSchemaAction.Add, columns in the menu table that dt lacks are
                // added to dt, so the caller's table may gain columns. With preserveChanges false,
                // incoming rows overwrite rows that share a primary key.
                dt.Merge(menutb, false, MissingSchemaAction.Add);

                return dt;
            } 
            catch (Exception ex)
            {
                // A failure is logged and the host table is returned, so an error while loading
                // accounting menus does not block the host menu.
                ex.Error("注册erp菜单异常");
                return dt;
            }
        }

        public string PlugInMenuName()
        {
            return "Ac.Web.Ui.JalviTec.AcModule";
        }
    }
}
