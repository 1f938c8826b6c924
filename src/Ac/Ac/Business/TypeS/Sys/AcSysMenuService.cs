using Ac.Model.S3;
using Ac.Model.System.Permission;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Business.TypeS.Sys
{
    /// <summary>
    /// 总账菜单：the menu rows of Ac_Sys_Menu in the ERP's menu form (S3Sys_Menu_Dto).
    /// </summary>
    public class AcSysMenuService
    {
        /// <summary>
        /// 所有菜单. Ac_Sys_Menu holds no right id, so LimitID keeps its default -1.
        /// </summary>
        public List<S3Sys_Menu_Dto> GetSysAllMenu()
        {
            return DbManger.Queryable<Ac_Sys_Menu_Db>().ToList().Select(p => new S3Sys_Menu_Dto
            {
                ID = p.ID,
                MenuID = p.MenuID,
                ParentID = p.ParentID,
                IsParent = p.IsParent,
                leveal = p.Level,
                Tabord = p.SortId,
                Caption = p.Caption,
                WebUrl = p.PagePath,
                OpenType = p.OpenWith
            }).ToList();
        }

        /// <summary>
        /// 菜单排序：by level, then parent, then the order among siblings.
        /// </summary>
        public List<S3Sys_Menu_Dto> Sort(List<S3Sys_Menu_Dto> menus)
        {
            return menus.OrderBy(p => p.leveal).ThenBy(p => p.ParentID).ThenBy(p => p.Tabord).ToList();
        }
    }
}
