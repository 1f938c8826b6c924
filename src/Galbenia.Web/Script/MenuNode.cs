using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A menu item that a page hands to its template (Context["menus"]): a caption, the page it
    /// opens or the client function it calls with Param, and its child items.
    /// </summary>
    public class MenuNode
    {
        public MenuNode(string caption)
        {
            Caption = caption;
            Children = new List<MenuNode>();
        }

        public string Caption { get; set; }

        /// <summary>
        /// A separator goes before this item.
        /// </summary>
        public bool BeginGroup { get; set; }

        public string ShowPage { get; set; }

        public string OnClick { get; set; }

        public object Param { get; set; }

        public List<MenuNode> Children { get; private set; }

        public void AddChild(MenuNode node)
        {
            Children.Add(node);
        }
    }
}
