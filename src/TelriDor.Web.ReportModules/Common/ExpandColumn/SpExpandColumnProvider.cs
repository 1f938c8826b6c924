/*
 * Provides a report data source that pages rows downward and customer columns sideways, with
 * column expansion done one ColumnExpandInfo at a time. Arguments arrive either typed or as a hash
 * converted to TQueryArgument. The typed setter resets column paging to page 0 with size 5.
 * DoQuery returns an empty table while IsFirstQuery is true. Otherwise it calls the overridable
 * Query(first, count) and then HandleExpandDataSource to compute DtBeginIndex and DtEndIndex.
 * GetItemCount reads the count kept in Count by SetItemCount, while DoSum reads rowCount, which
 * DoQuery resets.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System.Data;

namespace TelriDor.Web.ReportModules.Common.ExpandColumn
{
    /// <summary>
    /// Subclasses provide rows by overriding Query(first, count) and shape columns in ExpandColumn,
    /// whose base body is empty.
    /// </summary>
    [Serializable]
    public abstract class SpExpandColumnProvider<TQueryArgument> : SpPagerDataSource<TQueryArgument>, IPagerDataColumnExpand
        where TQueryArgument : new()
    {
        /// <summary>
        /// Item count stored under intRowCount. It stays null until SetItemCount is called, and
        /// GetItemCount then yields 0.
        /// </summary>
        protected IHashObject Count;
        protected TQueryArgument queryParams { get; set; }
        [Obsolete]
        public sealed override void SetQueryParams(IHashObject argument)
        {
            base.SetQueryParams(argument);
            // Only a non-empty hash is converted and forwarded. Null or empty input keeps the
            // current queryParams and column paging.
            if (argument != null && argument.Count > 0)
            {
                SetQueryParams(JavaScriptSerializer.CreateInstance().ConvertToType<TQueryArgument>(argument));
            }
        }

        /// <summary>
        /// 客户数量
        /// </summary>
        protected int CustomerCount { get; set; }

        /// <summary>
        /// 实际客户列数
        /// </summary>
        protected int CustomerColCount { get; set; }

        /// <summary>
        /// 客户起始下标
        /// </summary>
        protected int CustomerStartIndex { get; set; }
        /// <summary>
        /// 当前动态列页面下标
        /// </summary>
        protected int ColumnPageIndex { get; set; }
        /// <summary>
        /// 动态列分页大小
        /// </summary>
        protected int ColumnPageSize { get; set; }
        /// <summary>
        /// datatable开始下标
        /// </summary>
        protected int DtBeginIndex { get; set; }
        /// <summary>
        /// datatable结束下标
        /// </summary>
        protected int DtEndIndex { get; set; }

        /// <summary>
        /// 非定制化客户所占列数
        /// </summary>
        protected int ColumnCount { get; set; }

        /// <summary>
        /// True blocks both querying in DoQuery and range calculation in HandleExpandDataSource. It
        /// defaults to true through the constructor, so data appears only after it is cleared.
        /// </summary>
        protected bool IsFirstQuery { get; set; }

        private IHashObject rowCount = new HashObject();

        /// <summary>
        /// Sets queryParams without the typed SetQueryParams, so ColumnPageSize and ColumnPageIndex
        /// remain 0 until that method runs.
        /// </summary>
        protected SpExpandColumnProvider(string connectionString, TQueryArgument argument, bool isFirstQuery = true)
        {
            queryParams = argument;
            IsFirstQuery = isFirstQuery;
        }

        [Obsolete]
        protected sealed override System.Data.DataTable DoQuery(int first, int count)
        {
            // Done before the first-query check, so DoSum sees 0 on every call path.
            rowCount = new HashObject { { "intRowCount", 0 } };
            if (IsFirstQuery)
            {
                return new System.Data.DataTable();
            }
            DataTable dt = new System.Data.DataTable();
            // The default Query(first, count) yields null. That null is passed to
            // HandleExpandDataSource and returned unchanged.
            dt = Query(first, count);
            HandleExpandDataSource(dt);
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
        public override int GetItemCount()
        {
            if (Count == null)
            {
                return 0;
            }
            return Count.GetValue<int>("intRowCount");
        }

        protected void SetItemCount(int count)
        {
            Count = new HashObject { { "intRowCount", count } };
        }
        /// <summary>
        /// Each typed assignment sends sideways paging back to page 0 with size 5. Overrides must
        /// call the base method to keep this reset.
        /// </summary>
        public virtual void SetQueryParams(TQueryArgument argument)
        {
            queryParams = argument;
            //设置分页大小控件的分页大小
            ColumnPageSize = 5;
            //从第一页开始分页
            ColumnPageIndex = 0;
        }

        public virtual void ExpandColumn(ColumnExpandInfo info)
        {

        }

        /// <summary>
        /// 处理扩展数据源
        /// </summary>
        /// <remarks>根据当前分页索引和分页大小，</remarks>
        /// <param name="dt"></param>
        public virtual void HandleExpandDataSource(DataTable dt)
        {
            if (!IsFirstQuery)
            {
                int intPageIndex = ColumnPageIndex;//从第0页开始分页
                int intPageSize = ColumnPageSize;//列分页大小
                int intCustomerCount = CustomerCount;

                // The range always begins at CustomerStartIndex and grows with every page up to
                // the current one, each page holding ColumnPageSize × CustomerCount columns.
                // Example: page index 0, size 5, 3 customers and start 2 give ie = 1×5×3−1 = 14,
                // so DtBeginIndex is 2 and DtEndIndex is 16.
                int ie = (intPageIndex + 1) * intPageSize * intCustomerCount - 1;
                DtBeginIndex = CustomerStartIndex;
                DtEndIndex = CustomerStartIndex + ie;

                if (dt != null && dt.Columns.Count > 0)
                {
                    // Capping uses the column count itself, so 16 becomes 10 for a 10-column
                    // table. When the table is null or has no columns, the uncapped end stays and
                    // CustomerColCount is not touched.
                    if (DtEndIndex > dt.Columns.Count)
                    {
                        DtEndIndex = dt.Columns.Count;
                    }
                    // A zero CustomerCount or ColumnPageSize makes the divisor 0, so the page count stays 0.
                    decimal divisor = Convert.ToDecimal(ColumnPageSize * CustomerCount);
                    decimal da = divisor == 0 ? 0 : Convert.ToDecimal(ColumnCount * CustomerCount) / divisor;// 总页数
                    CustomerColCount = ColumnCount;
                }
            }
        }

        /// <summary>
        /// Sends back an empty sum row with the item count taken from rowCount, not from Count.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount");
            return new HashObject();
        }
    }
}
