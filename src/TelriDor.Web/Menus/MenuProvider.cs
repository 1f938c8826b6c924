/*
 * Reads every menu row in one database round trip and disposes the context before any tree
 * building. The tree is then assembled in memory from the DataTable: each row becomes a MenuNode
 * with its caption as text and its name as the page to show.
 */
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Menus
{
    /// <summary>
    /// 菜单: 按登录职员读取账套的菜单(Web_QueryMenu), 依 parentid 建成菜单树, 同级按 tabord 排
    /// </summary>
    public class MenuProvider : IMenu
    {
        public RootMenuNode GetMenus()
        {
            DataTable table;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@EID", SessionManager.EID);
                param.Add("@UseWLT", CompanyConfigSettings.UseWLT ? 1 : 0);
                table = db.QueryDataTable("Web_QueryMenu", param, commandType: CommandType.StoredProcedure);
            }
            var root = new RootMenuNode();
            var menuIDs = table.Rows.Cast<DataRow>().Select(row => row["menuid"].ToString()).ToList();
            // The top level is any row whose parentid matches no menuid in the result, so a row
            // whose parent is absent is lifted to the top rather than dropped.
            foreach (DataRow row in table.Select("", "tabord").Where(row => !menuIDs.Contains(row["parentid"].ToString())))
            {
                root.AddChild(CreateNode(table, row));
            }
            return root;
        }

        private static MenuNode CreateNode(DataTable table, DataRow row)
        {
            var node = new MenuNode(row["caption"].ToString()) { ShowPage = row["name"].ToString() };
            // The filter text is built from the value, so menuid 12 gives parentid=12. The
            // parentid links must not form a loop, or this recursion never ends.
            foreach (DataRow child in table.Select("parentid=" + row["menuid"], "tabord"))
            {
                node.AddChild(CreateNode(table, child));
            }
            return node;
        }
    }
}
