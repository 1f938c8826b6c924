using System;
using System.Data;
using Galbenia.Web.Caches;
using Galbenia.Web.Constants;
using Galbenia.Web.DataSources;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A data source that loads all its rows once (DoQuery) and keeps them; the grid's filter
    /// and sort orders are applied to the kept rows, and a page is cut from the result. New query
    /// parameters or InvalidateCache load the rows again.
    /// </summary>
    [Serializable]
    public abstract class DbPagerDataSourceBase : CustomDbPagerDataSource
    {
        [NonSerialized]
        private DataTable table;
        [NonSerialized]
        private DataView view;

        protected DbPagerDataSourceBase(string connectionString)
            : base(connectionString)
        {
        }

        protected DbPagerDataSourceBase()
            : base("")
        {
        }

        public abstract object GetQueryParams();

        protected abstract DataTable DoQuery(DbHelper dbHelper);

        protected DbHelper CreateDbHelper(string connectionString, bool fieldNameIgnoreCase)
        {
            return new DbHelper(connectionString, fieldNameIgnoreCase) { IsSelecting = true };
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            this.InvalidateCache();
        }

        public override void SetFilter(DataFilter filter)
        {
            base.SetFilter(filter);
            this.view = null;
        }

        public override void SetOrders(DataOrder[] orders)
        {
            base.SetOrders(orders);
            this.view = null;
        }

        public override void InvalidateCache()
        {
            base.InvalidateCache();
            this.table = null;
            this.view = null;
        }

        /// <summary>
        /// The loaded rows; with useFilter, only those the filter keeps, in the sort order.
        /// </summary>
        protected DataTable GetQueryData(bool useFilter)
        {
            if (this.table == null)
                this.table = this.LoadTable();
            return useFilter ? this.GetView().ToTable() : this.table;
        }

        /// <summary>
        /// The loaded rows, for a caller outside the grid; with useFilter, those the grid's filter
        /// keeps, in its sort order.
        /// </summary>
        public DataTable GetQuery(bool useFilter = true)
        {
            return this.GetQueryData(useFilter);
        }

        /// <summary>
        /// The kept rows as the grid shows them: those the filter keeps, in the sort order.
        /// </summary>
        protected DataTable QueryCache()
        {
            return this.GetQueryData(true);
        }

        private DataTable LoadTable()
        {
            using (DbHelper dbHelper = this.CreateDbHelper())
            {
                DataTable result = this.DoQuery(dbHelper) ?? new DataTable();
                if (this is IPagerDataAfterLoad)
                    result = ((IPagerDataAfterLoad)this).AfterLoad(dbHelper, result) ?? new DataTable();
                if (this.ExistsReportFormula && Settings.IFormulaProvider != null)
                    result = Settings.IFormulaProvider.GetReportFormulaData(result, this.GridExpandInfoId, this.ColumnData);
                return result;
            }
        }

        private DataView GetView()
        {
            if (this.view == null)
            {
                DataTable source = this.GetQueryData(false);
                var dataView = new DataView(source);
                dataView.RowFilter = this.GetDataViewFilter(source) ?? string.Empty;
                dataView.Sort = this.GetDataViewSort() ?? string.Empty;
                _DataTableInfo info = TableFilterCache.GetInfo(GalbeniaConstants.GetDataTableName(this.UserIdentifier, this.PagerId));
                info.Sort = dataView.Sort;
                info.RowFilter = dataView.RowFilter;
                this.view = dataView;
            }
            return this.view;
        }

        public override int GetItemCount()
        {
            this.GetQueryData(false);
            return this.GetView().Count;
        }

        /// <summary>
        /// The rows first .. first+count-1 after filter and sort; a negative count gives all rows
        /// from first on.
        /// </summary>
        public override object GetItemList(int first, int count)
        {
            this.GetQueryData(false);
            DataTable rows = this.GetView().ToTable();
            if (count < 0)
                count = rows.Rows.Count;
            return DbHelper.DataTableToItemList(rows, first, count);
        }

        /// <summary>
        /// The summary items, those without a value summed over the rows the filter keeps.
        /// </summary>
        public override SummaryItemCollection ExportSummaryItems(SummaryItemCollection items)
        {
            base.ExportSummaryItems(items);
            DataTable rows = this.GetQueryData(true);
            foreach (SummaryItem item in items)
            {
                if (item.Value == null && rows.Columns.Contains(item.DataField))
                {
                    decimal total = 0;
                    foreach (DataRow row in rows.Rows)
                    {
                        if (!(row[item.DataField] is DBNull))
                            total += Convert.ToDecimal(row[item.DataField]);
                    }
                    item.Value = total;
                }
            }
            return items;
        }

        /// <summary>
        /// The grid's sort orders are applied to the loaded rows.
        /// </summary>
        public bool UseMemorySort { get; set; } = Settings.DbPagerDataSourceDefaultUseMemorySort;

        /// <summary>
        /// The loaded rows, unfiltered (their columns, for a source whose columns come from the query).
        /// </summary>
        public DataTable QueryData
        {
            get { return this.GetQueryData(false); }
        }

        protected DbHelper CreateDbHelper(string connectionString)
        {
            return this.CreateDbHelper(connectionString, this.FieldNameIgnoreCase);
        }
    }
}
