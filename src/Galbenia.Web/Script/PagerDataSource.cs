using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.DataSources;
using Galbenia.Web.Entity;
using Galbenia.Web.Models;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The base of a grid's data source: it takes the query parameters, the sort orders and the
    /// filter the grid sends, and gives the row count and the rows of a page.
    /// </summary>
    [Serializable]
    public abstract class PagerDataSource : IPagerDataSource, IPagerDataSummary
    {
        private Dictionary<string, ColumnDetail> columnData = new Dictionary<string, ColumnDetail>();

        public string PagerId { get; set; } = "";
        public string UserIdentifier { get; set; } = "";
        public string PageUrl { get; set; } = "";
        public string GridExpandInfoId { get; set; } = "";
        public bool ShowBaseInfoExpand { get; set; }
        public bool HasReportFormula { get; set; }
        public bool ExistsReportFormula { get; set; }
        public bool ForeceFromCache { get; set; }
        public bool IsReporting { get; set; }
        public bool RealRowItemCount { get; set; }
        public bool? SkipLoadQuery { get; set; }
        public bool NeedSummary { get; set; }

        public Dictionary<string, ColumnDetail> ColumnData
        {
            get { return this.columnData; }
            set { this.columnData = value; }
        }

        /// <summary>
        /// The grid's sort orders, first key first; null when it sorts nothing.
        /// </summary>
        public DataOrder[] Orders { get; set; }

        public DataFilter Filter { get; set; }

        /// <summary>
        /// Only some rows of the grid are being refreshed.
        /// </summary>
        public bool IsPartialRefresh { get; set; }

        public virtual void SetQueryParams(IHashObject queryParams)
        {
        }

        public virtual void SetFilter(DataFilter filter)
        {
            this.Filter = filter;
        }

        /// <summary>
        /// The grid's multi-condition filter, kept beside its filter.
        /// </summary>
        public DataMulFilter MulFilter { get; set; }

        public virtual void SetFilter(DataFilter filter, DataMulFilter dataMulFilter)
        {
            this.MulFilter = dataMulFilter;
            this.SetFilter(filter);
        }

        public virtual void SetOrders(DataOrder[] orders)
        {
            this.Orders = orders;
        }

        public virtual void InvalidateCache()
        {
        }

        public abstract int GetItemCount();

        public abstract object GetItemList(int first, int count);

        /// <summary>
        /// Names the fields whose totals the grid shows.
        /// </summary>
        public virtual void AddSummaryItems(SummaryItemCollection items)
        {
        }

        public virtual List<ColumnsInfo> ExportList(List<ColumnsInfo> list, _ScriptDbItemList dataList)
        {
            return list;
        }

        public virtual SummaryItemCollection ExportSummaryItems(SummaryItemCollection items)
        {
            this.AddSummaryItems(items);
            return items;
        }

        /// <summary>
        /// The query parameters as a T (by name, ignoring case).
        /// </summary>
        protected T ConvertToType<T>(IHashObject queryParams)
        {
            if (queryParams == null)
                return default(T);
            return JavaScriptSerializer.CreateInstance().ConvertToType<T>(queryParams);
        }
    }
}
