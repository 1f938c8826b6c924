namespace Galbenia.Web.Script
{
    /// <summary>
    /// A tree node built in code.
    /// </summary>
    public class TreeNodeData : ITreeNode
    {
        private readonly TreeNodeCollection childNodes = new TreeNodeCollection();

        public TreeNodeData()
        {
        }

        public TreeNodeData(string text, object data)
        {
            this.Text = text;
            this.Data = data;
        }

        public string Text { get; set; }

        public object Data { get; set; }

        public TreeNodeCollection ChildNodes
        {
            get { return this.childNodes; }
        }

        /// <summary>
        /// Adds a child node with this text and no data, and returns it.
        /// </summary>
        public TreeNodeData AddChild(string text)
        {
            var node = new TreeNodeData(text, null);
            this.childNodes.Add(node);
            return node;
        }

        public void AddChild(ITreeNode node)
        {
            this.childNodes.Add(node);
        }
    }
}
