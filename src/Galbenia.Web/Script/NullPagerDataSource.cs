/*
 * Implements IPagerDataSource as an empty source. The export methods return new empty collections,
 * the item count is always zero, and cache invalidation does nothing. The settable properties only
 * store values, with strings defaulting to empty and the column dictionary to a new empty one.
 */
using System.Collections.Generic;
using System.Web;
using Galbenia.Exceptions;
using System.Data;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Entity;
using Galbenia.Web.Models;

namespace Galbenia.Web.Script;

public class NullPagerDataSource : IPagerDataSource
{
	private Dictionary<string, ColumnDetail> _columnData = new Dictionary<string, ColumnDetail>();

	public Dictionary<string, ColumnDetail> ColumnData
	{
		get => this._columnData;
		set => this._columnData = value;
	}
	public string PagerId { get; set; } = "";
	public string GridExpandInfoId { get; set; } = "";

	public bool HasReportFormula { get; set; }
	public bool ForeceFromCache { get; set; }
	public bool ExistsReportFormula { get; set; }
	public bool IsReporting { get; set; }
	public bool RealRowItemCount { get; set; }

	public string PageUrl { get; set; } = "";
	public string UserIdentifier { get; set; } = "";
	public bool ShowBaseInfoExpand { get; set; }
	public bool? SkipLoadQuery { get; set; }
	public bool NeedSummary { get; set; }

	public List<ColumnsInfo> ExportList( List<ColumnsInfo> list, _ScriptDbItemList dataList )
	{
		return new List<ColumnsInfo>();
	}

	public SummaryItemCollection ExportSummaryItems( SummaryItemCollection items )
	{
		return new SummaryItemCollection();
	}

	public int GetItemCount()
	{
		return 0;
	}

	/// <summary>
	/// first and count are ignored; each call builds a new DataTable with no columns or rows, so
	/// callers may change it freely.
	/// </summary>
	public object GetItemList( int first, int count )
	{
		var dt = new DataTable();
		return dt;
	}

	public void InvalidateCache()
	{
	}
}
