namespace Galbenia.Web.Script
{
    /// <summary>
    /// The top of a menu tree: a node without caption whose children are the menus.
    /// </summary>
    public class RootMenuNode : MenuNode
    {
        public RootMenuNode()
            : base(string.Empty)
        {
        }
    }
}
