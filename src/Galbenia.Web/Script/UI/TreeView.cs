using System.Linq;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// The tree control (page renderer stand-in): it gives a tree's nodes as data for the page's
    /// script.
    /// </summary>
    public class TreeView : ScriptControl
    {
        /// <summary>
        /// The node's child nodes, each as { text, data, childNodes }.
        /// </summary>
        public static IHashObjectList GetNodeScriptData(ITreeNode node)
        {
            return new HashObjectList(node.ChildNodes.Select(child => (IHashObject)new HashObject(
                new[] { "text", "data", "childNodes" },
                new object[] { child.Text, child.Data, GetNodeScriptData(child) })));
        }
    }
}
