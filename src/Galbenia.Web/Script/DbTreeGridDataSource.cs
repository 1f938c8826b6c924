using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A DbPagerDataSource&lt;T&gt; whose rows form a tree: each row's ExpandParentIDField holds
    /// its parent's ExpandIDField, and the top rows' parent is ExpandRootValue.
    /// </summary>
    [Serializable]
    public abstract class DbTreeGridDataSource<T> : DbPagerDataSource<T>, ITreeGridPagerDataSource where T : new()
    {
        protected DbTreeGridDataSource(string expandIDField, string expandParentIDField, object expandRootValue)
        {
            if (string.IsNullOrEmpty(expandIDField) || string.IsNullOrEmpty(expandParentIDField) || expandRootValue == null)
            {
                throw new Exception("DbTreeGridDataSource必须指定expandIDField、expandParentIDField、expandRootValue参数，不能为空.");
            }
            this.ExpandIDField = expandIDField;
            this.ExpandParentIDField = expandParentIDField;
            this.ExpandRootValue = expandRootValue;
        }

        public string ExpandIDField { get; set; }

        public string ExpandParentIDField { get; set; }

        public object ExpandRootValue { get; set; }
    }
}
