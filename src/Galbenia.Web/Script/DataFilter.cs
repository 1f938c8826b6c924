/*
 * Holds a set of filter items plus an append flag, and renders the items into a SQL condition
 * through ToString(DbHelper).
 */
namespace Galbenia.Web.Script {
	using System;
	using System.Text;
	
	[Serializable]
	public sealed class DataFilter {
		
		private DataFilterItem[] items;
		private bool append;

		public DataFilter(DataFilterItem[] items, bool append) {
			this.items = items;
			this.append = append;
		}

		public DataFilterItem[] Items {
			get {
				return this.items;
			}
		}

		public bool Append {
			get {
				return this.append;
			}
		}

		/// <summary>
		/// Wraps the SQL of each valid item in parentheses and joins them with AND, skipping
		/// invalid items. Example: items giving a=1 and b&gt;2 produce "(a=1) AND (b&gt;2)"; with
		/// no valid items the result is an empty string.
		/// </summary>
		public string ToString(DbHelper db) {
			StringBuilder builder = new StringBuilder();
			foreach (DataFilterItem item in this.items) {
				if (!item.IsValid) {
					continue;
				}
				string expr = item.GetSqlExpr(db);
				if (builder.Length > 0) {
					builder.Append(" AND ");
				}
				builder.AppendFormat("({0})", expr);
			}
			return builder.ToString();
		}
	}
}
