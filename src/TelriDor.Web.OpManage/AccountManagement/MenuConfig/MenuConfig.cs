/*
 * Page controller for choosing which menus a tenant can use, shown as three linked lists:
 * top-level modules, the menu types under a module, and the menus under a type. Every list is
 * filtered from GetData. GetData runs Web_QueryMenu on the tenant database for param.ID and marks
 * each menu as checked from Sys_Menu_Config or the HasAllMenu flag in Sys_SysData. Save passes
 * checked and unchecked ids to GP_SaveMenuConfig inside a transaction. grantAll either saves every
 * menu and sets HasAllMenu to 1, or empties Sys_Menu_Config and sets it to 0.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galbenia.AutoMappers;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.OpManage.AccountManagement.MenuConfig
{
    [IsLogin(WebSysType.OpManage)]
    public class MenuConfig : ParamsPagerController<MenuConfigPageParam>
    {
        public ILogger Logger { get; set; } = IocInstance.Log;

        public override void Initialize()
        {
            base.Initialize();
            // The first load shows the first module's types and that first type's menus. With no
            // modules, firstModuleId is null and both later lists come back empty.
            var MenuModuleList = GetMenuModuleList(pageParams);
            var firstModuleId = MenuModuleList.FirstOrDefault()?.MenuId;
            var MenuTypeList = GetMenuTypeList(pageParams, firstModuleId);
            var firstMenuTypeid = MenuTypeList.FirstOrDefault()?.MenuId;
            var MenuList = GetMenuList(pageParams, firstMenuTypeid);
            this.Context["MenuModuleList"] = MenuModuleList;
            this.Context["MenuTypeList"] = MenuTypeList;
            this.Context["MenuList"] = MenuList;
        }
        /// <summary>
        /// Each call opens its own tenant connection and reruns all three queries, so each list
        /// built in a request queries the database again.
        /// </summary>
        private IEnumerable<MenuDto> GetData(MenuConfigPageParam param)
        {
            var id = param.ID;
            var companyID = param.CompanyID;
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateWithTeantID(id))
            {
                SqlDbParameters pyaram = new SqlDbParameters();
                pyaram.Add("@EID", 2); // 展开的字典的菜单就设置为2
                pyaram.Add("@UseWLT", MasterConfigSettings.UseWLT ? (int)1 : (int)0);
                pyaram.Add("@IsAll", (int)1);
                var data = db.Query<MenuDto>("Web_QueryMenu", pyaram, commandType: CommandType.StoredProcedure);
                var menuIds = db.Query<int>("select MenuID from Sys_Menu_Config");
                var hasAllMenuSys = db.SelectFirstRow("SELECT SubValue FROM Sys_SysData WHERE SubName='HasAllMenu'");
                foreach (var item in data)
                {
                    // When the HasAllMenu value reads as true, every menu is checked. Otherwise
                    // only ids found in Sys_Menu_Config are checked, and a missing row falls to
                    // this branch.
                    if (hasAllMenuSys != null && hasAllMenuSys.GetValue("subvalue", false))
                    {
                        item.chk = true;
                    }
                    else
                    {
                        item.chk = menuIds.Contains(item.MenuId); // 勾选的菜单id
                    }
                }
                return data;
            }
        }
        private IEnumerable<MenuDto> GetMenuModuleList(MenuConfigPageParam param)
        {
            // Modules are level-1 parent menus, with menu 650 left out of the list.
            return GetData(param).Where(s => s.Leveal == 1 && s.Isparent && s.MenuId != 650);
        }
        [WebMethod]
        public IEnumerable<MenuDto> GetMenuTypeList(MenuConfigPageParam param, int? menumoduleid)
        {
            if(menumoduleid != null)
            {
                // Module 570 returns one fixed entry carrying id 570 itself instead of the
                // children found by GetData.
                if(menumoduleid == 570)
                {
                    return new List<MenuDto>() {
                        new MenuDto{MenuId= 570, Caption ="会员管理"}
                    };
                }
                return GetData(param).Where(s => s.ParentID == menumoduleid);
            }
            else
            {
                // A null module id gives an empty list, which Initialize relies on when there are
                // no modules.
                return new List<MenuDto>();
            }
        }
        [WebMethod] // 菜单配置右边的菜单列表
        public IEnumerable<MenuDto> GetMenuList(MenuConfigPageParam param, int? menutypeid)
        {
            var data = new List<MenuDto>();
            if (menutypeid != null)
            {
                var result = GetData(param).Where(s => s.ParentID == menutypeid);
                // The first row is a header with no MenuId. Its chk is true only when every child
                // is checked, and it is also true when there are no children, because All on an
                // empty sequence returns true.
                data.Add(new MenuDto
                {
                    Caption = "菜单名称",
                    chk = result.All(s => s.chk)
                });
                data.AddRange(result);
                return data;
            }
            else
            {
                return data;
            }
        }
        [WebMethod]
        public void grantAll(MenuConfigPageParam param,int type)
        {
            var id = param.ID;
            var companyID = param.CompanyID;
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateWithTeantID(id))
            {
                var queryParam = new SqlDbParameters();//声明一个数据库参数集
                // For type 1, Save runs while HasAllMenu still holds its old value, and only then
                // is the flag set to 1.
                if (type == 1)
                {
                    var menuIds = GetData(param).Select(s => s.MenuId);
                    Save(param, menuIds.ToList(), new List<int>());
                    db.Execute("update Sys_SysData set SubValue = 1 where SubName='HasAllMenu'");
                }
                else
                {
                    // Any other type value deletes every stored menu row and clears the flag in
                    // one batch, so GetData then reports nothing checked.
                    db.Execute(@"delete Sys_Menu_Config;
                                      update Sys_SysData set SubValue = 0 where SubName = 'HasAllMenu'");
                }
            }
        }
        [WebMethod]
        public IEnumerable<MenuDto> GetMenuListAll(MenuConfigPageParam param, string menuStr)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The search matches non-parent menus whose caption contains menuStr, at any
                // level.
                var result = GetData(param).Where(s => s.Caption.Contains(menuStr) && !s.Isparent);
                return result;
            }
        }

        [WebMethod]
        public bool Save(MenuConfigPageParam param, List<int> menuchecked, List<int> menuunchecked)
        {
            var id = param.ID;
            var companyID = param.CompanyID;
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateWithTeantID(id))
            {
                var queryParam = new SqlDbParameters();//声明一个数据库参数集
                try
                {
                    var transaction = db.BeginTransaction();
                    // With HasAllMenu at 1, the caller's checked list is replaced by every id that
                    // GetData returns, while the unchecked list is passed as given.
                    var valid = db.QueryFirstOrDefault<int>("SELECT SubValue FROM Sys_SysData  where SubName='HasAllMenu'", transaction: transaction);
                    if (valid == 1) // 全权限标志
                    {
                        menuchecked = GetData(param).Select(s => s.MenuId).ToList();
                    }
                    // Ids are sent as comma-joined strings: [3, 7] becomes "3,7", and an empty
                    // list becomes an empty string.
                    queryParam.Add("@menuchecked", string.Join(",", menuchecked));
                    queryParam.Add("@menuunchecked", string.Join(",", menuunchecked));
                    db.ExecuteReturnValueProcedure("GP_SaveMenuConfig", queryParam, transaction);
                    // The commit happens only if the transaction is still open after the
                    // procedure.
                    if (db.HasBeginTransaction())
                    {
                        db.Commit();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure is logged, rolled back if still open, and reported as false
                    // rather than thrown.
                    Logger.Error(ex);
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    return false;
                }
            }
        }
    }

    [Serializable]
    public class MenuConfigPageParam : PageBaseParams
    {
        public int ID { get; set; }

        public int CompanyID { get; set; }
    }
    [Serializable]
    public class MenuDto
    {
        public int MenuId { get; set; }
        public int ParentID { get; set; }
        public bool Isparent { get; set; }
        public int Leveal { get; set; }
        public string Caption { get; set; }
        public string Name { get; set; }
        public bool chk { get; set; }
    }
}
