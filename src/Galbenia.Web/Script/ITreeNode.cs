namespace Galbenia.Web.Script
{
    /// <summary>
    /// A node of a tree: its text, its data and its child nodes.
    /// </summary>
    public interface ITreeNode
    {
        string Text { get; }

        object Data { get; }

        TreeNodeCollection ChildNodes { get; }
    }
}
