/*
 * Provides a base for paged stored-procedure sources. DoQuery resets the row count and returns an
 * empty table on the first call when first-skip is on. It then tries QueryExactly and falls back
 * to Query only when that returns null. An exact result's row count is stored in rowCount under
 * intRowCount, which DoSum reports as the item count. SetOrders writes the sort into the query
 * arguments when they implement IPageOrderBy.
 */
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Query.TypedArgumnets;
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.Core.DataProviderQuery
{
    /// <summary>
    /// SpDataProviderBase，是TypedSpPagerDataSource动态页面（JalviTec.DynaPage项目） Report=6页面使用的
    /// 
    /// 改写此类reportName，为INI_FxReportDataSet表的ReportName,页面就可以关联该数据源生成对应SQL的列表
    /// 
    /// </summary>
    [System.Serializable]
    public abstract class SpDataProviderBase<TQueryArgument> : TypedSpPagerDataSource<TQueryArgument> where TQueryArgument : new()
    {
        protected bool IsFirstSkipQuery
        {
            get;
            set;
        }

        protected IDbContextFactory DbContextFactory
        {
            get
            {
                // Resolved from the IoC container on every access, not cached.
                return IocInstance.Resolve<IDbContextFactory>();
            }
        }

        /// <summary>
        /// Excluded from serialization of this Serializable class, so it is null after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        protected DataTable queryDataSource;

        protected SpDataProviderBase(string connectionString, TQueryArgument argument, bool firstSkipQuery = true)
            : base(connectionString)
        {
            this.queryParams = argument;
            IsFirstSkipQuery = firstSkipQuery;
        }

        protected bool IsQueryExactly { get; set; }

        protected sealed override DataTable DoQuery(int first, int count)
        {
            // Reset to 0 on every call so a count from an earlier query never carries over.
            this.rowCount = new HashObject { { "intRowCount", 0 } };
            if (this.IsFirstSkipQuery)
            {
                this.IsFirstSkipQuery = false;
                return new DataTable();
            }

            var result = this.QueryExactly(first, count);
            // IsQueryExactly tells later code whether the last call took the exact path.
            this.IsQueryExactly = false;

            if (result != null)
            {
                this.IsQueryExactly = true;
                // For an exact result the total is the table's own row count, e.g. 37 rows gives
                // intRowCount 37.
                this.rowCount = new HashObject { { "intRowCount", result.Rows.Count } };
                return result;

            }

            // Query results leave intRowCount at 0 unless the subclass calls SetItemCount with the
            // total.
            result = this.Query(first, count);
            return result;
        }



        protected virtual DataTable QueryExactly(int first, int count)
        {
            return null;
        }


        protected virtual DataTable Query(int first, int count)
        {
            return null;
        }

        #region 汇总

        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count comes from rowCount; the returned hash holds no sums.
            itemCount = this.rowCount.GetValue<int>("intRowCount");

            return new HashObject();
        }

        /// <param name="count"></param>
        protected virtual void SetItemCount(int count)
        {
            // Subclasses call this from Query to report the total row count for paging.
            this.rowCount = new HashObject { { "intRowCount", count } };
        }


        #endregion



        public sealed override void AddSummaryItems(SummaryItemCollection items)
        {
            // Fetches the base sums and passes them to the overridable overload, so subclasses
            // change the summary through that overload.
            var sumData = base.GetSumData();
            AddSummaryItems(items, sumData);

        }


        public virtual void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Null sums add nothing; otherwise every key and value is copied unfiltered.
            if (sumData == null)
                return;

            foreach (var k in sumData)
            {
                items.Add(k.Key, k.Value);
            }
        }


        protected IHashObject rowCount = new HashObject();
        protected IHashObject sumData = new HashObject();

        public override void SetOrders(DataOrder[] orders)
        {
            // When the arguments do not implement IPageOrderBy, the orders are ignored and
            // base.SetOrders is not called.
            IPageOrderBy pageOrderBy = queryParams as IPageOrderBy;
            if (pageOrderBy != null)
            {
                // No orders clears the sort.
                if (orders == null || orders.Length == 0)
                {
                    pageOrderBy.OrderBy = "";
                    return;
                }
                // Only the first order is used. Its field is bracket-quoted with ] doubled, e.g.
                // a]b descending gives " [a]]b] desc", and a null field gives " [] asc".
                string order = orders[0].Ascending ? "asc" : "desc";
                // Expanded base-info and report-formula columns clear the SQL sort and hand
                // ordering to the base class.
                if (orders[0].BaseInfoExpand || orders[0].ReportFormlula)
                {
                    pageOrderBy.OrderBy = "";
                    base.SetOrders(orders);
                }
                else
                    pageOrderBy.OrderBy = " [" + (orders[0].DataField ?? "").Replace("]", "]]") + "] " + order;
            }
           
        }



    }
}
