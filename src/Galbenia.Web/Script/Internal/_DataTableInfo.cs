/*
 * Per-table view state kept in the session: sort, row filter and a chunk count.
 */
namespace Galbenia.Web.Script.Internal {
	using System;

	[Serializable]
	public sealed class _DataTableInfo {//不要删除前导下划线，编译后ID会发生变化
		public string Sort;
		public string RowFilter;
		public int ChunkCount;
	}
}
