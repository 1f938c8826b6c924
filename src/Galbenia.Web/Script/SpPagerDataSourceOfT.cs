using System;
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A data source that queries one page at a time with query parameters of type T:
    /// DoQuery(first, count) gives the page's rows, then DoSum gives the number of all rows (the
    /// query just run may keep it) and the totals.
    /// </summary>
    [Serializable]
    public abstract class SpPagerDataSource<T> : SpPagerDataSourceBase where T : new()
    {
        protected T queryParams;

        protected SpPagerDataSource()
            : base("")
        {
            this.queryParams = new T();
        }

        public T QueryParams
        {
            get { return this.queryParams; }
        }

        public override object GetQueryParams()
        {
            return this.queryParams;
        }

        /// <summary>
        /// A null argument keeps the previous parameters.
        /// </summary>
        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            if (queryParams != null)
                this.queryParams = this.ConvertToType<T>(queryParams);
        }

        protected sealed override DataTable DoQuery(DbHelper dbHelper, int first, int count, out int itemCount)
        {
            DataTable table = this.DoQuery(first, count);
            this.DoSum(out itemCount);
            return table;
        }

        protected abstract DataTable DoQuery(int first, int count);

        protected abstract IHashObject DoSum(out int itemCount);
    }
}
