/*
 * Contract for a named menu source: GetData takes a DataTable, a root id and settings, and returns
 * a DataTable.
 */
using System.Data;
using System.Collections.Generic; 

namespace Galbenia.CalbeLix.Extensioins.Menus
{
    /// <summary>
    /// 界面菜单
    /// </summary>
    public interface IPlugInMenus
    {
        DataTable GetData(DataTable dt, int rootID, IDictionary<string, object> settings);
        string PlugInMenuName();
    }
}
