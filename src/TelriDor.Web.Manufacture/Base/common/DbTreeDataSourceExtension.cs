/*
 * Builds a tree of nodes from a flat DataTable in which each row names its parent, optionally
 * narrowed by a second parent column. The constructor checks and stores the column names. Init
 * then groups rows by parent key in tableCache, and InitNode walks that cache recursively from the
 * root key, attaching one DbTreeNodeData per row. Init and InitNode build keys in matching shapes,
 * and the cache is consumed as keys are visited.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.Manufacture.Base.common
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Galbenia.Web.Script;

    /// <summary>
    /// 提供一个通用的从数据库表绑定生成树控件数据的树数据源。
    /// </summary>
    /// <remarks>
    /// 树节点关系定义在同一个表中，具有父子节点之间的父引用关系。
    /// </remarks>
    public class DbTreeDataSourceExtension : DbTreeDataSource
    {
        private ITreeNode rootNode;
        private DataTable table;
        /// <summary>
        /// Set only when a second parent column name is given; it switches every key to the joined
        /// form with an underscore.
        /// </summary>
        private bool HasParParent = false;
        private string textFieldName;
        private string idFieldName;
        private string parentIdFieldName;
        private string parentParentIdFieldName;
        private string rootId;
        private string rootParId;
        /// <summary>
        /// Maps a parent key to the rows under it; filled in Init and drained by InitNode.
        /// </summary>
        private IDictionary<string, IList<DataRow>> tableCache;
        /// <summary>
        /// Builds the tree directly under this data source, with no separate root node.
        /// </summary>
        public DbTreeDataSourceExtension(DataTable table, string textFieldName, string idFieldName, string parentIdFieldName, string parentParentIdFieldName, object rootId, object rootParId)
            : this(null, table, textFieldName, idFieldName, parentIdFieldName, parentParentIdFieldName, rootId, rootParId)
        {

        }

        private TreeNodeCollection childNodes = new TreeNodeCollection();
        public DbTreeDataSourceExtension(ITreeNode rootNode, DataTable table, string textFieldName, string idFieldName, string parentIdFieldName, string parentParentIdFieldName, object rootId, object rootParId)
            : base(rootNode, table, textFieldName, idFieldName, parentIdFieldName, rootId)
        {
            this.rootNode = rootNode;
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (string.IsNullOrEmpty(textFieldName))
            {
                throw new ArgumentNullException("textFieldName");
            }

            if (string.IsNullOrEmpty(idFieldName))
            {
                throw new ArgumentNullException("idFieldName");
            }

            if (string.IsNullOrEmpty(parentIdFieldName))
            {
                throw new ArgumentNullException("parentIdFieldName");
            }

            if (rootId == null)
            {
                throw new ArgumentNullException("rootId");
            }

            this.rootId = rootId.ToString();
            this.table = table;
            this.textFieldName = textFieldName;
            this.idFieldName = idFieldName;
            this.parentIdFieldName = parentIdFieldName;
            // The second parent column is optional; when it is given, rootParId must also be
            // non-null because it is stringified here.
            if (!string.IsNullOrEmpty(parentParentIdFieldName))
            {
                this.parentParentIdFieldName = parentParentIdFieldName;
                this.rootParId = rootParId.ToString();
                HasParParent = true;
            }
            Init();
        }
        private void Init()
        {
            tableCache = new Dictionary<string, IList<DataRow>>();
            // 使用父节点Id值缓存数据库表内容
            foreach (DataRow row in table.Rows)
            {
                string pid = row[parentIdFieldName].ToString();
                if (HasParParent)
                {
                    string parId = row[parentParentIdFieldName].ToString();
                    // In two-column mode a row is cached under parent_secondparent; for example
                    // parid 12 and second parent 3 give the key 12_3.
                    pid = $"{pid}_{parId}".Trim(',');
                }
                IList<DataRow> rows = tableCache.ContainsKey(pid) ? tableCache[pid] : null;

                if (rows == null)
                {
                    rows = new List<DataRow>();
                    tableCache[pid] = rows;
                }

                rows.Add(row);
            }

            // The root key gets the suffix only when a second parent column is given, so it
            // matches the cache keys built above.
            if (HasParParent)
            {
                rootId = $"{rootId}_{rootParId}";
            }

            // 从根节点开始生成相关子树
            for (int i = ChildNodes.Count - 1; i >= 0; i--)
            {
                // Removing from the last index down leaves the unvisited lower indices in place,
                // so ChildNodes is fully emptied before the tree is rebuilt.
                ChildNodes.RemoveAt(i);
            }

            // Nodes go under the supplied root node when there is one, otherwise directly under
            // this data source.
            ITreeNode parentNode = rootNode ?? this;
            InitNode(parentNode, rootId);
        }

        // 递归按照父节点从数据库表中生成相关的子树
        private void InitNode(ITreeNode node, string parentId)
        {
            IList<DataRow> children = tableCache.ContainsKey(parentId) ? tableCache[parentId] : null;
            // Removing the key once read means each cached group is attached at most once, so a
            // row that is its own ancestor cannot make the recursion repeat forever.
            tableCache.Remove(parentId);
            if (children != null)
            {
                foreach (DataRow row in children)
                {
                    DbTreeNodeData data = new DbTreeNodeData(row, textFieldName);
                    var id = row[idFieldName].ToString();
                    if (HasParParent)
                    {
                        // A node's lookup key pairs its id with its own parent id. It therefore
                        // finds the rows whose parent column equals this id and whose second
                        // parent column equals this node's parent. For example, row id 7 under
                        // parent 12 looks up 7_12.
                        var parId = row[parentIdFieldName].ToString();
                        id = $"{id}_{parId}".Trim(',');
                    }
                    InitNode(data, id);
                    // Each child's subtree is built before the child is attached, and children
                    // keep the table's row order.
                    node.ChildNodes.Add(data);
                }
            }
        }

        internal class DbTreeNodeData : TreeNodeData
        {
            /// <summary>
            /// The text column must hold a string, since a DBNull or other type fails the cast; the
            /// whole row also becomes the node's data object.
            /// </summary>
            public DbTreeNodeData(DataRow row, string textFieldName)
                : base((string)row[textFieldName], DbHelper.DataRowToObject(row))
            {
            }
        }
    }
}
