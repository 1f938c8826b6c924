using System;
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A data source whose stored procedure returns one page at a time together with the total
    /// row count (DoQuery).
    /// </summary>
    [Serializable]
    public abstract class SpPagerDataSourceBase : CustomDbPagerDataSource, IPagerDataSourceGetQueryParams
    {
        private int itemCount = -1;

        protected SpPagerDataSourceBase(string connectionString)
            : base(connectionString)
        {
        }

        public abstract object GetQueryParams();

        /// <summary>
        /// The rows first .. first+count-1; itemCount is the number of all rows.
        /// </summary>
        protected abstract DataTable DoQuery(DbHelper dbHelper, int first, int count, out int itemCount);

        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            this.itemCount = -1;
        }

        public override void InvalidateCache()
        {
            base.InvalidateCache();
            this.itemCount = -1;
        }

        public DataTable GetDataTable(int first, int count)
        {
            using (DbHelper dbHelper = this.CreateDbHelper())
            {
                return this.DoQuery(dbHelper, first, count, out this.itemCount);
            }
        }

        public override int GetItemCount()
        {
            if (this.itemCount < 0)
                this.GetDataTable(0, 1);
            return this.itemCount;
        }

        public override object GetItemList(int first, int count)
        {
            DataTable table = this.GetDataTable(first, count);
            return DbHelper.DataTableToItemList(table, 0, table.Rows.Count);
        }
    }
}
