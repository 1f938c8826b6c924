namespace TelriDor.Web.Menus
{
    /// <summary>
    /// Supplies the whole menu tree as one Galbenia.Web root node.
    /// </summary>
    public interface IMenu
    {
        Galbenia.Web.Script.RootMenuNode GetMenus();
    }
}
