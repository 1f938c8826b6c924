/*
 * Base for grid data sources whose columns are paged sideways. The first DoQuery returns an empty
 * table without a database call and clears the first-query flag. Later calls run the subclass
 * Query and then work out the visible column window from the column page index, page size and
 * CustomerCount. Subclasses report totals through SetItemCount, which GetItemCount reads back.
 * Filters arrive either typed or as an IHashObject converted by the serializer.
 */
using System;
using System.Linq;
using System.Data;
using Galbenia.Web.UI.Collection;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Common.ExpandColumn
{
    /// <summary>
    /// 展开列的公用基类
    /// </summary>
    [Serializable()]
    public abstract class ExpandColumnProvider<TQueryArgument> : GridCollectionPagerDataSource<TQueryArgument> where TQueryArgument : new()
    {
        /// <summary>
        /// 查询参数对象
        /// </summary>
        protected TQueryArgument queryParams { get; set; }

        /// <summary>
        /// Sealed so that subclasses deal with typed arguments only. After the base call, a
        /// non-empty hash is converted to TQueryArgument and forwarded. A null or empty hash leaves
        /// the typed filters unchanged.
        /// </summary>
        [Obsolete]
        public sealed override void SetQueryParams(IHashObject argument)
        {
            base.SetQueryParams(argument);
            if (argument != null && argument.Count > 0)
            {
                SetQueryParams(JavaScriptSerializer.CreateInstance().ConvertToType<TQueryArgument>(argument));
            }
        }

        /// <summary>
        /// Stays null until SetItemCount runs, and GetItemCount returns 0 while it is null.
        /// </summary>
        protected IHashObject Count;// 累计

        /// <summary>
        /// 每一行对象的列数
        /// </summary>
        protected int CustomerCount { get; set; }
        /// <summary>
        /// 动态分页每行数据的列数量
        /// </summary>
        protected int CustomerColCount { get; set; }
        /// <summary>
        /// 数据库返回的数据列集合的起始索引
        /// </summary>
        protected int CustomerStartIndex { get; set; }
        /// <summary>
        /// 列集合的页索引
        /// </summary>
        protected int ColumnPageIndex { get; set; }
        /// <summary>
        /// 列集合的页大小
        /// </summary>
        protected int ColumnPageSize { get; set; }
        /// <summary>
        /// dataTable的列的起始索引
        /// </summary>
        protected int DtBeginIndex { get; set; }
        /// <summary>
        /// dataTable的列的最后索引
        /// </summary>
        protected int DtEndIndex { get; set; }
        /// <summary>
        /// 是否首次查询，为了提高首次查询速度
        /// </summary>
        protected bool IsFirstQuery { get; set; }

        /// <summary>
        /// 展开列的公用基类
        /// </summary>
        protected ExpandColumnProvider(string connectionString,TQueryArgument argument,bool isFirstQuery = true)
            : base(null)
        {
            this.queryParams = argument;
            // Defaults to true, so the first query is skipped unless the subclass passes false.
            this.IsFirstQuery = isFirstQuery;
        }

        protected sealed override DataTable DoQuery()
        {
            // Example: a new instance with the default flag returns an empty table on the first
            // call and queries the database from the second call on.
            if (this.IsFirstQuery)
            {
                this.IsFirstQuery = false;
                return new DataTable();
            }

            var dt = new DataTable();
            // The parameterless Query is the one used here. Its base version returns null, which
            // HandleExpandDataSource tolerates.
            dt = Query();

            this.HandleExpandDataSource(dt);

            return dt;
        }

        protected virtual DataTable Query()
        {
            return null;
        }

        protected virtual DataTable Query(int first, int count)
        {
            return null;
        }

        /// <summary>
        /// 获取记录数量
        /// </summary>
        /// <returns>记录数量</returns>
        public override int GetItemCount()
        {
            if (this.Count == null)
            {
                return 0;
            }
            // Reads the intRowCount key that SetItemCount writes.
            return this.Count.GetValue<int>("intRowCount");
        }

        /// <summary>
        /// 设置记录数量
        /// </summary>
        /// <param name="count">记录数量</param>
        protected void SetItemCount(int count)
        {
            this.Count = new HashObject()
            {
                { "intRowCount", count }
            };
        }

        /// <summary>
        /// 里面对动态列的列和数据大小进行设置
        /// </summary>
        /// <param name="argument">查询参数</param>
        public virtual void SetQueryParams(TQueryArgument argument)
        {
            this.queryParams = argument;
            // Each new set of filters resets column paging to the first page of five.
            this.ColumnPageSize = 5;
            this.ColumnPageIndex = 0;
        }

        public override void ExpandColumn(ColumnExpandInfo info)
        {
        }

        public virtual void HandleExpandDataSource(DataTable dt)
        {
            // This guard matters only when the method is called directly, because DoQuery clears
            // the flag before calling it.
            if (!IsFirstQuery)
            {
                // Example: page index 1, page size 5, CustomerCount 3 and start index 4 give index
                // 15 and lastIndex 29, so DtBeginIndex is 19 and DtEndIndex is 33.
                int index = this.ColumnPageIndex * this.ColumnPageSize * this.CustomerCount;
                int lastIndex = ((this.ColumnPageIndex + 1) * this.ColumnPageSize * this.CustomerCount) - 1;
                this.DtBeginIndex = CustomerStartIndex + index;
                this.DtEndIndex = CustomerStartIndex + lastIndex;
                if (dt != null && dt.Columns.Count > 0)
                {
                    // The end index is clamped to the column count, so it can equal one past the
                    // last column index.
                    if (DtEndIndex > dt.Columns.Count)
                    {
                        DtEndIndex = dt.Columns.Count;
                    }
                    // Integer division drops a partial group: 34 columns, start index 4 and
                    // CustomerCount 3 give 10. If CustomerCount is 0, this throws
                    // DivideByZeroException.
                    this.CustomerColCount = (dt.Columns.Count - this.CustomerStartIndex) / this.CustomerCount;
                }
            }
        }
    }
}
