using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A tree built from a table's rows: a row is a child of the row whose id is its parent id,
    /// and the rows whose parent id is rootId are the top nodes (without rootId, the rows whose
    /// parent is no row of the table). Each node shows the text field and carries the row.
    /// </summary>
    public class DbTreeDataSource : TreeNodeData
    {
        public DbTreeDataSource(DataTable table, string textFieldName, string idFieldName, string parentIdFieldName)
            : this(null, table, textFieldName, idFieldName, parentIdFieldName, null)
        {
        }

        public DbTreeDataSource(DataTable table, string textFieldName, string idFieldName, string parentIdFieldName, object rootId)
            : this(null, table, textFieldName, idFieldName, parentIdFieldName, rootId)
        {
        }

        /// <param name="rootNode">Gets the top nodes in place of this source.</param>
        public DbTreeDataSource(ITreeNode rootNode, DataTable table, string textFieldName, string idFieldName, string parentIdFieldName, object rootId)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            var byParent = new Dictionary<string, List<DataRow>>();
            foreach (DataRow row in table.Rows)
            {
                string parentId = Convert.ToString(row[parentIdFieldName]);
                if (!byParent.TryGetValue(parentId, out var rows))
                    byParent[parentId] = rows = new List<DataRow>();
                rows.Add(row);
            }
            IEnumerable<DataRow> top;
            if (rootId != null)
            {
                top = byParent.TryGetValue(rootId.ToString(), out var rows) ? rows : new List<DataRow>();
                byParent.Remove(rootId.ToString());
            }
            else
            {
                var ids = new HashSet<string>(table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[idFieldName])));
                top = table.Rows.Cast<DataRow>().Where(r => !ids.Contains(Convert.ToString(r[parentIdFieldName]))).ToList();
            }
            AddNodes(rootNode ?? this, top, byParent, textFieldName, idFieldName);
        }

        /// <summary>
        /// Each parent's rows are taken once, so a cycle in the table ends.
        /// </summary>
        private static void AddNodes(ITreeNode parent, IEnumerable<DataRow> rows, Dictionary<string, List<DataRow>> byParent, string textFieldName, string idFieldName)
        {
            foreach (DataRow row in rows)
            {
                var node = new TreeNodeData(Convert.ToString(row[textFieldName]), DbHelper.DataRowToObject(row));
                parent.ChildNodes.Add(node);
                string id = Convert.ToString(row[idFieldName]);
                if (byParent.TryGetValue(id, out var children))
                {
                    byParent.Remove(id);
                    AddNodes(node, children, byParent, textFieldName, idFieldName);
                }
            }
        }
    }
}
