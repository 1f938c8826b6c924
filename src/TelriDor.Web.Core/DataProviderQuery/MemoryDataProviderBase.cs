/*
 * Provides a base for typed report sources that hand a DataTable to the pager base. When
 * first-skip is on, DoQuery returns an empty table on its first call, so a page can open without
 * querying. Later calls try QueryExactly and fall back to Query, then record the row count.
 * Subclasses override one or both hooks; both return null by default, and then DoQuery returns
 * null.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Query.TypedArgumnets;
using System.Data;


namespace TelriDor.Web.Core.DataProviderQuery
{
    /// <summary>
    /// MemoryDataProviderBase，是静态页面（JalviTec.HtmlPage项目） Report=6页面使用的
    /// 
    /// 改写此类reportName，为INI_FxReportDataSet表的ReportName,页面就可以关联该数据源生成对应SQL的列表
    /// 
    /// </summary>
    [System.Serializable]
    public abstract class MemoryDataProviderBase<TQueryArgument> : TypedDbPagerDataSource<TQueryArgument> where TQueryArgument : new()
    {
        /// <summary>
        /// Resolved from the IoC container on every access, not cached.
        /// </summary>
        protected IDbContextFactory DbContextFactory
        {
            get
            {
                return IocInstance.Resolve<IDbContextFactory>();
            }
        }

        protected int QueryResultCount
        {
            get;
            set;
        }

        protected bool IsFirstSkipQuery
        {
            get;
            set;
        }

        public MemoryDataProviderBase(string connectionString, TQueryArgument argument, bool firstSkipQuery = true)
            : base(connectionString)
        {
            queryParams = argument;
            IsFirstSkipQuery = firstSkipQuery;
        }

        protected sealed override DataTable DoQuery()
        {
            // The flag is cleared on the skipped call, so the next call runs the real query.
            if (this.IsFirstSkipQuery)
            {
                this.IsFirstSkipQuery = false;
                return new DataTable();
            }

            // Query runs only when QueryExactly returns null.
            var result = this.QueryExactly() ?? this.Query();

            if (result != null)
            {
                // A null result leaves QueryResultCount at its previous value.
                this.QueryResultCount = result.Rows.Count;
            }

            return result;
        }

        protected virtual DataTable Query()
        {
            return null;
        }

        /// <summary>
        /// The rows of the query for a caller that reads them itself: the first-skip does not
        /// apply, and the rows are kept for the grid as they are loaded.
        /// </summary>
        public DataTable QueryData
        {
            get
            {
                this.IsFirstSkipQuery = false;
                return this.GetQueryData(false);
            }
        }


        protected virtual DataTable QueryExactly()
        {
            return null;
        }
    }

}
